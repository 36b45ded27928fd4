// Stand-in for the Unity player loop: scenes, frames, messages, triggers and coroutines, run by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> m_Objects = new List<GameObject>();
        internal static List<Object> m_Destroys = new List<Object>();
        internal static List<string> m_SceneNames = new List<string>();
        private static List<Action> m_Builders = new List<Action>();
        internal static int m_PendingScene = -1;
        internal static Scene m_ActiveScene;

        private class cRoutine
        {
            public MonoBehaviour m_Owner;
            public IEnumerator m_Steps;
            public int m_Frame;
        }

        private static List<cRoutine> m_Routines = new List<cRoutine>();
        private static HashSet<(Collider, Collider)> m_Touching = new HashSet<(Collider, Collider)>();
        private static Dictionary<(Type, string), MethodInfo> m_Messages = new Dictionary<(Type, string), MethodInfo>();
        private static int m_Frame = 0;

        /// <summary>
        /// Scenes take build indices in the order they are added.
        /// </summary>
        public static void AddScene(string a_Name, Action a_Build)
        {
            m_SceneNames.Add(a_Name);
            m_Builders.Add(a_Build);
        }

        /// <summary>
        /// Runs one frame of 1/30 s: pending Awake and Start, Update, triggers, coroutines,
        /// end-of-frame coroutines, destroys, then a pending scene load.
        /// </summary>
        public static void Frame()
        {
            m_Frame++;
            foreach (MonoBehaviour t_Behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (!t_Behaviour.m_Awoken) { t_Behaviour.m_Awoken = true; Send(t_Behaviour, "Awake"); }
            }
            foreach (MonoBehaviour t_Behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (!t_Behaviour.m_Started) { t_Behaviour.m_Started = true; Send(t_Behaviour, "Start"); }
            }
            foreach (MonoBehaviour t_Behaviour in Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (t_Behaviour.m_Started) { Send(t_Behaviour, "Update"); }
            }
            Triggers();
            Resume(false);
            Resume(true);

            foreach (Object t_Object in m_Destroys.ToArray()) { t_Object.DestroyNow(); }
            m_Destroys.Clear();

            if (m_PendingScene >= 0)
            {
                int t_Index = m_PendingScene;
                m_PendingScene = -1;
                foreach (GameObject t_Object in m_Objects.ToArray()) { t_Object.DestroyNow(); }
                m_Routines.Clear();
                m_Touching.Clear();
                m_ActiveScene = new Scene { name = m_SceneNames[t_Index], buildIndex = t_Index };
                m_Builders[t_Index]();
            }
            Input.EndFrame();
        }

        /// <summary>
        /// Calls the named method, private too, if the behaviour has it and is still active; an
        /// exception is logged and the frame goes on.
        /// </summary>
        private static void Send(MonoBehaviour a_Behaviour, string a_Message, params object[] a_Args)
        {
            if (!a_Behaviour || !a_Behaviour.gameObject.activeInHierarchy) { return; }
            (Type, string) t_Key = (a_Behaviour.GetType(), a_Message);
            if (!m_Messages.TryGetValue(t_Key, out MethodInfo t_Method))
            {
                t_Method = t_Key.Item1.GetMethod(a_Message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                m_Messages[t_Key] = t_Method;
            }
            try
            {
                t_Method?.Invoke(a_Behaviour, a_Args.Length > 0 ? a_Args : null);
            }
            catch (TargetInvocationException t_Error)
            {
                Debug.LogException(t_Error.InnerException);
            }
        }

        /// <summary>
        /// Sends OnTriggerEnter to both objects of each pair of boxes, one at least a trigger, that
        /// begin to overlap this frame.
        /// </summary>
        private static void Triggers()
        {
            Collider[] t_Colliders = Object.FindObjectsOfType<Collider>();
            HashSet<(Collider, Collider)> t_Touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < t_Colliders.Length; ++i)
            {
                for (int j = i + 1; j < t_Colliders.Length; ++j)
                {
                    Collider t_A = t_Colliders[i];
                    Collider t_B = t_Colliders[j];
                    if ((!t_A.isTrigger && !t_B.isTrigger) || !t_A.Overlaps(t_B)) { continue; }
                    t_Touching.Add((t_A, t_B));
                    if (m_Touching.Contains((t_A, t_B))) { continue; }
                    foreach (MonoBehaviour t_Behaviour in t_A.gameObject.GetComponents<MonoBehaviour>()) { Send(t_Behaviour, "OnTriggerEnter", t_B); }
                    foreach (MonoBehaviour t_Behaviour in t_B.gameObject.GetComponents<MonoBehaviour>()) { Send(t_Behaviour, "OnTriggerEnter", t_A); }
                }
            }
            m_Touching = t_Touching;
        }

        internal static void StartRoutine(MonoBehaviour a_Owner, IEnumerator a_Steps)
        {
            cRoutine t_Routine = new cRoutine { m_Owner = a_Owner, m_Steps = a_Steps, m_Frame = m_Frame };
            if (Step(t_Routine)) { m_Routines.Add(t_Routine); }
        }

        private static bool Step(cRoutine a_Routine)
        {
            try
            {
                return a_Routine.m_Steps.MoveNext();
            }
            catch (Exception t_Error)
            {
                Debug.LogException(t_Error);
                return false;
            }
        }

        /// <summary>
        /// A routine waits a frame after it yields, until its WWW is done, or for the end of the
        /// frame when it yields WaitForEndOfFrame.
        /// </summary>
        private static void Resume(bool a_EndOfFrame)
        {
            foreach (cRoutine t_Routine in m_Routines.ToArray())
            {
                object t_Wait = t_Routine.m_Steps.Current;
                if (!t_Routine.m_Owner)
                {
                    m_Routines.Remove(t_Routine);
                    continue;
                }
                if ((t_Wait is WaitForEndOfFrame) != a_EndOfFrame) { continue; }
                if (!a_EndOfFrame && t_Routine.m_Frame == m_Frame) { continue; }
                if (t_Wait is WWW t_Request && !t_Request.isDone) { continue; }
                t_Routine.m_Frame = m_Frame;
                if (!Step(t_Routine)) { m_Routines.Remove(t_Routine); }
            }
        }
    }
}
