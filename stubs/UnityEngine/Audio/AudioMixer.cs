// Stand-in for UnityEngine.Audio mixers (Unity engine is not here): plain holders of exposed parameters, groups and snapshots; no sound is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerSnapshot> m_Snapshots = new Dictionary<string, AudioMixerSnapshot>();
        readonly Dictionary<string, AudioMixerGroup> m_Groups = new Dictionary<string, AudioMixerGroup>();

        public bool SetFloat(string name, float value)
        {
            m_Floats[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) { return m_Floats.TryGetValue(name, out value); }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (!m_Snapshots.TryGetValue(name, out AudioMixerSnapshot s))
                m_Snapshots[name] = s = new AudioMixerSnapshot { name = name, audioMixer = this };
            return s;
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            if (!m_Groups.TryGetValue(subPath, out AudioMixerGroup g))
                m_Groups[subPath] = g = new AudioMixerGroup { name = subPath };
            return new[] { g };
        }
    }

    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        public void TransitionTo(float timeToReach) { }
    }
}
