/*
 * Checks a toolpath for collisions by placing tool and machine meshes at evenly spaced points
 * along each move and testing them against part and clamping meshes. PathSampler first splits
 * every move into sample positions and gives each sample a global index. BuildMeshSets then meshes
 * every component once and keeps one working copy of each mesh per worker. SolveSample moves one
 * worker's copies to a sample's pose and records the clash kinds found there. Parallel workers
 * claim sample indices from a shared counter. BuildClashSpans merges consecutive clashing samples
 * into spans, and the mesh sets are released when the run ends.
 */
using Rhino;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using RhinoTrim.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal static class ToolPathCollision
{
    //Debugging and visualisation
    static bool _pro = true, _draw = false, _ver1 = false, _trace = false;

    /// <summary>
    /// Meshes captured per worker for drawing, indexed by worker; only filled when _draw is set.
    /// </summary>
    static List<GeometryBase>[] workerGeometry;
    /// <summary>
    /// Player of the run in progress; SolveSample and the final span building read it from every
    /// worker.
    /// </summary>
    static ToolpathPlayer currentPlayer;

    /// <summary>
    /// Meshing tolerance passed to ToMeshes for every component converted by a MeshSet.
    /// </summary>
    internal static double meshTolerance = UnitConverter.ConvertToMillimeters(0.004);

    /// <summary>
    /// Each set is null when its component is absent; BuildMeshSets rebuilds all of them at the
    /// start of a run and ClearMeshSets drops them at the end.
    /// </summary>
    static MeshSet partMeshes;
    static MeshSet shankMeshes;
    static MeshSet cutterMeshes;
    static MeshSet headCollisionMeshes;
    static MeshSet headObstacleMeshes;
    static MeshSet axisMeshes;
    static MeshSet machineMeshes;

    /// <summary>
    /// Turns the toolpath into a flat list of sample positions and stores the clash kinds found at
    /// each one.
    /// </summary>
    private class PathSampler
    {
        /// <summary>
        /// One row per move holding curve parameters (from LengthParameter), not distances, so they
        /// can be passed straight to PointAt.
        /// </summary>
        internal double[][] sampleLengths;
        /// <summary>
        /// Clash kinds per global sample index; an entry stays null when nothing clashed there.
        /// </summary>
        internal ClashKind[][] clashes;
        internal int sampleCount;

        /// <summary>
        /// Spacing along the curve between samples, measured as arc length; arcs use the coarser
        /// arcStep.
        /// </summary>
        private static double lineStep = UnitConverter.ConvertToMillimeters(0.25);
        private static double arcStep = UnitConverter.ConvertToMillimeters(0.5);

        internal PathSampler(ToolpathPlayer player)
        {
            //Subdivide the path into a series of positions where the conditions will be tested
            sampleLengths = new double[player.LastIndex + 1][];
            // txu is the start of the current move and tyc its end; each move's curve is built
            // from the point where it starts.
            ToolPathPoint txu = player.GetPointAt(0), tyc;
            for (int a = 1; a < player.LastIndex + 1; a++)
            {
                tyc = player.GetPointAt(a);
                Curve model_axis;
                double subdiv;
                // An arc move takes its whole geometry from the starting point's Arc, so the next
                // point is not used for it.
                if (txu.MovePoint.IsArcMove)
                {
                    model_axis = new ArcCurve(txu.MovePoint.Arc);
                    subdiv = arcStep;
                }
                else
                {
                    model_axis = new LineCurve(txu.MovePoint.Point, tyc.MovePoint.Point);
                    subdiv = lineStep;
                }
                double length = model_axis.GetLength(), model_length = 0;
                double out_length;
                List<double> list_length = new List<double>();
                // Samples start at length 0 and stop before the end. For example, a move of length
                // 1.0 with a step of 0.25 gets samples at 0, 0.25, 0.5 and 0.75; the end is
                // covered by the next move's first sample. A zero-length move gets an empty row.
                while (model_length < length)
                {
                    model_axis.LengthParameter(model_length, out out_length);
                    list_length.Add(out_length);
                    model_length += subdiv;
                }
                sampleLengths[a - 1] = list_length.ToArray();
                txu = tyc;
            }
            // The final path point has no following move, so it gets a single sample at parameter
            // 0, which SolveSample reads as the point itself.
            sampleLengths[player.LastIndex] = new double[1] { 0 };

            //Store the results
            int count = 0;
            for (int a = 0; a < sampleLengths.Length; a++)
            {
                count += sampleLengths[a].Length;
            }
            sampleCount = count;
            // Sized from the summed row lengths, so global sample indices run row by row in path
            // order.
            clashes = new ClashKind[sampleCount][]; //Indexed 0 to total.LastIndex
        }

        //Convert the position at the i-th position to the section and fraction of the section
        //Set section to -1 and time to double.MinValue if not found
        internal void LocateSample(int sample, out int section, out double time)
        {
            // a is the number of samples in earlier rows. Example with row sizes 4, 3, 1: sample 5
            // passes row 0 (4 > 5 fails, a becomes 4), then row 1 gives 7 > 5, so section 1 and
            // parameter row[5 - 4].
            int a = 0;
            for (int s = 0; s < sampleLengths.Length; s++)
            {
                int count = sampleLengths[s].Length;
                int new_count = a + count;
                int x = sample;
                if (new_count > x)
                {
                    section = s;
                    time = sampleLengths[s][sample - a];
                    return;
                }
                a = a + count;
            }
            // Reached only for an index at or beyond sampleCount.
            section = -1;
            time = double.MinValue;
        }

        //Store the results
        internal void SetClashes(int sample, ClashKind[] kinds) { clashes[sample] = kinds; }

        /// <summary>
        /// Walks the samples in the same global order as the clashes array, so index stays in step
        /// with each row's parameters.
        /// </summary>
        internal ClashSpan[] BuildClashSpans(ToolpathPlayer player)
        {
            List<ClashSpan> list = new List<ClashSpan>();
            var dict = new Dictionary<ClashKind, ClashSpan>();
            int index = 0;
            ToolPathPoint b = player.GetPointAt(0);
            for (int s = 0; s < sampleLengths.Length; s++)
            {
                ToolPathPoint a = b;
                // The end point is only used to build straight moves; arc moves ignore it.
                b = player.GetPointAt(s + 1);
                Curve c;
                if (a.MovePoint.IsArcMove)
                {
                    c = new ArcCurve(a.MovePoint.Arc);
                }
                else
                {
                    c = new LineCurve(a.MovePoint.Point, b.MovePoint.Point);
                }
                double[] lengths = sampleLengths[s];
                for (int t = 0; t < lengths.Length; t++)
                {
                    double d = lengths[t];
                    Point3d e = c.PointAt(d);
                    ClashKind[] f = clashes[index++];
                    if (f != null)
                    { //Null where no clash was found
                        foreach (ClashKind g in f)
                        {
                            //Check for an already existing span
                            if (dict.ContainsKey(g))
                            {
                                // The span is read, changed and written back, which keeps the
                                // update even if ClashSpan is a value type.
                                ClashSpan env = dict[g];
                                env.EndSegment = s; env.EndPoint = e; env.EndParameter = d;
                                dict[g] = env;
                            }
                            else
                            {
                                // A new span starts and ends at this sample until later samples
                                // extend it.
                                dict.Add(g, new ClashSpan { StartSegment = s, StartPoint = e, StartParameter = d, EndSegment = s, EndPoint = e, EndParameter = d, Kind = g });
                            }
                        }
                    }
                    // A span is closed once a sample in a later move no longer carries its kind. A
                    // gap inside a single move leaves EndSegment unchanged, so the span stays open
                    // across it.
                    List<ClashKind> list_1 = new List<ClashKind>();
                    foreach (var g in dict)
                    {
                        if (g.Value.EndSegment != s)
                        {
                            list_1.Add(g.Key);
                            list.Add(g.Value);
                        }
                    }
                    foreach (ClashKind h in list_1)
                    {
                        dict.Remove(h);
                    }
                }
            }

            // Spans still open after the last sample run to the end of the path and are appended
            // after the closed ones.
            foreach (var i in dict.Values)
            {
                list.Add(i);
            }

            return list.ToArray();
        }
    }

    /// <summary>
    /// Holds the meshes of one component plus a separate working copy per worker, so workers can
    /// move their copies in parallel without sharing meshes.
    /// </summary>
    private class MeshSet
    {
        /// <summary>
        /// Base meshes at their original placement; they are never transformed.
        /// </summary>
        public Mesh[] meshes;
        /// <summary>
        /// Per-worker copies, indexed [worker][mesh], that TransformStep moves in place.
        /// </summary>
        public Mesh[][] stepMeshes;
        /// <summary>
        /// Per worker, the transform that undoes the last placement, so copies can be moved from
        /// pose to pose without being duplicated again.
        /// </summary>
        private Transform[] stepTransforms;

        public MeshSet(GeometryBase u, int steps) : this(new GeometryBase[] { u }, steps) { }
        /// <summary>
        /// Every input geometry may yield several meshes; unsupported types add none.
        /// </summary>
        public MeshSet(GeometryBase[] v, int steps)
        {
            //Convert the components into meshes
            List<Mesh> d = new List<Mesh>();
            for (int e = 0; e < v.Length; e++)
            {
                d.AddRange(ToMeshes(v[e], meshTolerance));
            }
            meshes = d.ToArray();

            // steps is the worker count; each worker starts from its own duplicate of every base
            // mesh.
            stepMeshes = new Mesh[steps][];

            for (int e = 0; e < steps; e++)
            {
                stepMeshes[e] = new Mesh[meshes.Length];
                for (int f = 0; f < meshes.Length; f++)
                {
                    stepMeshes[e][f] = meshes[f].DuplicateMesh();
                }
            }

            stepTransforms = new Transform[steps];
            for (int e = 0; e < steps; e++)
            {
                stepTransforms[e] = Transform.Identity;
            }
        }

        /// <summary>
        /// Puts a worker's copies back at the base placement by duplicating again and forgetting
        /// the stored undo transform.
        /// </summary>
        public void ResetStep(int step)
        {
            for (int a = 0; a < meshes.Length; a++)
            {
                stepMeshes[step][a] = meshes[a].DuplicateMesh();
            }
            stepTransforms[step] = Transform.Identity;
        }

        /// <summary>
        /// First applies the stored undo, which brings the copies back to the base placement, then
        /// applies az, then stores ba. ba must be the inverse of az, or the copies drift further on
        /// every later call.
        /// </summary>
        public void TransformStep(int up, Transform az, Transform ba)
        {
            Mesh[] c = stepMeshes[up];
            for (int d = 0; d < c.Length; d++)
            {
                Mesh e = c[d];
                if (e == null)
                    throw new Exception(StringTable.Get(17276));
                e.Transform(stepTransforms[up]);
                e.Transform(az);
            }
            stepTransforms[up] = ba;
        }

        /// <summary>
        /// Union of the exact boxes of a worker's copies; stays BoundingBox.Empty when the set has
        /// no meshes.
        /// </summary>
        public BoundingBox GetStepBounds(int step)
        {
            BoundingBox a = BoundingBox.Empty;
            Mesh[] b = stepMeshes[step];
            for (int c = 0; c < b.Length; c++)
            {
                Mesh d = b[c];
                a.Union(d.GetBoundingBox(true));
            }
            return a;
        }

        /// <summary>
        /// Compares the overall boxes first, then each pair's boxes, and runs the exact MeshClash
        /// search only on pairs whose boxes meet.
        /// </summary>
        public bool HasClash(int step, MeshSet other)
        {
            BoundingBox a = GetStepBounds(step), b = other.GetStepBounds(step);
            bool c = CurveGeometryHelpers.BoxesIntersect(a, b);
            if (!c)
                return false;
            Mesh[] d = stepMeshes[step];
            for (int f = 0; f < d.Length; f++)
            {
                Mesh e = d[f];
                BoundingBox aa = e.GetBoundingBox(true);
                Mesh[] g = other.stepMeshes[step];
                for (int h = 0; h < g.Length; h++)
                {
                    Mesh i = g[h];
                    if (CurveGeometryHelpers.BoxesIntersect(aa, i.GetBoundingBox(true)))
                    {
                        // Searches at distance 0 for at most one event, because one contact is
                        // enough to report a clash.
                        MeshClash[] j = MeshClash.Search(e, i, 0, 1);
                        if (j != null && j.Length > 0) return true;
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// Draws the base meshes, not the worker copies, handing duplicates to the helper.
        /// </summary>
        public void EmitGeometry()
        {
            if (meshes == null) return;
            for (int ac = 0; ac < meshes.Length; ac++)
            {
                GeometryBase vbb = meshes[ac];
                CurveGeometryHelpers.AddBlackGeometry(vbb.Duplicate());
            }
        }

        /// <summary>
        /// Returns duplicates of a worker's current placement, so later moves don't change what was
        /// captured; gives null when the worker has no meshes.
        /// </summary>
        public Mesh[] CloneStepMeshes(int up)
        {
            Mesh[] c = stepMeshes[up];
            if (c != null)
            {
                int length = stepMeshes[up].Length;
                Mesh[] array = new Mesh[stepMeshes[up].Length];
                if (length != 0)
                {
                    for (int d = 0; d < array.Length; d++)
                    {
                        array[d] = stepMeshes[up][d].DuplicateMesh();
                    }
                    return array;
                }
                else return null;
            }
            return null;
        }
    }

    //Action-------------------------------------------------------------------*

    internal static ClashSpan[] RunClearanceCheck(ToolpathPlayer player, CancellationToken cancellation, IProgress<double> progress)
    {
        // The context is shared by all workers: they read the sampler and write results into its
        // clashes array at distinct indices.
        SolveContext b = new SolveContext();
        b.cancellation = cancellation;
        b.progress = progress;
        currentPlayer = player;
        b.sampler = new PathSampler(player);
        if (_pro)
        {
            // One worker per processor, and each mesh set keeps one copy per worker.
            int count = Environment.ProcessorCount;
            BuildMeshSets(player, count);
            if (_ver1)
            {
                EmitAllGeometry();
            }

            // With neither part nor clamping meshes there is nothing to collide with, so an empty
            // result is returned without sampling.
            if (partMeshes == null && machineMeshes == null)
            {
                ClearMeshSets();
                return new ClashSpan[0];
            }

            if (_draw)
            {
                workerGeometry = new List<GeometryBase>[count];
                for (int e = 0; e < count; e++)
                {
                    workerGeometry[e] = new List<GeometryBase>();
                }
            }

            Task[] array_task = new Task[count];
            // Starts at -1 because Interlocked.Increment returns the new value, so the first
            // sample claimed is 0.
            b.sampleCounter = -1;
            for (int f = 0; f < count; f++)
            {
                SolveWorker thread = new SolveWorker();
                thread.context = b;
                thread.workerIndex = f;
                array_task[f] = Task.Factory.StartNew(thread.Run);
            }

            // Workers stop early on cancellation, leaving the samples they never reached at null.
            Task.WaitAll(array_task);
        }
        else
        {
            BuildMeshSets(player, 1);
            if (_ver1)
            {
                EmitAllGeometry();
            }

            workerGeometry = new List<GeometryBase>[1];
            workerGeometry[0] = new List<GeometryBase>();

            if (partMeshes == null && machineMeshes == null)
            {
                ClearMeshSets();
                return new ClashSpan[0];
            }
            // Serial path that uses worker copy 0 and reports progress every 20 samples; it does
            // not check the cancellation token.
            for (int a0 = 0; a0 < b.sampler.sampleCount; a0++)
            {
                SolveSample(0, a0, b.sampler);
                if (a0 % 20 == 0)
                {
                    b.progress.Report(100 * (double)a0 / b.sampler.sampleCount);
                    if (_draw)
                        AddWorkerGeometry(0);
                }
            }
        }

        if (_draw)
        {
            foreach (List<GeometryBase> list in workerGeometry)
            {
                foreach (GeometryBase geometrybase in list)
                {
                    CurveGeometryHelpers.AddBlackGeometry(geometrybase);
                }
            }
        }

        // Releases the meshes before building spans; span building needs only the sampler and the
        // player.
        ClearMeshSets();

        // A cancelled run gives null rather than partial spans.
        if (b.cancellation.IsCancellationRequested)
            return null;
        return b.sampler.BuildClashSpans(currentPlayer);
    }

    /// <summary>
    /// Drops every mesh set so the meshes from this run are not kept alive until the next one.
    /// </summary>
    private static void ClearMeshSets()
    {
        shankMeshes = cutterMeshes = headCollisionMeshes = headObstacleMeshes = axisMeshes = machineMeshes = partMeshes = null;
    }

    /// <summary>
    /// Meshes the part, tool and machine components once per run, with one copy of each per worker.
    /// </summary>
    private static void BuildMeshSets(ToolpathPlayer player, int workers)
    {
        //As the model will be used many times create meshes of the part,
        //the tool and the machine components
        GeometryBase[] array = player.Geometries.ToArray();
        partMeshes = null;
        if (array != null)
        {
            partMeshes = new MeshSet(array, workers);
        }

        shankMeshes = null;
        GeometryBase geometrybase = player.Tool.BuildShankGeometry();
        Disc cutter = player.Tool as Disc;
        // The shank set also takes the under-shank geometry of a Disc tool, so it exists when
        // either piece is present.
        if (geometrybase != null || (cutter != null && cutter.HasUnderShank))
        {
            var cutter_list = new List<GeometryBase>();
            if (geometrybase != null)
            {
                cutter_list.Add(geometrybase);
            }
            if (cutter != null && cutter.HasUnderShank)
            {
                cutter_list.Add(cutter.BuildUnderShankGeometry());
            }

            shankMeshes = new MeshSet(cutter_list.ToArray(), workers);
        }

        cutterMeshes = null;
        GeometryBase cuttingGeometry = player.Tool.BuildCuttingGeometry();
        if (cuttingGeometry != null)
        {
            cutterMeshes = new MeshSet(cuttingGeometry, workers);
        }

        machineMeshes = null;
        // Clamping meshes come from the machine's geometry and are tested but never moved.
        if (player.Machine?.Geometry?.Length > 0)
        {
            machineMeshes = new MeshSet(player.Machine.Geometry, workers);
        }

        headCollisionMeshes = null;
        headObstacleMeshes = null;
        // Head machines get two sets that SolveSample moves with the primary and secondary axis
        // transforms; three-axis machines get one axis set moved by an offset.
        HeadHeadMachine head_mech = player.Machine as HeadHeadMachine;
        if (head_mech != null)
        {
            headCollisionMeshes = new MeshSet(head_mech.CollisionGeometry, workers);
            headObstacleMeshes = new MeshSet(head_mech.Obstacles, workers);
        }

        axisMeshes = null;
        ThreeAxisMachine three_axis_machine = player.Machine as ThreeAxisMachine;
        if (three_axis_machine != null)
        {
            axisMeshes = new MeshSet(three_axis_machine.AxisGeometry, workers);
        }
    }

    /// <summary>
    /// Places the worker's tool and machine copies at one sample and records every clash kind found
    /// there.
    /// </summary>
    private static void SolveSample(int worker, int sample, PathSampler sampler)
    {
        int section;
        double time;
        sampler.LocateSample(sample, out section, out time);
        if (!_pro && _trace)
        {
            RhinoApp.WriteLine(string.Format(StringTable.Get(17226), sample, section, time));
        }

        ToolPathPoint trimAxisPosition = currentPlayer.GetPointAt(section);
        Point3d point;
        Vector3d RunningToolAxisNormal;
        // The final point has no following move, so the tool sits exactly at that point.
        if (section == currentPlayer.LastIndex)
        {
            point = trimAxisPosition.Point;
            RunningToolAxisNormal = trimAxisPosition.ToolAxis;
        }
        else
        {
            ToolPathPoint position = currentPlayer.GetPointAt(section + 1);
            // The tool axis is taken from the move's start point for every sample on that move; it
            // is not interpolated.
            RunningToolAxisNormal = trimAxisPosition.ToolAxis;
            Curve curve;
            if (trimAxisPosition.MovePoint.IsArcMove)
            {
                curve = new ArcCurve(trimAxisPosition.MovePoint.Arc);
            }
            else
            {
                curve = new LineCurve(trimAxisPosition.Point, position.Point);
            }
            point = curve.PointAt(time);
        }

        if (!_pro && _trace)
        {
            CurveGeometryHelpers.AddBlackGeometry(new LineCurve(point, point + RunningToolAxisNormal));
        }
        // Moves the tool meshes from the world XY plane onto a plane at the sample point whose
        // normal is the tool axis; transform2 is its inverse, which TransformStep needs to undo
        // this placement next time.
        Transform transform = Transform.PlaneToPlane(Plane.WorldXY, new Plane(point, RunningToolAxisNormal));
        Transform transform2 = Transform.PlaneToPlane(new Plane(point, RunningToolAxisNormal), Plane.WorldXY);
        shankMeshes?.TransformStep(worker, transform, transform2);
        cutterMeshes?.TransformStep(worker, transform, transform2);

        FiveAxisMachineSolution FIVE_AXIS_MACH_SOL = trimAxisPosition.MachineSolution as FiveAxisMachineSolution;
        if (FIVE_AXIS_MACH_SOL != null)
        {
            // Head meshes keep the pose of the move's start point and are translated by the
            // sample's offset from it. The inverse passed alongside is the product in reverse
            // order, as TransformStep requires.
            Transform az = Transform.Translation(point - trimAxisPosition.Point);
            Transform ba = Transform.Translation(trimAxisPosition.Point - point);
            headCollisionMeshes?.TransformStep(worker, az * FIVE_AXIS_MACH_SOL.PrimaryAxisTransform, FIVE_AXIS_MACH_SOL.PrimaryAxisInverseTransform * ba);
            headObstacleMeshes?.TransformStep(worker, az * FIVE_AXIS_MACH_SOL.SecondaryAxisTransform, FIVE_AXIS_MACH_SOL.SecondaryAxisInverseTransform * ba);
        }
        else
        {
            ThreeAxisMachineSolution three_axis_ms = trimAxisPosition.MachineSolution as ThreeAxisMachineSolution;
            if (three_axis_ms != null)
            {
                Transform az2 = Transform.Translation(point - trimAxisPosition.Point);
                Transform ba2 = Transform.Translation(trimAxisPosition.Point - point);
                // Same pattern for a three-axis machine: offset, then translation to the sample,
                // with the inverses applied in reverse order.
                axisMeshes?.TransformStep(worker, az2 * Transform.Translation(three_axis_ms.Offset), Transform.Translation(-three_axis_ms.Offset) * ba2);
            }
        }

        // Each check runs only when both sets exist; a head machine needs both head sets, and
        // otherwise the axis set is used.
        List<ClashKind> list = new List<ClashKind>();
        if (shankMeshes != null)
        {
            if (partMeshes != null && shankMeshes.HasClash(worker, partMeshes))
                list.Add(ClashKind.ShankVsWorkpiece);
            if (machineMeshes != null && shankMeshes.HasClash(worker, machineMeshes))
                list.Add(ClashKind.ShankVsClamping);
        }
        if (cutterMeshes != null)
        {
            if (partMeshes != null && cutterMeshes.HasClash(worker, partMeshes))
                list.Add(ClashKind.HolderVsWorkpiece);
            if (machineMeshes != null && cutterMeshes.HasClash(worker, machineMeshes))
                list.Add(ClashKind.HolderVsClamping);
        }
        if (headCollisionMeshes != null && headObstacleMeshes != null)
        {
            if (machineMeshes != null)
            {
                if (headCollisionMeshes.HasClash(worker, machineMeshes) || headObstacleMeshes.HasClash(worker, machineMeshes))
                    list.Add(ClashKind.MachineVsClamping);
            }
            if (partMeshes != null && (headCollisionMeshes.HasClash(worker, partMeshes) || headObstacleMeshes.HasClash(worker, partMeshes)))
                list.Add(ClashKind.MachineVsWorkpiece);
        }
        else if (axisMeshes != null)
        {
            if (machineMeshes != null && axisMeshes.HasClash(worker, machineMeshes))
                list.Add(ClashKind.MachineVsClamping);
            if (partMeshes != null && axisMeshes.HasClash(worker, partMeshes))
                list.Add(ClashKind.MachineVsWorkpiece);

        }

        // No clash stores null, which BuildClashSpans skips.
        sampler.SetClashes(sample, (list.Count > 0) ? list.ToArray() : null);
    }

    /// <summary>
    /// Extension that turns Breps, anything convertible to a Brep, surfaces and meshes into meshes
    /// at the given tolerance; any other type gives an empty array.
    /// </summary>
    private static Mesh[] ToMeshes(this GeometryBase geom, double tol)
    {
        MeshingParameters parameters = MeshingParameters.DefaultAnalysisMesh;
        parameters.Tolerance = tol;
        if (geom is Brep b) return Mesh.CreateFromBrep(b, parameters);
        Brep brep = Brep.TryConvertBrep(geom);
        if (brep != null) return Mesh.CreateFromBrep(brep, parameters);
        if (geom is Surface s) return new Mesh[] { Mesh.CreateFromSurface(s, parameters) };
        if (geom is Mesh m) return new Mesh[] { m.DuplicateMesh() };
        return new Mesh[0];
    }

    /// <summary>
    /// Draws every mesh set that exists at its base placement.
    /// </summary>
    private static void EmitAllGeometry()
    {
        if (shankMeshes != null)
            shankMeshes.EmitGeometry();
        if (cutterMeshes != null)
            cutterMeshes.EmitGeometry();
        if (headCollisionMeshes != null)
            headCollisionMeshes.EmitGeometry();
        if (headObstacleMeshes != null)
            headObstacleMeshes.EmitGeometry();
        if (axisMeshes != null)
            axisMeshes.EmitGeometry();
        if (machineMeshes != null)
            machineMeshes.EmitGeometry();
        if (partMeshes != null)
            partMeshes.EmitGeometry();
    }

    /// <summary>
    /// Captures duplicates of one worker's current placement of every set into that worker's
    /// drawing list.
    /// </summary>
    private static void AddWorkerGeometry(int worker)
    {
        Mesh[] meshes = shankMeshes?.CloneStepMeshes(worker);
        if (meshes != null)
            workerGeometry[worker].AddRange(meshes);
        meshes = cutterMeshes?.CloneStepMeshes(worker);
        if (meshes != null)
            workerGeometry[worker].AddRange(meshes);
        meshes = headCollisionMeshes?.CloneStepMeshes(worker);
        if (meshes != null)
            workerGeometry[worker].AddRange(meshes);
        meshes = headObstacleMeshes?.CloneStepMeshes(worker);
        if (meshes != null)
            workerGeometry[worker].AddRange(meshes);
        meshes = axisMeshes?.CloneStepMeshes(worker);
        if (meshes != null)
            workerGeometry[worker].AddRange(meshes);
        meshes = machineMeshes?.CloneStepMeshes(worker);
        if (meshes != null)
            workerGeometry[worker].AddRange(meshes);
        meshes = partMeshes?.CloneStepMeshes(worker);
        if (meshes != null)
            workerGeometry[worker].AddRange(meshes);
    }

    //Used to store data while the function is run as parallel processes
    private sealed class SolveContext
    {
        public PathSampler sampler;
        public CancellationToken cancellation;
        public IProgress<double> progress;
        /// <summary>
        /// Shared index of the last sample claimed; workers change it only through
        /// Interlocked.Increment, so each sample is solved once.
        /// </summary>
        public int sampleCounter;
    }

    //Worker used to allow parallel processing
    private sealed class SolveWorker
    {
        public int workerIndex;
        public SolveContext context;
        /// <summary>
        /// Claims samples one at a time until the shared counter passes sampleCount; faster workers
        /// simply take more samples.
        /// </summary>
        internal void Run()
        {
            int sample = Interlocked.Increment(ref context.sampleCounter);
            int solvedSinceReport = 0;
            while (sample < context.sampler.sampleCount)
            {
                SolveSample(workerIndex, sample, context.sampler);
                solvedSinceReport = solvedSinceReport + 1;
                sample = Interlocked.Increment(ref context.sampleCounter);
                if (solvedSinceReport != 20)
                {
                    continue;
                }
                // Cancellation is checked only every 20 solved samples, and the sample just
                // claimed is dropped on return.
                if (context.cancellation.IsCancellationRequested) return;
                // Progress uses the shared counter, so it reflects all workers, not only this one.
                context.progress.Report(100 * (double)sample / context.sampler.sampleCount);
                solvedSinceReport = 0;
                if (_draw)
                {
                    AddWorkerGeometry(workerIndex);
                }
            }
        }
    }
}
