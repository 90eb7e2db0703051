// Stand-in for the Unity engine (UnityEngine.dll): the player loop, driven by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        private class PendingInvoke
        {
            public MonoBehaviour target;
            public MethodInfo method;
            public int due;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly ReadOnlyCollection<GameObject> rootsView = roots.AsReadOnly();
        private static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static readonly object printLock = new object();
        private static TextWriter output = Console.Out;

        public static TextWriter Output
        {
            get { return output; }
            set { output = value; }
        }

        public static IList<GameObject> Roots
        {
            get { return rootsView; }
        }

        public static bool Quit { get; internal set; }

        public static Exception LastError { get; set; }

        internal static void Print(string line)
        {
            lock (printLock)
            {
                output.WriteLine(line);
            }
        }

        public static void Frame()
        {
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject root in roots.ToArray())
            {
                Collect(root, live);
            }
            foreach (MonoBehaviour behaviour in live)
            {
                if (!IsRunning(behaviour))
                {
                    continue;
                }
                behaviour.DoAwake();
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    RunScript(behaviour, "Start");
                    if (!IsRunning(behaviour))
                    {
                        continue;
                    }
                }
                RunScript(behaviour, "Update");
            }
            // FixedUpdate runs exactly once per frame, after every Update. Unity runs it on a
            // fixed timestep before Update, so it can run zero or several times in a frame.
            foreach (MonoBehaviour behaviour in live)
            {
                if (behaviour.started && IsRunning(behaviour))
                {
                    RunScript(behaviour, "FixedUpdate");
                }
            }
            RunInvokes();
            RunCoroutines();
            Input.EndFrame();
        }

        private static void Collect(GameObject gameObject, List<MonoBehaviour> live)
        {
            if (gameObject.destroyed || !gameObject.activeSelf)
            {
                return;
            }
            foreach (Component component in gameObject.components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (!ReferenceEquals(behaviour, null) && !behaviour.destroyed)
                {
                    live.Add(behaviour);
                }
            }
            foreach (GameObject child in gameObject.children.ToArray())
            {
                Collect(child, live);
            }
        }

        private static bool IsRunning(MonoBehaviour behaviour)
        {
            GameObject gameObject = behaviour.gameObject;
            return !behaviour.destroyed && gameObject.Root.sceneRoot && gameObject.activeInHierarchy;
        }

        // Calls a life-cycle method; like the engine, an exception is logged and the loop goes on.
        internal static void RunScript(MonoBehaviour behaviour, string methodName)
        {
            MethodInfo method = FindMethod(behaviour.GetType(), methodName, 0);
            if (method != null)
            {
                CallLogged(method, behaviour);
            }
        }

        private static void CallLogged(MethodInfo method, MonoBehaviour behaviour)
        {
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                LastError = e.InnerException;
                Print("log " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }

        internal static void Call(MethodInfo method, object target, object[] args)
        {
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        // An instance method (any access) with that name and parameter count, on the type or its bases.
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            Dictionary<string, MethodInfo> byName;
            if (!methodCache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                methodCache[type] = byName;
            }
            string key = name + "/" + parameterCount;
            MethodInfo found;
            if (byName.TryGetValue(key, out found))
            {
                return found;
            }
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(flags))
                {
                    if (method.Name == name && !method.IsGenericMethodDefinition && method.GetParameters().Length == parameterCount)
                    {
                        found = method;
                        break;
                    }
                }
            }
            byName[key] = found;
            return found;
        }

        internal static void AddInvoke(MonoBehaviour target, string methodName, float time)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName, 0);
            if (method == null)
            {
                Print("log Invoke " + methodName + " has no receiver!");
                return;
            }
            PendingInvoke pending = new PendingInvoke();
            pending.target = target;
            pending.method = method;
            // The due time is counted on the wall clock via Environment.TickCount. Unity's Invoke
            // counts scaled game time, so a paused or slowed time scale does not delay these
            // calls.
            pending.due = Environment.TickCount + (int)(time * 1000);
            invokes.Add(pending);
        }

        internal static void CancelInvokes(MonoBehaviour target)
        {
            invokes.RemoveAll(p => ReferenceEquals(p.target, target));
        }

        private static void RunInvokes()
        {
            int now = Environment.TickCount;
            List<PendingInvoke> due = new List<PendingInvoke>();
            foreach (PendingInvoke pending in invokes)
            {
                if (now - pending.due >= 0)
                {
                    due.Add(pending);
                }
            }
            foreach (PendingInvoke pending in due)
            {
                invokes.Remove(pending);
            }
            foreach (PendingInvoke pending in due.OrderBy(p => p.due - now))
            {
                if (!pending.target.destroyed)
                {
                    CallLogged(pending.method, pending.target);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            if (Step(coroutine))
            {
                coroutines.Add(coroutine);
            }
            return coroutine;
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                // A coroutine stops here only when its owner is destroyed. Unity also stops
                // coroutines when their GameObject is deactivated.
                if (coroutine.owner.destroyed)
                {
                    coroutines.Remove(coroutine);
                    continue;
                }
                // Only a pending WWW holds a routine back. Any other yielded value, including one
                // Unity would wait on for a time, resumes the routine on the next frame.
                WWW www = coroutine.current as WWW;
                if (www != null && !www.isDone)
                {
                    continue;
                }
                if (!Step(coroutine))
                {
                    coroutines.Remove(coroutine);
                }
            }
        }

        // Runs the routine up to its next yield; false when it has finished or failed.
        private static bool Step(Coroutine coroutine)
        {
            try
            {
                if (!coroutine.routine.MoveNext())
                {
                    return false;
                }
                coroutine.current = coroutine.routine.Current;
                return true;
            }
            catch (Exception e)
            {
                LastError = e;
                Print("log " + e.Message);
                return false;
            }
        }
    }
}
