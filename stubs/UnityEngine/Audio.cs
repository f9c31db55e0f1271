// Stand-in for the Unity engine's audio source: nothing is heard; a played clip is written to Engine.Log as "Audio <clip name>".
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float spatialBlend { get; set; }

        static void Played(AudioClip c)
        {
            if (c != null)
                Engine.WriteLog("Audio " + c.name);
        }

        public void Play() { Played(clip); }
        public void PlayDelayed(float delay) { Played(clip); }
        public void PlayOneShot(AudioClip clip) { Played(clip); }
    }
}
