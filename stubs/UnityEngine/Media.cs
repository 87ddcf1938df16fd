// Stand-in for the Unity engine: Animator parameters, AudioSource and AudioClip (nothing is animated or heard).
using System.Collections.Generic;

namespace UnityEngine
{
    // Parameters are only stored, so they can be set and read back.
    public class Animator : Behaviour
    {
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, int> integers = new Dictionary<string, int>();
        private Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public void SetInteger(string name, int value)
        {
            integers[name] = value;
        }

        public int GetInteger(string name)
        {
            return integers.TryGetValue(name, out int value) ? value : 0;
        }

        public void SetBool(string name, bool value)
        {
            bools[name] = value;
        }

        internal override void CopyStateFrom(Component original)
        {
            base.CopyStateFrom(original);
            Animator source = (Animator)original;
            floats = new Dictionary<string, float>(source.floats);
            integers = new Dictionary<string, int>(source.integers);
            bools = new Dictionary<string, bool>(source.bools);
        }
    }

    public class AudioSource : Behaviour
    {
        private static readonly object gate = new object();
        private static readonly List<string> played = new List<string>();

        private bool playing;
        private double startedAt;

        public AudioClip clip { get; set; }

        // Playing lasts clip.length seconds of the frames' clock, or until Stop.
        public bool isPlaying
        {
            get { return playing && !ReferenceEquals(clip, null) && Time.clock - startedAt < clip.length; }
        }

        // Each play is recorded as "object name: clip name" for Host.TakePlayed; without a clip nothing plays.
        public void Play()
        {
            if (ReferenceEquals(clip, null))
            {
                playing = false;
                return;
            }
            playing = true;
            startedAt = Time.clock;
            lock (gate)
            {
                played.Add(gameObject.name + ": " + clip.name);
            }
        }

        public void Stop()
        {
            playing = false;
        }

        internal static List<string> TakePlayed()
        {
            lock (gate)
            {
                List<string> taken = new List<string>(played);
                played.Clear();
                return taken;
            }
        }

        internal override void CopyStateFrom(Component original)
        {
            base.CopyStateFrom(original);
            clip = ((AudioSource)original).clip;
        }
    }

    public sealed class AudioClip : Object
    {
        // Unity loads clips from assets; the host makes them by name and length.
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }
}
