// Stand-in for UnityEngine.AudioClip, AudioSource and AudioListener (Unity engine is not here): plain holders of clip, volume and playing state; no sound is made.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

        public void Play()
        {
            time = 0f;
            isPlaying = true;
        }

        public void PlayDelayed(float delay) { Play(); }

        public void Stop()
        {
            time = 0f;
            isPlaying = false;
        }
    }

    public class AudioListener : Behaviour
    {
    }
}
