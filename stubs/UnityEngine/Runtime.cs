// Stand-in for Unity's runtime services: time, input, screen, PlayerPrefs, logging, attributes and the plain components.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;

        public static float deltaTime
        {
            // This is a fixed step of one thirtieth of a second times timeScale, so a timeScale of
            // 1 gives about 0.0333, whereas Unity measures the real duration of the last frame.
            get { return timeScale / 30f; }
        }
    }

    public enum KeyCode
    {
        A, D, W, S, P, R, Space, Return, Escape, LeftCurlyBracket,
        LeftArrow, RightArrow, UpArrow, DownArrow, LeftControl
    }

    /// <summary>
    /// The host presses keys and moves the mouse before a frame; touch arrives as the mouse.
    /// </summary>
    public static class Input
    {
        private static HashSet<KeyCode> m_Keys = new HashSet<KeyCode>();
        private static bool m_Held = false;
        private static bool m_WasHeld = false;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode a_Key) { return m_Keys.Contains(a_Key); }
        /// <summary>
        /// All three mouse queries ignore a_Button and report one shared held state, whereas Unity
        /// tracks each button separately.
        /// </summary>
        public static bool GetMouseButtonDown(int a_Button) { return m_Held && !m_WasHeld; }
        public static bool GetMouseButton(int a_Button) { return m_Held; }
        public static bool GetMouseButtonUp(int a_Button) { return !m_Held && m_WasHeld; }

        public static void PressKey(KeyCode a_Key)
        {
            m_Keys.Add(a_Key);
        }

        public static void SetMouse(bool a_Held, Vector3 a_Position)
        {
            m_Held = a_Held;
            mousePosition = a_Position;
        }

        internal static void EndFrame()
        {
            m_Keys.Clear();
            m_WasHeld = m_Held;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Always 320 by 240 here, whereas Unity reports the real screen size.
        /// </summary>
        public static int width { get { return 320; } }
        public static int height { get { return 240; } }
    }

    /// <summary>
    /// Kept in memory; Save writes them to a file in the working directory, which the first read
    /// loads.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string c_File = "PlayerPrefs.txt";
        private static Dictionary<string, string> m_Values = null;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (m_Values == null)
                {
                    m_Values = new Dictionary<string, string>();
                    if (File.Exists(c_File))
                    {
                        foreach (string t_Line in File.ReadAllLines(c_File))
                        {
                            string[] t_Pair = t_Line.Split('\t', 2);
                            m_Values[t_Pair[0]] = t_Pair[1];
                        }
                    }
                }
                return m_Values;
            }
        }

        public static float GetFloat(string a_Key, float a_Default = 0f)
        {
            return Values.TryGetValue(a_Key, out string t_Value) ? float.Parse(t_Value, CultureInfo.InvariantCulture) : a_Default;
        }

        public static void SetFloat(string a_Key, float a_Value)
        {
            Values[a_Key] = a_Value.ToString("R", CultureInfo.InvariantCulture);
        }

        public static string GetString(string a_Key, string a_Default = "")
        {
            return Values.TryGetValue(a_Key, out string t_Value) ? t_Value : a_Default;
        }

        public static void SetString(string a_Key, string a_Value)
        {
            Values[a_Key] = a_Value;
        }

        public static void Save()
        {
            List<string> t_Lines = new List<string>();
            foreach (KeyValuePair<string, string> t_Pair in Values) { t_Lines.Add(t_Pair.Key + "\t" + t_Pair.Value); }
            File.WriteAllLines(c_File, t_Lines);
        }
    }

    public static class Debug
    {
        public static void Log(object a_Message) { Console.WriteLine(a_Message); }
        public static void LogException(Exception a_Error) { Console.WriteLine(a_Error); }
    }

    public static class Application
    {
        /// <summary>
        /// Set by Quit; the host ends its loop on it.
        /// </summary>
        public static bool m_Quit = false;

        public static void Quit() { m_Quit = true; }
    }

    public class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string a_Header) { } }
    public class SpaceAttribute : PropertyAttribute { }
    public class RangeAttribute : PropertyAttribute { public RangeAttribute(float a_Min, float a_Max) { } }
    public class TextAreaAttribute : PropertyAttribute { }
    public class HideInInspector : Attribute { }
    public class RequireComponent : Attribute { public RequireComponent(Type a_Type) { } }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public float volume = 1f;
        public bool mute = false;

        public void PlayOneShot(AudioClip a_Clip)
        {
            // Prints a line with the clip name instead of playing audio as Unity does, and only
            // when the source is unmuted and its volume is above zero.
            if (!mute && volume > 0) { Console.WriteLine("sound: " + a_Clip.name); }
        }
    }

    public class Animator : Component
    {
        private Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public void SetBool(string a_Name, bool a_Value) { m_Values[a_Name] = a_Value; }
        public void SetInteger(string a_Name, int a_Value) { m_Values[a_Name] = a_Value; }
    }

    public class ParticleSystem : Component
    {
        public int particleCount = 0;
        private bool m_Emitting = true;

        public struct EmissionModule
        {
            internal ParticleSystem m_System;

            public bool enabled
            {
                get { return m_System.m_Emitting; }
                set { m_System.m_Emitting = value; }
            }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule { m_System = this }; }
        }

        public void Emit(int a_Count) { particleCount += a_Count; }
    }

    public class ParticleSystemRenderer : Component
    {
        public float lengthScale = 1f;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class Collider : Component
    {
        public bool isTrigger = false;

        internal virtual bool Overlaps(Collider a_Other) { return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override bool Overlaps(Collider a_Other)
        {
            if (!(a_Other is BoxCollider t_Box)) { return false; }
            Vector3 t_Gap = transform.position + center - (t_Box.transform.position + t_Box.center);
            Vector3 t_Reach = (size + t_Box.size) * 0.5f;
            return Math.Abs(t_Gap.x) < t_Reach.x && Math.Abs(t_Gap.y) < t_Reach.y && Math.Abs(t_Gap.z) < t_Reach.z;
        }
    }

    public class WaitForEndOfFrame { }
}
