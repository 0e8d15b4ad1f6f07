/*
 * Base for a playing sound: it holds the bus, id, fade settings and the AudioSources a subclass
 * has started. It runs the subclass's PlayCoroutine on the SoundSystem singleton, because this
 * plain class is not a MonoBehaviour and cannot host coroutines itself. Subclasses start clips
 * through PlayClip, which registers each source so that VolumeScalar changes and StopFadeOut reach
 * it. StopFadeOut cancels the play coroutine and fades every registered source. After the fade
 * time it asks the helper to remove the event by its EventID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telvano.TelvanoCore.Audio
{
    public abstract class SoundEvent
    {
        public SoundBus Bus;
        public string EventID;
        public Coroutine EventCoroutine;
        /// <summary>
        /// Handles of the fade-out coroutines started by StopFadeOut; null until then, and set back
        /// to null once the event is removed.
        /// </summary>
        public List<Coroutine> StopCoroutine;
        public float FadeDuration;
        public float Delay;
        public float InitVolume;
        public EasingType Easing;

        private float volumeScalar = 1;
        /// <summary>
        /// Setting it rewrites every registered source to InitVolume times the scalar, so it
        /// overrides whatever volume a running fade had reached; e.g. InitVolume 0.8 and scalar 0.5
        /// give 0.4.
        /// </summary>
        public float VolumeScalar
        {
            get
            {
                return volumeScalar;
            }
            set
            {

                volumeScalar = value;

                foreach (var source in CurrentAudioSources)
                {
                    source.volume = InitVolume * volumeScalar;
                }


            }
        }

        public List<AudioSource> CurrentAudioSources = new List<AudioSource>();

        public SoundEvent(SoundBus bus, string eventId, float duration, float volume, float delay, EasingType easing)
        {
            Bus = bus;
            EventID = eventId;
            FadeDuration = duration;
            Delay = delay;
            InitVolume = volume;
            Easing = easing;



        }
        protected abstract IEnumerator PlayCoroutine();
        public void AddAudioSource(AudioSource audioSource)
        {
            CurrentAudioSources.Add(audioSource);
        }

        public void RemoveAudioSource(AudioSource audioSource)
        {
            CurrentAudioSources.Remove(audioSource);
        }

        public void StopFadeOut(float fadeDuration = 1)
        {
            Debugging.Debugger.Log("SOUND", EventID + " StopFadeOut event.");
            if (EventCoroutine != null)
            {
                // Stopping the play coroutine first keeps its fade loops from writing volumes over
                // the fade-out.
                Singleton<SoundSystem>.Instance.StopCoroutine(EventCoroutine);
            }
            StopCoroutine = new List<Coroutine>();
            foreach (var source in CurrentAudioSources)
            {
                var coroutine = Internal.SoundSystemHelper.Instance.FadeAudioSource(source, fadeDuration, 0, 0, EasingType.SinIn);
                StopCoroutine.Add(coroutine);
            }
            // Removal waits in real time for the same duration passed to the fades, and its handle
            // is kept with theirs.
            StopCoroutine.Add(Singleton<SoundSystem>.Instance.StartCoroutine(DestroyAfterTime(fadeDuration)));
        }
        IEnumerator DestroyAfterTime(float time)
        {
            yield return new WaitForSecondsRealtime(time);
            StopCoroutine = null;
            Internal.SoundSystemHelper.Instance.RemoveEvent(EventID);

        }
        public void Play()
        {
            EventCoroutine = Singleton<SoundSystem>.Instance.StartCoroutine(PlayCoroutine());
        }

        protected void PlayClip(AudioSource source, AudioClip clip, float volume,bool loop)
        {
            source.clip = clip;
            // The caller's volume is scaled here, so subclasses pass unscaled volumes; the fading
            // subclasses pass 0 and ramp up afterwards.
            source.volume = volume * VolumeScalar;
            source.loop = loop;
            source.Play();
            AddAudioSource(source);
            Singleton<SoundSystem>.Instance.AddToPlayingMap(clip,source);
        }
    }
}
