/*
 * Base tool that holds identity, display data and two component stacks, and builds the revolved
 * geometry shared by every cutter type. Subclasses override ToolRadius, GetShankLength and
 * BuildToolBody. BuildAllGeometry combines the body with a shank stacked on top of the body and a
 * cutting stack starting at Length, and GetPlacedGeometry moves the result onto any plane. Copies
 * get a new Id. Deserialization keeps the component arrays and turns them into lists only after
 * the object is complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Display;
using System.Runtime.Serialization;
using System.IO;
using RhinoTrim;

namespace RhinoTrim.Models
{
    [Serializable]
    partial class Tool : ISerializable
    {
        /// <summary>
        /// Set by each subclass constructor; the subclass CopyFrom overrides use it to reject tools
        /// of another type.
        /// </summary>
        internal ToolType Kind;
        internal string Name;
        internal Guid Id;
        internal int Number;
        /// <summary>
        /// Z at which the cutting stack begins and the base of GetTotalLength; it is serialized
        /// under the key "OuterToolDiameter".
        /// </summary>
        internal double Length;
        internal List<ToolComponent> ShankComponents;
        /// <summary>
        /// Raw shank array read by the deserializing constructor; it is read again only in
        /// SetValuesOnDeserialized.
        /// </summary>
        private ToolComponent[] _shankComponentsData;
        internal List<ToolComponent> CuttingComponents;
        private ToolComponent[] _cuttingComponentsData;

        internal Tool()
            : base()
        {
            Id = Guid.NewGuid();
            ShankComponents = new List<ToolComponent>();
            CuttingComponents = new List<ToolComponent>();
        }

        /// <summary>
        /// CopyFrom is virtual, so from a subclass copy constructor this runs the subclass override
        /// and fills that subclass's fields too. The new Id is assigned afterwards, so the copy
        /// does not keep the source's Id.
        /// </summary>
        internal Tool(Tool tool)
            : base()
        {
            CopyFrom(tool);
            Id = Guid.NewGuid();
        }

        internal Tool(SerializationInfo info, StreamingContext context)
            : base()
        {
            Kind = (ToolType) DocumentResourceFiles.GetValueOrDefault<int>(info, "Type");
            Name = DocumentResourceFiles.GetValueOrDefault<string>(info, "Description");
            Id = DocumentResourceFiles.GetValueOrDefault<System.Guid>(info, "Guid");
            Number = DocumentResourceFiles.GetValueOrDefault<int>(info, "DisplayOrder");
            Length = DocumentResourceFiles.GetValueOrDefault<double>(info, "OuterToolDiameter");
            // Only the arrays are kept here; the component lists stay null until the
            // OnDeserialized step.
            _shankComponentsData = DocumentResourceFiles.GetValueOrDefault<ToolComponent[]>(info, "_components");
            _cuttingComponentsData = DocumentResourceFiles.GetValueOrDefault<ToolComponent[]>(info, "_undershankcomponents");
        }

        /// <summary>
        /// Deserialization event. Executed after the creation of a class instance.
        /// </summary>
        /// <param name="context">Streaming context.</param>
        [OnDeserialized()]
        private void SetValuesOnDeserialized(StreamingContext context)
        {
            // The lists are rebuilt after the whole object graph has been deserialized. A missing
            // array gives an empty list, not null.
            ShankComponents = new List<ToolComponent>();
            if (_shankComponentsData != null)
                ShankComponents.AddRange(_shankComponentsData);
            CuttingComponents = new List<ToolComponent>();
            if (_cuttingComponentsData != null)
                CuttingComponents.AddRange(_cuttingComponentsData);
        }

        public override string ToString()
        {
            // Returns "" for a null or empty Name, so display code never gets null.
            return (String.IsNullOrEmpty(Name)) ? "" : String.Copy(Name);
        }

        internal virtual string Describe()
        {
            return String.Format(StringTable.Get(127), Number, Name);
        }
        internal virtual string Describe(int num)
        {
            return String.Format(StringTable.Get(32), num, Name);
        }

        internal virtual Tool Clone()
        {
            return new Tool(this);
        }

        internal virtual void CopyFrom(Tool tool)
        {
            Kind = tool.Kind;
            if (!String.IsNullOrEmpty(tool.Name))
                Name = String.Copy(tool.Name);
            else
                Name = "";
            Number = tool.Number;
            Length = tool.Length;
            // The lists are still null when this runs from the copy constructor, so they are
            // created here instead of cleared.
            if (ShankComponents == null)
                ShankComponents = new List<ToolComponent>();
            else
                ShankComponents.Clear();
            // Each component is added as its Clone result, not as the source instance.
            foreach (ToolComponent tc in tool.ShankComponents)
                ShankComponents.Add(tc.Clone());
            if (CuttingComponents == null)
                CuttingComponents = new List<ToolComponent>();
            else
                CuttingComponents.Clear();
            foreach (ToolComponent tc in tool.CuttingComponents)
                CuttingComponents.Add(tc.Clone());
        }

        internal virtual double ToolRadius()
        {
            return 0;
        }

        /// <summary>
        /// Height at which the shank starts, on top of the body; a base tool has no body.
        /// </summary>
        internal virtual double GetShankLength()
        {
            return 0;
        }

        /// <summary>
        /// The revolved cutting body about world Z; a base tool has no shape of its own.
        /// </summary>
        internal virtual GeometryBase BuildToolBody()
        {
            return null;
        }

        /// <summary>
        /// Builds a half-profile in the XZ plane from the axis at the body top, walks each shank
        /// component upward, then closes back to the axis and revolves it. With a body top at 30
        /// and one component of StartRadius 6, EndRadius 6 and Length 20, the points are (0,0,30),
        /// (3,0,30), (3,0,50), (0,0,50).
        /// </summary>
        internal GeometryBase BuildShankGeometry()
        {
            if (ShankComponents.Count == 0)
                return null;
            List<Point3d> pts = new List<Point3d>();
            double sumLength = GetShankLength();
            pts.Add(new Point3d(0, 0, sumLength));
            for (int i = 0; i < ShankComponents.Count; i++)
            {
                ToolComponent tc = ShankComponents[i];
                // A component with its own points is placed by shifting each point up by the
                // running Z; its Length field is then ignored.
                if (tc.Points != null)
                {
                    for (int j = 0; j < tc.Points.Length; j++)
                    {
                        Point3d c = tc.Points[j];
                        c[2] += sumLength;
                        if (j == 0)
                        {
                            // The first point is dropped when it equals the current end, so no
                            // zero-length segment is created.
                            if (pts[pts.Count - 1] != c)
                            {
                                pts.Add(c);
                                pts[pts.Count - 1] = c;
                            }
                        }
                        else
                        {
                            pts.Add(c);
                            pts[pts.Count - 1] = c;
                        }
                    }
                    // The next component continues from the Z of the last point added. An empty
                    // point array leaves the Z unchanged.
                    sumLength = pts[pts.Count - 1][2];
                    continue;
                }
                // Without points the component is a frustum: half of StartRadius at the current Z
                // up to half of EndRadius at Length higher.
                Point3d pt = new Point3d(tc.StartRadius / 2, 0, sumLength);
                Point3d pt1 = new Point3d(tc.EndRadius / 2, 0, sumLength + tc.Length);
                if (pt != pts[pts.Count - 1])
                    pts.Add(pt);
                pts.Add(pt1);
                sumLength += tc.Length;
                pts[pts.Count - 1] = pt1;
            }
            // Closing on the axis at the final Z caps the top of the revolved solid.
            pts.Add(new Point3d(0, 0, sumLength));
            Line axis = new Line(Point3d.Origin, new Point3d(0, 0, 1));
            RevSurface rs = RevSurface.Create(new Polyline(pts), axis);
            return rs;
        }
        internal GeometryBase BuildCuttingGeometry()
        {
            if (CuttingComponents.Count == 0)
                return null;
            List<Point3d> pts = new List<Point3d>();
            // The cutting stack is built the same way as the shank, but it starts at Length
            // instead of at the body top.
            double sumLength = Length;
            pts.Add(new Point3d(0, 0, sumLength));
            for (int i = 0; i < CuttingComponents.Count; i++)
            {
                ToolComponent tc = CuttingComponents[i];
                if (tc.Points != null)
                {
                    for (int j = 0; j < tc.Points.Length; j++)
                    {
                        Point3d c = tc.Points[j];
                        c[2] += sumLength;
                        if (j == 0)
                        {
                            if (pts[pts.Count - 1] != c)
                            {
                                pts.Add(c);
                                pts[pts.Count - 1] = c;
                            }
                        }
                        else
                        {
                            pts.Add(c);
                            pts[pts.Count - 1] = c;
                        }
                    }
                    sumLength = pts[pts.Count - 1][2];
                    continue;
                }
                Point3d pt = new Point3d(tc.StartRadius / 2, 0, sumLength);
                Point3d pt1 = new Point3d(tc.EndRadius / 2, 0, sumLength + tc.Length);
                if (pt != pts[pts.Count - 1])
                    pts.Add(pt);
                pts.Add(pt1);
                sumLength += tc.Length;
                pts[pts.Count - 1] = pt1;
            }
            pts.Add(new Point3d(0, 0, sumLength));
            Line axis = new Line(Point3d.Origin, new Point3d(0, 0, 1));
            RevSurface rs = RevSurface.Create(new Polyline(pts), axis);
            return rs;

        }

        internal GeometryBase[] BuildAllGeometry()
        {
            GeometryBase tb = BuildToolBody();
            GeometryBase tb1 = BuildShankGeometry();
            GeometryBase tb2 = BuildCuttingGeometry();
            // The body always takes slot 0, even when it is null. Shank and cutting follow only if
            // they were built, so with no shank the cutting geometry lands at index 1.
            GeometryBase[] gbs = new GeometryBase[1 + ((tb1 == null) ? 0 : 1) + ((tb2 == null)?0:1)];
            gbs[0] = tb;
            if (tb1!=null)
                gbs[1] = tb1;
            if (tb2 != null)
                gbs[(tb1 == null)?1:2] = tb2;
            return gbs;
        }

        internal GeometryBase[] GetPlacedGeometry(Point3d o, Vector3d n)
        {
            GeometryBase[] gbs = BuildAllGeometry();
            // Maps world XY onto the plane at o with normal n, so the tool's Z axis points along n
            // and its origin sits at o.
            Transform xform = Rhino.Geometry.Transform.PlaneToPlane(Rhino.Geometry.Plane.WorldXY, new Rhino.Geometry.Plane(o, n));
            for (int i = 0; i < gbs.Length; i++)
                gbs[i].Transform(xform);
            return gbs;
        }

        internal double GetTotalLength()
        {
            // Adds each cutting component's GetMaxZ to Length; shank components and the body are
            // not included.
            double result = Length;
            foreach (ToolComponent tc in CuttingComponents)
                result += tc.GetMaxZ();
            return result;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Type", (int)Kind);
            info.AddValue("Description", Name);
            info.AddValue("Guid", Id);
            info.AddValue("DisplayOrder", Number);
            info.AddValue("OuterToolDiameter", Length);
            // A null list is written as a null array, which SetValuesOnDeserialized reads back as
            // an empty list.
            info.AddValue("_components", ShankComponents?.ToArray(), typeof(ToolComponent[]));
            info.AddValue("_undershankcomponents", CuttingComponents?.ToArray(), typeof(ToolComponent[]));
        }

        /// <summary>
        /// Only Number, Name, Kind and Length are compared here; Id and the component lists are
        /// not. Subclasses add their own fields after this check passes.
        /// </summary>
        internal virtual bool MatchesTool(object obj)
        {
            Tool t = obj as Tool;
            if (t == null)
                return false;
            if (Number != t.Number)
                return false;
            // Names are compared case-insensitively, so "Mill" and "mill" match.
            if (String.Compare(Name, t.Name, true) != 0)
                return false;
            if (Kind != t.Kind)
                return false;
            if (Length != t.Length)
                return false;
            return true;
        }
    }
}
