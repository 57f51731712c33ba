// Stand-in for Unity's UnityEngine.Animations.ParentConstraint, ConstraintSource and Axis (plain engine replacement; no Unity code).
using System;
using System.Collections.Generic;

namespace UnityEngine.Animations
{
    [Flags]
    public enum Axis { None = 0, X = 1, Y = 2, Z = 4 }

    /// <summary>A source of a constraint: a transform and its weight.</summary>
    [Serializable]
    public struct ConstraintSource
    {
        [SerializeField] private Transform m_SourceTransform;
        [SerializeField] private float m_Weight;

        public Transform sourceTransform { get => m_SourceTransform; set => m_SourceTransform = value; }

        public float weight { get => m_Weight; set => m_Weight = value; }
    }

    /// <summary>The members shared by constraints.</summary>
    public interface IConstraint
    {
        float weight { get; set; }
        bool constraintActive { get; set; }
        bool locked { get; set; }
        int sourceCount { get; }
        int AddSource(ConstraintSource source);
        void RemoveSource(int index);
        ConstraintSource GetSource(int index);
        void SetSource(int index, ConstraintSource source);
        void GetSources(List<ConstraintSource> sources);
        void SetSources(List<ConstraintSource> sources);
    }

    /// <summary>
    /// Moves (and, on its rotation axes, turns) its object with the weighted sources each frame while active:
    /// position = source position + source rotation * translation offset, only on translationAxis.
    /// With no source (or zero total weight) the object is left where it is.
    /// </summary>
    public sealed class ParentConstraint : Behaviour, IConstraint, IEngineUpdate
    {
        [SerializeField] private float m_Weight = 1f;
        [SerializeField] private bool m_Active;
        [SerializeField] private bool m_IsLocked;
        [SerializeField] private Axis m_TranslationAxis = Axis.X | Axis.Y | Axis.Z;
        [SerializeField] private Axis m_RotationAxis = Axis.X | Axis.Y | Axis.Z;
        [SerializeField] private Vector3 m_TranslationAtRest;
        [SerializeField] private Vector3 m_RotationAtRest;
        [SerializeField] private List<ConstraintSource> m_Sources = new List<ConstraintSource>();
        [SerializeField] private List<Vector3> m_TranslationOffsets = new List<Vector3>();
        [SerializeField] private List<Vector3> m_RotationOffsets = new List<Vector3>();

        public float weight { get => m_Weight; set => m_Weight = Mathf.Clamp01(value); }

        public bool constraintActive { get => m_Active; set => m_Active = value; }

        public bool locked { get => m_IsLocked; set => m_IsLocked = value; }

        public Axis translationAxis { get => m_TranslationAxis; set => m_TranslationAxis = value; }

        public Axis rotationAxis { get => m_RotationAxis; set => m_RotationAxis = value; }

        public Vector3 translationAtRest { get => m_TranslationAtRest; set => m_TranslationAtRest = value; }

        public Vector3 rotationAtRest { get => m_RotationAtRest; set => m_RotationAtRest = value; }

        public int sourceCount => m_Sources.Count;

        public Vector3[] translationOffsets
        {
            get => m_TranslationOffsets.ToArray();
            set => m_TranslationOffsets = Fit(value);
        }

        public Vector3[] rotationOffsets
        {
            get => m_RotationOffsets.ToArray();
            set => m_RotationOffsets = Fit(value);
        }

        private List<Vector3> Fit(Vector3[] values)
        {
            if (values == null || values.Length != m_Sources.Count)
                throw new ArgumentException("The number of offsets must match the number of sources.");
            return new List<Vector3>(values);
        }

        private void CheckIndex(int index)
        {
            if (index < 0 || index >= m_Sources.Count) throw new ArgumentOutOfRangeException(nameof(index));
        }

        public int AddSource(ConstraintSource source)
        {
            m_Sources.Add(source);
            m_TranslationOffsets.Add(Vector3.zero);
            m_RotationOffsets.Add(Vector3.zero);
            return m_Sources.Count - 1;
        }

        public void RemoveSource(int index)
        {
            CheckIndex(index);
            m_Sources.RemoveAt(index);
            m_TranslationOffsets.RemoveAt(index);
            m_RotationOffsets.RemoveAt(index);
        }

