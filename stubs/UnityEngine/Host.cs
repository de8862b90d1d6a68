// Stand-in only, not part of Unity's API: the host's loop that the engine would run. It advances
// Time.time in fixed steps of 0.02 s and calls the scripts' messages, the agents and the coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;

namespace UnityEngine
{
    public static class Host
    {
        public const float StepSeconds = 0.02f;
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly HashSet<Behaviour> enabledOnes = new HashSet<Behaviour>();
        static readonly HashSet<Behaviour> startedOnes = new HashSet<Behaviour>();
        static int steps;

        public static float time { get { return steps * StepSeconds; } }

        /// <summary>
        /// Empties the scene and sets the clock back to 0.
        /// </summary>
        public static void Clear()
        {
            scene.Clear();
            coroutines.Clear();
            enabledOnes.Clear();
            startedOnes.Clear();
            steps = 0;
        }

        /// <summary>
        /// Each step: OnEnable where due, Start once, FixedUpdate, Update, agent movement, then the
        /// coroutines whose wait is over.
        /// </summary>
        public static void Run(float seconds)
        {
            for (int n = (int)MathF.Round(seconds / StepSeconds); n > 0; n--)
            {
                steps++;
                Behaviour[] behaviours = scene.SelectMany(g => g.components.OfType<Behaviour>()).ToArray();
                enabledOnes.RemoveWhere(b => !b.isActiveAndEnabled);
                // OnEnable reaches a behaviour only at the start of the next step after it becomes
                // active and enabled, and Awake and OnDisable are never sent. Unity, unlike this,
                // sends Awake and OnEnable as soon as an active component is added or enabled.
                foreach (Behaviour b in behaviours.Where(b => b.isActiveAndEnabled && enabledOnes.Add(b)).ToArray())
                {
                    Call(b, "OnEnable", null);
                }
                foreach (Behaviour b in behaviours.Where(b => b.isActiveAndEnabled && startedOnes.Add(b)).ToArray())
                {
                    Call(b, "Start", null);
                }
                foreach (string message in new[] { "FixedUpdate", "Update" })
                {
                    // FixedUpdate is sent exactly once per 0.02 s step, right before Update,
                    // whereas Unity runs FixedUpdate on its own fixed timestep, zero or more times
                    // per frame.
                    foreach (Behaviour b in behaviours)
                    {
                        if (b.isActiveAndEnabled && startedOnes.Contains(b))
                        {
                            Call(b, message, null);
                        }
                    }
                }
                foreach (NavMeshAgent agent in behaviours.OfType<NavMeshAgent>().Where(a => a.isActiveAndEnabled))
                {
                    agent.Move(StepSeconds);
                }
                foreach (Coroutine c in coroutines.ToArray())
                {
                    if (!c.owner.gameObject.activeInHierarchy)
                    {
                        coroutines.Remove(c);
                    }
                    else if (!c.stopped && c.resumeAt <= time + 0.001f)
                    {
                        Resume(c);
                    }
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Resume(c);
            return c;
        }

        static void Resume(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                more = false;
            }
            if (!more || c.stopped)
            {
                coroutines.Remove(c);
            }
            else
            {
                WaitForSeconds wait = c.routine.Current as WaitForSeconds;
                c.resumeAt = time + (wait == null ? 0 : wait.seconds);
            }
        }

        /// <summary>
        /// Calls the named method, private or not, with arg when it takes one; an exception is
        /// written to the console.
        /// </summary>
        internal static object Call(object target, string methodName, object arg)
        {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
                return null;
            }
        }
    }

    public static class Time
    {
        public static float time { get { return Host.time; } }
    }
}
