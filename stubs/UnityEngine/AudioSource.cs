// Stands in for UnityEngine.AudioSource: settings and play state, no sound.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool mute;

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
    }
}
