// Stand-in for RhinoCommon (part of the Rhino 3D host API), not the real library: only the members RhinoTrim calls.
// Surfaces, breps and meshes are kept in their plainest form: a surface is its defining shape, a brep a list of
// surfaces, a mesh its vertices (and so its bounding box).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    /// <summary>A surface with parameters (u, v).</summary>
    [Serializable]
    public abstract class Surface : GeometryBase
    {
        public override bool HasBrepForm => true;

        internal abstract Interval DomainU { get; }
        internal abstract Interval DomainV { get; }

        internal abstract Point3d PointAt(double u, double v);

        /// <summary>Parameters of the surface point closest to testPoint.</summary>
        public abstract bool ClosestPoint(Point3d testPoint, out double u, out double v);

        /// <summary>Unit normal at (u, v), from the partial derivatives.</summary>
        internal virtual Vector3d NormalAt(double u, double v)
        {
            // NormalAt is internal in this stub and is estimated from central differences of
            // PointAt, one-sided at the ends of the domain. RhinoCommon's public Surface.NormalAt
            // evaluates the surface's derivatives instead. Here, where the cross product of the
            // two differences has no length, Unitize fails and the zero vector is returned.
            var du = DomainU;
            var dv = DomainV;
            double hu = Math.Max(1e-7, Math.Abs(du.Length) * 1e-6), hv = Math.Max(1e-7, Math.Abs(dv.Length) * 1e-6);
            double u0 = Math.Max(du.Min, u - hu), u1 = Math.Min(du.Max, u + hu);
            double v0 = Math.Max(dv.Min, v - hv), v1 = Math.Min(dv.Max, v + hv);
            var n = Vector3d.CrossProduct(PointAt(u1, v) - PointAt(u0, v), PointAt(u, v1) - PointAt(u, v0));
            n.Unitize();
            return n;
        }

        /// <summary>How many steps along u and v keep a mesh of the surface within tolerance.</summary>
        internal virtual void MeshDensity(double tolerance, out int nu, out int nv)
        {
            nu = 1;
            nv = 1;
        }

        internal override BoundingBox ComputeBoundingBox()
        {
            MeshDensity(RhinoMath.SqrtEpsilon, out int nu, out int nv);
            var box = new BoundingBox(Grid(Math.Max(nu, 8), Math.Max(nv, 8)));
            return box;
        }

        internal List<Point3d> Grid(int nu, int nv)
        {
            var pts = new List<Point3d>();
            var du = DomainU;
            var vs = GridV(nv);
            for (int i = 0; i <= nu; i++)
                foreach (var v in vs)
                    pts.Add(PointAt(du.ParameterAt((double)i / nu), v));
            return pts;
        }

        /// <summary>The v values of a grid with nv steps (even steps unless a surface knows better).</summary>
        internal virtual List<double> GridV(int nv)
        {
            var dv = DomainV;
            var vs = new List<double>();
            for (int j = 0; j <= nv; j++)
                vs.Add(dv.ParameterAt((double)j / nv));
            return vs;
        }

        /// <summary>Closest point by a grid search refined around the best grid point.</summary>
        internal bool GridClosestPoint(Point3d testPoint, out double u, out double v)
        {
            var du = DomainU;
            var dv = DomainV;
            u = du.m_t0;
            v = dv.m_t0;
            double ua = du.Min, ub = du.Max, va = dv.Min, vb = dv.Max;
            const int n = 16;
            for (int pass = 0; pass < 6; pass++)
            {
                double best = double.MaxValue;
                double bu = u, bv = v;
                for (int i = 0; i <= n; i++)
                    for (int j = 0; j <= n; j++)
                    {
                        double uu = ua + (ub - ua) * i / n, vv = va + (vb - va) * j / n;
                        double d = PointAt(uu, vv).DistanceTo(testPoint);
                        if (d < best)
                        {
                            best = d;
                            bu = uu;
                            bv = vv;
                        }
                    }
                u = bu;
                v = bv;
                double su = (ub - ua) / n, sv = (vb - va) / n;
                ua = Math.Max(du.Min, u - su);
                ub = Math.Min(du.Max, u + su);
                va = Math.Max(dv.Min, v - sv);
                vb = Math.Min(dv.Max, v + sv);
            }
            return true;
        }
    }

    /// <summary>A rectangle in a plane: u runs along the plane's X axis over xExtents, v along Y over yExtents.</summary>
    [Serializable]
    public class PlaneSurface : Surface
    {
        internal Plane m_plane;
        internal Interval m_x;
        internal Interval m_y;

        public PlaneSurface(Plane plane, Interval xExtents, Interval yExtents)
        {
            m_plane = plane;
            m_x = xExtents;
            m_y = yExtents;
        }

        internal override Interval DomainU => m_x;
        internal override Interval DomainV => m_y;

        internal override Point3d PointAt(double u, double v) => m_plane.PointAt(u, v);

        internal override Vector3d NormalAt(double u, double v) => m_plane.m_zaxis;

        public override bool ClosestPoint(Point3d testPoint, out double u, out double v)
        {
            m_plane.ClosestParameter(testPoint, out u, out v);
            u = Math.Max(m_x.Min, Math.Min(m_x.Max, u));
            v = Math.Max(m_y.Min, Math.Min(m_y.Max, v));
            return true;
        }

        internal override BoundingBox ComputeBoundingBox() => new BoundingBox(Grid(1, 1));

        public override bool Transform(Transform xform)
        {
            var o = xform * m_plane.m_origin;
            var x = xform * (m_plane.m_origin + m_plane.m_xaxis) - o;
            var y = xform * (m_plane.m_origin + m_plane.m_yaxis) - o;
            double sx = x.Length, sy = y.Length;
            if (sx <= 0 || sy <= 0 || !m_plane.Transform(xform))
                return false;
            m_x = new Interval(m_x.m_t0 * sx, m_x.m_t1 * sx);
            m_y = new Interval(m_y.m_t0 * sy, m_y.m_t1 * sy);
            Changed();
            return true;
        }

        internal override bool SameGeometry(GeometryBase other)
        {
            var o = (PlaneSurface)other;
            return o.m_plane == m_plane && o.m_x == m_x && o.m_y == m_y;
        }
    }

    /// <summary>A profile curve turned about an axis: u is the angle (0 to 2π), v the profile's parameter.</summary>
    [Serializable]
    public class RevSurface : Surface
    {
        internal Curve m_profile;
        internal Line m_axis;

        RevSurface(Curve profile, Line axis)
        {
            m_profile = profile;
            m_axis = axis;
        }

        public static RevSurface Create(Curve revoluteCurve, Line axisOfRevolution)
        {
            if (revoluteCurve == null || revoluteCurve.Segments.Count == 0 || !axisOfRevolution.IsValid)
                return null;
            return new RevSurface(revoluteCurve.DuplicateCurve(), axisOfRevolution);
        }

        public static RevSurface Create(Polyline revolutePolyline, Line axisOfRevolution)
        {
            if (revolutePolyline == null || revolutePolyline.Count < 2)
                return null;
            return Create(new PolylineCurve(revolutePolyline), axisOfRevolution);
        }

        internal override Interval DomainU => new Interval(0, 2 * Math.PI);
        internal override Interval DomainV => m_profile.Domain;

        internal override Point3d PointAt(double u, double v)
            => Geometry.Transform.Rotation(u, m_axis.Direction, m_axis.m_from) * m_profile.PointAt(v);

        /// <summary>Radial direction of the profile (from its point farthest from the axis).</summary>
        Vector3d ReferenceRadial()
        {
            Vector3d best = new Vector3d(0, 0, 0);
            foreach (var p in m_profile.SamplePoints(8))
            {
                var r = p - m_axis.PointAt(m_axis.ClosestParameter(p));
                if (r.Length > best.Length)
                    best = r;
            }
            return best;
        }

        public override bool ClosestPoint(Point3d testPoint, out double u, out double v)
        {
            u = 0;
            v = m_profile.Domain.m_t0;
            var reference = ReferenceRadial();
            var radial = testPoint - m_axis.PointAt(m_axis.ClosestParameter(testPoint));
            if (reference.Length > 0 && radial.Length > 0)
            {
                u = Vector3d.VectorAngle(reference, radial, m_axis.Direction);
                if (u == RhinoMath.UnsetValue)
                    u = 0;
            }
            var back = Geometry.Transform.Rotation(-u, m_axis.Direction, m_axis.m_from) * testPoint;
            return m_profile.ClosestPoint(back, out v);
        }

        internal override void MeshDensity(double tolerance, out int nu, out int nv)
        {
            double r = Math.Max(ReferenceRadial().Length, RhinoMath.ZeroTolerance);
            nu = tolerance > 0 && tolerance < r ? (int)Math.Ceiling(2 * Math.PI / (2 * Math.Acos(1 - tolerance / r))) : 16;
            nu = Math.Max(8, Math.Min(nu, 128));
            nv = Math.Max(1, m_profile.Segments.Count);
        }

        /// <summary>The profile's corners, and points along its arcs.</summary>
        internal override List<double> GridV(int nv)
        {
            var vs = new List<double>();
            foreach (var s in m_profile.Segments)
            {
                if (vs.Count == 0)
                    vs.Add(s.T0);
                int n = s.IsArc ? 8 : 1;
                for (int k = 1; k <= n; k++)
                    vs.Add(s.T0 + (s.T1 - s.T0) * k / n);
            }
            return vs;
        }

        internal override BoundingBox ComputeBoundingBox()
        {
            // each profile point sweeps a circle about the axis
            var box = BoundingBox.Empty;
            var dir = m_axis.Direction;
            foreach (var p in m_profile.SamplePoints(16))
            {
                var c = m_axis.PointAt(m_axis.ClosestParameter(p));
                double r = (p - c).Length;
                box.Union(new Circle(new Plane(c, dir), r).BoundingBox);
            }
            return box;
        }

        public override bool Transform(Transform xform)
        {
            var profile = m_profile.DuplicateCurve();
            var axis = m_axis;
            if (!profile.Transform(xform) || !axis.Transform(xform))
                return false;
            m_profile = profile;
            m_axis = axis;
            Changed();
            return true;
        }

        internal override void CopyFrom(GeometryBase source)
        {
            m_profile = m_profile.DuplicateCurve();
        }

        internal override bool SameGeometry(GeometryBase other)
        {
            var o = (RevSurface)other;
            return o.m_axis == m_axis && GeometryEquals(o.m_profile, m_profile);
        }
    }

    /// <summary>
    /// A NURBS surface; the stand-in makes only spheres (CreateFromSphere): u is the longitude from the X axis
    /// (0 to 2π), v the latitude (-π/2 to π/2).
    /// </summary>
    [Serializable]
    public class NurbsSurface : Surface
    {
        internal Point3d m_center;
        internal double m_radius;
        internal Plane m_frame;

        NurbsSurface(Sphere sphere)
        {
            m_center = sphere.m_center;
            m_radius = sphere.m_radius;
            m_frame = new Plane(sphere.m_center, Vector3d.XAxis, Vector3d.YAxis);
        }

        public static NurbsSurface CreateFromSphere(Sphere sphere)
        {
            if (!sphere.m_center.IsValid || !(sphere.m_radius > 0))
                return null;
            return new NurbsSurface(sphere);
        }

        internal override Interval DomainU => new Interval(0, 2 * Math.PI);
        internal override Interval DomainV => new Interval(-0.5 * Math.PI, 0.5 * Math.PI);

        internal override Point3d PointAt(double u, double v)
            => m_frame.PointAt(m_radius * Math.Cos(v) * Math.Cos(u), m_radius * Math.Cos(v) * Math.Sin(u), m_radius * Math.Sin(v));

        internal override Vector3d NormalAt(double u, double v)
        {
            var n = PointAt(u, v) - m_frame.m_origin;
            n.Unitize();
            return n;
        }

        public override bool ClosestPoint(Point3d testPoint, out double u, out double v)
        {
            var local = m_frame.ToLocal(testPoint);
            double rxy = Math.Sqrt(local.m_x * local.m_x + local.m_y * local.m_y);
            u = Math.Atan2(local.m_y, local.m_x);
            if (u < 0)
                u += 2 * Math.PI;
            v = (rxy == 0 && local.m_z == 0) ? 0 : Math.Atan2(local.m_z, rxy);
            return true;
        }

        /// <summary>The shortest path over the sphere between two (u, v) points: a great-circle arc.</summary>
        public Curve ShortPath(Point2d start, Point2d end, double tolerance)
        {
            // RhinoCommon declares ShortPath on Surface and computes a shortest path for any
            // surface. This stub has it only on the sphere and builds an exact great-circle arc,
            // ignoring tolerance. It gives a LineCurve when the two points coincide, and for
            // opposite points it picks one half circle through a perpendicular of d0.
            var p0 = PointAt(start.m_x, start.m_y);
            var p1 = PointAt(end.m_x, end.m_y);
            var center = m_frame.m_origin;
            var d0 = p0 - center;
            var d1 = p1 - center;
            double angle = Vector3d.VectorAngle(d0, d1);
            if (angle == RhinoMath.UnsetValue || angle <= RhinoMath.ZeroTolerance)
                return new LineCurve(p0, p1);
            var y = d1 - ((d1 * d0) / (d0 * d0)) * d0;
            if (y.Length <= RhinoMath.ZeroTolerance * m_radius)
                y = d0.Perpendicular();
            var plane = new Plane(center, d0, y);
            return new ArcCurve(new Arc(plane, m_radius, new Interval(0, angle)));
        }

        internal override void MeshDensity(double tolerance, out int nu, out int nv)
        {
            nu = tolerance > 0 && tolerance < m_radius ? (int)Math.Ceiling(2 * Math.PI / (2 * Math.Acos(1 - tolerance / m_radius))) : 16;
            nu = Math.Max(8, Math.Min(nu, 128));
            nv = Math.Max(4, nu / 2);
        }

        internal override BoundingBox ComputeBoundingBox() => new Sphere(m_frame.m_origin, m_radius).BoundingBox;

        public override bool Transform(Transform xform)
        {
            // In this stub, transforms that IsSimilarity rejects make this return false, because
            // the surface is kept as a sphere (a frame plus a radius). RhinoCommon transforms the
            // control points of a NURBS surface, so it also accepts non-uniform scales.
            if (!xform.IsSimilarity(out double scale))
                return false;
            if (!m_frame.Transform(xform))
                return false;
            m_radius *= scale;
            Changed();
            return true;
        }

        internal override bool SameGeometry(GeometryBase other)
        {
            var o = (NurbsSurface)other;
            return o.m_frame == m_frame && o.m_radius == m_radius;
        }
    }

    /// <summary>A boundary representation: here just its faces' surfaces.</summary>
    [Serializable]
    public class Brep : GeometryBase
    {
        internal List<Surface> m_faces = new List<Surface>();

        Brep()
        {
        }

        public override bool HasBrepForm => true;

        /// <summary>A brep from a brep (a copy) or a surface; null for other geometry.</summary>
        public static Brep TryConvertBrep(GeometryBase geometry)
        {
            switch (geometry)
            {
                case Brep brep:
                    return (Brep)brep.Duplicate();
                case Surface surface:
                    var result = new Brep();
                    result.m_faces.Add((Surface)surface.Duplicate());
                    return result;
            }
            return null;
        }

        /// <summary>The brep point closest to testPoint within maximumDistance (0 = any distance), with its normal.</summary>
        public bool ClosestPoint(Point3d testPoint, out Point3d closestPoint, out ComponentIndex ci, out double s, out double t, double maximumDistance, out Vector3d normal)
        {
            closestPoint = Point3d.Unset;
            ci = new ComponentIndex(-1, -1);
            s = t = RhinoMath.UnsetValue;
            normal = Vector3d.Unset;
            double best = double.MaxValue;
            for (int i = 0; i < m_faces.Count; i++)
            {
                var face = m_faces[i];
                if (!face.ClosestPoint(testPoint, out double u, out double v))
                    continue;
                var p = face.PointAt(u, v);
                double d = p.DistanceTo(testPoint);
                if (d < best)
                {
                    best = d;
                    closestPoint = p;
                    s = u;
                    t = v;
                    normal = face.NormalAt(u, v);
                    ci = new ComponentIndex(1, i);
                }
            }
            if (best == double.MaxValue || (maximumDistance > 0 && best > maximumDistance))
            {
                closestPoint = Point3d.Unset;
                return false;
            }
            return true;
        }

        public override bool Transform(Transform xform)
        {
            var faces = m_faces.Select(f => (Surface)f.Duplicate()).ToList();
            foreach (var f in faces)
                if (!f.Transform(xform))
                    return false;
            m_faces = faces;
            Changed();
            return true;
        }

        internal override BoundingBox ComputeBoundingBox()
        {
            var box = BoundingBox.Empty;
            foreach (var f in m_faces)
                box.Union(f.ComputeBoundingBox());
            return box;
        }

        internal override void CopyFrom(GeometryBase source)
        {
            m_faces = m_faces.Select(f => (Surface)f.Duplicate()).ToList();
        }

        internal override bool SameGeometry(GeometryBase other)
        {
            var o = (Brep)other;
            if (o.m_faces.Count != m_faces.Count)
                return false;
            for (int i = 0; i < m_faces.Count; i++)
                if (!GeometryEquals(o.m_faces[i], m_faces[i]))
                    return false;
            return true;
        }
    }

    /// <summary>Meshing settings; only the tolerance (largest distance from the surface) is used.</summary>
    public class MeshingParameters
    {
        double m_tolerance;

        internal MeshingParameters(double tolerance)
        {
            m_tolerance = tolerance;
        }

        public double Tolerance { get => m_tolerance; set => m_tolerance = value; }

        /// <summary>Fine settings (a new object each time).</summary>
        public static MeshingParameters DefaultAnalysisMesh => new MeshingParameters(0.01);

        /// <summary>Coarse settings (a new object each time).</summary>
        public static MeshingParameters FastRenderMesh => new MeshingParameters(0.1);
    }

    /// <summary>A mesh, kept as its vertices (which give its bounding box).</summary>
    [Serializable]
    public class Mesh : GeometryBase
    {
        internal Collections.MeshVertexList m_vertices = new Collections.MeshVertexList();

        internal Mesh(IEnumerable<Point3d> vertices)
        {
            m_vertices.AddRange(vertices);
        }

        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
        {
            if (brep == null)
                return null;
            return brep.m_faces.Select(f => CreateFromSurface(f, meshingParameters)).ToArray();
        }

        /// <summary>A mesh of the surface's grid, fine enough for the tolerance.</summary>
        public static Mesh CreateFromSurface(Surface surface, MeshingParameters parameters)
        {
            if (surface == null)
                return null;
            double tol = parameters?.Tolerance ?? 0.01;
            surface.MeshDensity(tol, out int nu, out int nv);
            return new Mesh(surface.Grid(nu, nv));
        }

        public Mesh DuplicateMesh() => (Mesh)Duplicate();

        /// <summary>
        /// True here as soon as there is one vertex, since this stub keeps no faces; RhinoCommon's
        /// Mesh.IsValid also fails a mesh that has no faces.
        /// </summary>
        public override bool IsValid => m_vertices.Count > 0;

        public override bool Transform(Transform xform)
        {
            if (!xform.IsValidInternal)
                return false;
            for (int i = 0; i < m_vertices.Count; i++)
                m_vertices[i] = xform * m_vertices[i];
            Changed();
            return true;
        }

        internal override BoundingBox ComputeBoundingBox() => new BoundingBox(m_vertices);

        internal override void CopyFrom(GeometryBase source)
        {
            m_vertices = new Collections.MeshVertexList(m_vertices);
        }

        internal override bool SameGeometry(GeometryBase other) => ((Mesh)other).m_vertices.SequenceEqual(m_vertices);
    }
}
