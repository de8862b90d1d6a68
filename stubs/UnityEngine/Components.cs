// Stand-in for the rest of the Unity engine that the scripts use (Animator, audio, renderers,
// Debug, Random, UI Text, NavMeshAgent): a plain stand-in that lets the scripts run here, not a
// rebuilt engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        /// <summary>
        /// The state last asked for with Play.
        /// </summary>
        public string playedState;

        public void SetBool(string name, bool value) { parameters[name] = value; }

        /// <summary>
        /// Reads a trigger as true from SetTrigger until ResetTrigger.
        /// </summary>
        public bool GetBool(string name) { return parameters.TryGetValue(name, out bool value) && value; }

        public void SetTrigger(string name) { parameters[name] = true; }

        public void ResetTrigger(string name) { parameters[name] = false; }

        public void Play(string stateName) { playedState = stateName; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Every clip played, in order: there is no sound here.
        /// </summary>
        public readonly List<AudioClip> playedClips = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip) { playedClips.Add(clip); }
    }

    public class SpriteRenderer : Component { }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// max is exclusive.
        /// </summary>
        public static int Range(int min, int max) { return random.Next(min, max); }

        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.Events { }

namespace UnityEngine.AI
{
    /// <summary>
    /// Walks its object straight toward the destination at its speed, on its own level: there is no
    /// mesh, so the destination's height is left out.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        Vector3? destination;

        Vector3 destinationOnLevel
        {
            get { return new Vector3(destination.Value.x, transform.position.y, destination.Value.z); }
        }

        /// <summary>
        /// Infinity while no destination is set.
        /// </summary>
        public float remainingDistance
        {
            get { return destination.HasValue ? Vector3.Distance(transform.position, destinationOnLevel) : float.PositiveInfinity; }
        }

        public void SetDestination(Vector3 target) { destination = target; }

        /// <summary>
        /// One step of the host's loop; stops once remainingDistance is at most stoppingDistance.
        /// </summary>
        internal void Move(float seconds)
        {
            if (destination.HasValue && remainingDistance > stoppingDistance)
            {
                transform.position += (destinationOnLevel - transform.position).normalized * Math.Min(speed * seconds, remainingDistance);
            }
        }
    }
}