        public ConstraintSource GetSource(int index)
        {
            CheckIndex(index);
            return m_Sources[index];
        }

        public void SetSource(int index, ConstraintSource source)
        {
            CheckIndex(index);
            m_Sources[index] = source;
        }

        public void GetSources(List<ConstraintSource> sources)
        {
            sources.Clear();
            sources.AddRange(m_Sources);
        }

        public void SetSources(List<ConstraintSource> sources)
        {
            m_Sources = new List<ConstraintSource>(sources);
            while (m_TranslationOffsets.Count < m_Sources.Count) m_TranslationOffsets.Add(Vector3.zero);
            while (m_RotationOffsets.Count < m_Sources.Count) m_RotationOffsets.Add(Vector3.zero);
            if (m_TranslationOffsets.Count > m_Sources.Count) m_TranslationOffsets.RemoveRange(m_Sources.Count, m_TranslationOffsets.Count - m_Sources.Count);
            if (m_RotationOffsets.Count > m_Sources.Count) m_RotationOffsets.RemoveRange(m_Sources.Count, m_RotationOffsets.Count - m_Sources.Count);
        }

        public Vector3 GetTranslationOffset(int index)
        {
            CheckIndex(index);
            return m_TranslationOffsets[index];
        }

        public void SetTranslationOffset(int index, Vector3 value)
        {
            CheckIndex(index);
            m_TranslationOffsets[index] = value;
        }

        public Vector3 GetRotationOffset(int index)
        {
            CheckIndex(index);
            return m_RotationOffsets[index];
        }

        public void SetRotationOffset(int index, Vector3 value)
        {
            CheckIndex(index);
            m_RotationOffsets[index] = value;
        }

        void IEngineUpdate.EngineUpdate()
        {
            // With zero weight, or with no usable source at the check further down, the object
            // stays where it is here, while Unity moves it to translationAtRest and
            // rotationAtRest, which this stub only stores.
            if (!m_Active || m_Weight <= 0f) return;
            float total = 0f;
            Vector3 position = Vector3.zero;
            Vector3 euler = Vector3.zero;
            Quaternion firstRotation = Quaternion.identity;
            bool any = false;
            for (int i = 0; i < m_Sources.Count; i++)
            {
                ConstraintSource s = m_Sources[i];
                if (s.sourceTransform == null || s.weight <= 0f) continue;
                Quaternion r = s.sourceTransform.rotation;
                Vector3 offset = i < m_TranslationOffsets.Count ? m_TranslationOffsets[i] : Vector3.zero;
                Vector3 rotOffset = i < m_RotationOffsets.Count ? m_RotationOffsets[i] : Vector3.zero;
                position += (s.sourceTransform.position + r * offset) * s.weight;
                Quaternion full = r * Quaternion.Euler(rotOffset);
                if (!any) firstRotation = full;
                euler += full.eulerAngles * s.weight;
                total += s.weight;
                any = true;
            }
            if (!any || total <= 0f) return;
            position /= total;
            Vector3 current = transform.position;
            // Axes left out of translationAxis keep the object's current coordinate here; in Unity
            // they take the translationAtRest value instead.
            Vector3 target = new Vector3(
                (m_TranslationAxis & Axis.X) != 0 ? position.x : current.x,
                (m_TranslationAxis & Axis.Y) != 0 ? position.y : current.y,
                (m_TranslationAxis & Axis.Z) != 0 ? position.z : current.z);
            transform.position = Vector3.Lerp(current, target, m_Weight);
            if (m_RotationAxis == Axis.None) return;
            Vector3 currentEuler = transform.eulerAngles;
            Vector3 targetEuler = m_Sources.Count == 1 ? firstRotation.eulerAngles : euler / total;
            // As with position, rotation axes left out of rotationAxis keep the object's current
            // angle here, where Unity would use rotationAtRest.
            Vector3 e = new Vector3(
                (m_RotationAxis & Axis.X) != 0 ? targetEuler.x : currentEuler.x,
                (m_RotationAxis & Axis.Y) != 0 ? targetEuler.y : currentEuler.y,
                (m_RotationAxis & Axis.Z) != 0 ? targetEuler.z : currentEuler.z);
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(e), m_Weight);
        }
    }
}
