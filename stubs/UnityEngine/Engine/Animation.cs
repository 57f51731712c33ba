// Stand-in for Unity's UnityEngine.AnimationClip, AnimationEvent, RuntimeAnimatorController and Animator (plain engine replacement; no Unity code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// An animation clip asset: name, length in seconds, frame rate, looping and events (no curves).
    /// Host: `new AnimationClip { name = "Idle", length = 1f }` (length is settable here, read-only in Unity).
    /// </summary>
    public class AnimationClip : Object
    {
        private static readonly List<WeakReference<AnimationClip>> s_Clips = new List<WeakReference<AnimationClip>>();

        [SerializeField] private float m_Length = 1f;
        [SerializeField] private float m_FrameRate = 60f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private WrapMode m_WrapMode;
        [SerializeField] private bool m_Legacy;
        [SerializeField] private AnimationEvent[] m_Events = new AnimationEvent[0];

        public AnimationClip()
        {
            lock (s_Clips)
            {
                if (s_Clips.Count > 256) s_Clips.RemoveAll(w => !w.TryGetTarget(out _));
                s_Clips.Add(new WeakReference<AnimationClip>(this));
            }
        }

        /// <summary>Length in seconds (host may set it).</summary>
        public float length { get => m_Length; set => m_Length = Mathf.Max(0f, value); }

        public float frameRate { get => m_FrameRate; set => m_FrameRate = value; }

        /// <summary>
        /// The setter exists only in this stub; Unity's isLooping is read-only and comes from the
        /// clip's import settings.
        /// </summary>
        public bool isLooping { get => m_Loop || m_WrapMode == WrapMode.Loop || m_WrapMode == WrapMode.PingPong; set => m_Loop = value; }

        public WrapMode wrapMode { get => m_WrapMode; set => m_WrapMode = value; }

        public bool legacy { get => m_Legacy; set => m_Legacy = value; }

        /// <summary>
        /// Always false here, even for a clip with no events; Unity reports true for a clip that
        /// has no curves.
        /// </summary>
        public bool empty => false;

        public Bounds localBounds { get; set; }

        /// <summary>A copy of the events, ordered by time; setting copies them.</summary>
        public AnimationEvent[] events
        {
            get => m_Events.OrderBy(e => e.time).Select(e => e.Copy()).ToArray();
            set => m_Events = value == null ? new AnimationEvent[0] : value.Select(e => e.Copy()).ToArray();
        }

        public void AddEvent(AnimationEvent evt)
        {
            if (evt == null) return;
            m_Events = m_Events.Concat(new[] { evt.Copy() }).ToArray();
        }

        internal AnimationEvent[] RawEvents => m_Events;

        /// <summary>A live clip of that name hash, made anywhere (fallback when a controller lacks the state).</summary>
        internal static AnimationClip FindByHash(int hash)
        {
            lock (s_Clips)
            {
                for (int i = s_Clips.Count - 1; i >= 0; i--)
                    if (s_Clips[i].TryGetTarget(out var c) && !c.m_Destroyed && c.name != null && Animator.StringToHash(c.name) == hash)
                        return c;
            }
            return null;
        }
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public enum AnimationEventMessageOptions { RequireReceiver, DontRequireReceiver }

    /// <summary>A call made by an animation clip at a time: the method name and its argument.</summary>
    [Serializable]
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
        public SendMessageOptions messageOptions = SendMessageOptions.DontRequireReceiver;

        public AnimationEvent() { }

        public AnimatorStateInfo animatorStateInfo { get; internal set; }

        public AnimatorClipInfo animatorClipInfo { get; internal set; }

        public bool isFiredByAnimator { get; internal set; }

        /// <summary>
        /// Always false because this stub has no legacy Animation component; in Unity it is true
        /// for events fired by that component.
        /// </summary>
        public bool isFiredByLegacy => false;

        internal AnimationEvent Copy() => (AnimationEvent)MemberwiseClone();
    }

    /// <summary>
    /// An animator controller asset: its clips. Each clip is a state of the same name on layer 0, the first one
    /// the default state. Host: `new RuntimeAnimatorController(idleClip, runClip)`.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        [SerializeField] private AnimationClip[] m_AnimationClips = new AnimationClip[0];

        public RuntimeAnimatorController() { }

        public RuntimeAnimatorController(params AnimationClip[] clips)
        {
            m_AnimationClips = clips ?? new AnimationClip[0];
        }

        public AnimationClip[] animationClips => m_AnimationClips.ToArray();

        internal virtual AnimationClip FindClip(int hash)
        {
            foreach (AnimationClip c in m_AnimationClips)
                if (c != null && (Animator.StringToHash(c.name) == hash || Animator.StringToHash("Base Layer." + c.name) == hash)) return c;
            return null;
        }

        internal AnimationClip DefaultClip => m_AnimationClips.FirstOrDefault(c => c != null);
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    /// <summary>A state's details, as GetCurrentAnimatorStateInfo returns them.</summary>
    public struct AnimatorStateInfo
    {
        internal int m_Name;
        internal int m_Path;
        internal float m_NormalizedTime;
        internal float m_Length;
        internal float m_Speed;
        internal bool m_Loop;

        public int fullPathHash => m_Path;

        public int shortNameHash => m_Name;

        [Obsolete("Use shortNameHash or fullPathHash.")]
        public int nameHash => m_Path;

        /// <summary>Whole part: loops done; fraction: progress in the current loop.</summary>
        public float normalizedTime => m_NormalizedTime;

        /// <summary>The state's length in seconds.</summary>
        public float length => m_Length;

        public float speed => m_Speed;

        /// <summary>
        /// Fixed at 1 here; Unity reports the multiplier set by the state's speed parameter.
        /// </summary>
        public float speedMultiplier => 1f;

        /// <summary>
        /// Always 0 here; Unity returns the hash of the tag set on the state.
        /// </summary>
        public int tagHash => 0;

        public bool loop => m_Loop;

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == m_Name || h == m_Path;
        }

        /// <summary>
        /// Always false, so tags never match here; Unity compares the name against the state's tag.
        /// </summary>
        public bool IsTag(string tag) => false;
    }

    /// <summary>A clip playing in a layer and its weight.</summary>
    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        internal float m_Weight;

        public AnimationClip clip => m_Clip;

        public float weight => m_Weight;
    }

    public class AnimatorControllerParameter
    {
        public string name { get; internal set; }
        public int nameHash => Animator.StringToHash(name);
        public AnimatorControllerParameterType type { get; internal set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    /// <summary>
    /// Plays the states of its controller (nothing is animated): the current state, its normalized time (advanced
    /// each frame by deltaTime * speed / clip length) and the parameters. Play, CrossFade and SetTrigger on a
    /// state's name change the state at once; a clip's events are sent to the object's behaviours as its time
    /// passes them.
    /// </summary>
    public class Animator : Behaviour, IEngineUpdate
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        [SerializeField] private float m_Speed = 1f;
        [SerializeField] private AnimatorUpdateMode m_UpdateMode;
        [SerializeField] private AnimatorCullingMode m_CullingMode;
        [SerializeField] private bool m_ApplyRootMotion;
        [SerializeField] private bool m_KeepStateOnDisable;

        private readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        private readonly Dictionary<int, string> m_ParamNames = new Dictionary<int, string>();
        private readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
        private bool m_HasState;
        private int m_StateHash;
        private string m_StateName;
        private AnimationClip m_Clip;
        private float m_NormalizedTime;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                if (ReferenceEquals(m_Controller, value)) return;
                m_Controller = value;
                m_HasState = false;
                m_Params.Clear();
            }
        }

        public float speed { get => m_Speed; set => m_Speed = value; }

        public float playbackTime { get; set; }

        public AnimatorUpdateMode updateMode { get => m_UpdateMode; set => m_UpdateMode = value; }

        public AnimatorCullingMode cullingMode { get => m_CullingMode; set => m_CullingMode = value; }

        public bool applyRootMotion { get => m_ApplyRootMotion; set => m_ApplyRootMotion = value; }

        public bool keepAnimatorStateOnDisable { get => m_KeepStateOnDisable; set => m_KeepStateOnDisable = value; }

        public bool isInitialized => m_Controller != null;

        public bool hasBoundPlayables => m_Controller != null;

        /// <summary>
        /// Fixed here: the stub has no humanoid avatars or root motion, whereas Unity reports these
        /// from the bound avatar and clips.
        /// </summary>
        public bool isHuman => false;

        public bool hasRootMotion => false;

        /// <summary>
        /// Always one layer here; Unity counts the layers of the bound controller.
        /// </summary>
        public int layerCount => 1;

        public int parameterCount => m_Params.Count;

        public AnimatorControllerParameter[] parameters =>
            m_Params.Select(p => new AnimatorControllerParameter
            {
                name = m_ParamNames.TryGetValue(p.Key, out var n) ? n : p.Key.ToString(),
                type = p.Value is float ? AnimatorControllerParameterType.Float : p.Value is int ? AnimatorControllerParameterType.Int
                    : p.Value is Trigger ? AnimatorControllerParameterType.Trigger : AnimatorControllerParameterType.Bool
            }).ToArray();

        /// <summary>Unity's hash of a state or parameter name (CRC-32 of its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            if (name == null) return 0;
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        // ----- states -----

        private AnimationClip FindClip(int hash) => m_Controller?.FindClip(hash) ?? AnimationClip.FindByHash(hash);

        private void EnsureState()
        {
            if (m_HasState) return;
            m_HasState = true;
            AnimationClip clip = m_Controller != null ? m_Controller.DefaultClip : null;
            m_Clip = clip;
            m_StateName = clip != null ? clip.name : null;
            m_StateHash = clip != null ? StringToHash(clip.name) : 0;
            m_NormalizedTime = 0f;
        }

        private void GoTo(int hash, string name, float normalizedTime)
        {
            EnsureState();
            AnimationClip clip = FindClip(hash);
            if (clip != null)
            {
                name = clip.name;
                hash = StringToHash(clip.name);
            }
            bool same = m_HasState && m_StateHash == hash && m_StateName != null;
            if (float.IsNegativeInfinity(normalizedTime) && same) return;
            m_StateHash = hash;
            m_StateName = name;
            m_Clip = clip;
            m_NormalizedTime = float.IsNegativeInfinity(normalizedTime) || float.IsNaN(normalizedTime) ? 0f : normalizedTime;
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);

        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (stateName == null) return;
            int hash = StringToHash(stateName);
            int dot = stateName.LastIndexOf('.');
            if (FindClip(hash) == null && dot >= 0) stateName = stateName.Substring(dot + 1);
            GoTo(StringToHash(stateName), stateName, normalizedTime);
        }

        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);

        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            EnsureState();
            string name = stateNameHash == m_StateHash || stateNameHash == StringToHash("Base Layer." + m_StateName) ? m_StateName : null;
            if (name != null) stateNameHash = m_StateHash;
            GoTo(stateNameHash, name ?? FindClip(stateNameHash)?.name, normalizedTime);
        }

        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity)
        {
            AnimationClip clip = FindClip(StringToHash(stateName));
            float length = clip != null && clip.length > 0f ? clip.length : 1f;
            Play(stateName, layer, float.IsNegativeInfinity(fixedTime) ? fixedTime : fixedTime / length);
        }

        /// <summary>
        /// The transition duration is ignored and the state switches at once; Unity blends over
        /// that duration and IsInTransition is true meanwhile.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName, -1, float.NegativeInfinity);

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer, float.NegativeInfinity);

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) =>
            Play(stateName, layer, normalizedTimeOffset);

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) =>
            Play(stateHashName, layer, normalizedTimeOffset);

        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) =>
            PlayInFixedTime(stateName, layer, fixedTimeOffset);

        public bool HasState(int layerIndex, int stateID) => FindClip(stateID) != null;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureState();
            return new AnimatorStateInfo
            {
                m_Name = m_StateHash,
                m_Path = m_StateName != null ? StringToHash("Base Layer." + m_StateName) : 0,
                m_NormalizedTime = m_NormalizedTime,
                m_Length = StateLength,
                m_Speed = 1f,
                m_Loop = m_Clip != null && m_Clip.isLooping
            };
        }

        /// <summary>
        /// Since no transition is ever running here, this returns an empty state; Unity returns the
        /// target state of a running transition.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;

        public bool IsInTransition(int layerIndex) => false;

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            EnsureState();
            return m_Clip != null ? new[] { new AnimatorClipInfo { m_Clip = m_Clip, m_Weight = 1f } } : new AnimatorClipInfo[0];
        }

        public void GetCurrentAnimatorClipInfo(int layerIndex, List<AnimatorClipInfo> clips)
        {
            clips.Clear();
            clips.AddRange(GetCurrentAnimatorClipInfo(layerIndex));
        }

        public int GetCurrentAnimatorClipInfoCount(int layerIndex) => GetCurrentAnimatorClipInfo(layerIndex).Length;

        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];

        public float GetLayerWeight(int layerIndex) => m_LayerWeights.TryGetValue(layerIndex, out float w) ? w : layerIndex == 0 ? 1f : 0f;

        public void SetLayerWeight(int layerIndex, float weight) => m_LayerWeights[layerIndex] = weight;

        public string GetLayerName(int layerIndex) => layerIndex == 0 ? "Base Layer" : null;

        public int GetLayerIndex(string layerName) => layerName == "Base Layer" ? 0 : -1;

        /// <summary>Back to the default state with cleared parameters.</summary>
        public void Rebind()
        {
            m_HasState = false;
            m_Params.Clear();
        }

        /// <summary>
        /// Both methods do nothing here; Unity switches the animator into and out of recorder
        /// playback mode.
        /// </summary>
        public void StopPlayback() { }

        public void StartPlayback() { }

        /// <summary>Advances the current state by deltaTime seconds (times speed).</summary>
        public void Update(float deltaTime) => Advance(deltaTime);

        private float StateLength => m_Clip != null ? m_Clip.length : 1f;

        void IEngineUpdate.EngineUpdate()
        {
            if (m_Controller == null && !m_HasState) return;
            Advance(m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        private void Advance(float dt)
        {
            EnsureState();
            if (m_StateName == null || dt == 0f || m_Speed == 0f) return;
            float length = StateLength;
            float from = m_NormalizedTime;
            m_NormalizedTime = length > 0f ? m_NormalizedTime + dt * m_Speed / length : from + (m_Speed > 0f ? 1f : 0f);
            if (m_Clip != null && m_Clip.RawEvents.Length > 0) FireEvents(m_Clip, from, m_NormalizedTime, length);
        }

        private void FireEvents(AnimationClip clip, float from, float to, float length)
        {
            if (to <= from) return;
            bool loop = clip.isLooping;
            int hash = m_StateHash;
            foreach (AnimationEvent e in clip.RawEvents.OrderBy(ev => ev.time).ToArray())
            {
                float t = length > 0f ? e.time / length : 0f;
                if (!loop)
                {
                    if (t > from && t <= to || from == 0f && t == 0f) Send(e);
                }
                else
                {
                    for (float cycle = Mathf.Floor(from); cycle <= Mathf.Floor(to); cycle++)
                    {
                        float at = cycle + t;
                        if (at > from && at <= to || from == 0f && at == 0f) Send(e);
                    }
                }
                if (m_Destroyed || m_StateHash != hash) return;
            }
        }

        private void Send(AnimationEvent e)
        {
            if (string.IsNullOrEmpty(e.functionName) || gameObject == null) return;
            AnimationEvent evt = e.Copy();
            evt.isFiredByAnimator = true;
            evt.animatorStateInfo = GetCurrentAnimatorStateInfo(0);
            evt.animatorClipInfo = new AnimatorClipInfo { m_Clip = m_Clip, m_Weight = 1f };
            bool received = false;
            foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = Host.FindMethod(b.GetType(), e.functionName);
                if (m == null) continue;
                received = true;
                ParameterInfo[] ps = m.GetParameters();
                object arg = null;
                if (ps.Length == 1)
                {
                    Type pt = ps[0].ParameterType;
                    if (pt == typeof(float)) arg = evt.floatParameter;
                    else if (pt == typeof(int)) arg = evt.intParameter;
                    else if (pt == typeof(string)) arg = evt.stringParameter;
                    else if (pt == typeof(AnimationEvent)) arg = evt;
                    else if (typeof(Object).IsAssignableFrom(pt)) arg = evt.objectReferenceParameter;
                    else if (pt.IsEnum) arg = Enum.ToObject(pt, evt.intParameter);
                }
                Host.CallMessage(b, e.functionName, arg);
            }
            if (!received && e.messageOptions == SendMessageOptions.RequireReceiver)
                Debug.LogError("'" + name + "' AnimationEvent '" + e.functionName + "' has no receiver! Are you missing a component?");
        }

        // ----- parameters -----

        private sealed class Trigger
        {
            internal static readonly Trigger Set = new Trigger();
        }

        private int Key(string name)
        {
            int h = StringToHash(name);
            m_ParamNames[h] = name;
            return h;
        }

        public void SetFloat(string name, float value) => m_Params[Key(name)] = value;

        /// <summary>
        /// dampTime and deltaTime are ignored and the value is set at once; Unity moves the
        /// parameter toward the value over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);

        public void SetFloat(int id, float value) => m_Params[id] = value;

        public void SetFloat(int id, float value, float dampTime, float deltaTime) => SetFloat(id, value);

        public float GetFloat(string name) => GetFloat(StringToHash(name));

        public float GetFloat(int id) => m_Params.TryGetValue(id, out var v) ? v is float f ? f : v is int i ? i : 0f : 0f;

        public void SetInteger(string name, int value) => m_Params[Key(name)] = value;

        public void SetInteger(int id, int value) => m_Params[id] = value;

        public int GetInteger(string name) => GetInteger(StringToHash(name));

        public int GetInteger(int id) => m_Params.TryGetValue(id, out var v) ? v is int i ? i : v is float f ? (int)f : 0 : 0;

        public void SetBool(string name, bool value) => m_Params[Key(name)] = value;

        public void SetBool(int id, bool value) => m_Params[id] = value;

        public bool GetBool(string name) => GetBool(StringToHash(name));

        public bool GetBool(int id) => m_Params.TryGetValue(id, out var v) && (v is bool b ? b : v is Trigger);

        /// <summary>Sets the trigger; where a state of that name exists it is played at once (consuming the trigger).</summary>
        public void SetTrigger(string name) => SetTrigger(Key(name));

        public void SetTrigger(int id)
        {
            AnimationClip clip = FindClip(id);
            if (clip != null)
            {
                m_Params.Remove(id);
                GoTo(id, clip.name, 0f);
            }
            else m_Params[id] = Trigger.Set;
        }

        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));

        public void ResetTrigger(int id)
        {
            if (m_Params.TryGetValue(id, out var v) && v is Trigger) m_Params.Remove(id);
        }

        /// <summary>
        /// Always false here because clips have no curves; Unity reports true when a clip curve
        /// drives the parameter.
        /// </summary>
        public bool IsParameterControlledByCurve(string name) => false;

        public bool IsParameterControlledByCurve(int id) => false;
    }
}
