// Stand-in for the Unity engine (UnityEngine.dll): only the members this project calls.
using System;

namespace UnityEngine
{
    public static class Application
    {
        public static void Quit()
        {
            Engine.Print("quit");
            Engine.Quit = true;
        }

        public static void OpenURL(string url)
        {
            Engine.Print("url " + url);
        }
    }

    public static class Resources
    {
        // Missing art: a blank prefab (not in the scene) named after the last path segment.
        public static Object Load(string path)
        {
            return new GameObject(path.Substring(path.LastIndexOf('/') + 1), false);
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class AddComponentMenuAttribute : Attribute
    {
        public AddComponentMenuAttribute(string menuName)
        {
        }
    }
}
