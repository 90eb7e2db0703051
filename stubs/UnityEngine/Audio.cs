// Stand-in for the Unity engine (UnityEngine.dll): only the members this project calls.
namespace UnityEngine
{
    public class AudioSource : Component
    {
        private float volumeValue = 1f;
        private bool playing;

        public float volume
        {
            get { return volumeValue; }
            set { volumeValue = value; }
        }

        public bool isPlaying
        {
            get { return playing; }
        }

        /// <summary>
        /// isPlaying stays true until Pause or Stop, while Unity also clears it when a clip ends.
        /// </summary>
        public void Play()
        {
            playing = true;
            Engine.Print("sound " + Path + " play");
        }

        public void Pause()
        {
            playing = false;
            Engine.Print("sound " + Path + " pause");
        }

        public void Stop()
        {
            playing = false;
            Engine.Print("sound " + Path + " stop");
        }
    }

    public class AudioClip : Object
    {
    }
}
