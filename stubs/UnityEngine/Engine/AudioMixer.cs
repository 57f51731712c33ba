// Stand-in for Unity's UnityEngine.Audio.AudioMixer, AudioMixerGroup and AudioMixerSnapshot (plain engine replacement; no Unity code).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode { Normal, UnscaledTime }

    /// <summary>
    /// A mixer asset (no sound): exposed parameters kept by name (SetFloat stores, GetFloat answers what was set,
    /// ClearFloat forgets) and its groups. A new mixer has a "Master" group; the host adds more with AddGroup.
    /// </summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        [SerializeField] private List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();

        public AudioMixer() { }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public AudioMixerUpdateMode updateMode { get; set; }

        public bool SetFloat(string name, float value)
        {
            if (name == null) return false;
            m_Values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => m_Values.TryGetValue(name ?? "", out value);

        public bool ClearFloat(string name) => name != null && m_Values.Remove(name);

        /// <summary>Host: adds a group of that name (path segments joined by '/').</summary>
        public AudioMixerGroup AddGroup(string name)
        {
            var group = new AudioMixerGroup(this) { name = name };
            m_Groups.Add(group);
            return group;
        }

        private void EnsureMaster()
        {
            if (m_Groups.Count == 0) AddGroup("Master");
        }

        /// <summary>The groups whose name contains subPath (case-insensitive); every group for null or "".</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            EnsureMaster();
            if (string.IsNullOrEmpty(subPath)) return m_Groups.ToArray();
            return m_Groups.Where(g => g != null && g.name != null && g.name.ToLowerInvariant().Contains(subPath.ToLowerInvariant())).ToArray();
        }

        public AudioMixerSnapshot FindSnapshot(string name) => new AudioMixerSnapshot(this) { name = name };

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) { }
    }

    /// <summary>A group of a mixer. A group always belongs to a mixer: one is made for a group that has none.</summary>
    public class AudioMixerGroup : Object
    {
        [SerializeField] private AudioMixer m_AudioMixer;

        public AudioMixerGroup() { }

        public AudioMixerGroup(AudioMixer mixer)
        {
            m_AudioMixer = mixer;
        }

        public AudioMixer audioMixer
        {
            get
            {
                if (m_AudioMixer == null) m_AudioMixer = new AudioMixer { name = "Mixer" };
                return m_AudioMixer;
            }
        }
    }

    public class AudioMixerSnapshot : Object
    {
        private readonly AudioMixer m_Mixer;

        internal AudioMixerSnapshot(AudioMixer mixer)
        {
            m_Mixer = mixer;
        }

        public AudioMixer audioMixer => m_Mixer;

        public void TransitionTo(float timeToReach) { }
    }
}
