// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: only the members RhinoTrim calls.
using System;

namespace Rhino.Geometry
{
    /// <summary>A pair of numbers, T0 to T1 (a curve domain or a parameter range).</summary>
    [Serializable]
    public struct Interval
    {
        internal double m_t0;
        internal double m_t1;

        public Interval(double t0, double t1)
        {
            m_t0 = t0;
            m_t1 = t1;
        }

        public double T0 { get => m_t0; set => m_t0 = value; }
        public double T1 { get => m_t1; set => m_t1 = value; }

        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m_t0;
                    case 1: return m_t1;
                }
                throw new IndexOutOfRangeException();
            }
            set
            {
                switch (index)
                {
                    case 0: m_t0 = value; break;
                    case 1: m_t1 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Min, Max, Length, ParameterAt and NormalizedParameterAt are internal in this stub, so
        /// code outside its assembly cannot call them; in RhinoCommon they are public members of
        /// Interval.
        /// </summary>
        internal double Min => Math.Min(m_t0, m_t1);
        internal double Max => Math.Max(m_t0, m_t1);
        internal double Length => m_t1 - m_t0;
        internal double ParameterAt(double normalized) => m_t0 + normalized * (m_t1 - m_t0);
        internal double NormalizedParameterAt(double t) => m_t1 == m_t0 ? 0 : (t - m_t0) / (m_t1 - m_t0);

        public static bool operator ==(Interval a, Interval b) => a.m_t0 == b.m_t0 && a.m_t1 == b.m_t1;
        public static bool operator !=(Interval a, Interval b) => !(a == b);

        public override bool Equals(object obj) => obj is Interval i && this == i;
        public override int GetHashCode() => m_t0.GetHashCode() ^ (m_t1.GetHashCode() * 397);
        public override string ToString() => FormattableString.Invariant($"{m_t0},{m_t1}");
    }
}
