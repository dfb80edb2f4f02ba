// Stand-in for RhinoCommon (part of the Rhino 3D host), not the real library: display conduits
// and the pipeline they draw into. There is no renderer, so the Draw* calls draw nothing.
using System.Collections.Generic;
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
    public abstract class DisplayConduit
    {
        static readonly List<DisplayConduit> enabledConduits = new List<DisplayConduit>();

        protected DisplayConduit()
        {
        }

        /// <summary>An enabled conduit is called on every redraw of the views.</summary>
        public bool Enabled
        {
            get { return enabledConduits.Contains(this); }
            set
            {
                if (value == Enabled)
                    return;
                if (value)
                    enabledConduits.Add(this);
                else
                    enabledConduits.Remove(this);
            }
        }

        protected virtual void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
        }

        protected virtual void PreDrawObjects(DrawEventArgs e)
        {
        }

        protected virtual void PostDrawObjects(DrawEventArgs e)
        {
        }

        protected virtual void DrawForeground(DrawEventArgs e)
        {
        }

        /// <summary>One frame: every enabled conduit's channels in Rhino's order.</summary>
        internal static void DrawFrame()
        {
            var conduits = enabledConduits.ToArray();
            var pipeline = new DisplayPipeline();
            var bounds = new CalculateBoundingBoxEventArgs(pipeline);
            foreach (var conduit in conduits)
                conduit.CalculateBoundingBox(bounds);
            var draw = new DrawEventArgs(pipeline);
            foreach (var conduit in conduits)
                conduit.PreDrawObjects(draw);
            foreach (var conduit in conduits)
                conduit.PostDrawObjects(draw);
            foreach (var conduit in conduits)
                conduit.DrawForeground(draw);
        }
    }

    public class DrawEventArgs : System.EventArgs
    {
        internal DrawEventArgs(DisplayPipeline display)
        {
            Display = display;
        }

        public DisplayPipeline Display { get; }
    }

    public class CalculateBoundingBoxEventArgs : DrawEventArgs
    {
        BoundingBox boundingBox = BoundingBox.Empty;

        internal CalculateBoundingBoxEventArgs(DisplayPipeline display) : base(display)
        {
        }

        /// <summary>The union of the boxes the conduits included.</summary>
        public BoundingBox BoundingBox => boundingBox;

        public void IncludeBoundingBox(BoundingBox box)
        {
            boundingBox.Union(box);
        }
    }

    public class DisplayMaterial
    {
        public DisplayMaterial(Color diffuse)
        {
        }
    }

    /// <summary>The drawing surface of one frame; with no renderer, nothing is drawn.</summary>
    public class DisplayPipeline
    {
        internal DisplayPipeline()
        {
        }

        public void DrawArrow(Line line, Color color) { }
        public void DrawArrow(Line line, Color color, double screenSize, double relativeSize) { }
        public void DrawBrepShaded(Brep brep, DisplayMaterial material) { }
        public void DrawBrepWires(Brep brep, Color color) { }
        public void DrawCircle(Circle circle, Color color) { }
        public void DrawCurve(Curve curve, Color color) { }
        public void DrawCurve(Curve curve, Color color, int thickness) { }
        public void DrawCylinder(Cylinder cylinder, Color color) { }
        public void DrawDottedLine(Line line, Color color) { }
        public void DrawDottedPolyline(IEnumerable<Point3d> points, Color color, bool close) { }
        public void DrawLine(Line line, Color color) { }
        public void DrawLineArrow(Line line, Color color, int thickness, double size) { }
        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) { }
        public void DrawMeshWires(Mesh mesh, Color color) { }
        public void DrawPoint(Point3d point, Color color) { }
        public void DrawSphere(Sphere sphere, Color color) { }
        public void DrawSurface(Surface surface, Color wireColor, int wireDensity) { }
    }

    public class RhinoView
    {
        internal RhinoView()
        {
            ActiveViewport = new RhinoViewport();
        }

        public RhinoViewport ActiveViewport { get; }
    }

    /// <summary>The one viewport: the Top view, looking down the world Z axis.</summary>
    public class RhinoViewport
    {
        internal RhinoViewport()
        {
        }

        public Vector3d CameraDirection => new Vector3d(0.0, 0.0, -1.0);

        /// <summary>The camera's frame: origin at the camera, Z axis pointing back from the target.</summary>
        public bool GetCameraFrame(out Plane frame)
        {
            frame = new Plane(new Point3d(0.0, 0.0, 100.0), new Vector3d(1.0, 0.0, 0.0), new Vector3d(0.0, 1.0, 0.0));
            return true;
        }
    }
}
