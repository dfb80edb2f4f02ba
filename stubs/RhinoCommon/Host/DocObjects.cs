// Stand-in for RhinoCommon (part of the Rhino 3D host), not the real library: the document's
// objects, their attributes and layers, and the tables that hold them, kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    [Flags]
    public enum ObjectType : uint
    {
        None = 0,
        Point = 1,
        Curve = 4,
        Surface = 8,
        Brep = 0x10,
        Mesh = 0x20,
        TextDot = 0x2000,
        SubD = 0x40000,
        PolysrfFilter = 0x200000,
        AnyObject = 0xFFFFFFFF,
    }

    /// <summary>
    /// Only ColorFromObject is declared in this stub, so the ColorSource of a new ObjectAttributes
    /// is 0, which names no member here; in RhinoCommon 0 is ColorFromLayer.
    /// </summary>
    public enum ObjectColorSource
    {
        ColorFromObject = 1,
    }

    public class ObjectAttributes
    {
        public int LayerIndex { get; set; }
        public ObjectColorSource ColorSource { get; set; }
        public Color ObjectColor { get; set; } = Color.Black;

        internal ObjectAttributes Duplicate() => (ObjectAttributes)MemberwiseClone();
    }

    public class RhinoObject
    {
        readonly RhinoDoc document;
        ObjectAttributes attributes;

        internal RhinoObject(RhinoDoc document, Guid id, GeometryBase geometry, ObjectAttributes attributes)
        {
            this.document = document;
            this.attributes = attributes;
            Id = id;
            Geometry = geometry;
        }

        public Guid Id { get; }
        public GeometryBase Geometry { get; }
        public ObjectType ObjectType => TypeOf(Geometry);

        /// <summary>A copy of the object's attributes; ObjectTable.ModifyAttributes changes them.</summary>
        public ObjectAttributes Attributes
        {
            get { return attributes.Duplicate(); }
            set { attributes = value.Duplicate(); }
        }

        /// <summary>An object is visible when its layer is.</summary>
        public bool Visible => document.Layers.FindIndex(attributes.LayerIndex)?.IsVisible ?? true;

        /// <summary>
        /// Geometry of any other class, such as a text dot or a SubD, gives ObjectType.None in this
        /// stub, whereas Rhino reports that object's own type.
        /// </summary>
        internal static ObjectType TypeOf(GeometryBase geometry)
        {
            if (geometry is Rhino.Geometry.Point) return ObjectType.Point;
            if (geometry is Curve) return ObjectType.Curve;
            if (geometry is Surface) return ObjectType.Surface;
            if (geometry is Brep) return ObjectType.Brep;
            if (geometry is Mesh) return ObjectType.Mesh;
            return ObjectType.None;
        }
    }

    /// <summary>A reference to a document object, as a pick gives it.</summary>
    public class ObjRef
    {
        readonly RhinoObject rhinoObject;

        public ObjRef(RhinoObject rhinoObject)
        {
            this.rhinoObject = rhinoObject;
        }

        public Guid ObjectId => rhinoObject.Id;

        public GeometryBase Geometry() => rhinoObject.Geometry;

        public Curve Curve() => rhinoObject.Geometry as Curve;

        public Rhino.Geometry.Point Point() => rhinoObject.Geometry as Rhino.Geometry.Point;
    }

    public class Layer
    {
        public int Index { get; internal set; }
        public string Name { get; set; }
        public bool IsVisible { get; set; } = true;
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable : IEnumerable<RhinoObject>
    {
        readonly RhinoDoc document;
        readonly List<RhinoObject> objects = new List<RhinoObject>();

        internal ObjectTable(RhinoDoc document)
        {
            this.document = document;
        }

        /// <summary>Adds a copy of the geometry as a new object on layer 0; returns its id (Guid.Empty when nothing was added).</summary>
        public Guid Add(GeometryBase geometry)
        {
            if (geometry == null)
                return Guid.Empty;
            var rhinoObject = new RhinoObject(document, Guid.NewGuid(), geometry.Duplicate(), new ObjectAttributes());
            objects.Add(rhinoObject);
            return rhinoObject.Id;
        }

        public Guid AddPoint(Point3d point)
        {
            return Add(new Rhino.Geometry.Point(point));
        }

        public RhinoObject FindId(Guid id)
        {
            return objects.FirstOrDefault(o => o.Id == id);
        }

        public bool ModifyAttributes(Guid objectId, ObjectAttributes newAttributes, bool quiet)
        {
            var rhinoObject = FindId(objectId);
            if (rhinoObject == null || newAttributes == null)
                return false;
            rhinoObject.Attributes = newAttributes;
            return true;
        }

        public IEnumerator<RhinoObject> GetEnumerator() => objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The document's layers: one visible "Default" layer.</summary>
    public class LayerTable : IEnumerable<Layer>
    {
        readonly List<Layer> layers = new List<Layer>();

        internal LayerTable(RhinoDoc document)
        {
            layers.Add(new Layer { Index = 0, Name = "Default" });
        }

        public Layer FindIndex(int index) => index >= 0 && index < layers.Count ? layers[index] : null;

        public IEnumerator<Layer> GetEnumerator() => layers.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ViewTable
    {
        RhinoView activeView;

        internal ViewTable(RhinoDoc document)
        {
        }

        public RhinoView ActiveView => activeView ?? (activeView = new RhinoView());

        /// <summary>Draws a frame: calls every enabled DisplayConduit.</summary>
        public void Redraw()
        {
            DisplayConduit.DrawFrame();
        }
    }
}
