// Stand-in for UnityEngine's AudioSource, AudioClip and AudioListener: plain data, no sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;

        public void Play()
        {
        }

        public void Pause()
        {
        }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }
}
