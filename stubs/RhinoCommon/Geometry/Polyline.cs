// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: only the members RhinoTrim calls.
using System;
using System.Collections;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Collections
{
    /// <summary>A list of T (the base of Polyline).</summary>
    [Serializable]
    public class RhinoList<T> : IList<T>
    {
        internal List<T> m_items = new List<T>();

        public RhinoList()
        {
        }

        internal RhinoList(IEnumerable<T> items)
        {
            if (items != null)
                m_items.AddRange(items);
        }

        public int Count => m_items.Count;

        public T this[int index]
        {
            get => m_items[index];
            set => m_items[index] = value;
        }

        public void Add(T item) => m_items.Add(item);
        public void AddRange(IEnumerable<T> items) => m_items.AddRange(items);
        public void Insert(int index, T item) => m_items.Insert(index, item);
        public void RemoveAt(int index) => m_items.RemoveAt(index);
        public bool Remove(T item) => m_items.Remove(item);
        public void Clear() => m_items.Clear();
        public bool Contains(T item) => m_items.Contains(item);
        public int IndexOf(T item) => m_items.IndexOf(item);
        public void CopyTo(T[] array, int arrayIndex) => m_items.CopyTo(array, arrayIndex);
        public T[] ToArray() => m_items.ToArray();
        bool ICollection<T>.IsReadOnly => false;

        public IEnumerator<T> GetEnumerator() => m_items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => m_items.GetEnumerator();
    }
}

namespace Rhino.Geometry
{
    /// <summary>An ordered list of points joined by straight segments.</summary>
    [Serializable]
    public class Polyline : Rhino.Collections.RhinoList<Point3d>
    {
        public Polyline()
        {
        }

        public Polyline(IEnumerable<Point3d> collection) : base(collection)
        {
        }

        /// <summary>Total length of the segments.</summary>
        public double Length
        {
            get
            {
                double len = 0;
                for (int i = 1; i < m_items.Count; i++)
                    len += m_items[i - 1].DistanceTo(m_items[i]);
                return len;
            }
        }

        /// <summary>Index of the vertex nearest testPoint, -1 when empty.</summary>
        public int ClosestIndex(Point3d testPoint)
        {
            int best = -1;
            double bestDist = double.MaxValue;
            for (int i = 0; i < m_items.Count; i++)
            {
                double d = m_items[i].DistanceTo(testPoint);
                if (d < bestDist)
                {
                    bestDist = d;
                    best = i;
                }
            }
            return best;
        }

        /// <summary>The point at parameter t: vertex i at t = i, straight between vertices.</summary>
        public Point3d PointAt(double t)
        {
            int n = m_items.Count;
            if (n == 0)
                return Point3d.Unset;
            if (n == 1 || t <= 0)
                return m_items[0];
            if (t >= n - 1)
                return m_items[n - 1];
            int i = (int)Math.Floor(t);
            return new Line(m_items[i], m_items[i + 1]).PointAt(t - i);
        }
    }
}
