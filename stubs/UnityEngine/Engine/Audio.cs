// Stand-in for Unity's UnityEngine.AudioClip and AudioSource (plain engine replacement; no Unity code).
using System;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public enum AudioClipLoadType { DecompressOnLoad, CompressedInMemory, Streaming }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public enum AudioVelocityUpdateMode { Auto, Fixed, Dynamic }

    /// <summary>
    /// A sound asset without samples: name, sample count, channels and frequency; length = samples / frequency.
    /// A clip made with `new AudioClip()` (or as a placeholder) lasts one second; the host makes a clip of a given
    /// length with AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false).
    /// </summary>
    public sealed class AudioClip : Object
    {
        [SerializeField] private int m_Samples = 44100;
        [SerializeField] private int m_Channels = 1;
        [SerializeField] private int m_Frequency = 44100;
        [SerializeField] private AudioClipLoadType m_LoadType;
        [SerializeField] private bool m_PreloadAudioData = true;
        [SerializeField] private bool m_LoadInBackground;
        private AudioDataLoadState m_LoadState = AudioDataLoadState.Loaded;

        private AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (channels <= 0) throw new ArgumentException("Number of channels in the clip must be greater than zero.");
            if (frequency <= 0) throw new ArgumentException("Frequency in the clip must be greater than zero.");
            return new AudioClip
            {
                name = name,
                m_Samples = Math.Max(0, lengthSamples),
                m_Channels = channels,
                m_Frequency = frequency,
                m_LoadType = stream ? AudioClipLoadType.Streaming : AudioClipLoadType.DecompressOnLoad
            };
        }

        /// <summary>Length in seconds.</summary>
        public float length => m_Frequency > 0 ? m_Samples / (float)m_Frequency : 0f;

        public int samples => m_Samples;

        public int channels => m_Channels;

        public int frequency => m_Frequency;

        public AudioClipLoadType loadType => m_LoadType;

        public bool preloadAudioData => m_PreloadAudioData;

        public bool loadInBackground => m_LoadInBackground;

        /// <summary>
        /// Always false here; Unity reports whether the clip was imported as ambisonic.
        /// </summary>
        public bool ambisonic => false;

        public AudioDataLoadState loadState => m_LoadState;

        public bool LoadAudioData()
        {
            m_LoadState = AudioDataLoadState.Loaded;
            return true;
        }

        public bool UnloadAudioData()
        {
            m_LoadState = AudioDataLoadState.Unloaded;
            return true;
        }

        /// <summary>Fills data with silence.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Clear(data, 0, data.Length);
            return true;
        }

        /// <summary>
        /// The data is ignored, so the clip stays silent; Unity writes the samples into the clip.
        /// </summary>
        public bool SetData(float[] data, int offsetSamples) => true;
    }

    /// <summary>
    /// Plays clips without sound. isPlaying holds from Play until the clip's length has passed (in real time,
    /// times pitch) unless it loops; Pause/UnPause hold the time; PlayOneShot keeps isPlaying true for its clip's
    /// length. Playback stops when the object or the source is disabled; playOnAwake starts it when enabled.
    /// </summary>
    public class AudioSource : Behaviour, IEngineUpdate
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private AudioMixerGroup m_OutputAudioMixerGroup;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private int m_Priority = 128;
        [SerializeField] private float m_SpatialBlend;
        [SerializeField] private float m_PanStereo;
        [SerializeField] private float m_MinDistance = 1f;
        [SerializeField] private float m_MaxDistance = 500f;
        [SerializeField] private float m_DopplerLevel = 1f;
        [SerializeField] private float m_Spread;
        [SerializeField] private float m_ReverbZoneMix = 1f;
        [SerializeField] private AudioRolloffMode m_RolloffMode;
        [SerializeField] private bool m_BypassEffects;
        [SerializeField] private bool m_BypassListenerEffects;
        [SerializeField] private bool m_BypassReverbZones;
        [SerializeField] private bool m_IgnoreListenerVolume;
        [SerializeField] private bool m_IgnoreListenerPause;

        private bool m_Playing;
        private bool m_Paused;
        private float m_Time;
        private float m_Delay;
        private float m_OneShotLeft;
        private int m_LastUpdateFrame = -10;
        private bool m_PlayedSinceUpdate;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }

        public AudioMixerGroup outputAudioMixerGroup { get => m_OutputAudioMixerGroup; set => m_OutputAudioMixerGroup = value; }

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }

        public float pitch { get => m_Pitch; set => m_Pitch = Mathf.Clamp(value, -3f, 3f); }

        public bool loop { get => m_Loop; set => m_Loop = value; }

        public bool mute { get => m_Mute; set => m_Mute = value; }

        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }

        public int priority { get => m_Priority; set => m_Priority = Mathf.Clamp(value, 0, 256); }

        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = Mathf.Clamp01(value); }

        public float panStereo { get => m_PanStereo; set => m_PanStereo = Mathf.Clamp(value, -1f, 1f); }

        public float minDistance { get => m_MinDistance; set => m_MinDistance = Mathf.Max(0f, value); }

        public float maxDistance { get => m_MaxDistance; set => m_MaxDistance = Mathf.Max(0f, value); }

        public float dopplerLevel { get => m_DopplerLevel; set => m_DopplerLevel = value; }

        public float spread { get => m_Spread; set => m_Spread = value; }

        public float reverbZoneMix { get => m_ReverbZoneMix; set => m_ReverbZoneMix = value; }

        public AudioRolloffMode rolloffMode { get => m_RolloffMode; set => m_RolloffMode = value; }

        public bool bypassEffects { get => m_BypassEffects; set => m_BypassEffects = value; }

        public bool bypassListenerEffects { get => m_BypassListenerEffects; set => m_BypassListenerEffects = value; }

        public bool bypassReverbZones { get => m_BypassReverbZones; set => m_BypassReverbZones = value; }

        public bool ignoreListenerVolume { get => m_IgnoreListenerVolume; set => m_IgnoreListenerVolume = value; }

        public bool ignoreListenerPause { get => m_IgnoreListenerPause; set => m_IgnoreListenerPause = value; }

        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }

        /// <summary>True while a clip (or a one-shot) is playing on an active, enabled source; false while paused.</summary>
        public bool isPlaying => isActiveAndEnabled && !m_Paused && (m_Playing || m_OneShotLeft > 0f);

        /// <summary>
        /// Always false here; Unity reports true when the source is virtualized because too many
        /// voices are playing.
        /// </summary>
        public bool isVirtual => false;

        /// <summary>Playback position in seconds.</summary>
        public float time
        {
            get => m_Time;
            set => m_Time = m_Clip != null ? Mathf.Clamp(value, 0f, m_Clip.length) : 0f;
        }

        public int timeSamples
        {
            get => m_Clip != null ? Mathf.Min(m_Clip.samples, (int)(m_Time * m_Clip.frequency)) : 0;
            set => time = m_Clip != null && m_Clip.frequency > 0 ? value / (float)m_Clip.frequency : 0f;
        }

        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (m_Clip == null) return;
            m_PlayedSinceUpdate = true;
            m_Playing = true;
            m_Paused = false;
            m_Time = 0f;
            m_Delay = 0f;
        }

        /// <summary>Plays after delay samples at 44.1 kHz (Unity's legacy overload).</summary>
        public void Play(ulong delay)
        {
            Play();
            m_Delay = delay / 44100f;
        }

        public void PlayDelayed(float delay)
        {
            Play();
            m_Delay = Mathf.Max(0f, delay);
        }

        public void PlayScheduled(double time) => PlayDelayed((float)(time - AudioSettings.dspTime));

        /// <summary>
        /// Both methods do nothing here; Unity moves an already scheduled start or end to the given
        /// DSP time.
        /// </summary>
        public void SetScheduledStartTime(double time) { }

        public void SetScheduledEndTime(double time) { }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_Time = 0f;
            m_Delay = 0f;
            m_OneShotLeft = 0f;
        }

        public void Stop(bool stopOneShots)
        {
            float left = m_OneShotLeft;
            Stop();
            if (!stopOneShots) m_OneShotLeft = left;
        }

        public void Pause()
        {
            if (m_Playing || m_OneShotLeft > 0f) m_Paused = true;
        }

        public void UnPause() => m_Paused = false;

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            m_PlayedSinceUpdate = true;
            float p = Mathf.Abs(m_Pitch) > 0.0001f ? Mathf.Abs(m_Pitch) : 1f;
            m_OneShotLeft = Mathf.Max(m_OneShotLeft, clip.length / p);
        }

        /// <summary>No sound is made; nothing is created.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }

        /// <summary>
        /// Both methods only zero the array; Unity fills it with the source's current output
        /// samples or spectrum.
        /// </summary>
        public void GetOutputData(float[] samples, int channel) => Array.Clear(samples, 0, samples.Length);

        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) => Array.Clear(samples, 0, samples.Length);

        void IEngineUpdate.EngineUpdate()
        {
            // A gap in the frames means the source was disabled: Unity stops it then and, with playOnAwake,
            // plays it again when it is enabled (unless the code already played it this frame).
            bool resumed = m_LastUpdateFrame != Time.frameCount - 1;
            m_LastUpdateFrame = Time.frameCount;
            if (resumed && !m_PlayedSinceUpdate)
            {
                Stop();
                if (m_PlayOnAwake && m_Clip != null) Play();
            }
            m_PlayedSinceUpdate = false;
            if (m_Paused || (AudioListener.pause && !m_IgnoreListenerPause)) return;
            float dt = Time.unscaledDeltaTime;
            if (m_OneShotLeft > 0f) m_OneShotLeft = Mathf.Max(0f, m_OneShotLeft - dt);
            if (!m_Playing) return;
            if (m_Clip == null) { Stop(); return; }
            if (m_Delay > 0f)
            {
                m_Delay -= dt;
                if (m_Delay > 0f) return;
                dt = -m_Delay;
                m_Delay = 0f;
            }
            float length = m_Clip.length;
            m_Time += dt * Mathf.Abs(m_Pitch);
            if (m_Time < length) return;
            if (m_Loop && length > 0f) m_Time %= length;
            else Stop();
        }
    }

    public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

    /// <summary>Audio settings: the DSP clock follows unscaled time.</summary>
    public static class AudioSettings
    {
        public static double dspTime => Time.unscaledTime;

        /// <summary>
        /// Fixed at 44100 here; Unity reports the output device's actual sample rate.
        /// </summary>
        public static int outputSampleRate => 44100;
    }
}
