// Stand-in for the Unity engine (UnityEngine.dll): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly List<GameObject> children = new List<GameObject>();
        internal GameObject parentObject;
        internal bool sceneRoot;
        private bool activeValue = true;
        private readonly Transform transformValue;

        public GameObject(string name) : this(name, true)
        {
            Engine.Print("make " + Path);
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transformValue = new Transform();
            transformValue.Attach(this);
            if (inScene)
            {
                Engine.roots.Add(this);
                sceneRoot = true;
            }
        }

        /// <summary>
        /// When no object matches a path segment, this stub creates an empty object there and
        /// returns it. Unity returns null instead. Inactive objects are found too, which Unity's
        /// Find skips.
        /// </summary>
        public static GameObject Find(string path)
        {
            GameObject current = null;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                List<GameObject> pool = ReferenceEquals(current, null) ? Engine.roots : current.children;
                GameObject next = null;
                foreach (GameObject candidate in pool)
                {
                    if (!candidate.destroyed && candidate.name == part)
                    {
                        next = candidate;
                        break;
                    }
                }
                if (ReferenceEquals(next, null) && ReferenceEquals(current, null))
                {
                    // As in Unity, a path need not start at a root.
                    next = FindBelow(Engine.roots, part);
                }
                if (ReferenceEquals(next, null))
                {
                    next = new GameObject(part, ReferenceEquals(current, null));
                    if (!ReferenceEquals(current, null))
                    {
                        next.SetParent(current);
                    }
                }
                current = next;
            }
            if (ReferenceEquals(current, null))
            {
                throw new ArgumentException("GameObject.Find: empty path.");
            }
            return current;
        }

        private static GameObject FindBelow(List<GameObject> pool, string name)
        {
            foreach (GameObject candidate in pool)
            {
                GameObject found = candidate.destroyed ? null : candidate.name == name ? candidate : FindBelow(candidate.children, name);
                if (!ReferenceEquals(found, null))
                {
                    return found;
                }
            }
            return null;
        }

        public bool activeSelf
        {
            get { return activeValue; }
        }

        public bool active
        {
            get { return activeValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (GameObject g = this; !ReferenceEquals(g, null); g = g.parentObject)
                {
                    if (!g.activeValue)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public Transform transform
        {
            get { return transformValue; }
        }

        internal GameObject Root
        {
            get
            {
                GameObject g = this;
                while (!ReferenceEquals(g.parentObject, null))
                {
                    g = g.parentObject;
                }
                return g;
            }
        }

        internal string Path
        {
            get
            {
                string path = name;
                for (GameObject g = parentObject; !ReferenceEquals(g, null); g = g.parentObject)
                {
                    path = g.name + "/" + path;
                }
                return path;
            }
        }

        // Live in the scene and active in the hierarchy: its behaviours get Awake.
        private bool Awakeable
        {
            get { return !destroyed && Root.sceneRoot && activeInHierarchy; }
        }

        public void SetActive(bool value)
        {
            if (activeValue == value)
            {
                return;
            }
            activeValue = value;
            Engine.Print((value ? "show " : "hide ") + Path);
            if (value && Awakeable)
            {
                AwakeTree();
            }
        }

        private void AwakeTree()
        {
            foreach (Component component in components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (!ReferenceEquals(behaviour, null) && !behaviour.destroyed)
                {
                    behaviour.DoAwake();
                }
            }
            foreach (GameObject child in children.ToArray())
            {
                if (child.activeValue && !child.destroyed)
                {
                    child.AwakeTree();
                }
            }
        }

        internal void SetParent(GameObject newParent)
        {
            if (ReferenceEquals(parentObject, newParent) && (!ReferenceEquals(newParent, null) || sceneRoot))
            {
                return;
            }
            Unlink();
            if (ReferenceEquals(newParent, null))
            {
                Engine.roots.Add(this);
                sceneRoot = true;
            }
            else
            {
                newParent.children.Add(this);
                parentObject = newParent;
            }
            if (Awakeable)
            {
                AwakeTree();
            }
        }

        private void Unlink()
        {
            if (!ReferenceEquals(parentObject, null))
            {
                parentObject.children.Remove(this);
                parentObject = null;
            }
            else if (sceneRoot)
            {
                Engine.roots.Remove(this);
                sceneRoot = false;
            }
        }

        internal void DestroyTree()
        {
            string path = Path;
            Unlink();
            MarkDestroyed();
            Engine.Print("destroy " + path);
        }

        private void MarkDestroyed()
        {
            destroyed = true;
            foreach (Component component in components)
            {
                component.destroyed = true;
            }
            foreach (GameObject child in children)
            {
                child.MarkDestroyed();
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.Attach(this);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (!ReferenceEquals(behaviour, null) && Awakeable)
            {
                behaviour.DoAwake();
            }
            return component;
        }

        /// <summary>
        /// When no live component of type T exists, this stub adds one and returns it. Unity
        /// returns null instead.
        /// </summary>
        public T GetComponent<T>() where T : Component, new()
        {
            T found = FindComponent<T>();
            return ReferenceEquals(found, null) ? AddComponent<T>() : found;
        }

        /// <summary>
        /// This search also walks inactive children, which Unity skips by default. When nothing
        /// matches, this stub adds a T to this object itself, where Unity returns null.
        /// </summary>
        public T GetComponentInChildren<T>() where T : Component, new()
        {
            T found = FindInTree<T>();
            return ReferenceEquals(found, null) ? AddComponent<T>() : found;
        }

        private T FindComponent<T>() where T : Component
        {
            foreach (Component component in components)
            {
                T match = component as T;
                if (!ReferenceEquals(match, null) && !match.destroyed)
                {
                    return match;
                }
            }
            return null;
        }

        private T FindInTree<T>() where T : Component
        {
            T found = FindComponent<T>();
            if (!ReferenceEquals(found, null))
            {
                return found;
            }
            foreach (GameObject child in children)
            {
                found = child.FindInTree<T>();
                if (!ReferenceEquals(found, null))
                {
                    return found;
                }
            }
            return null;
        }

        public void SendMessage(string methodName)
        {
            if (!Send(methodName, false, null))
            {
                Engine.Print("log SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, object value)
        {
            if (!Send(methodName, true, value))
            {
                Engine.Print("log SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessageUpwards(string methodName)
        {
            bool received = false;
            for (GameObject g = this; !ReferenceEquals(g, null); g = g.parentObject)
            {
                if (g.Send(methodName, false, null))
                {
                    received = true;
                }
            }
            if (!received)
            {
                Engine.Print("log SendMessage " + methodName + " has no receiver!");
            }
        }

        private bool Send(string methodName, bool hasValue, object value)
        {
            bool received = false;
            foreach (Component component in components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (ReferenceEquals(behaviour, null) || behaviour.destroyed)
                {
                    continue;
                }
                Type type = behaviour.GetType();
                MethodInfo method = Engine.FindMethod(type, methodName, hasValue ? 1 : 0);
                if (method == null)
                {
                    method = Engine.FindMethod(type, methodName, hasValue ? 0 : 1);
                }
                if (method == null)
                {
                    continue;
                }
                received = true;
                object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
                Engine.Call(method, behaviour, args);
            }
            return received;
        }
    }
}
