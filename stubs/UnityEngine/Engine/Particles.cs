// Stand-in for Unity's UnityEngine.ParticleSystem, ParticleSystemRenderer, ParticleCollisionEvent and ParticlePhysicsExtensions (plain engine replacement; no Unity code).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }

    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }

    public enum ParticleSystemSimulationSpace { Local, World, Custom }

    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }

    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public enum ParticleSystemCullingMode { Automatic, PauseAndCatchup, Pause, AlwaysSimulate }

    public enum ParticleSystemRenderMode { Billboard, Stretch, HorizontalBillboard, VerticalBillboard, Mesh, None }

    public enum ParticleSystemSortMode { None, Distance, OldestInFront, YoungestInFront, Depth }

    /// <summary>
    /// A particle system (no particles are simulated or drawn): Play/Stop/Pause/Clear, isPlaying, time, and the
    /// modules' settings. It plays from Play (or on enable with playOnAwake) for main.duration seconds, or for
    /// ever when looping; once it stops emitting it stays alive for main.startLifetime more.
    /// </summary>
    public partial class ParticleSystem : Component, IEngineUpdate
    {
        [SerializeField] internal float m_Duration = 5f;
        [SerializeField] internal bool m_Looping = true;
        [SerializeField] internal bool m_Prewarm;
        [SerializeField] internal MinMaxCurve m_StartDelay = 0f;
        [SerializeField] internal MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] internal MinMaxCurve m_StartSpeed = 5f;
        [SerializeField] internal MinMaxCurve m_StartSize = 1f;
        [SerializeField] internal MinMaxCurve m_StartRotation = 0f;
        [SerializeField] internal MinMaxGradient m_StartColor = Color.white;
        [SerializeField] internal MinMaxCurve m_GravityModifier = 0f;
        [SerializeField] internal ParticleSystemSimulationSpace m_SimulationSpace;
        [SerializeField] internal float m_SimulationSpeed = 1f;
        [SerializeField] internal bool m_UseUnscaledTime;
        [SerializeField] internal ParticleSystemScalingMode m_ScalingMode = ParticleSystemScalingMode.Local;
        [SerializeField] internal bool m_PlayOnAwake = true;
        [SerializeField] internal int m_MaxParticles = 1000;
        [SerializeField] internal ParticleSystemStopAction m_StopAction;
        [SerializeField] internal ParticleSystemCullingMode m_CullingMode;
        [SerializeField] internal bool m_EmissionEnabled = true;
        [SerializeField] internal MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] internal MinMaxCurve m_RateOverDistance = 0f;
        [SerializeField] internal bool m_UseAutoRandomSeed = true;
        [SerializeField] internal uint m_RandomSeed;

        private bool m_Playing;
        private bool m_Emitting;
        private bool m_Paused;
        private float m_Time;
        private float m_AliveLeft;
        private float m_Emitted;
        private int m_LastUpdateFrame = -10;
        private bool m_ControlledSinceUpdate;

        public MainModule main => new MainModule(this);

        public EmissionModule emission => new EmissionModule(this);

        public bool isPlaying => m_Playing && !m_Paused;

        public bool isEmitting => m_Playing && m_Emitting && !m_Paused;

        public bool isStopped => !m_Playing;

        public bool isPaused => m_Paused;

        /// <summary>Seconds into the current cycle.</summary>
        public float time { get => m_Time; set => m_Time = Mathf.Max(0f, value); }

        /// <summary>An estimate: particles emitted over the last startLifetime seconds (capped by maxParticles).</summary>
        public int particleCount => m_Playing ? Mathf.Min(m_MaxParticles, Mathf.RoundToInt(m_Emitted)) : 0;

        public bool useAutoRandomSeed { get => m_UseAutoRandomSeed; set => m_UseAutoRandomSeed = value; }

        public uint randomSeed { get => m_RandomSeed; set => m_RandomSeed = value; }

        /// <summary>
        /// Returns the same value as time, which wraps back to zero at each loop and is reset by
        /// Play and on finishing. Unity's totalTime instead keeps counting across loops.
        /// </summary>
        public float totalTime => m_Time;

        private IEnumerable<ParticleSystem> Systems(bool withChildren) =>
            withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.PlayOne();
        }

        private void PlayOne()
        {
            m_ControlledSinceUpdate = true;
            if (m_Paused && m_Playing) { m_Paused = false; return; }
            if (m_Playing && m_Emitting) return;
            m_Playing = true;
            m_Emitting = true;
            m_Paused = false;
            m_Time = 0f;
            m_Emitted = 0f;
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);

        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.StopOne(stopBehavior);
        }

        private void StopOne(ParticleSystemStopBehavior stopBehavior)
        {
            m_ControlledSinceUpdate = true;
            if (!m_Playing) return;
            m_Emitting = false;
            m_AliveLeft = m_StartLifetime.Max;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) Finish();
        }

        private void Finish()
        {
            m_Playing = false;
            m_Emitting = false;
            m_Paused = false;
            m_Time = 0f;
            m_Emitted = 0f;
            if (m_StopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
            else if (m_StopAction == ParticleSystemStopAction.Destroy) Destroy(gameObject);
            else if (m_StopAction == ParticleSystemStopAction.Callback)
                foreach (MonoBehaviour b in GetComponents<MonoBehaviour>()) Host.CallMessage(b, "OnParticleSystemStopped", null);
        }

        public void Pause() => Pause(true);

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                if (ps.m_Playing) ps.m_Paused = true;
        }

        public void Clear() => Clear(true);

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.m_Emitted = 0f;
                if (ps.m_Playing && !ps.m_Emitting) ps.Finish();
            }
        }

        public bool IsAlive() => IsAlive(true);

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                if (ps.m_Playing) return true;
            return false;
        }

        /// <summary>Counts count particles as emitted (they are not simulated).</summary>
        public void Emit(int count)
        {
            m_Emitted += count;
            if (!m_Playing)
            {
                m_Playing = true;
                m_Emitting = false;
                m_AliveLeft = m_StartLifetime.Max;
            }
        }

        public void Simulate(float t) => Simulate(t, true, true);

        public void Simulate(float t, bool withChildren) => Simulate(t, withChildren, true);

        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (restart) { ps.m_Playing = true; ps.m_Emitting = true; ps.m_Time = 0f; }
                ps.m_Paused = true;
                ps.Advance(t);
            }
        }

        void IEngineUpdate.EngineUpdate()
        {
            // A gap in the frames means the object was disabled: Unity clears the system then and, with
            // playOnAwake, plays it again when enabled (unless the code already controlled it this frame).
            bool resumed = m_LastUpdateFrame != Time.frameCount - 1;
            m_LastUpdateFrame = Time.frameCount;
            if (resumed && !m_ControlledSinceUpdate)
            {
                m_Playing = false;
                m_Paused = false;
                if (m_PlayOnAwake) PlayOne();
            }
            m_ControlledSinceUpdate = false;
            if (m_Paused) return;
            Advance((m_UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * m_SimulationSpeed);
        }

        private void Advance(float dt)
        {
            if (!m_Playing || dt <= 0f) return;
            if (m_Emitting)
            {
                m_Time += dt;
                if (m_EmissionEnabled) m_Emitted = Mathf.Min(m_Emitted + m_RateOverTime.Evaluate(m_Time / Mathf.Max(0.0001f, m_Duration)) * dt,
                    m_RateOverTime.Max * Mathf.Max(0f, m_StartLifetime.Max));
                if (m_Time >= m_Duration)
                {
                    if (m_Looping) m_Time %= Mathf.Max(0.0001f, m_Duration);
                    else
                    {
                        m_Time = m_Duration;
                        m_Emitting = false;
                        m_AliveLeft = m_StartLifetime.Max;
                    }
                }
                return;
            }
            m_AliveLeft -= dt;
            if (m_AliveLeft <= 0f) Finish();
        }

        /// <summary>The main module: a view whose setters write back to the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system) { m_System = system; }

            public float duration { get => m_System.m_Duration; set => m_System.m_Duration = value; }
            public bool loop { get => m_System.m_Looping; set => m_System.m_Looping = value; }
            public bool prewarm { get => m_System.m_Prewarm; set => m_System.m_Prewarm = value; }
            public MinMaxCurve startDelay { get => m_System.m_StartDelay; set => m_System.m_StartDelay = value; }
            /// <summary>
            /// This and the other Multiplier properties of this module read and write only the
            /// constant of the curve, whatever its mode. In Unity, when the value is a curve, the
            /// multiplier reads and scales the curve multiplier. Here, with a curve, setting it
            /// changes nothing that Evaluate or Max uses.
            /// </summary>
            public float startDelayMultiplier { get => m_System.m_StartDelay.constant; set => m_System.m_StartDelay.constant = value; }
            public MinMaxCurve startLifetime { get => m_System.m_StartLifetime; set => m_System.m_StartLifetime = value; }
            public float startLifetimeMultiplier { get => m_System.m_StartLifetime.constant; set => m_System.m_StartLifetime.constant = value; }
            public MinMaxCurve startSpeed { get => m_System.m_StartSpeed; set => m_System.m_StartSpeed = value; }
            public float startSpeedMultiplier { get => m_System.m_StartSpeed.constant; set => m_System.m_StartSpeed.constant = value; }
            public MinMaxCurve startSize { get => m_System.m_StartSize; set => m_System.m_StartSize = value; }
            public float startSizeMultiplier { get => m_System.m_StartSize.constant; set => m_System.m_StartSize.constant = value; }
            public MinMaxCurve startRotation { get => m_System.m_StartRotation; set => m_System.m_StartRotation = value; }
            public MinMaxGradient startColor { get => m_System.m_StartColor; set => m_System.m_StartColor = value; }
            public MinMaxCurve gravityModifier { get => m_System.m_GravityModifier; set => m_System.m_GravityModifier = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => m_System.m_SimulationSpace; set => m_System.m_SimulationSpace = value; }
            public float simulationSpeed { get => m_System.m_SimulationSpeed; set => m_System.m_SimulationSpeed = value; }
            public bool useUnscaledTime { get => m_System.m_UseUnscaledTime; set => m_System.m_UseUnscaledTime = value; }
            public ParticleSystemScalingMode scalingMode { get => m_System.m_ScalingMode; set => m_System.m_ScalingMode = value; }
            public bool playOnAwake { get => m_System.m_PlayOnAwake; set => m_System.m_PlayOnAwake = value; }
            public int maxParticles { get => m_System.m_MaxParticles; set => m_System.m_MaxParticles = value; }
            public ParticleSystemStopAction stopAction { get => m_System.m_StopAction; set => m_System.m_StopAction = value; }
            public ParticleSystemCullingMode cullingMode { get => m_System.m_CullingMode; set => m_System.m_CullingMode = value; }
        }

        /// <summary>The emission module: a view whose setters write back to the system.</summary>
        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public bool enabled { get => m_System.m_EmissionEnabled; set => m_System.m_EmissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => m_System.m_RateOverTime; set => m_System.m_RateOverTime = value; }
            /// <summary>
            /// Like the main module's Multiplier properties, these touch only the constant. A rate
            /// given as a curve keeps its own curveMultiplier, which Advance uses through Evaluate.
            /// Unity applies the multiplier to the curve in that case.
            /// </summary>
            public float rateOverTimeMultiplier { get => m_System.m_RateOverTime.constant; set => m_System.m_RateOverTime.constant = value; }
            public MinMaxCurve rateOverDistance { get => m_System.m_RateOverDistance; set => m_System.m_RateOverDistance = value; }
            public float rateOverDistanceMultiplier { get => m_System.m_RateOverDistance.constant; set => m_System.m_RateOverDistance.constant = value; }
        }

    }

    public partial class ParticleSystem
    {
        /// <summary>A value that is a constant, a curve, or a random pick between two of them.</summary>
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] private ParticleSystemCurveMode m_Mode;
            [SerializeField] private float m_CurveMultiplier;
            [SerializeField] private AnimationCurve m_CurveMin;
            [SerializeField] private AnimationCurve m_CurveMax;
            [SerializeField] private float m_ConstantMin;
            [SerializeField] private float m_ConstantMax;

            public MinMaxCurve(float constant) : this()
            {
                m_Mode = ParticleSystemCurveMode.Constant;
                m_ConstantMin = m_ConstantMax = constant;
                m_CurveMultiplier = 1f;
            }

            public MinMaxCurve(float min, float max) : this()
            {
                m_Mode = ParticleSystemCurveMode.TwoConstants;
                m_ConstantMin = min;
                m_ConstantMax = max;
                m_CurveMultiplier = 1f;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve) : this()
            {
                m_Mode = ParticleSystemCurveMode.Curve;
                m_CurveMultiplier = multiplier;
                m_CurveMax = curve;
            }

            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) : this()
            {
                m_Mode = ParticleSystemCurveMode.TwoCurves;
                m_CurveMultiplier = multiplier;
                m_CurveMin = min;
                m_CurveMax = max;
            }

            public ParticleSystemCurveMode mode { get => m_Mode; set => m_Mode = value; }

            public float constant { get => m_ConstantMax; set => m_ConstantMax = value; }

            public float constantMin { get => m_ConstantMin; set => m_ConstantMin = value; }

            public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }

            public float curveMultiplier { get => m_CurveMultiplier; set => m_CurveMultiplier = value; }

            public AnimationCurve curve { get => m_CurveMax; set => m_CurveMax = value; }

            public AnimationCurve curveMin { get => m_CurveMin; set => m_CurveMin = value; }

            public AnimationCurve curveMax { get => m_CurveMax; set => m_CurveMax = value; }

            /// <summary>The value at time (0..1), lerpFactor choosing between the min and max.</summary>
            public float Evaluate(float time, float lerpFactor = 1f)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.Constant: return m_ConstantMax;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return (m_CurveMax?.Evaluate(time) ?? 0f) * m_CurveMultiplier;
                    default:
                        return Mathf.Lerp(m_CurveMin?.Evaluate(time) ?? 0f, m_CurveMax?.Evaluate(time) ?? 0f, lerpFactor) * m_CurveMultiplier;
                }
            }

            /// <summary>The largest value it can take (used for lifetimes).</summary>
            internal float Max
            {
                get
                {
                    switch (m_Mode)
                    {
                        case ParticleSystemCurveMode.Constant: return m_ConstantMax;
                        case ParticleSystemCurveMode.TwoConstants: return Mathf.Max(m_ConstantMin, m_ConstantMax);
                        default: return m_CurveMultiplier;
                    }
                }
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>A color that is a constant, a gradient, or a random pick between two of them.</summary>
        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] private ParticleSystemGradientMode m_Mode;
            [SerializeField] private Gradient m_GradientMin;
            [SerializeField] private Gradient m_GradientMax;
            [SerializeField] private Color m_ColorMin;
            [SerializeField] private Color m_ColorMax;

            public MinMaxGradient(Color color) : this()
            {
                m_Mode = ParticleSystemGradientMode.Color;
                m_ColorMin = m_ColorMax = color;
            }

            public MinMaxGradient(Color min, Color max) : this()
            {
                m_Mode = ParticleSystemGradientMode.TwoColors;
                m_ColorMin = min;
                m_ColorMax = max;
            }

            public MinMaxGradient(Gradient gradient) : this()
            {
                m_Mode = ParticleSystemGradientMode.Gradient;
                m_GradientMax = gradient;
            }

            public MinMaxGradient(Gradient min, Gradient max) : this()
            {
                m_Mode = ParticleSystemGradientMode.TwoGradients;
                m_GradientMin = min;
                m_GradientMax = max;
            }

            public ParticleSystemGradientMode mode { get => m_Mode; set => m_Mode = value; }

            public Color color { get => m_ColorMax; set => m_ColorMax = value; }

            public Color colorMin { get => m_ColorMin; set => m_ColorMin = value; }

            public Color colorMax { get => m_ColorMax; set => m_ColorMax = value; }

            public Gradient gradient { get => m_GradientMax; set => m_GradientMax = value; }

            public Gradient gradientMin { get => m_GradientMin; set => m_GradientMin = value; }

            public Gradient gradientMax { get => m_GradientMax; set => m_GradientMax = value; }

            public Color Evaluate(float time, float lerpFactor = 1f)
            {
                switch (m_Mode)
                {
                    case ParticleSystemGradientMode.Color: return m_ColorMax;
                    case ParticleSystemGradientMode.TwoColors: return Color.Lerp(m_ColorMin, m_ColorMax, lerpFactor);
                    case ParticleSystemGradientMode.Gradient:
                    case ParticleSystemGradientMode.RandomColor:
                        return m_GradientMax?.Evaluate(time) ?? Color.white;
                    default:
                        return Color.Lerp(m_GradientMin?.Evaluate(time) ?? Color.white, m_GradientMax?.Evaluate(time) ?? Color.white, lerpFactor);
                }
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);

            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }
    }

    /// <summary>The renderer of a particle system (nothing is drawn).</summary>
    public class ParticleSystemRenderer : Renderer
    {
        [SerializeField] private ParticleSystemRenderMode m_RenderMode;
        [SerializeField] private ParticleSystemSortMode m_SortMode;
        [SerializeField] private float m_SortingFudge;
        [SerializeField] private float m_MinParticleSize;
        [SerializeField] private float m_MaxParticleSize = 0.5f;
        [SerializeField] private Material m_TrailMaterial;

        public ParticleSystemRenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }

        public ParticleSystemSortMode sortMode { get => m_SortMode; set => m_SortMode = value; }

        public float sortingFudge { get => m_SortingFudge; set => m_SortingFudge = value; }

        public float minParticleSize { get => m_MinParticleSize; set => m_MinParticleSize = value; }

        public float maxParticleSize { get => m_MaxParticleSize; set => m_MaxParticleSize = value; }

        public Material trailMaterial { get => m_TrailMaterial; set => m_TrailMaterial = value; }
    }

    /// <summary>A particle's contact with a collider.</summary>
    public struct ParticleCollisionEvent
    {
        internal Vector3 m_Intersection;
        internal Vector3 m_Normal;
        internal Vector3 m_Velocity;
        internal Component m_Collider;

        public Vector3 intersection => m_Intersection;

        public Vector3 normal => m_Normal;

        public Vector3 velocity => m_Velocity;

        public Component colliderComponent => m_Collider;
    }

    /// <summary>Particle collision queries. Particles are not simulated, so there are never any collisions.</summary>
    public static class ParticlePhysicsExtensions
    {
        public static int GetSafeCollisionEventSize(this ParticleSystem ps) => 0;

        /// <summary>Clears collisionEvents (no particle ever collides) and returns 0.</summary>
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents?.Clear();
            return 0;
        }

        /// <summary>
        /// The array overload ignores all its arguments and leaves the array as it was. Unity
        /// writes the collision events into the array and returns how many it wrote.
        /// </summary>
        public static int GetCollisionEvents(this ParticleSystem ps, GameObject go, ParticleCollisionEvent[] collisionEvents) => 0;
    }
}
