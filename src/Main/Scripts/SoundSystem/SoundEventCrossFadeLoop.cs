/*
 * Plays an endless random sequence from a clip list on one bus, crossfading between clips. The
 * coroutine fades the first clip in, then sleeps until FadeDuration before the current clip ends.
 * It then starts another clip on a second auxiliary source and ramps the two volumes in opposite
 * directions over FadeDuration. Finally it stops and unregisters the old source. It never ends by
 * itself; it stops only when its coroutine is stopped, as StopFadeOut does.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telvano.TelvanoCore.Audio
{
    public class SoundEventCrossFadeLoop : SoundEvent
    {

        public List<AudioClip> AudioClips;


        public SoundEventCrossFadeLoop(SoundBus bus,string eventId,List<AudioClip> clips, float duration, float volume, float delay, EasingType easing) : base(bus,eventId, duration, volume, delay, easing)
        {
            AudioClips = clips;


        }



        protected override IEnumerator PlayCoroutine()
        {
            AudioClip previousClip = null;
            AudioSource playingSource = Singleton<SoundSystem>.Instance.GetAuxAudioSourceBus(Bus);
            if (playingSource != null)
            {
                // The first clip starts silent and not looping; the sequence loops by swapping
                // sources, not through the AudioSource's own loop flag.
                PlayClip(playingSource,Singleton<SoundSystem>.Instance.GetRandomClip(AudioClips, previousClip), 0, false);

                float timeStartFade = Time.unscaledTime;

                float fadeDelta = 0;
                while (fadeDelta < 1)
                {
                    // Volume is set before fadeDelta advances, so each frame uses the previous
                    // frame's progress and the ramp stops short of full; the line after the loop
                    // snaps it to InitVolume times VolumeScalar.
                    playingSource.volume = RMath.EasedLerp(0, InitVolume, fadeDelta, Easing) * VolumeScalar;

                    fadeDelta = (Time.unscaledTime - timeStartFade) / FadeDuration;
                    yield return 1;

                }
                playingSource.volume = InitVolume * VolumeScalar;


                while (true)
                {

                    // Time left before the crossfade must begin; e.g. a 30 s clip at 2 s with
                    // FadeDuration 3 waits 25 s. A negative result, when less than the fade
                    // remains, is replaced by a one second wait.
                    float waitTime = playingSource.clip.length - playingSource.time - FadeDuration;
                    yield return new WaitForSecondsRealtime(waitTime < 0 ? 1 : waitTime);

                    //nueva fuente
                    AudioSource waitSource = Singleton<SoundSystem>.Instance.GetAuxAudioSourceBus(Bus);
                    if (waitSource != null)
                    {

                        // The clip now playing is passed as the second argument of GetRandomClip
                        // when choosing the next one.
                        AudioClip clip = Singleton<SoundSystem>.Instance.GetRandomClip(AudioClips, playingSource.clip);
                        PlayClip(waitSource,clip, 0, false);
                        previousClip = waitSource.clip;
                        timeStartFade = Time.unscaledTime;
                        fadeDelta = 0;
                        while (fadeDelta < 1)
                        {

                            playingSource.volume = RMath.EasedLerp(InitVolume, 0, fadeDelta, Easing)*VolumeScalar;
                            waitSource.volume = RMath.EasedLerp(0, InitVolume, fadeDelta, Easing) * VolumeScalar;

                            fadeDelta = (Time.unscaledTime - timeStartFade) / FadeDuration;
                            yield return 1;

                        }
                        waitSource.volume = InitVolume * VolumeScalar;
                        playingSource.volume = 0;
                        // Once the crossfade ends, the old source is silenced, stopped and dropped
                        // from the list, so later VolumeScalar changes touch only the new one.
                        Singleton<SoundSystem>.Instance.StopAudioSource(playingSource);
                        RemoveAudioSource(playingSource);
                        playingSource = waitSource;
                    }
                    else
                    {
                        // Without a free source the current clip keeps playing, and the next
                        // attempt comes after another wait.
                        Debugging.Debugger.Log("SOUND", "NO FREE AUDIOSOURCE FOR " + EventID);
                    }
                }


            }
        }
    }
}
