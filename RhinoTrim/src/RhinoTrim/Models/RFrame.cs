/*
 * Represents a named coordinate frame: an origin and three axis vectors with an Id, a label and an
 * IsDefault flag, plus copying, serialization, drawing and geometry queries measured in the frame.
 * Local coordinates come from a change-of-basis transform built from the origin and the X and Y
 * directions. ToLocal, ToWorld, SetPointHeight and GetMaxZ all go through it, and GetTopmostHeight
 * applies it to the visible objects of the active Rhino document. Frames can be built from world
 * axes, a point, an origin and Z direction, another frame, explicit axes or a mirror.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.DocObjects;

namespace RhinoTrim.Models
{
    [Serializable]
    internal class RFrame : ISerializable
    {
        //properties, fields, indexers---------------------------------------|
        internal Guid Id;
        internal Point3d Origin;
        /// <summary>
        /// Most constructors store the axes as given, unchecked for length or orthogonality; the
        /// transforms use only XDirection and YDirection.
        /// </summary>
        internal Vector3d XDirection, YDirection, ZDirection;
        internal string Label;
        /// <summary>
        /// Set only by the copy constructor, deserialization, World and Mirror; CopyFrom leaves it
        /// unchanged.
        /// </summary>
        internal bool IsDefault;

        //ctors+dispose/finalize---------------------------------------------|

        #region Constructors / Duplication / Serialization

        internal RFrame()
        {
            Id = Guid.NewGuid();
            Label = "New RFrame";
            Origin = Point3d.Origin;
            XDirection = Vector3d.XAxis;
            YDirection = Vector3d.YAxis;
            ZDirection = Vector3d.ZAxis;
        }

        internal RFrame(Point3d pt)
        {
            Id = Guid.NewGuid();
            Label = "Defined RFrame";
            Origin = pt;
            XDirection = Vector3d.XAxis;
            YDirection = Vector3d.YAxis;
            ZDirection = Vector3d.ZAxis;
        }

        /// <summary>
        /// Builds a right-handed unit frame from Z alone: X is world Y cross Z and Y is Z cross X,
        /// so Z = (0,0,1) gives the world axes. Id is empty and the label blank.
        /// </summary>
        internal RFrame(Point3d org, Vector3d vec_z)
        {
            Id = Guid.Empty;
            Label = "";
            Origin = org;
            ZDirection = vec_z;
            ZDirection.Unitize();
            // When Z is parallel or opposite to world Y, Y cross Z would be zero, so X comes from
            // Z cross world X instead: Z = (0,1,0) gives X = (0,0,-1) and Y = (-1,0,0).
            if (ZDirection.IsParallelTo(Vector3d.YAxis) == 0)
            {
                XDirection = Vector3d.CrossProduct(Vector3d.YAxis, ZDirection);
                XDirection.Unitize();
                YDirection = Vector3d.CrossProduct(ZDirection, XDirection);
                YDirection.Unitize();
            }
            else
            {
                XDirection = Vector3d.CrossProduct(ZDirection, Vector3d.XAxis);
                XDirection.Unitize();
                YDirection = Vector3d.CrossProduct(ZDirection, XDirection);
                YDirection.Unitize();
            }
        }



        internal RFrame(RFrame other)
        {
            // The copy gets a new Id, and an empty source label becomes "New RFrame".
            Id = Guid.NewGuid();
            Label = String.IsNullOrEmpty(other.Label) ? "New RFrame" : String.Copy(other.Label);
            IsDefault = other.IsDefault;
            Origin = other.Origin;
            XDirection = other.XDirection;
            YDirection = other.YDirection;
            ZDirection = other.ZDirection;
        }

        /// <summary>
        /// Axes are stored as given, without unitizing.
        /// </summary>
        internal RFrame(Guid uniqueID, string name, Point3d origin, Vector3d xCol, Vector3d yCol, Vector3d zCol)
        {
            this.Id = uniqueID;
            this.Label = String.IsNullOrEmpty(name) ? "New RFrame" : String.Copy(name);
            this.Origin = origin;
            this.XDirection = xCol;
            this.YDirection = yCol;
            this.ZDirection = zCol;
        }

        internal RFrame(SerializationInfo info, StreamingContext context)
        {
            Id = DocumentResourceFiles.GetValueOrDefault<Guid>(info, "uniqueID");
            Origin = DocumentResourceFiles.GetValueOrDefault<Point3d>(info, "origin");
            XDirection = DocumentResourceFiles.GetValueOrDefault<Vector3d>(info, "xCol");
            YDirection = DocumentResourceFiles.GetValueOrDefault<Vector3d>(info, "yCol");
            ZDirection = DocumentResourceFiles.GetValueOrDefault<Vector3d>(info, "zCol");
            Label = DocumentResourceFiles.GetValueOrDefault<string>(info, "name");
            // IsDefault travels under the key wasPreset.
            IsDefault = DocumentResourceFiles.GetValueOrDefault<bool>(info, "wasPreset");
        }

        #endregion


        //public methods-----------------------------------------------------|
        #region Serialization / Equal,Next,ToString
        public override string ToString() => Label;

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("uniqueID", Id);
            info.AddValue("origin", Origin);
            info.AddValue("xCol", XDirection);
            info.AddValue("yCol", YDirection);
            info.AddValue("zCol", ZDirection);
            info.AddValue("name", Label);
            info.AddValue("wasPreset", IsDefault);
        }

        #endregion

        //internal methods---------------------------------------------------|

        #region Modification/Duplication helpers

        //{copy the values of RFrame `other` into this RFrame}
        internal void CopyFrom(RFrame other)
        {
            // Copies geometry and label only, keeping this frame's Id and IsDefault; String.Copy
            // throws if the other label is null.
            Origin = other.Origin;
            XDirection = other.XDirection;
            YDirection = other.YDirection;
            ZDirection = other.ZDirection;
            Label = String.Copy(other.Label);
        }

        internal RFrame Duplicate() => new RFrame(this);


        internal BoundingBox GetBounds()
        {
            // any1 sums the origin and the three axes, and the box spans it and its negation, so
            // it is centred on the world origin: origin (10,0,0) with world axes gives corners
            // (11,1,1) and (-11,-1,-1).
            Point3d any1 = Origin + XDirection + YDirection + ZDirection;
            return new BoundingBox(new Point3d[2] { any1, -any1 });
        }



        /// <summary>
        /// Each axis is drawn as an arrow from the origin, scaled by the document's arrow length,
        /// in its own colour with the shared thickness and head size; unit axes give arrows of
        /// exactly that length.
        /// </summary>
        internal void DrawAxes(DisplayPipeline dp)
        {
            var temp = RhinoTrimDocument.Instance;
            dp.DrawLineArrow(new Line(Origin, Origin + temp.RFrameAxisArrowLength * XDirection), temp.RFrameXAxisColor,
                             temp.RFrameAxisArrowThickness, temp.RFrameAxisArrowSize);
            dp.DrawLineArrow(new Line(Origin, Origin + temp.RFrameAxisArrowLength * YDirection), temp.RFrameYAxisColor,
                             temp.RFrameAxisArrowThickness, temp.RFrameAxisArrowSize);
            dp.DrawLineArrow(new Line(Origin, Origin + temp.RFrameAxisArrowLength * ZDirection), temp.RFrameZAxisColor,
                             temp.RFrameAxisArrowThickness, temp.RFrameAxisArrowSize);
        }

        #endregion


        #region RFrame space mapping

        /// <summary>
        /// BasisTransform maps into this frame's coordinates.
        /// </summary>
        internal Point3d ToLocal(Point3d wPt) => BasisTransform * wPt;
        /// <summary>
        /// InverseTransform undoes BasisTransform, taking frame coordinates back to world.
        /// </summary>
        internal Point3d ToWorld(Point3d lPt) => InverseTransform * lPt;

        /// <summary>
        /// Maps the point into the frame, replaces its local Z with cli_height and maps back, so it
        /// moves along the frame's normal. With origin (0,0,5) and world axes, (1,2,3) becomes
        /// local (1,2,-2), then (1,2,10), then world (1,2,15).
        /// </summary>
        internal Point3d SetPointHeight(Point3d xCol_cross_zCol_pt, double cli_height)
        {
            Transform wrldMap = BasisTransform;
            Point3d temp_ptA = xCol_cross_zCol_pt;
            temp_ptA.Transform(wrldMap);
            temp_ptA[2] = cli_height;
            temp_ptA.Transform(InverseTransform);
            return temp_ptA;
        }



        #endregion

        #region Move helpers

        //return the maximum height, measured in this RFrame, of the objects on visible layers
        internal double GetTopmostHeight()
        {
            // Only visible layers count; the helper then filters the document's objects by those
            // layer indices.
            var layers = RhinoDoc.ActiveDoc.Layers.Where(layer => layer.IsVisible == true).Select(layer => layer.Index).ToArray();
            RhinoObject[] objs = RhinoDoc.ActiveDoc.Objects.Where(obj => CurveGeometryHelpers.IsVisibleInLayers(obj, layers)).ToArray();
            // Starts at zero, so with no objects, or all of them below the frame's XY plane, the
            // result is 0.
            double garden_height = 0;
            foreach (var obj in objs)
            {
                // Corners of the world-aligned box are measured, so for a tilted frame the height
                // can exceed that of the geometry itself.
                BoundingBox bb = obj.Geometry.GetBoundingBox(accurate: true);
                double max_height = 0.0;
                var corners = bb.GetCorners();
                var bln_start_max = true;
                foreach (Point3d ptg in corners)
                {
                    // The first corner seeds each object's maximum, so negative heights compare
                    // correctly within one object.
                    if (bln_start_max)
                    {
                        bln_start_max = false;
                        max_height = (BasisTransform * ptg)[2];
                    }
                    else
                    {
                        double _height = (BasisTransform * ptg)[2];
                        if (_height > max_height) max_height = _height;
                    }
                }
                if (max_height > garden_height) garden_height = max_height;
            }

            return garden_height;
        }

        #endregion

        #region Transforms
        //BasisTransform for RFrame of this instance
        internal Transform BasisTransform => Transform.ChangeBasis(Plane.WorldXY, new Plane(Origin, XDirection, YDirection));
        /// <summary>
        /// The plane is built from Origin, XDirection and YDirection only, so its normal is X cross
        /// Y and ZDirection has no effect on ToLocal, ToWorld or any height.
        /// </summary>
        internal Transform InverseTransform => Transform.ChangeBasis(new Plane(Origin, XDirection, YDirection), Plane.WorldXY);
        /// <summary>
        /// Returns a new frame on each access, with empty Id and label.
        /// </summary>
        internal static RFrame World => new RFrame
        {
            Id = Guid.Empty,
            Label = string.Empty,
            Origin = Point3d.Origin,
            XDirection = Vector3d.XAxis,
            YDirection = Vector3d.YAxis,
            ZDirection = Vector3d.ZAxis,
            IsDefault = false
        };
        internal bool IsVertical() => CurveGeometryHelpers.IsAxisAligned(ZDirection);
        /// <summary>
        /// A plane from an origin and a normal picks its own in-plane axes, so XYPlane's X axis
        /// need not match XDirection; YZPlane and ZXPlane use X and Y as normals the same way.
        /// </summary>
        internal Plane XYPlane => new Plane(Origin, ZDirection);
        internal Plane YZPlane => new Plane(Origin, XDirection);
        internal Plane ZXPlane => new Plane(Origin, YDirection);
        /// <summary>
        /// Mirrors the origin and the Y and Z axes, then takes X as mirrored Y cross mirrored Z; a
        /// reflection reverses handedness, so this keeps the frame right-handed. Mirroring world
        /// axes across the world YZ plane keeps X at (1,0,0) and moves origin (5,0,0) to (-5,0,0).
        /// </summary>
        internal RFrame Mirror(Plane plane)
        {
            Transform m = Transform.Mirror(plane);
            Vector3d preMultMirroredzCol = m * ZDirection;
            Vector3d preMultMirroredyCol = m * YDirection;
            Vector3d crossed = Vector3d.CrossProduct(preMultMirroredyCol, preMultMirroredzCol);
            crossed.Unitize();
            preMultMirroredzCol.Unitize();
            preMultMirroredyCol.Unitize();
            // The result gets a new Id, keeps IsDefault and has (Mirrored) appended to the label.
            return new RFrame
            {
                Id = Guid.NewGuid(),
                Origin = m * Origin,
                XDirection = crossed,
                YDirection = preMultMirroredyCol,
                ZDirection = preMultMirroredzCol,
                Label = Label + "(Mirrored)",
                IsDefault = IsDefault
            };
        }

        /// <summary>
        /// Returns the highest local Z of the box. IsDegenerate gives 0 to 3 for a full, flat,
        /// linear or point box, and -1, which returns 0 here, for an invalid one. Unlike
        /// GetTopmostHeight there is no floor at zero: with origin (0,0,5) and world axes, a box
        /// from (0,0,0) to (1,1,2) gives -3.
        /// </summary>
        internal double GetMaxZ(BoundingBox gBBox)
        {
            switch (gBBox.IsDegenerate(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance))
            {
                case 0:
                case 1:
                case 2:
                    // Full, flat and linear boxes alike: all eight corners are checked.
                    Point3d[] cpts = gBBox.GetCorners();
                    Point3d[] mapCpts_mm_zeromm = new Point3d[8];
                    for (int i = 0; i < 8; i++)
                        mapCpts_mm_zeromm[i] = ToLocal(cpts[i]);
                    //return maximum Z-coord
                    double currMaxZ = mapCpts_mm_zeromm[0][2];
                    foreach (Point3d mappedPt in mapCpts_mm_zeromm)
                        if (mappedPt[2] > currMaxZ) currMaxZ = mappedPt[2];
                    return currMaxZ;
                case 3:
                    //single point bbox
                    Point3d mapMaxPt_mm_zeromm = ToLocal(gBBox.Max);
                    return mapMaxPt_mm_zeromm[2];
                default:
                    return 0.0;
            }
        }

        #endregion
    }
}
