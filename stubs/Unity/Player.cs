// Stand-in for Unity's player loop, for the host (the example and the tests): one Step() is one frame.
// It calls Start once before a behaviour's first Update, then Update, then the coroutines, then OnGUI,
// each found by name as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        private class Routine
        {
            public IEnumerator steps;
            public object wait;
            public int frame;
        }

        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static Stopwatch clock;
        private static int frame;

        static Player() { Reset(); }

        // Forgets every behaviour and routine and starts the clock again, as a new player would.
        // Unity's runtime gives SpecialFolder.Personal as the home folder, where .NET gives the XDG documents
        // folder: the player points that at home, so the scripts find their files where the game keeps them.
        public static void Reset()
        {
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
            behaviours.Clear();
            routines.Clear();
            clock = Stopwatch.StartNew();
            Time.time = 0;
        }

        public static void Step()
        {
            float now = (float)clock.Elapsed.TotalSeconds;
            Time.deltaTime = Math.Max(now - Time.time, 1e-6f);
            Time.time = now;
            frame++;
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
                Call(behaviour, "Update");
            }
            foreach (Routine routine in routines.ToArray())
            {
                if (frame > routine.frame && Ready(routine.wait) && !Advance(routine)) { routines.Remove(routine); }
            }
            GUI.BeginPass();
            foreach (MonoBehaviour behaviour in behaviours.ToArray()) { Call(behaviour, "OnGUI"); }
            GUI.EndPass();
        }

        internal static void Add(MonoBehaviour behaviour)
        {
            behaviours.Add(behaviour);
            Call(behaviour, "Awake");
        }

        // As in Unity, a routine runs at once up to its first yield.
        internal static void StartCoroutine(IEnumerator steps)
        {
            Routine routine = new Routine { steps = steps };
            if (Advance(routine)) { routines.Add(routine); }
        }

        private static bool Ready(object wait)
        {
            if (wait is WaitForSeconds seconds) { return Time.time >= seconds.end; }
            if (wait is WWW www) { return www.isDone; }
            return true;
        }

        // A routine that throws is logged and dropped, as in Unity.
        private static bool Advance(Routine routine)
        {
            try
            {
                if (!routine.steps.MoveNext()) { return false; }
            }
            catch (Exception e)
            {
                Debug.Log(e);
                return false;
            }
            routine.wait = routine.steps.Current;
            routine.frame = frame;
            return true;
        }

        private static void Call(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }
}
