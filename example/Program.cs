/*
 * Acts as the host of a text-driven session: once the menu is built, it turns each input line into
 * one action on the live scene and then advances the engine. Commands reach game objects through
 * Object.FindObjectOfType and reflection, so they act on whichever instance is active at that
 * moment. Frame is the only way time moves. All callers share its stopwatch and m_NextFrame
 * deadline, so frame batches, swipes and single commands keep to one clock. A failing command
 * prints its message, and the loop goes on to the next line.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The host's part: registers the scenes, loads the menu, then reads one command a line and runs
/// a frame a line at 30 frames a second.
/// </summary>
public static class Program
{
    private static Stopwatch m_Clock = Stopwatch.StartNew();
    /// <summary>
    /// Earliest elapsed time, in milliseconds, at which the next frame may run; zero lets the first
    /// frame run at once.
    /// </summary>
    private static double m_NextFrame = 0;

    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("Menu");
        // One frame builds the menu, the next runs its Awake and Start.
        Frame();
        Frame();
        string t_Line;
        // The quit flag is checked only between commands.
        while (!Application.m_Quit && (t_Line = Console.ReadLine()) != null)
        {
            try
            {
                Run(t_Line.Trim());
            }
            catch (Exception t_Error)
            {
                // Reflection wraps the game's exception in a TargetInvocationException, so the
                // inner message is printed when there is one.
                Console.WriteLine("error: " + (t_Error.InnerException ?? t_Error).Message);
            }
        }
    }

    private static void Frame()
    {
        double t_Wait = m_NextFrame - m_Clock.Elapsed.TotalMilliseconds;
        if (t_Wait > 0) { Thread.Sleep((int)t_Wait); }
        // Taking the later of the deadline and now stops a slow frame from leaving a debt: at 100
        // ms elapsed with a deadline of 71.7, the next deadline is 133.3 rather than 105, so
        // frames never run back to back to catch up.
        m_NextFrame = Math.Max(m_NextFrame, m_Clock.Elapsed.TotalMilliseconds) + 1000.0 / 30.0;
        Engine.Frame();
    }

    private static void Run(string a_Line)
    {
        // "click T.M some text" keeps "T.M some text" whole, for Click to split again.
        string[] t_Words = a_Line.Split(' ', 2);
        string t_Rest = t_Words.Length > 1 ? t_Words[1] : string.Empty;
        switch (t_Words[0])
        {
            case "frames":
                for (int i = int.Parse(t_Rest); i > 0; --i) { Frame(); }
                // Returns rather than breaks because the frames have already run, so the extra
                // frame at the end of Run is skipped; swipe does the same after its own three
                // frames.
                return;
            case "swipe":
                Swipe(t_Rest == "up");
                return;
            case "click":
                Click(t_Rest);
                break;
            case "type":
                InputField t_Field = Object.FindObjectOfType<InputField>();
                foreach (char t_Char in t_Rest) { t_Field.Type(t_Char); }
                break;
            case "show":
                foreach (Transform t_Root in Object.FindObjectsOfType<Transform>())
                {
                    if (t_Root.parent == null) { Show(t_Root, 0); }
                }
                break;
            case "inspect":
                // Needs the full type name; lists the first object found, one public instance
                // field per line, with collections shown only by their count.
                Component t_Target = (Component)Object.FindObjectOfType(FindType(t_Rest));
                foreach (FieldInfo t_Info in t_Target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    object t_Value = t_Info.GetValue(t_Target);
                    Console.WriteLine(t_Info.Name + " = " + (t_Value is ICollection t_List ? "(" + t_List.Count + " items)" : t_Value ?? "null"));
                }
                break;
            case "":
                break;
            default:
                // Any other line is a list of key names such as "A W"; each must match a KeyCode
                // member exactly, and all are pressed before the same single frame.
                foreach (string t_Key in a_Line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    Input.PressKey(Enum.Parse<KeyCode>(t_Key));
                }
                break;
        }
        // Every command that breaks here, an empty line included, gets one frame so its effect
        // runs through Update before the next line is read.
        Frame();
    }

    private static Type FindType(string a_Name)
    {
        return typeof(LevelController).Assembly.GetType(a_Name) ?? throw new ArgumentException("no type " + a_Name);
    }

    /// <summary>
    /// What a button's OnClick does: the public method on the first active component of the type;
    /// a returned IEnumerator runs as a coroutine on that component.
    /// </summary>
    private static void Click(string a_Command)
    {
        string[] t_Words = a_Command.Split(' ', 2);
        // The last dot divides type from method, so the type name may itself contain dots.
        int t_Dot = t_Words[0].LastIndexOf('.');
        Type t_Type = FindType(t_Words[0].Substring(0, t_Dot));
        MonoBehaviour t_Target = (MonoBehaviour)Object.FindObjectOfType(t_Type) ?? throw new ArgumentException("no active " + t_Type.Name);
        MethodInfo t_Method = t_Type.GetMethod(t_Words[0].Substring(t_Dot + 1));
        ParameterInfo[] t_Params = t_Method.GetParameters();
        // Only the first parameter is filled, converted with the invariant culture, so "T.M 2.5"
        // passes 2.5 to a float parameter on any locale.
        object[] t_Args = t_Params.Length == 0 ? null : new[] { Convert.ChangeType(t_Words[1], t_Params[0].ParameterType, CultureInfo.InvariantCulture) };
        if (t_Method.Invoke(t_Target, t_Args) is IEnumerator t_Routine)
        {
            t_Target.StartCoroutine(t_Routine);
        }
    }

    /// <summary>
    /// Down at 30% of the screen height, dragged to 70% (or the reverse), released.
    /// </summary>
    private static void Swipe(bool a_Up)
    {
        // With a screen 600 high, an up swipe presses at y 180 and releases at y 420.
        float t_From = Screen.height * (a_Up ? 0.3f : 0.7f);
        float t_To = Screen.height * (a_Up ? 0.7f : 0.3f);
        Input.SetMouse(true, new Vector3(Screen.width / 2, t_From, 0));
        // Each mouse state gets its own frame, so press, drag and release reach the game in
        // separate Updates.
        Frame();
        Input.SetMouse(true, new Vector3(Screen.width / 2, t_To, 0));
        Frame();
        Input.SetMouse(false, new Vector3(Screen.width / 2, t_To, 0));
        Frame();
    }

    private static void Show(Transform a_Node, int a_Depth)
    {
        Text t_Text = a_Node.GetComponent<Text>();
        InputField t_Field = a_Node.GetComponent<InputField>();
        Image t_Image = a_Node.GetComponent<Image>();
        string t_Shown = t_Text != null ? t_Text.text : t_Field?.text;
        Console.WriteLine(new string(' ', a_Depth * 2) + a_Node.name + " " + a_Node.position
            + (t_Image != null ? " " + t_Image.color : "") + (t_Shown != null ? " \"" + t_Shown + "\"" : ""));
        for (int i = 0; i < a_Node.childCount; ++i)
        {
            // Inactive children and everything under them are skipped; each level indents two more
            // spaces.
            if (a_Node.GetChild(i).gameObject.activeSelf) { Show(a_Node.GetChild(i), a_Depth + 1); }
        }
    }
}
