using System;
using System.Collections.Generic;
using UnityEngine;

namespace Telvano.TelvanoCore.Audio
{
    // The sound library: each clip with its bus and tags, loaded from Resources/TaggedSoundManager.
    public class TaggedSoundManager : ScriptableObject
    {
        [Serializable]
        public class TaggedSound
        {
            public SoundBus Bus;
            public AudioClip Clip;
            public List<string> Tags = new List<string>();
        }

        private static TaggedSoundManager m_instance;

        public static TaggedSoundManager Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = Resources.Load<TaggedSoundManager>("TaggedSoundManager");
                return m_instance;
            }
        }

        public List<TaggedSound> Sounds = new List<TaggedSound>();

        public AudioClip GetSoundByTag(SoundBus bus, string tag)
        {
            return GetRandomSoundByTags(bus, new[] { tag });
        }

        public AudioClip GetRandomSoundByTags(SoundBus bus, string[] tags, string[] filterTags = null)
        {
            List<TaggedSound> matches = Sounds.FindAll(s => s.Bus == bus
                && Array.TrueForAll(tags, t => s.Tags.Contains(t))
                && (filterTags == null || !Array.Exists(filterTags, t => s.Tags.Contains(t))));
            if (matches.Count == 0)
                return null;
            return matches[UnityEngine.Random.Range(0, matches.Count)].Clip;
        }
    }
}
