using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Telvano.TelvanoCore.Audio
{
    // Each bus is a child object named after it: its first AudioSource is the main one, the rest are free for sound events.
    // Each bus's sources play through the mixer's group of the same name, whose exposed parameter "<Bus>Volume" takes the settings' volume in decibels.
    public class SoundSystem : Singleton<SoundSystem>
    {
        public AudioMixer Mixer;
        public int SourcesPerBus = 8;

        private readonly Dictionary<SoundBus, List<AudioSource>> m_sources = new Dictionary<SoundBus, List<AudioSource>>();
        private readonly Dictionary<AudioClip, AudioSource> m_playing = new Dictionary<AudioClip, AudioSource>();

        private void Awake()
        {
            m_instance = this;
            foreach (SoundBus bus in Enum.GetValues(typeof(SoundBus)))
            {
                GameObject holder = new GameObject(bus.ToString());
                holder.transform.SetParent(transform);
                AudioMixerGroup group = Mixer.FindMatchingGroups(bus.ToString())[0];
                List<AudioSource> sources = new List<AudioSource>();
                for (int i = 0; i < SourcesPerBus; i++)
                {
                    AudioSource source = holder.AddComponent<AudioSource>();
                    source.outputAudioMixerGroup = group;
                    sources.Add(source);
                }
                m_sources[bus] = sources;
            }
            gameObject.AddComponent<Internal.SoundSystemHelper>();
        }

        public void PlaySound(SoundBus bus, AudioClip clip, bool loop = false, float volume = 1f, float delay = 0f)
        {
            if (clip == null)
                return;
            AudioSource source = m_sources[bus][0];
            source.clip = clip;
            source.volume = volume;
            source.loop = loop;
            if (delay > 0f)
                source.PlayDelayed(delay);
            else
                source.Play();
            AddToPlayingMap(clip, source);
        }

        public void StopMainAudioSource(SoundBus bus)
        {
            StopAudioSource(m_sources[bus][0]);
        }

        public AudioSource GetAuxAudioSourceBus(SoundBus bus)
        {
            List<AudioSource> sources = m_sources[bus];
            for (int i = 1; i < sources.Count; i++)
            {
                if (!sources[i].isPlaying)
                    return sources[i];
            }
            return null;
        }

        public void StopAudioSource(AudioSource source)
        {
            source.Stop();
            foreach (KeyValuePair<AudioClip, AudioSource> entry in new List<KeyValuePair<AudioClip, AudioSource>>(m_playing))
            {
                if (entry.Value == source)
                    m_playing.Remove(entry.Key);
            }
        }

        public void AddToPlayingMap(AudioClip clip, AudioSource source)
        {
            m_playing[clip] = source;
        }

        public void RemoveClip(AudioClip clip)
        {
            m_playing.Remove(clip);
        }

        public AudioClip GetRandomClip(List<AudioClip> clips, AudioClip previousClip)
        {
            List<AudioClip> candidates = clips.FindAll(c => c != previousClip);
            if (candidates.Count == 0)
                candidates = clips;
            return candidates[UnityEngine.Random.Range(0, candidates.Count)];
        }

        public void SoundEvent_FadeIn(SoundBus bus, string eventId, AudioClip clip, bool loop, float duration, float volume)
        {
            StartEvent(new SoundEventFadeIn(bus, eventId, clip, loop, duration, volume, 0f, EasingType.SinOut));
        }

        public void SoundEvent_IntroLoop(SoundBus bus, string eventId, AudioClip introClip, AudioClip loopClip, float targetVolume, float volume)
        {
            StartEvent(new SoundEventIntroLoop(bus, eventId, introClip, loopClip, 0f, targetVolume, volume, 0f, EasingType.Linear));
        }

        private void StartEvent(SoundEvent soundEvent)
        {
            Internal.SoundSystemHelper.Instance.AddEvent(soundEvent);
            soundEvent.Play();
        }

        public void StopEventFadeOut(string eventId, float duration)
        {
            SoundEvent soundEvent = Internal.SoundSystemHelper.Instance.GetEvent(eventId);
            if (soundEvent != null)
                soundEvent.StopFadeOut(duration);
        }

        public AudioMixerSnapshot GetSnapshot(string snapshotName)
        {
            return Mixer.FindSnapshot(snapshotName);
        }

        public void PlaySnapshot(AudioMixerSnapshot snapshot, float transitionTime)
        {
            snapshot.TransitionTo(transitionTime);
        }

        public void SetSoundVolume(float volume)
        {
            Mixer.SetFloat(SoundBus.Sfx + "Volume", ToDecibels(volume));
            Mixer.SetFloat(SoundBus.Voice + "Volume", ToDecibels(volume));
        }

        public void SetMusicVolume(float volume)
        {
            Mixer.SetFloat(SoundBus.Music + "Volume", ToDecibels(volume));
        }

        private static float ToDecibels(float volume)
        {
            return volume <= 0.0001f ? -80f : 20f * (float)Math.Log10(volume);
        }
    }
}
