/*
 * Plays one non-looping clip at full InitVolume after an optional real-time Delay. It fades the
 * clip to silence over the last FadeDuration seconds, then stops the source and removes the event
 * through the helper.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telvano.TelvanoCore.Audio
{
    public class SoundEventFadeOutAtEnd : SoundEvent
    {
        public AudioClip AudioClip;
        
        public SoundEventFadeOutAtEnd(SoundBus bus, string eventId, AudioClip clip, float duration, float volume, float delay, EasingType easing) : base(bus,eventId, duration, volume, delay, easing)
        {
            AudioClip = clip;
        }

        protected override IEnumerator PlayCoroutine()
        {
            // A zero or negative delay skips the wait, so the clip starts in the same frame Play
            // is called.
            if (Delay > 0)
                yield return new WaitForSecondsRealtime(Delay);

            AudioSource playingSource = Singleton<SoundSystem>.Instance.GetAuxAudioSourceBus(Bus);
            if (playingSource != null)
            {
                PlayClip(playingSource, AudioClip, InitVolume, false);


                // Sleeps until the fade window; e.g. an 8 s clip with a 1.5 s fade waits 6.5 s.
                float waitTime = playingSource.clip.length - FadeDuration;
                yield return new WaitForSecondsRealtime(waitTime);
                float timeStartFade = Time.unscaledTime;

                float fadeDelta = 0;
                // The ramp stops early if the source has already stopped playing.
                while (fadeDelta < 1 &&playingSource.isPlaying)
                {
                    playingSource.volume = RMath.EasedLerp(InitVolume, 0, fadeDelta, Easing)*VolumeScalar;

                    fadeDelta = (Time.unscaledTime - timeStartFade) / FadeDuration;
                    yield return 1;

                }
                playingSource.volume = 0;
                
                Singleton<SoundSystem>.Instance.StopAudioSource(playingSource);
                Internal.SoundSystemHelper.Instance.RemoveEvent(EventID);

            }
            yield return 1;
        }
    }
}
