// Stand-in for the Unity engine (UnityEngine.dll): only the members this project calls.
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Hands Invoke, CancelInvoke and coroutines to Engine rather than a Unity player loop, and
    /// DoAwake runs Awake at most once.
    /// </summary>
    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        internal void DoAwake()
        {
            if (awoken)
            {
                return;
            }
            awoken = true;
            Engine.RunScript(this, "Awake");
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time);
        }

        public void CancelInvoke()
        {
            Engine.CancelInvokes(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException("routine");
            }
            return Engine.StartCoroutine(this, routine);
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal object current;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }
}
