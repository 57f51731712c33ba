// Stand-in for Unity's render pipeline parts: UnityEngine.Rendering.Volume, VolumeProfile, VolumeComponent and URP's Light2D (plain engine replacement; no Unity code).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    /// <summary>A set of post-processing overrides (none has any effect here).</summary>
    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;

        public string displayName { get; protected set; } = "";
    }

    /// <summary>A post-processing profile asset: a list of volume components.</summary>
    public sealed class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        public bool isDirty { get; set; }

        public T Add<T>(bool overrides = false) where T : VolumeComponent => (T)Add(typeof(T), overrides);

        /// <summary>
        /// The overrides argument is ignored. In Unity, passing true marks every parameter of the
        /// new component as overridden. The duplicate check and its exception match Unity.
        /// </summary>
        public VolumeComponent Add(Type type, bool overrides = false)
        {
            if (Has(type)) throw new InvalidOperationException("Component already exists in the volume");
            var component = (VolumeComponent)CreateInstance(type);
            components.Add(component);
            return component;
        }

        public void Remove<T>() where T : VolumeComponent => Remove(typeof(T));

        public void Remove(Type type) => components.RemoveAll(c => c != null && c.GetType() == type);

        public bool Has<T>() where T : VolumeComponent => Has(typeof(T));

        public bool Has(Type type) => components.Any(c => c != null && c.GetType() == type);

        public bool HasSubclassOf(Type type) => components.Any(c => c != null && type.IsInstanceOfType(c));

        public bool TryGet<T>(out T component) where T : VolumeComponent => TryGet(typeof(T), out component);

        public bool TryGet<T>(Type type, out T component) where T : VolumeComponent
        {
            component = components.FirstOrDefault(c => c != null && c.GetType() == type) as T;
            return component != null;
        }

        public bool TryGetSubclassOf<T>(Type type, out T component) where T : VolumeComponent
        {
            component = components.FirstOrDefault(c => c != null && type.IsInstanceOfType(c)) as T;
            return component != null;
        }

        public void Reset() => components.Clear();
    }

    /// <summary>A post-processing volume (no effect): its profile, weight, priority and extent.</summary>
    public class Volume : Behaviour
    {
        [SerializeField] private VolumeProfile m_SharedProfile;
        [SerializeField] private float m_Weight = 1f;
        [SerializeField] private float m_Priority;
        [SerializeField] private bool m_IsGlobal = true;
        [SerializeField] private float m_BlendDistance;
        private VolumeProfile m_InstanceProfile;

        public bool isGlobal { get => m_IsGlobal; set => m_IsGlobal = value; }

        /// <summary>
        /// The value is clamped to 0..1 on set. In Unity, weight is a plain field whose 0..1 range
        /// only limits the Inspector slider, so values written from script are stored as given.
        /// </summary>
        public float weight { get => m_Weight; set => m_Weight = Mathf.Clamp01(value); }

        public float priority { get => m_Priority; set => m_Priority = value; }

        public float blendDistance { get => m_BlendDistance; set => m_BlendDistance = value; }

        public VolumeProfile sharedProfile
        {
            get => m_SharedProfile;
            set
            {
                m_SharedProfile = value;
                m_InstanceProfile = null;
            }
        }

        /// <summary>This volume's own profile: the shared one is copied on first read (as in Unity); setting uses it as given.</summary>
        public VolumeProfile profile
        {
            get
            {
                if (m_InstanceProfile == null)
                {
                    m_InstanceProfile = ScriptableObject.CreateInstance<VolumeProfile>();
                    if (m_SharedProfile != null)
                    {
                        m_InstanceProfile.name = m_SharedProfile.name + " (Instance)";
                        foreach (VolumeComponent c in m_SharedProfile.components)
                            if (c != null) m_InstanceProfile.components.Add((VolumeComponent)Instantiate(c));
                    }
                    m_SharedProfile = m_InstanceProfile;
                }
                return m_InstanceProfile;
            }
            set
            {
                m_SharedProfile = value;
                m_InstanceProfile = value;
            }
        }

        public bool HasInstantiatedProfile() => m_InstanceProfile != null;
    }
}

namespace UnityEngine.Rendering.Universal
{
    /// <summary>A 2D light (nothing is lit): type, color, intensity and the shape values.</summary>
    public class Light2D : Behaviour
    {
        public enum LightType { Parametric = 0, Freeform = 1, Sprite = 2, Point = 3, Global = 4 }

        [SerializeField] private LightType m_LightType = LightType.Point;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private float m_Intensity = 1f;
        [SerializeField] private float m_FalloffIntensity = 0.5f;
        [SerializeField] private float m_PointLightInnerRadius;
        [SerializeField] private float m_PointLightOuterRadius = 1f;
        [SerializeField] private float m_PointLightInnerAngle = 360f;
        [SerializeField] private float m_PointLightOuterAngle = 360f;
        [SerializeField] private bool m_ShadowsEnabled;
        [SerializeField] private float m_ShadowIntensity = 0.75f;
        [SerializeField] private float m_VolumeIntensity = 1f;
        [SerializeField] private bool m_VolumetricEnabled;
        [SerializeField] private int m_BlendStyleIndex;
        [SerializeField] private Sprite m_LightCookieSprite;
        [SerializeField] private Vector3[] m_ShapePath = new Vector3[0];

        public LightType lightType { get => m_LightType; set => m_LightType = value; }

        public Color color { get => m_Color; set => m_Color = value; }

        public float intensity { get => m_Intensity; set => m_Intensity = value; }

        public float falloffIntensity { get => m_FalloffIntensity; set => m_FalloffIntensity = Mathf.Clamp01(value); }

        public float pointLightInnerRadius { get => m_PointLightInnerRadius; set => m_PointLightInnerRadius = Mathf.Max(0f, value); }

        public float pointLightOuterRadius { get => m_PointLightOuterRadius; set => m_PointLightOuterRadius = Mathf.Max(0f, value); }

        public float pointLightInnerAngle { get => m_PointLightInnerAngle; set => m_PointLightInnerAngle = value; }

        public float pointLightOuterAngle { get => m_PointLightOuterAngle; set => m_PointLightOuterAngle = value; }

        public bool shadowsEnabled { get => m_ShadowsEnabled; set => m_ShadowsEnabled = value; }

        public float shadowIntensity { get => m_ShadowIntensity; set => m_ShadowIntensity = Mathf.Clamp01(value); }

        public float volumeIntensity { get => m_VolumeIntensity; set => m_VolumeIntensity = value; }

        public bool volumetricEnabled { get => m_VolumetricEnabled; set => m_VolumetricEnabled = value; }

        public int blendStyleIndex { get => m_BlendStyleIndex; set => m_BlendStyleIndex = value; }

        public Sprite lightCookieSprite { get => m_LightCookieSprite; set => m_LightCookieSprite = value; }

        public Vector3[] shapePath => m_ShapePath;

        public void SetShapePath(Vector3[] path) => m_ShapePath = path ?? new Vector3[0];
    }
}
