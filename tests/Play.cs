using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the scenes that example/ builds a frame at a time, with no pacing.
/// </summary>
public static class Play
{
    static Play()
    {
        Scenes.Register();
    }

    /// <summary>
    /// Builds the scene; its Awake and Start run on the next frame.
    /// </summary>
    public static void Load(string a_Scene)
    {
        Time.timeScale = 1;
        SceneManager.LoadScene(a_Scene);
        Engine.Frame();
    }

    /// <summary>
    /// The Game scene, with the first hurdle out of reach unless hurdles are asked for.
    /// </summary>
    public static LevelController Game(bool a_Hurdles = false)
    {
        Load("Game");
        LevelController t_Level = Object.FindObjectOfType<LevelController>();
        if (!a_Hurdles) { t_Level.m_FirstHurdle = 1e6f; }
        return t_Level;
    }

    public static void Frames(int a_Count, params KeyCode[] a_Keys)
    {
        for (int i = 0; i < a_Count; ++i)
        {
            foreach (KeyCode t_Key in a_Keys) { Input.PressKey(t_Key); }
            Engine.Frame();
        }
    }

    private static int m_Steps = 0;

    /// <summary>
    /// Alternates A and D every frame, the quickest steps there are, going on from the last call.
    /// </summary>
    public static void Run(int a_Frames)
    {
        for (int i = 0; i < a_Frames; ++i) { Frames(1, m_Steps++ % 2 == 0 ? KeyCode.A : KeyCode.D); }
    }

    public static string Output(Action a_Action)
    {
        TextWriter t_Console = Console.Out;
        StringWriter t_Output = new StringWriter();
        Console.SetOut(t_Output);
        try { a_Action(); }
        finally { Console.SetOut(t_Console); }
        return t_Output.ToString();
    }

    public static GameObject Find(string a_Name)
    {
        return Array.Find(Object.FindObjectsOfType<Transform>(), a_Node => a_Node.name == a_Name)?.gameObject;
    }
}
