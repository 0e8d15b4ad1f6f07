/*
 * Plays an intro clip once, then a looping clip, on auxiliary sources taken from the event's bus.
 * The second source is requested only after the intro's length has elapsed, and the intro source
 * is then released.
 */
using System.Collections;
using UnityEngine;

namespace Telvano.TelvanoCore.Audio
{
    public class SoundEventIntroLoop : SoundEvent
    {
        public AudioClip IntroClip;
        public AudioClip LoopClip;
        float VolumenLoop = 1;
        public SoundEventIntroLoop(SoundBus bus, string eventId, AudioClip introClip, AudioClip loopClip, float duration, float volume, float volume2, float delay, EasingType easing) : base(bus, eventId, duration, volume, delay, easing)
        {
            IntroClip = introClip;
            LoopClip = loopClip;
        }

        protected override IEnumerator PlayCoroutine()
        {
            AudioSource PlayingSource = Singleton<SoundSystem>.Instance.GetAuxAudioSourceBus(Bus);

            if(PlayingSource != null)
            {
                PlayClip(PlayingSource, IntroClip, InitVolume, false);
                // WaitForSecondsRealtime ignores Time.timeScale, so the loop begins when the intro
                // ends even if the game is paused or slowed.
                float WaitTime = PlayingSource.clip.length;
                yield return new WaitForSecondsRealtime(WaitTime);
                AudioSource Source = Singleton<SoundSystem>.Instance.GetAuxAudioSourceBus(Bus);
                if (Source != null)
                {
                    PlayClip(Source, LoopClip, VolumenLoop, true);
                    yield return new WaitForSecondsRealtime(0.33f);
                }

                // A different source means the intro one is detached and stopped; the same source
                // now plays the loop, so only the intro clip is dropped.
                if(PlayingSource != Source)
                {
                    RemoveAudioSource(PlayingSource);
                    Singleton<SoundSystem>.Instance.StopAudioSource(PlayingSource);
                }
                else
                {
                    Singleton<SoundSystem>.Instance.RemoveClip(IntroClip);
                }
            }

            yield return 1;
        }
    }
}
