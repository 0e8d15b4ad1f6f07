/*
 * Plays one clip on an auxiliary source of the bus after Delay seconds of real time, ramping its
 * volume from silence to InitVolume over FadeDuration. A non-looping clip is stopped and its event
 * removed when the clip should be over. A looping clip keeps playing after the coroutine ends, so
 * only StopFadeOut removes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telvano.TelvanoCore.Audio
{
    public class SoundEventFadeIn : SoundEvent
    {
        public AudioClip AudioClip;
        public bool Loop;
        public SoundEventFadeIn(SoundBus bus, string eventId, AudioClip clip, bool loop, float duration, float volume, float delay, EasingType easing) : base(bus,eventId, duration, volume, delay, easing)
        {
            Loop = loop;
            AudioClip = clip;
        }

        protected override IEnumerator PlayCoroutine()
        {
            yield return new WaitForSecondsRealtime(Delay);
            AudioSource playingSource = Singleton<SoundSystem>.Instance.GetAuxAudioSourceBus(Bus);
            if (playingSource != null)
            {
                PlayClip(playingSource,AudioClip, 0, Loop);
                float timeStartFade = Time.unscaledTime;

                float fadeDelta = 0;
                // The ramp also ends early if the source stops playing.
                while (fadeDelta < 1 && playingSource.isPlaying)
                {
                    playingSource.volume = RMath.EasedLerp(0, InitVolume, fadeDelta, Easing) * VolumeScalar;

                    fadeDelta = (Time.unscaledTime - timeStartFade) / FadeDuration;
                    yield return 1;

                }
                if (!Loop)
                {
                    // The fade-in already took FadeDuration of the clip, so this waits for the
                    // rest; e.g. a 10 s clip with a 2 s fade waits 8 s.
                    float waitTime = playingSource.clip.length - FadeDuration;
                    yield return new WaitForSecondsRealtime(waitTime);
                    
                    Singleton<SoundSystem>.Instance.StopAudioSource(playingSource);
                    Internal.SoundSystemHelper.Instance.RemoveEvent(EventID);
                }
            }
            else
            {
                // With no free source the coroutine yields once and ends without removing the
                // event.
                yield return 1;
            }

        }
    }
}
