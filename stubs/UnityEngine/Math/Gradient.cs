// Stand-in for Unity's UnityEngine.Gradient, GradientColorKey, GradientAlphaKey and GradientMode (plain engine replacement; no Unity code).
using System;

namespace UnityEngine
{
    /// <summary>How a Gradient is evaluated between its keys.</summary>
    public enum GradientMode
    {
        /// <summary>Linear blend between neighbouring keys.</summary>
        Blend = 0,
        /// <summary>The value of the first key at or after the time, no blending.</summary>
        Fixed = 1,
        /// <summary>Perceptual blend (evaluated here as a linear blend).</summary>
        PerceptualBlend = 2,
    }

    /// <summary>Colour key of a Gradient (alpha ignored).</summary>
    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    /// <summary>Alpha key of a Gradient.</summary>
    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>
    /// Colour gradient over time 0..1 made of colour keys and alpha keys. A new gradient is white and opaque
    /// (keys at times 0 and 1), as in Unity.
    /// </summary>
    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        private GradientColorKey[] m_ColorKeys =
        {
            new GradientColorKey(Color.white, 0f),
            new GradientColorKey(Color.white, 1f),
        };

        private GradientAlphaKey[] m_AlphaKeys =
        {
            new GradientAlphaKey(1f, 0f),
            new GradientAlphaKey(1f, 1f),
        };

        private GradientMode m_Mode = GradientMode.Blend;

        /// <summary>A copy of the colour keys ordered by time; setting copies and sorts them.</summary>
        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set => m_ColorKeys = SortedCopy(value);
        }

        /// <summary>A copy of the alpha keys ordered by time; setting copies and sorts them.</summary>
        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set => m_AlphaKeys = SortedCopy(value);
        }

        public GradientMode mode
        {
            get => m_Mode;
            set => m_Mode = value;
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_ColorKeys = SortedCopy(colorKeys);
            m_AlphaKeys = SortedCopy(alphaKeys);
        }

        private static GradientColorKey[] SortedCopy(GradientColorKey[] keys)
        {
            if (keys == null) return new GradientColorKey[0];
            var copy = (GradientColorKey[])keys.Clone();
            var times = new float[copy.Length];
            for (int i = 0; i < copy.Length; i++) times[i] = copy[i].time;
            Array.Sort(times, copy);
            return copy;
        }

        private static GradientAlphaKey[] SortedCopy(GradientAlphaKey[] keys)
        {
            if (keys == null) return new GradientAlphaKey[0];
            var copy = (GradientAlphaKey[])keys.Clone();
            var times = new float[copy.Length];
            for (int i = 0; i < copy.Length; i++) times[i] = copy[i].time;
            Array.Sort(times, copy);
            return copy;
        }

        /// <summary>The colour (with alpha from the alpha keys) at time, usually 0..1.</summary>
        public Color Evaluate(float time)
        {
            Color rgb = EvaluateColor(time);
            rgb.a = EvaluateAlpha(time);
            return rgb;
        }

        private Color EvaluateColor(float time)
        {
            var keys = m_ColorKeys;
            if (keys.Length == 0) return Color.white;
            if (time <= keys[0].time) return keys[0].color;
            int last = keys.Length - 1;
            if (time >= keys[last].time) return keys[last].color;

            for (int i = 0; i < last; i++)
            {
                GradientColorKey k0 = keys[i];
                GradientColorKey k1 = keys[i + 1];
                if (time > k1.time) continue;
                if (m_Mode == GradientMode.Fixed) return k1.color;
                float span = k1.time - k0.time;
                float t = span > 0f ? (time - k0.time) / span : 1f;
                return Color.LerpUnclamped(k0.color, k1.color, t);
            }
            return keys[last].color;
        }

        private float EvaluateAlpha(float time)
        {
            var keys = m_AlphaKeys;
            if (keys.Length == 0) return 1f;
            if (time <= keys[0].time) return keys[0].alpha;
            int last = keys.Length - 1;
            if (time >= keys[last].time) return keys[last].alpha;

            for (int i = 0; i < last; i++)
            {
                GradientAlphaKey k0 = keys[i];
                GradientAlphaKey k1 = keys[i + 1];
                if (time > k1.time) continue;
                if (m_Mode == GradientMode.Fixed) return k1.alpha;
                float span = k1.time - k0.time;
                float t = span > 0f ? (time - k0.time) / span : 1f;
                return Mathf.LerpUnclamped(k0.alpha, k1.alpha, t);
            }
            return keys[last].alpha;
        }

        public bool Equals(Gradient other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            if (m_Mode != other.m_Mode) return false;
            if (m_ColorKeys.Length != other.m_ColorKeys.Length || m_AlphaKeys.Length != other.m_AlphaKeys.Length) return false;
            for (int i = 0; i < m_ColorKeys.Length; i++)
            {
                if (!m_ColorKeys[i].color.Equals(other.m_ColorKeys[i].color) || m_ColorKeys[i].time != other.m_ColorKeys[i].time)
                    return false;
            }
            for (int i = 0; i < m_AlphaKeys.Length; i++)
            {
                if (m_AlphaKeys[i].alpha != other.m_AlphaKeys[i].alpha || m_AlphaKeys[i].time != other.m_AlphaKeys[i].time)
                    return false;
            }
            return true;
        }

        public override bool Equals(object obj) => obj is Gradient g && Equals(g);

        public override int GetHashCode()
        {
            int hash = (int)m_Mode;
            foreach (var k in m_ColorKeys) hash = hash * 31 + k.color.GetHashCode() ^ k.time.GetHashCode();
            foreach (var k in m_AlphaKeys) hash = hash * 31 + k.alpha.GetHashCode() ^ k.time.GetHashCode();
            return hash;
        }
    }
}
