using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Telvano.TelvanoCore.Audio.Internal
{
    // Keeps the running sound events by id and runs the volume fades of the sound system, one at a time per source.
    public class SoundSystemHelper : Singleton<SoundSystemHelper>
    {
        private readonly Dictionary<string, SoundEvent> m_events = new Dictionary<string, SoundEvent>();
        private readonly Dictionary<AudioSource, Coroutine> m_fades = new Dictionary<AudioSource, Coroutine>();

        private void Awake()
        {
            m_instance = this;
        }

        internal void AddEvent(SoundEvent soundEvent)
        {
            m_events[soundEvent.EventID] = soundEvent;
        }

        internal SoundEvent GetEvent(string eventId)
        {
            m_events.TryGetValue(eventId, out SoundEvent soundEvent);
            return soundEvent;
        }

        public void RemoveEvent(string eventId)
        {
            m_events.Remove(eventId);
        }

        public Coroutine FadeAudioSource(AudioSource source, float duration, float delay, float targetVolume, EasingType easing)
        {
            if (m_fades.TryGetValue(source, out Coroutine running))
                StopCoroutine(running);
            return m_fades[source] = StartCoroutine(Fade(source, duration, delay, targetVolume, easing));
        }

        private IEnumerator Fade(AudioSource source, float duration, float delay, float targetVolume, EasingType easing)
        {
            if (delay > 0f)
                yield return new WaitForSecondsRealtime(delay);
            float fromVolume = source.volume;
            float start = Time.unscaledTime;
            float t = 0f;
            while (t < 1f)
            {
                source.volume = RMath.EasedLerp(fromVolume, targetVolume, t, easing);
                yield return null;
                t = duration > 0f ? (Time.unscaledTime - start) / duration : 1f;
            }
            source.volume = targetVolume;
            m_fades.Remove(source);
            if (targetVolume <= 0f)
                SoundSystem.Instance.StopAudioSource(source);
        }
    }
}
