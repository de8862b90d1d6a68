// Stand-in for Unity's MonoBehaviour and its coroutines: a plain stand-in that lets the scripts run
// here, not a rebuilt engine. Host resumes the coroutines each step.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine to its first yield at once.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine, null);
        }

        /// <summary>
        /// Finds the method by name, private too; StopCoroutine(methodName) stops what starts here.
        /// </summary>
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            return Host.StartCoroutine(this, (IEnumerator)Host.Call(this, methodName, value), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Host.coroutines.FindAll(c => c.owner == this && c.methodName == methodName).ForEach(c => c.Stop());
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal float resumeAt;
        internal bool stopped;

        internal void Stop()
        {
            stopped = true;
            Host.coroutines.Remove(this);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
