using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Example;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// Runs the example's scene in the test's process: a new scene for each test (the game
    /// engine object lives on, as it does in the game), the player's actions and the loop.
    /// </summary>
    static class Play
    {
        public static StringWriter Output;

        /// <summary>
        /// Runs with each frame: a second player's loop.
        /// </summary>
        public static Action Pump;

        public static void NewScene(Action before = null)
        {
            // A new player for each test, so that nothing one test left queued reaches the next.
            GameObject engine = Logic.GameEngine.Instance.gameObject;
            Logic.GameEngine.Instance.CloseFromServer();
            typeof(Logic.GameEngine).GetField("_user", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(Logic.GameEngine.Instance, new Shared.User(Logic.GameLogic.KIND_ID, Logic.GameLogic.GAME_PLAYER));
            foreach (GameObject root in Engine.Roots.ToArray())
            {
                if (root != engine)
                    UnityEngine.Object.Destroy(root);
            }
            PlayerPrefs.DeleteAll();
            UILogin._State = ProcessType.NULL;
            Pump = null;
            Output = new StringWriter();
            Engine.Output = Output;
            Engine.LastError = null;
            if (before != null)
                before();
            Scene.Build();
            Frames(2);
        }

        public static void Do(params string[] lines)
        {
            foreach (string line in lines)
            {
                Thread.Sleep(Scene.Do(line));
                Frames(1);
            }
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Engine.Frame();
                if (Pump != null)
                    Pump();
            }
        }

        /// <summary>
        /// Runs the loop until done holds; false after the time is up.
        /// </summary>
        public static bool Until(Func<bool> done, int ms = 8000)
        {
            int end = Environment.TickCount + ms;
            while (!done())
            {
                if (Environment.TickCount - end > 0)
                    return false;
                Frames(1);
                Thread.Sleep(10);
            }
            return true;
        }

        public static bool Shown(string path)
        {
            return GameObject.Find(path).activeInHierarchy;
        }

        public static string Label(string path)
        {
            return GameObject.Find(path).GetComponentInChildren<UILabel>().text;
        }

        public static T Field<T>(object screen, string name)
        {
            Type type = screen as Type ?? screen.GetType();
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).GetValue(screen is Type ? null : screen);
        }
    }
}
