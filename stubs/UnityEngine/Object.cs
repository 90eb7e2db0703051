// Stand-in for the Unity engine (UnityEngine.dll): only the members this project calls.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Object, Component and Transform; the destroyed flag makes an object equal
    /// null and test false, as Unity's do.
    /// </summary>
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>
        /// Copies only a live GameObject, as a new empty one named with (Clone); Unity also copies
        /// its components and children and accepts components.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject;
            if (ReferenceEquals(source, null) || source.destroyed)
            {
                throw new ArgumentException("Instantiate: the original must be a live GameObject.");
            }
            return new GameObject(source.name + "(Clone)");
        }

        /// <summary>
        /// Destroys at once, where Unity waits until the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            GameObject gameObject = obj as GameObject;
            Component component = obj as Component;
            if (!ReferenceEquals(gameObject, null))
            {
                gameObject.DestroyTree();
            }
            else if (!ReferenceEquals(component, null))
            {
                component.Detach();
            }
            else
            {
                obj.destroyed = true;
            }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        public override bool Equals(object other)
        {
            if (ReferenceEquals(other, null))
            {
                return destroyed;
            }
            Object otherObject = other as Object;
            return !ReferenceEquals(otherObject, null) && this == otherObject;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }
    }

    public class Component : Object
    {
        private GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        internal string Path
        {
            get { return owner.Path; }
        }

        internal void Attach(GameObject gameObject)
        {
            owner = gameObject;
            gameObject.components.Add(this);
        }

        internal void Detach()
        {
            destroyed = true;
            owner.components.Remove(this);
        }

        public T GetComponent<T>() where T : Component, new()
        {
            return owner.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() where T : Component, new()
        {
            return owner.GetComponentInChildren<T>();
        }

        public void SendMessage(string methodName)
        {
            owner.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            owner.SendMessage(methodName, value);
        }

        public void SendMessageUpwards(string methodName)
        {
            owner.SendMessageUpwards(methodName);
        }
    }

    public class Transform : Component
    {
        private Vector3 position;
        private Vector3 scale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get
            {
                GameObject parentObject = gameObject.parentObject;
                return ReferenceEquals(parentObject, null) ? null : parentObject.transform;
            }
            set
            {
                gameObject.SetParent(ReferenceEquals(value, null) ? null : value.gameObject);
            }
        }

        public Vector3 localPosition
        {
            get { return position; }
            set
            {
                if (!position.Equals(value))
                {
                    // Each change of position is printed here, which Unity does not do.
                    Engine.Print("move " + Path + " " + value);
                }
                position = value;
            }
        }

        public Vector3 localScale
        {
            get { return scale; }
            set { scale = value; }
        }

        public Transform root
        {
            get { return gameObject.Root.transform; }
        }
    }
}
