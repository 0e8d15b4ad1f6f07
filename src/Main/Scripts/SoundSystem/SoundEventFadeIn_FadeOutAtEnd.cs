/*
 * Plays one non-looping clip after a real-time Delay, fading in over FadeDuration at the start and
 * out over FadeDuration at the end. It then stops the source and removes the event. Both ramps use
 * Easing and unscaled time, so the time scale does not stretch them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telvano.TelvanoCore.Audio
{
    public class SoundEventFadeIn_FadeOutAtEnd : SoundEvent
    {
        public AudioClip AudioClip;
       
        public SoundEventFadeIn_FadeOutAtEnd(SoundBus bus, string eventId, AudioClip clip, float duration, float volume, float delay, EasingType easing) : base(bus,eventId, duration, volume, delay, easing)
        {
            AudioClip = clip;
        }

        protected override IEnumerator PlayCoroutine()
        {
            yield return new WaitForSecondsRealtime(Delay);
            AudioSource playingSource = Singleton<SoundSystem>.Instance.GetAuxAudioSourceBus(Bus);
            if (playingSource != null)
            {
                PlayClip(playingSource, AudioClip, 0, false);
                float timeStartFade = Time.unscaledTime;

                float fadeDelta = 0;
                while (fadeDelta < 1 )
                {
                    playingSource.volume = RMath.EasedLerp(0, InitVolume, fadeDelta, Easing) * VolumeScalar;

                    fadeDelta = (Time.unscaledTime - timeStartFade) / FadeDuration;
                    yield return 1;

                }

                // The two fades take FadeDuration each, so the middle wait is the clip length
                // minus both; e.g. a 10 s clip with 2 s fades runs 2 + 6 + 2 s.
                float waitTime = playingSource.clip.length - 2 * FadeDuration;
                yield return new WaitForSecondsRealtime(waitTime);
                timeStartFade = Time.unscaledTime;

                fadeDelta = 0;
                while (fadeDelta < 1)
                {
                    // The fade-out starts from InitVolume times VolumeScalar, the level the
                    // fade-in ramp approached.
                    playingSource.volume = RMath.EasedLerp(InitVolume, 0, fadeDelta, Easing)*VolumeScalar;

                    fadeDelta = (Time.unscaledTime - timeStartFade) / FadeDuration;
                    yield return 1;

                }
                // The last ramp frame still used progress below 1, so the volume is forced to 0
                // before the source is stopped.
                playingSource.volume = 0;
                Singleton<SoundSystem>.Instance.StopAudioSource(playingSource);
                Internal.SoundSystemHelper.Instance.RemoveEvent(EventID);

            }
            yield return 1;
        }

    }
}
