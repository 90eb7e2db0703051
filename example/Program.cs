// The start: the host's part that Unity and the scene would do. It makes the scene's root
// objects with the screen each carries, runs the player loop, and reads a player's actions from
// standard input, one a line (see README.md).
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Scene stands in for the scene: it creates each root object under the name by which the
    /// commands in Do find it.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Two roots carry the same login screen, and scene_notice carries no screen at all. Panel
        /// gets an AudioSource and becomes the parent of the single-game board.
        /// </summary>
        public static void Build()
        {
            new GameObject("UIManager").AddComponent<UIManager>();
            GameObject panel = new GameObject("Panel");
            panel.AddComponent<AudioSource>();
            new GameObject("scene_login").AddComponent<UILogin>();
            new GameObject("scene_reg").AddComponent<UILogin>();
            new GameObject("scene_notice");
            new GameObject("scene_server").AddComponent<UIServer>();
            new GameObject("scene_rank").AddComponent<UIRank>();
            new GameObject("scene_shop").AddComponent<UIShop>();
            new GameObject("scene_help").AddComponent<UIHelp>();
            new GameObject("scene_award").AddComponent<UIAward>();
            new GameObject("scene_person").AddComponent<UIPerson>();
            new GameObject("scene_netgame").AddComponent<UINetgame>();
            // The board pans by moving its parent.
            GameObject single = new GameObject("scene_singlegame");
            single.transform.parent = panel.transform;
            // The board starts hidden until something shows it.
            single.SetActive(false);
            single.AddComponent<UISinglegame>();
            new GameObject("scene_msgbox_ok").AddComponent<UIMsgBox>();
            new GameObject("scene_msgbox_confirm").AddComponent<UIConfirmBox>();
            new GameObject("scene_loading").AddComponent<UILoading>();
        }

        /// <summary>
        /// Carries out one action of the player; returns how many milliseconds to wait before
        /// the next.
        /// </summary>
        public static int Do(string line)
        {
            // The line splits into at most four words, and the fourth keeps the rest of the line,
            // spaces included. For example, "type box hello big world" gives type, box, hello and
            // "big world".
            string[] word = line.Trim().Split(new char[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
            if (word.Length == 0)
                return 0;
            // A line with too few words or a bad number throws here. Main catches the exception
            // and logs it, so the script goes on.
            switch (word[0])
            {
                case "send":
                    // An argument that names an object passes that object, as a button passes itself.
                    if (word.Length < 4)
                        GameObject.Find(word[1]).SendMessage(word[2]);
                    else
                        GameObject.Find(word[1]).SendMessage(word[2], word[3].Contains("/") ? (object)GameObject.Find(word[3]) : word[3]);
                    return 0;
                case "key":
                    // The key name must match a KeyCode member exactly, or Enum.Parse throws.
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), word[1]));
                    return 0;
                case "type":
                    // The text goes to the first UILabel on the object or its children. Words 2
                    // onward are joined back with single spaces.
                    GameObject.Find(word[1]).GetComponentInChildren<UILabel>().text = string.Join(" ", word, 2, word.Length - 2);
                    return 0;
                case "toggle":
                    UIToggle toggle = GameObject.Find(word[1]).GetComponent<UIToggle>();
                    toggle.value = !toggle.value;
                    return 0;
                case "show":
                case "hide":
                    GameObject.Find(word[1]).SetActive(word[0] == "show");
                    return 0;
                case "mouse":
                    // "mouse up" releases the button where the pointer already is. "mouse x y"
                    // moves the pointer there with the button held.
                    if (word[1] == "up")
                        Input.SetMouse(Input.mousePosition.x, Input.mousePosition.y, false);
                    else
                        Input.SetMouse(float.Parse(word[1], CultureInfo.InvariantCulture), float.Parse(word[2], CultureInfo.InvariantCulture), true);
                    return 0;
                case "wait":
                    // Seconds become milliseconds, so "wait 1.5" gives 1500, and Main takes no new
                    // line until that time has passed.
                    return (int)(double.Parse(word[1], CultureInfo.InvariantCulture) * 1000);
                case "quit":
                    Application.Quit();
                    return 0;
            }
            // A line with an unknown command is echoed with "? " and does nothing else.
            Console.WriteLine("? " + line);
            return 0;
        }
    }

    public static class Program
    {
        public static void Main()
        {
            // The queue is the only thing the reader thread and the main loop share.
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lines.Enqueue(line);
                // The end of input becomes a last "quit" line, so the session closes once the
                // script is done.
                lines.Enqueue("quit");
            });
            // The thread is a background thread, so a ReadLine that is still blocked cannot keep
            // the process alive.
            reader.IsBackground = true;
            reader.Start();

            Scene.Build();
            int nextTick = Environment.TickCount;
            while (!Engine.Quit)
            {
                string line;
                // Comparing the difference against zero, rather than the two tick counts, stays
                // correct when TickCount wraps past int.MaxValue.
                if (Environment.TickCount - nextTick >= 0 && lines.TryDequeue(out line))
                {
                    Console.WriteLine("> " + line);
                    try
                    {
                        // If Do throws, nextTick keeps its old value and the next line is not
                        // delayed.
                        nextTick = Environment.TickCount + Scene.Do(line);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("log " + e.GetType().Name + ": " + e.Message);
                    }
                }
                // A frame runs on every pass, even when no line is read, so waits still let the
                // game advance.
                Engine.Frame();
                Thread.Sleep(20);
            }
        }
    }
}
