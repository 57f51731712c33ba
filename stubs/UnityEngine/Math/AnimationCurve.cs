// Stand-in for Unity's UnityEngine.AnimationCurve and UnityEngine.Keyframe (plain engine replacement; no Unity code).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>One key of an AnimationCurve: a value at a time, with incoming and outgoing slopes.</summary>
    [Serializable]
    public struct Keyframe
    {
        private float m_Time;
        private float m_Value;
        private float m_InTangent;
        private float m_OutTangent;
        private float m_InWeight;
        private float m_OutWeight;

        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = 0f;
            m_OutTangent = 0f;
            m_InWeight = 0f;
            m_OutWeight = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
            m_InWeight = 0f;
            m_OutWeight = 0f;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent, float inWeight, float outWeight)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
            m_InWeight = inWeight;
            m_OutWeight = outWeight;
        }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
        /// <summary>Stored only; evaluation uses plain (unweighted) Hermite tangents.</summary>
        public float inWeight { get => m_InWeight; set => m_InWeight = value; }
        /// <summary>Stored only; evaluation uses plain (unweighted) Hermite tangents.</summary>
        public float outWeight { get => m_OutWeight; set => m_OutWeight = value; }
    }

    /// <summary>
    /// Curve of keyframes evaluated by cubic Hermite interpolation between keys (an infinite tangent makes
    /// the segment stepped); before the first key and after the last it holds their values.
    /// </summary>
    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        private List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            SetKeys(keys);
        }

        /// <summary>A copy of the keys, ordered by time; setting replaces them all (sorted by time).</summary>
        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set => SetKeys(value);
        }

        public int length => m_Keys.Count;

        public Keyframe this[int index] => m_Keys[index];

        private void SetKeys(Keyframe[] keys)
        {
            m_Keys = new List<Keyframe>();
            if (keys == null) return;
            m_Keys.AddRange(keys);
            SortKeys();
        }

        private void SortKeys()
        {
            // Stable sort by time.
            var indexed = new List<KeyValuePair<int, Keyframe>>();
            for (int i = 0; i < m_Keys.Count; i++) indexed.Add(new KeyValuePair<int, Keyframe>(i, m_Keys[i]));
            indexed.Sort((a, b) =>
            {
                int c = a.Value.time.CompareTo(b.Value.time);
                return c != 0 ? c : a.Key.CompareTo(b.Key);
            });
            m_Keys.Clear();
            foreach (var pair in indexed) m_Keys.Add(pair.Value);
        }

        /// <summary>The curve's value at time.</summary>
        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0) return 0f;
            Keyframe first = m_Keys[0];
            if (count == 1 || time <= first.time) return first.value;
            Keyframe last = m_Keys[count - 1];
            if (time >= last.time) return last.value;

            int i = 0;
            while (i < count - 2 && time >= m_Keys[i + 1].time) i++;
            Keyframe k0 = m_Keys[i];
            Keyframe k1 = m_Keys[i + 1];

            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;

            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * k0.outTangent * dt + h01 * k1.value + h11 * k1.inTangent * dt;
        }

        /// <summary>Adds a key with flat tangents; -1 when a key already stands at that time.</summary>
        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

        /// <summary>Adds a key and returns its index; -1 when a key already stands at that time.</summary>
        public int AddKey(Keyframe key)
        {
            for (int i = 0; i < m_Keys.Count; i++)
            {
                if (m_Keys[i].time == key.time) return -1;
            }
            int index = 0;
            while (index < m_Keys.Count && m_Keys[index].time < key.time) index++;
            m_Keys.Insert(index, key);
            return index;
        }

        /// <summary>Replaces the key at index and returns its new index after sorting; -1 if another key holds its time.</summary>
        public int MoveKey(int index, Keyframe key)
        {
            if (index < 0 || index >= m_Keys.Count) throw new ArgumentOutOfRangeException(nameof(index));
            for (int i = 0; i < m_Keys.Count; i++)
            {
                if (i != index && m_Keys[i].time == key.time) return -1;
            }
            m_Keys.RemoveAt(index);
            return AddKey(key);
        }

        public void RemoveKey(int index)
        {
            if (index < 0 || index >= m_Keys.Count) throw new ArgumentOutOfRangeException(nameof(index));
            m_Keys.RemoveAt(index);
        }

        public void ClearKeys() => m_Keys.Clear();

        public void CopyFrom(AnimationCurve other)
        {
            m_Keys = other == null ? new List<Keyframe>() : new List<Keyframe>(other.m_Keys);
        }

        /// <summary>Straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, tangent),
                new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        /// <summary>S-shaped curve from (timeStart, valueStart) to (timeEnd, valueEnd) with flat ends.</summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, 0f),
                new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        /// <summary>Flat curve of value between timeStart and timeEnd.</summary>
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return Linear(timeStart, value, timeEnd, value);
        }

        public bool Equals(AnimationCurve other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (m_Keys.Count != other.m_Keys.Count) return false;
            for (int i = 0; i < m_Keys.Count; i++)
            {
                if (!m_Keys[i].Equals(other.m_Keys[i])) return false;
            }
            return true;
        }

        public override bool Equals(object obj) => obj is AnimationCurve c && Equals(c);

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (var k in m_Keys) hash = hash * 31 + k.GetHashCode();
            return hash;
        }
    }
}
