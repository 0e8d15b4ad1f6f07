// Replacement for MEC's Timing (More Effective Coroutines is not here): runs IEnumerator<float> coroutines on the engine stand-in's frame loop.
// A yielded float is the local (scaled) time to wait until, as Timing.WaitForSeconds gives; a value not ahead of LocalTime (yield return 0) waits one frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MEC
{
    public class Timing : MonoBehaviour
    {
        static Timing s_Instance;
        static float s_PendingUnscaledUntil = float.NaN;

        readonly List<Routine> m_Routines = new List<Routine>();

        class Routine
        {
            public IEnumerator<float> Enumerator;
            public float WaitUntil;
            public float UnscaledUntil = float.NaN;
            public bool Killed;
        }

        public static float LocalTime { get; private set; }

        static Timing Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    var go = new GameObject("Timing Controller");
                    go.hideFlags = HideFlags.HideInHierarchy;
                    DontDestroyOnLoad(go);
                    s_Instance = go.AddComponent<Timing>();
                }
                return s_Instance;
            }
        }

        public static IEnumerator<float> StartUpdateCoroutine(IEnumerator<float> coroutine)
        {
            if (coroutine == null)
                return null;
            var routine = new Routine { Enumerator = coroutine };
            Instance.m_Routines.Add(routine);
            Step(routine);
            return coroutine;
        }

        public static void KillCoroutine(IEnumerator<float> coroutine)
        {
            if (s_Instance != null)
                s_Instance.Kill(r => r.Enumerator == coroutine);
        }

        public static void KillCoroutine(Type type)
        {
            if (s_Instance != null)
                s_Instance.Kill(r => r.Enumerator.GetType() == type);
        }

        public static float WaitForSeconds(float waitTime)
        {
            return LocalTime + waitTime;
        }

        // Real-time wait: the deadline is kept aside and the yielded value only marks it.
        public static float WaitForUnscaledSeconds(float waitTime)
        {
            s_PendingUnscaledUntil = Time.unscaledTime + waitTime;
            return float.NaN;
        }

        void Kill(Predicate<Routine> match)
        {
            foreach (Routine routine in m_Routines)
                if (match(routine))
                    routine.Killed = true;
            m_Routines.RemoveAll(match);
        }

        void Update()
        {
            LocalTime += Time.deltaTime;
            foreach (Routine routine in m_Routines.ToArray())
            {
                if (routine.Killed)
                    continue;
                bool due = float.IsNaN(routine.UnscaledUntil) ? routine.WaitUntil <= LocalTime : routine.UnscaledUntil <= Time.unscaledTime;
                if (due)
                    Step(routine);
            }
        }

        static void Step(Routine routine)
        {
            bool alive;
            s_PendingUnscaledUntil = float.NaN;
            try
            {
                alive = routine.Enumerator.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                alive = false;
            }
            if (!alive || routine.Killed)
            {
                routine.Killed = true;
                s_Instance.m_Routines.Remove(routine);
                return;
            }
            float value = routine.Enumerator.Current;
            routine.UnscaledUntil = float.IsNaN(value) ? s_PendingUnscaledUntil : float.NaN;
            routine.WaitUntil = float.IsNaN(value) ? LocalTime : value;
        }
    }
}
