// Stand-in for Unity's AnimationCurve: keys of time and value, straight lines between them, clamped outside.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] float[] m_Times;
        [SerializeField] float[] m_Values;

        /// <summary>An empty curve, as a scene gives a serialized curve nobody edited; it evaluates to 0.</summary>
        public AnimationCurve()
        {
            m_Times = new float[0];
            m_Values = new float[0];
        }

        AnimationCurve(float[] times, float[] values)
        {
            m_Times = times;
            m_Values = values;
        }

        /// <summary>A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
                return new AnimationCurve(new[] { timeStart }, new[] { valueStart });
            if (timeStart > timeEnd)
                return new AnimationCurve(new[] { timeEnd, timeStart }, new[] { valueEnd, valueStart });
            return new AnimationCurve(new[] { timeStart, timeEnd }, new[] { valueStart, valueEnd });
        }

        /// <summary>The curve's value at time; before the first key the first value, after the last key the last value.</summary>
        public float Evaluate(float time)
        {
            int n = m_Times.Length;
            if (n == 0)
                return 0f;
            if (time <= m_Times[0])
                return m_Values[0];
            if (time >= m_Times[n - 1])
                return m_Values[n - 1];
            int i = Array.BinarySearch(m_Times, time);
            if (i >= 0)
                return m_Values[i];
            int next = ~i;
            int prev = next - 1;
            float t = (time - m_Times[prev]) / (m_Times[next] - m_Times[prev]);
            return m_Values[prev] + (m_Values[next] - m_Values[prev]) * t;
        }
    }
}
