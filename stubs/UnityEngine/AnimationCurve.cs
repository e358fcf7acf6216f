// Stand-in for Unity's UnityEngine.AnimationCurve and Keyframe: Hermite segments between keys, clamped outside.
using System;

namespace UnityEngine {
    [Serializable]
    public struct Keyframe {
        /// <summary>
        /// Unity's Keyframe also has inWeight, outWeight and weightedMode for weighted tangents;
        /// this stub has none of them, so Evaluate uses only the unweighted Hermite form.
        /// </summary>
        float m_Time;
        float m_Value;
        float m_InTangent;
        float m_OutTangent;

        public Keyframe(float time, float value) { m_Time = time; m_Value = value; m_InTangent = 0f; m_OutTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) {
            m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
        public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
        public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
    }

    [Serializable]
    public class AnimationCurve {
        Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public AnimationCurve() { m_Keys = new Keyframe[0]; }

        /// A copy of the keys, sorted by time; setting sorts a copy.
        public Keyframe[] keys {
            get { return (Keyframe[])m_Keys.Clone(); }
            set {
                Keyframe[] k = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(k, (a, b) => a.time.CompareTo(b.time));
                m_Keys = k;
            }
        }

        public float Evaluate(float time) {
            int n = m_Keys.Length;
            if (n == 0) return 0f;
            // Unity also extrapolates by preWrapMode and postWrapMode, which clamp by default;
            // this stub has no wrap modes, so it always holds the end values.
            if (n == 1 || time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            Keyframe k0 = m_Keys[i - 1], k1 = m_Keys[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f) return k1.value;
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = (time - k0.time) / dt;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            float t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
        }

        /// Sets both tangents of the key to a weighted mean of the slopes to its neighbours (Unity's spline slope).
        public void SmoothTangents(int index, float weight) {
            int n = m_Keys.Length;
            if (n < 2 || index < 0 || index >= n) return;
            float m;
            if (index == 0) {
                m = Slope(m_Keys[0], m_Keys[1]);
            } else if (index == n - 1) {
                m = Slope(m_Keys[n - 2], m_Keys[n - 1]);
            } else {
                float m1 = Slope(m_Keys[index - 1], m_Keys[index]);
                float m2 = Slope(m_Keys[index], m_Keys[index + 1]);
                m = (1f + weight) * 0.5f * m1 + (1f - weight) * 0.5f * m2;
            }
            m_Keys[index].inTangent = m;
            m_Keys[index].outTangent = m;
        }

        static float Slope(Keyframe a, Keyframe b) {
            float dx = b.time - a.time;
            return Math.Abs(dx) > 0.0001f ? (b.value - a.value) / dx : 0f;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }
    }
}
