// Stand-in for the Unity engine (UnityEngine.dll): only the members this project calls.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Print("log " + message);
        }
    }
}
