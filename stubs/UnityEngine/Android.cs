// Stand-in for the Android side of the app (UnityPlayer activity, sign-in, billing): a plain stand-in.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal AndroidJavaObject()
        {
        }

        /// <summary>
        /// Reads no Java static field, unlike Unity: the name "currentActivity" gives a new empty
        /// object when T accepts it, and any other name gives default(T).
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            object activity = new AndroidJavaObject();
            if (fieldName == "currentActivity" && activity is T)
            {
                return (T)activity;
            }
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "ndExit":
                    Engine.Print("android ndExit");
                    Application.Quit();
                    break;
                case "StartActivity0":
                    // Platform sign-in: answers with the uid from SIGNIN_UID.
                    Engine.Print("android StartActivity0");
                    string uid = Environment.GetEnvironmentVariable("SIGNIN_UID") ?? "";
                    GameObject.Find("scene_login").SendMessage("Java_Get", uid);
                    break;
                case "kuozhan":
                    Engine.Print("android kuozhan " + string.Join(",", args ?? new object[0]));
                    break;
                case "InitializeApp":
                case "pay":
                    // Billing: always answers unpaid.
                    Engine.Print("billing " + methodName + ": unpaid");
                    if (methodName == "pay")
                    {
                        string first = args != null && args.Length > 0 && args[0] != null ? args[0].ToString() : "";
                        GameObject.Find("scene_award").SendMessage("OnFail", first);
                    }
                    break;
                default:
                    Engine.Print("android " + methodName);
                    break;
            }
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// The class name is ignored, unlike Unity, which loads that Java class.
        /// </summary>
        public AndroidJavaClass(string className)
        {
        }
    }
}
