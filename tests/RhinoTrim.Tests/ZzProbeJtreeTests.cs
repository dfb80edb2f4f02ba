using System;
using System.Linq;
using Rhino.Geometry;
using Xunit;
namespace RhinoTrim.Tests
{
	public class ZzProbeJtreeTests
	{
		[Fact]
		public void Probe()
		{
			TestHost.Start();
			var c = Post.Slot();
			var pc = (PolyCurve)c;
			Console.WriteLine("DBG segs " + pc.SegmentCount + " start " + c.PointAtStart + " end " + c.PointAtEnd + " planar " + c.IsPlanar(0.01));
			var d = c.DuplicateCurve();
			Console.WriteLine("DBG dup " + d.GetType().Name + " " + ((PolyCurve)d).SegmentCount + " start " + d.PointAtStart);
			var k = CurveGeometryHelpers.KeepPlanarArcSegments(d, 0.01, 0.0, true);
			for (int i = 0; i < k.SegmentCount; i++) { var s = k.SegmentCurve(i); Console.WriteLine("DBG seg " + s.GetType().Name + " " + s.PointAtStart + " -> " + s.PointAtEnd); }
			var tp = Calculated.TwoAxisProfile(Post.Slot(), "Slot", centre: true);
			foreach (var m in tp.Moves) Console.WriteLine("DBG move " + m.GetType().Name + " " + string.Join(" ", m.Points.Select(p => p.Point + (p.IsArcMove ? "(arc)" : ""))));
			var tc = tp.Curves[0];
			Console.WriteLine("DBG profile start " + tc.StartPoint + " closed " + tc.IsClosed + " dir " + tc.Direction + " curvestart " + tc.Curve.PointAtStart + " " + tc.Curve.GetType().Name);
			d.Translate(0, 0, 0);
			Console.WriteLine("DBG after translate start " + d.PointAtStart);
		}
	}
}
