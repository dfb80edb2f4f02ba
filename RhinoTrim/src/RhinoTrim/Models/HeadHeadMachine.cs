/*
 * Turns toolpath moves into per-point machine solutions for a five-axis machine whose rotations
 * are all in the head, and inserts reconfiguration moves wherever the head angle cannot follow the
 * path continuously. GenerateMoves handles indexed (3+2) paths: it keeps one solution and only
 * translates it, switching at three-axis transfers. GenerateFiveAxisMoves handles continuous paths
 * in three passes. First, each cut gets orientations from AssignOrientations and may be split by
 * SplitAtReconfigurations, and drill holes get a solution from ApplyDrillOrientation. Next,
 * approach and retract moves copy the solution of the neighbouring cut. Last, each transfer is
 * checked by TryBuildTransfer and TryBuildTransferPath. The head geometry and angle limits are
 * saved through ISerializable under fixed key names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using System.Runtime.Serialization;

namespace RhinoTrim.Models
{
    /// <summary>
    /// Stores the head's angle limits, reference frame and collision geometry, and turns toolpaths
    /// into machine solutions for that head. Serialization goes through GetObjectData and the
    /// SerializationInfo constructor.
    /// </summary>
    [Serializable]
    class HeadHeadMachine : FiveAxisMachine
    {
        // Private Fields

        private static bool __debug__ = false;

        /// <summary>
        /// Lower bound of the head's primary angle. It is passed to every SnapAngleToTarget and
        /// SelectClosest call, so it limits which angle each solution may take.
        /// </summary>
        internal double MinAngle;
        /// <summary>
        /// Saved under the key "HeadRotation". In this class it is only copied and serialized.
        /// </summary>
        internal double LeadAngle;
        /// <summary>
        /// Upper bound of the primary angle, used together with MinAngle. SplitAtReconfigurations
        /// also uses both bounds to pick the side toward which it rotates a trial tool axis.
        /// </summary>
        internal double MaxAngle;
        /// <summary>
        /// Saved under "HeadFrame". In this class it is only copied and serialized.
        /// </summary>
        internal Point3d PivotPoint;
        /// <summary>
        /// Geometry of the head, saved under "HeadModel". The copy constructor duplicates each
        /// element, and GetObjectData writes the array as it is.
        /// </summary>
        internal GeometryBase[] CollisionGeometry;
        /// <summary>
        /// Holds the geometry read from the stream until RestoreGeometry moves it into
        /// CollisionGeometry. After that it is set back to null.
        /// </summary>
        private GeometryBase[] deserializedCollisionGeometry;
        /// <summary>
        /// Saved under "HeadToolLength". In this class it is only copied and serialized.
        /// </summary>
        internal double HeadLength;
        /// <summary>
        /// Saved under "HeadFlangeRadius". In this class it is only copied and serialized.
        /// </summary>
        internal double HeadRadius;
        /// <summary>
        /// Saved under "HeadFlangeHeight". In this class it is only copied and serialized.
        /// </summary>
        internal double ToolOffset;
        /// <summary>
        /// Saved under "HeadTable". In this class it is only copied and serialized.
        /// </summary>
        internal Point3d ReferencePoint;
        /// <summary>
        /// Saved under "HeadTableAxis". In this class it is only copied and serialized.
        /// </summary>
        internal Vector3d ToolDirection;
        /// <summary>
        /// Other geometry saved under "TableModel". It is copied element by element in the copy
        /// constructor, in the same way as CollisionGeometry.
        /// </summary>
        internal GeometryBase[] Obstacles;

        /// <summary>
        /// Temporary holder for the stream's "TableModel" array, which RestoreGeometry moves into
        /// Obstacles.
        /// </summary>
        private GeometryBase[] deserializedObstacles;

        // Constructors

        internal HeadHeadMachine() : base()
        {
            // Both geometry arrays start empty rather than null. The copy constructor reads their
            // Length, so a machine built here can be duplicated at once.
            Kind = MachineType.HeadHead;
            CollisionGeometry = new GeometryBase[] { };
            Obstacles = new GeometryBase[] { };

            return;
        }

        /// <summary>
        /// Makes a deep copy. Every geometry element is copied with Duplicate, so changing the
        /// copy's geometry never changes the source. The source arrays must be non-null; both other
        /// constructors make sure of this.
        /// </summary>
        internal HeadHeadMachine(HeadHeadMachine source) : base(source)
        {
            Kind = MachineType.HeadHead;
            LeadAngle = source.LeadAngle;
            MinAngle = source.MinAngle;
            MaxAngle = source.MaxAngle;
            PivotPoint = source.PivotPoint;
            // The array is sized first and then filled index by index, so the copy keeps the
            // source's element order.
            CollisionGeometry = new GeometryBase[source.CollisionGeometry.Length];

            for (int i = 0; i < source.CollisionGeometry.Length; i++)
            {
                CollisionGeometry[i] = source.CollisionGeometry[i].Duplicate();
            }

            HeadLength = source.HeadLength;
            HeadRadius = source.HeadRadius;
            ToolOffset = source.ToolOffset;
            ReferencePoint = source.ReferencePoint;
            ToolDirection = source.ToolDirection;
            // Obstacles are copied in the same way as CollisionGeometry.
            Obstacles = new GeometryBase[source.Obstacles.Length];

            for (int i = 0; i < source.Obstacles.Length; i++)
            {
                Obstacles[i] = source.Obstacles[i].Duplicate();
            }

            return;
        }

        // Serialization Methods

        internal HeadHeadMachine(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Each value is read under the same key that GetObjectData writes. The keys differ
            // from the field names, and a saved document can only be read back if the two lists
            // stay matched.
            LeadAngle = DocumentResourceFiles.GetValueOrDefault<double>(info, "HeadRotation");
            MinAngle = DocumentResourceFiles.GetValueOrDefault<double>(info, "HeadMinRotation");
            MaxAngle = DocumentResourceFiles.GetValueOrDefault<double>(info, "HeadMaxRotation");
            PivotPoint = DocumentResourceFiles.GetValueOrDefault<Point3d>(info, "HeadFrame");
            // Geometry goes into a holding field and not straight into the live array.
            // RestoreGeometry moves it only after the whole object graph has been deserialized.
            deserializedCollisionGeometry = DocumentResourceFiles.GetValueOrDefault<GeometryBase[]>(info, "HeadModel");
            HeadLength = DocumentResourceFiles.GetValueOrDefault<double>(info, "HeadToolLength");
            HeadRadius = DocumentResourceFiles.GetValueOrDefault<double>(info, "HeadFlangeRadius");
            ToolOffset = DocumentResourceFiles.GetValueOrDefault<double>(info, "HeadFlangeHeight");
            ReferencePoint = DocumentResourceFiles.GetValueOrDefault<Point3d>(info, "HeadTable");
            ToolDirection = DocumentResourceFiles.GetValueOrDefault<Vector3d>(info, "HeadTableAxis");
            deserializedObstacles = DocumentResourceFiles.GetValueOrDefault<GeometryBase[]>(info, "TableModel");
            // Both arrays are set to empty here. If no geometry array is restored, they stay empty
            // instead of null.
            CollisionGeometry = new GeometryBase[] { };
            Obstacles = new GeometryBase[] { };

            return;
        }

        /// <summary>
        /// Runs after deserialization has finished. It copies each held geometry array into a new
        /// live array and then clears the holder, so the stream's array is not kept.
        /// </summary>
        [OnDeserialized]
        private void RestoreGeometry(StreamingContext context)
        {
            // A null holder means no array was read, and the empty array set by the constructor is
            // kept.
            if (deserializedCollisionGeometry != null)
            {
                CollisionGeometry = new GeometryBase[deserializedCollisionGeometry.Length];

                for (int i = 0; i < deserializedCollisionGeometry.Length; i++)
                {
                    CollisionGeometry[i] = deserializedCollisionGeometry[i];
                }

                deserializedCollisionGeometry = null;
            }

            if (deserializedObstacles != null)
            {
                Obstacles = new GeometryBase[deserializedObstacles.Length];

                for (int i = 0; i < deserializedObstacles.Length; i++)
                {
                    Obstacles[i] = deserializedObstacles[i];
                }

                deserializedObstacles = null;
            }

            return;
        }

        // Methods

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data is written first, then this machine's values under the keys the
            // deserialization constructor reads back. Renaming a key here without renaming it
            // there breaks loading.
            base.GetObjectData(info, context);
            info.AddValue("HeadRotation", LeadAngle);
            info.AddValue("HeadMinRotation", MinAngle);
            info.AddValue("HeadMaxRotation", MaxAngle);
            info.AddValue("HeadFrame", PivotPoint);
            info.AddValue("HeadModel", CollisionGeometry);
            info.AddValue("HeadToolLength", HeadLength);
            info.AddValue("HeadFlangeRadius", HeadRadius);
            info.AddValue("HeadFlangeHeight", ToolOffset);
            info.AddValue("HeadTable", ReferencePoint);
            info.AddValue("HeadTableAxis", ToolDirection);
            info.AddValue("TableModel", Obstacles);

            return;
        }

        /// <summary>
        /// Goes through the copy constructor, so the geometry arrays in the result are deep copies.
        /// </summary>
        internal override Machine Duplicate()
        {
            return new HeadHeadMachine(this);
        }

        /// <summary>
        /// Builds every head solution for one tool point, tool axis and orientation. Any exception
        /// from the builder is caught and null is returned, so callers must check for null rather
        /// than catch.
        /// </summary>
        internal override FiveAxisMachineSolution[] GetSolutions(ToolAxis toolAxis)
        {
            try
            {
                return HeadHeadMachineSolution.BuildSolutions(this, toolAxis.Point, toolAxis.Axis, toolAxis.Orientation);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the solution that HeadHeadMachineSolution builds for indexed (3+2) work on this
        /// machine.
        /// </summary>
        internal override FiveAxisMachineSolution CreateSolution()
        {
            return HeadHeadMachineSolution.FromThreePlusTwo(this);
        }

        /// <summary>
        /// Assigns solutions for an indexed path, where the head keeps one orientation between
        /// transfers. Every point is offset by translateAmount along translateAxis before it is
        /// solved. For example, an axis of (0,0,1) with an amount of 50 solves each point 50 units
        /// up Z. The method returns the moves in order, except that a three-axis transfer whose
        /// orientation changes is replaced by a Reconfigure move.
        /// </summary>
        internal override List<Move> GenerateMoves(List<MoveHolder> moveList, Vector3d translateAxis, double translateAmount)
        {
            // Local Declarations
            List<Move> solution;
            Vector3d liftVector;
            HeadHeadMachineSolution initialSolution;
            double initialAngle;
            Vector3d initialOrientationAxis;
            ThreeAxisTransfer threeAxisTransfer;
            Vector3d toolAxis;
            HeadHeadMachineSolution transferSolution;
            Reconfigure orientationReconfigure;

            // Initialization
            solution = new List<Move>();
            // This offset is added to every point solved below, so all solutions in the path use
            // the same shifted position.
            liftVector = translateAmount * translateAxis;

            // Get the initial orientation axis.
            initialOrientationAxis = Normal;

            // Takes the orientation of the first motion segment whose orientation is set. If none
            // has one, the machine Normal stays as the start orientation.
            foreach (MoveHolder singleMove in moveList)
            {
                MotionSegment motionSegment = singleMove as MotionSegment;

                if (motionSegment == null)
                {
                    continue;
                }

                if (motionSegment.OrientationAxis == Vector3d.Unset)
                {
                    continue;
                }

                initialOrientationAxis = motionSegment.OrientationAxis;

                break;
            }

            // Move the initial solution back to the start for proper orientation selection.
            initialSolution = HeadHeadMachineSolution.BuildSolutions(this, moveList[0].Move.FirstPoint + liftVector, translateAxis, initialOrientationAxis)[0];
            // The solved orientation replaces the requested one, so later comparisons use what the
            // solver really chose.
            initialOrientationAxis = initialSolution.Orientation;
            initialSolution.ReduceToNearestAngle(this);
            // After ReduceToNearestAngle, the first angle is taken as the current head angle.
            initialAngle = initialSolution.PrimaryAxisAngles[0];

            // Loop on the path and detect 3 axis transfer moves.
            for (int i = 0; i < moveList.Count; i++)
            {
                // Each move is either replaced by a Reconfigure or has its points solved with the
                // current solution.
                Move move = moveList[i].Move;
                threeAxisTransfer = move as ThreeAxisTransfer;

                if (threeAxisTransfer != null)
                {
                    // The move after a transfer says which orientation the head must have next. If
                    // it is not a MotionSegment or has no orientation set, the transfer is treated
                    // as a plain move.
                    MotionSegment nextMove = moveList[i + 1] as MotionSegment;
                    toolAxis = nextMove?.OrientationAxis ?? Vector3d.Unset;

                    // A new solution is needed only when the next orientation is set and differs
                    // from the current one.
                    if (toolAxis != Vector3d.Unset && toolAxis != initialOrientationAxis)
                    {
                        // Solves the transfer's start point for the new orientation. It is then
                        // snapped toward the current angle within the limits, which keeps the
                        // change of head angle as small as possible.
                        transferSolution = HeadHeadMachineSolution.BuildSolutions(this, threeAxisTransfer.FirstPoint + liftVector, translateAxis, toolAxis)[0];
                        transferSolution.SnapAngleToTarget(initialOrientationAxis, initialAngle, MinAngle, MaxAngle);

                        // If the snapped solution still matches the current one, no
                        // reconfiguration is needed and the transfer's points are simply
                        // translated below.
                        if (transferSolution.IsEqualTo(initialSolution) == false)
                        {
                            orientationReconfigure = new Reconfigure();
                            // The Reconfigure has two points: the transfer's first and last point,
                            // both with the transfer's tool axis. The first keeps the old solution
                            // and the second gets the new one.
                            orientationReconfigure.Points = new MovePoint[] { new MovePoint(threeAxisTransfer.FirstPoint, threeAxisTransfer.ToolAxis),
                                    new MovePoint(threeAxisTransfer.LastPoint, threeAxisTransfer.ToolAxis) };

                            // MoveSolution moves the stored solution to a new offset point without
                            // solving again. The old solution is placed at the transfer start and
                            // the new one at the transfer end.
                            orientationReconfigure[0].Solution = initialSolution.MoveSolution(Origin, threeAxisTransfer.FirstPoint + liftVector);
                            transferSolution = transferSolution.MoveSolution(Origin, threeAxisTransfer.LastPoint + liftVector);
                            orientationReconfigure[1].Solution = transferSolution.Duplicate();

                            solution.Add(orientationReconfigure);

                            // The new solution becomes the reference for later moves and
                            // transfers. The continue skips adding the original transfer, so the
                            // Reconfigure takes its place.
                            initialSolution = transferSolution;
                            initialOrientationAxis = initialSolution.Orientation;
                            initialAngle = initialSolution.PrimaryAxisAngles[0];

                            continue;
                        }
                    }
                }

                // Translate the toolpath.
                for (int j = 0; j < move.Count; j++)
                {
                    // Every point of a move that is not replaced reuses the current solution,
                    // moved to its own offset position.
                    move.Points[j].Solution = initialSolution.MoveSolution(Origin, move.Points[j].Point + liftVector);
                }

                solution.Add(move);
            }

            return solution;
        }

        /// <summary>
        /// Gives solutions to a continuous five-axis path in three passes that depend on each
        /// other. First, cuts and drill holes are solved, and cuts may be split into segments
        /// joined by retract, reconfigure and approach moves. Second, approach, lead-in, retract
        /// and lead-out moves copy solutions from the nearest cut or drill hole. Third, each
        /// transfer is checked and replaced by a Reconfigure if the head cannot follow it. The
        /// passed moveList is changed in place, and a list of its moves is returned.
        /// </summary>
        internal override List<Move> GenerateFiveAxisMoves(List<MoveHolder> moveList, double translateAmount, RFrame rf, Safety zone)
        {
            // Local Declaration
            Vector3d fiveAxisCutOrientationAxis;
            HeadHeadMachineSolution fiveAxisCutSolution;
            double fiveAxisCutAngle;

            // Initialization
            fiveAxisCutOrientationAxis = Vector3d.Unset;
            // Solution at the end of the last cut. Each new cut is seeded with it, so the head
            // angle carries over from one cut to the next. It starts Unset, which
            // AssignOrientations reads as "use the machine Normal".
            fiveAxisCutSolution = HeadHeadMachineSolution.Unset;
            // NaN means no drill hole has set an angle yet. ApplyDrillOrientation then reduces to
            // the nearest angle instead of snapping.
            fiveAxisCutAngle = double.NaN;


            // Loop to solve five axis cuts.
            for (int i = 0; i < moveList.Count;)
            {
                MoveHolder singleMove = moveList[i];
                Move move = singleMove.Move;
                FiveAxisCut fiveAxisCut = move as FiveAxisCut;

                if (fiveAxisCut != null)
                {
                    // The cut's orientation axes array is updated in place, so the path's
                    // OrientationAxes keep the chosen orientations.
                    AssignOrientations(ref fiveAxisCut, (singleMove as FiveAxisPath).OrientationAxes, translateAmount, fiveAxisCutSolution);

                    // When the cut needs reconfigurations, the one holder is replaced by the split
                    // moves. Those moves already carry solutions, including the retracts and
                    // approaches around each reconfiguration.
                    if (SplitAtReconfigurations(ref fiveAxisCut, out var splitCuts, translateAmount, rf, zone, fiveAxisCutSolution))
                    {
                        moveList.RemoveAt(i);
                        moveList.InsertRange(i, splitCuts.Select(x => new MoveHolder { Move = x }));
                        // Skips past the inserted moves. The last segment's final solution then
                        // seeds the next cut.
                        i += splitCuts.Length;
                        fiveAxisCutSolution = (HeadHeadMachineSolution)splitCuts[splitCuts.Length - 1].LastMachineSolution;
                    }
                    else
                    {
                        i++;
                        fiveAxisCutSolution = (HeadHeadMachineSolution)fiveAxisCut.LastMachineSolution;
                    }

                    continue;
                }

                DrillHole drillHole = move as DrillHole;

                if (drillHole != null)
                {
                    // A drill hole with its own orientation replaces the carried one. Otherwise
                    // the last known orientation is used.
                    var orientationAxis = (singleMove as MotionSegment).OrientationAxis;

                    if (orientationAxis != Vector3d.Unset)
                    {
                        fiveAxisCutOrientationAxis = orientationAxis;
                    }

                    ApplyDrillOrientation(ref drillHole, translateAmount, fiveAxisCutOrientationAxis, fiveAxisCutAngle);

                    // The drill's orientation and angle are carried forward so the next drill hole
                    // snaps toward them.
                    fiveAxisCutOrientationAxis = drillHole.OrientationAxis;
                    fiveAxisCutAngle = (drillHole.FirstMachineSolution as FiveAxisMachineSolution).PrimaryAxisAngles[0];

                    i++;

                    continue;
                }

                i++;
            }

            // Second pass. Moves that already have a solution from the first pass, such as split
            // retracts and approaches, are skipped, and so are transfers, which the third pass
            // handles.
            for (int i = 0; i < moveList.Count; i++)
            {
                Move move = moveList[i].Move;

                if (move is FiveAxisTransfer || move.FirstMachineSolution != null)
                {

                    continue;
                }

                if (move is Approach || move is LeadIn)
                {
                    // Stays Unset if no cut or drill hole follows. MoveSolution is then called on
                    // the Unset solution.
                    HeadHeadMachineSolution nextSolution = HeadHeadMachineSolution.Unset;

                    // Looks forward for the first cut or drill hole. An approach or lead-in takes
                    // that move's starting solution, so the head is already in cutting position
                    // when it arrives.
                    for (int j = i + 1; j < moveList.Count; j++)
                    {
                        Move nextMove = moveList[j].Move;

                        if (nextMove is FiveAxisCut || nextMove is DrillHole)
                        {
                            nextSolution = (HeadHeadMachineSolution)nextMove.FirstMachineSolution;

                            break;
                        }
                    }

                    // The offset uses the move's first tool axis for every point, not each point's
                    // own axis.
                    Vector3d toolAxis = move.FirstToolAxis;

                    for (int j = 0; j < move.Count; j++)
                    {
                        MovePoint pm = move[j];

                        pm.Solution = nextSolution.MoveSolution(Origin, pm.Point + translateAmount * toolAxis);
                    }
                }
                else if (move is Retract || move is LeadOut)
                {

                    {
                        HeadHeadMachineSolution previousSolution = HeadHeadMachineSolution.Unset;

                        for (int j = i - 1; j > -1; j--)
                        {
                            Move previousMove = moveList[j].Move;

                            if (previousMove is FiveAxisCut || previousMove is DrillHole)
                            {
                                previousSolution = (HeadHeadMachineSolution)previousMove.LastMachineSolution;

                                break;
                            }
                        }

                        Vector3d toolAxis = move.FirstToolAxis;

                        for (int j = 0; j < move.Count; j++)
                        {
                            MovePoint pm = move[j];

                            pm.Solution = previousSolution.MoveSolution(Origin, pm.Point + translateAmount * toolAxis);
                        }
                    }

                    continue;
                }
            }

            // Loop on third axis orientations transfers.
            for (int i = 0; i < moveList.Count; i++)
            {
                FiveAxisTransfer thirdAxisTransfer = moveList[i].Move as FiveAxisTransfer;

                if (thirdAxisTransfer == null)
                {
                    continue;
                }

                // A transfer is assumed to have a move on each side. Both neighbours must already
                // hold head solutions for these casts to work.
                var previousSolution = (HeadHeadMachineSolution)moveList[i - 1].Move.LastMachineSolution;

                var nextSolution = (HeadHeadMachineSolution)moveList[i + 1].Move.FirstMachineSolution;

                // Clones are passed so that snapping inside the check cannot change the
                // neighbours' stored solutions. A true result means the path could not be
                // followed, and the transfer is replaced by the Reconfigure.
                if (TryBuildTransfer(ref thirdAxisTransfer, previousSolution.CloneHeadHead(), nextSolution.CloneHeadHead(), out var reconfigure, translateAmount, rf, zone))
                {
                    moveList.RemoveAt(i);
                    moveList.Insert(i, new MoveHolder { Move = reconfigure });
                }
            }

            return moveList.Select(x => x.Move).ToList();
        }

        /// <summary>
        /// Picks an orientation and solution for each point of a cut and writes the chosen
        /// orientation back into oa. Points where the solver gives exactly one solution are fixed
        /// first, and the points around them are chosen by alignment with their neighbours. If no
        /// point is fixed, the first constrained point is chosen nearest to the previous solution
        /// ps and its choice is carried forward. A final pass fills points that are still unset
        /// using orientations flattened onto the XY plane. Each point is solved at its position
        /// offset by d along its tool axis.
        /// </summary>
        internal void AssignOrientations(ref FiveAxisCut patch, Vector3d[] oa, double d, HeadHeadMachineSolution ps)
        {
            // This local flag hides the class flag, so the messages in this method are controlled
            // only here.
            bool __debug__ = false;
            if (__debug__)
            {
                RhinoApp.WriteLine("Assigning orientations axes values for patch");
            }

            // Keeps every candidate solution for each point, so the later passes can choose among
            // them without solving again.
            HeadHeadMachineSolution[][] solutions = new HeadHeadMachineSolution[patch.Count][];
            List<int> orientationChangeIndexes = new List<int>();

            // Solve the patch for each point with the given orientation axes
            for (int i = 0; i < patch.Count; i++)
            {
                MovePoint pm = patch[i];
                HeadHeadMachineSolution[] testSolution = HeadHeadMachineSolution.BuildSolutions(this, pm.Point + d * pm.ToolAxis, pm.ToolAxis, oa[i]);

                // A single solution with a set orientation leaves no choice, so the point is fixed
                // now and its index is recorded as a starting point for the passes below.
                if (testSolution.Length == 1 && testSolution[0].Orientation != Vector3d.Unset)
                {
                    pm.Solution = testSolution[0];
                    oa[i] = testSolution[0].Orientation;
                    orientationChangeIndexes.Add(i);
                }

                solutions[i] = testSolution;
            }


            // If the orientation was never adjusted, go and seek the first point with more than 1 solution possible.
            // This means the toolpath has an orientation transfer.
            //
            if (orientationChangeIndexes.Count == 0)
            {
                if (__debug__)
                {
                    RhinoApp.WriteLine("Orientation axes not assigned in orientation space.");
                }

                int firstOrientationChange = -1;

                // Look for a non free orientation inside given axes.
                for (int i = 0; i < patch.Count; i++)
                {
                    // Only the first candidate's FreeOrientation is checked. It is taken as
                    // standing for the whole point.
                    if (solutions[i][0].FreeOrientation == false)
                    {
                        firstOrientationChange = i;
                        break;
                    }
                }

                // No non-free axis in patch, orientations are unset.
                Vector3d orientationAxis = ps.IsUnset() == true ? Normal : ps.Orientation;

                // Every point is free. Each one is solved with the single reference orientation at
                // its position offset by d along world Z.
                if (firstOrientationChange == -1)
                {
                    if (__debug__)
                    {
                        RhinoApp.WriteLine("Given orientations are unset. Path may have overshot optimization, generate unset solutions.");
                    }

                    for (int i = 0; i < patch.Count; i++)
                    {
                        MovePoint pm = patch.Points[i];
                        var testControlSolution = new HeadHeadMachineSolution(this, pm.Point + d * Vector3d.ZAxis, orientationAxis);

                        // An unset result means the machine cannot hold this orientation at the
                        // point. The whole cut is rejected with a ToolAxisException rather than
                        // left partly solved.
                        if (testControlSolution.IsUnset() == true)
                        {
                            // If one of the test points solution is unset
                            // the given axes are not supported by this machine.
                            throw new ToolAxisException(pm.Point + d * Vector3d.ZAxis, Vector3d.ZAxis, "Incompatible toolpath and machine " +
                                                "Orientation solution is unset for a control unset solution.");
                        }

                        pm.Solution = testControlSolution;
                        oa[i] = testControlSolution.Orientation;
                    }

                    return;
                }
                else
                {
                    // Solving :
                    // Evaluate first non free solution in path and
                    // impact on the rest of the patch.
                    //
                    if (__debug__)
                    {
                        RhinoApp.WriteLine("Found changing orientations in path, propagating");
                    }

                    // Among the candidates at the first constrained point, the one closest to ps
                    // within the angle limits is chosen. This keeps the head near where the
                    // previous cut ended.
                    var firstOrientationChangeSolution = HeadHeadMachineSolution.SelectClosest(solutions[firstOrientationChange], ps, MinAngle, MaxAngle);

                    patch.Points[firstOrientationChange].Solution = firstOrientationChangeSolution.Duplicate();
                    oa[firstOrientationChange] = firstOrientationChangeSolution.Orientation;
                    orientationAxis = firstOrientationChangeSolution.Orientation;

                    // Moving forward from that point, each constrained point takes the candidate
                    // most aligned with the last chosen orientation. Free points are left unset
                    // here for the final pass.
                    for (int i = firstOrientationChange; i < patch.Count; i++)
                    {
                        HeadHeadMachineSolution[] testSolution = solutions[i];

                        // If the free orientations propagated to the next orientation axes, resolve the point.
                        if (testSolution[0].FreeOrientation == false)
                        {
                            firstOrientationChangeSolution = HeadHeadMachineSolution.SelectMostAligned(testSolution, orientationAxis);

                            patch.Points[i].Solution = firstOrientationChangeSolution.Duplicate();
                            oa[i] = firstOrientationChangeSolution.Orientation;
                            orientationAxis = firstOrientationChangeSolution.Orientation;
                        }
                    }
                }
            }
            else
            {
                // Each fixed point controls a window that reaches halfway to the fixed points on
                // either side, rounded up. For fixed points [2, 7, 10] in a 12-point cut, point 7
                // gets start 2+ceil(5/2)=5 and end 7+ceil(3/2)=9. It resolves 6 and 5 going back,
                // and 8 going forward. Point 2 covers 0 to 4 and point 10 covers 9 to 11. So every
                // point falls in exactly one window.
                for (int i = 0; i < orientationChangeIndexes.Count; i++)
                {

                    int start = 0;
                    int end = patch.Count;
                    int changeIndex = orientationChangeIndexes[i];

                    if (i > 0)
                    {
                        int previousChangeIndex = orientationChangeIndexes[i - 1];
                        start = previousChangeIndex + (int)Math.Ceiling((changeIndex - previousChangeIndex) / 2.0);
                    }

                    if (i < orientationChangeIndexes.Count - 1)
                    {
                        int nextChangeIndex = orientationChangeIndexes[i + 1];
                        end = changeIndex + (int)Math.Ceiling((nextChangeIndex - changeIndex) / 2.0);
                    }

                    // Optimize to previous point in segment.
                    Vector3d segmentStartVector = oa[changeIndex];

                    for (int j = changeIndex - 1; j >= start; j--)
                    {
                        HeadHeadMachineSolution[] testSolution = solutions[j];

                        // If the free orientations propagated to the next orientation axes, resolve the point.
                        if (testSolution[0].FreeOrientation == false)
                        {
                            HeadHeadMachineSolution firstOrientationChangeSolution = HeadHeadMachineSolution.SelectMostAligned(testSolution, segmentStartVector);

                            patch.Points[j].Solution = firstOrientationChangeSolution.Duplicate();
                            oa[j] = firstOrientationChangeSolution.Orientation;
                            segmentStartVector = firstOrientationChangeSolution.Orientation;
                        }
                    }

                    // Optimize to next point in segment.
                    segmentStartVector = oa[changeIndex];

                    for (int j = changeIndex + 1; j < end; j++)
                    {
                        HeadHeadMachineSolution[] testSolution = solutions[j];

                        // If the free orientations propagated to the next orientation axes, resolve the point.
                        if (testSolution[0].FreeOrientation == false)
                        {
                            HeadHeadMachineSolution firstOrientationChangeSolution = HeadHeadMachineSolution.SelectMostAligned(testSolution, segmentStartVector);

                            patch.Points[j].Solution = firstOrientationChangeSolution.Duplicate();
                            oa[j] = firstOrientationChangeSolution.Orientation;
                            segmentStartVector = firstOrientationChangeSolution.Orientation;
                        }
                    }
                }
            }

            // Fills every point whose orientation is still unset. The index moves by one for set
            // points. For unset runs it jumps or loops again until the run is filled. A leading
            // run takes the next set axis flattened to XY. A trailing run takes the previous axis
            // flattened to XY. A run in the middle is interpolated between the two by path length.
            for (int i = 0; ;)
            {
                if (oa[i] == Vector3d.Unset)
                {
                    Vector3d orientationAxis = Vector3d.Unset;
                    Point3d currentPoint = patch.Points[i].Point;
                    // For a middle run, the total length starts with the step from the previous
                    // set point. Points one unit apart with i=2 and the next set point at 5 give
                    // 1+3=4, so points 2, 3 and 4 get fractions 0, 0.25 and 0.5.
                    double totalLength = i == 0 ? 0 : patch.Points[i - 1].Point.DistanceTo(currentPoint);
                    int endIndex = -1;

                    // Walks forward, adding up path length until it reaches the next point with a
                    // set orientation. endIndex stays -1 if there is none.
                    for (int j = i + 1; j < patch.Count; j++)
                    {
                        totalLength += currentPoint.DistanceTo(patch.Points[j].Point);
                        currentPoint = patch.Points[j].Point;

                        if (oa[j] != Vector3d.Unset)
                        {
                            orientationAxis = oa[j];
                            endIndex = j;
                            break;
                        }
                    }

                    HeadHeadMachineSolution unsetSolution;

                    if (i == 0)
                    {
                        // Keeps only the X and Y parts of the next set orientation and unitizes
                        // them. The leading points then get a horizontal orientation facing the
                        // same way.
                        Vector3d startAxis = new Vector3d(orientationAxis[0], orientationAxis[1], 0);

                        startAxis.Unitize();

                        for (int j = 0; j < endIndex; j++)
                        {
                            MovePoint pm = patch.Points[j];

                            unsetSolution = new HeadHeadMachineSolution(this, pm.Point + d * Vector3d.ZAxis, startAxis);
                            pm.Solution = unsetSolution.Duplicate();
                            oa[j] = unsetSolution.Orientation;
                        }

                        // Jumps past the set point found at endIndex. If that passes the last
                        // point, the fill is complete.
                        i = endIndex + 1;

                        if (i >= patch.Count)
                        {
                            break;
                        }
                    }
                    else
                    {
                        // No set orientation comes after this point. Every remaining point takes
                        // the previous orientation flattened to XY, and the method returns.
                        if (endIndex == -1)
                        {
                            var startAxis = oa[i - 1];

                            startAxis[2] = 0;
                            startAxis.Unitize();

                            for (int j = i; j < patch.Count; j++)
                            {
                                MovePoint pm = patch.Points[j];

                                unsetSolution = new HeadHeadMachineSolution(this, pm.Point + d * Vector3d.ZAxis, startAxis);
                                pm.Solution = unsetSolution.Duplicate();
                                oa[j] = unsetSolution.Orientation;
                            }

                            return;
                        }
                        else
                        {
                            var startAxis = oa[i - 1];

                            startAxis[2] = 0;
                            startAxis.Unitize();
                            // Both end axes are flattened before interpolating, so the rotation
                            // stays in the horizontal plane.
                            orientationAxis[2] = 0;
                            orientationAxis.Unitize();

                            double distanceCounter = 0.0;

                            for (int j = i; j < endIndex; j++)
                            {
                                MovePoint pm = patch.Points[j];

                                if (j > i)
                                {
                                    distanceCounter += patch.Points[j - 1].Point.DistanceTo(pm.Point);
                                }

                                // Rotates from the start axis toward the end axis by the share of
                                // path length covered so far. The index i is not moved here: on
                                // the next iteration oa[i] is set, and the else branch steps
                                // forward one point at a time.
                                Vector3d intermidaryAxis = CurveGeometryHelpers.RotateTowardWithDocTolerance(startAxis, orientationAxis, distanceCounter / totalLength);
                                unsetSolution = new HeadHeadMachineSolution(this, pm.Point + d * Vector3d.ZAxis, intermidaryAxis);
                                pm.Solution = unsetSolution.Duplicate();
                                oa[j] = unsetSolution.Orientation;
                            }
                        }
                    }
                }
                else
                {
                    i += 1;

                    if (i >= patch.Count)
                    {
                        break;
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Finds where a cut's head angle must switch and splits the cut there. Each split is
        /// joined by a retract, a Reconfigure and an approach. It returns false, with splitMoves
        /// null, when the angle can be followed along the whole cut. Otherwise it returns true with
        /// the new moves in order. Each point's solution must already have been set by
        /// AssignOrientations, and this method snaps those solutions in place. ps is the previous
        /// cut's solution, used to break ties.
        /// </summary>
        internal bool SplitAtReconfigurations(ref FiveAxisCut cut, out Move[] splitMoves, double d, RFrame rf, Safety zone, HeadHeadMachineSolution ps)
        {
            List<int> correctionIndexes = new List<int>();
            List<Move> correctedMoveList = new List<Move>();
            List<MovePoint> allPoints = new List<MovePoint>();

            // The current angle and orientation carried along the cut. Each point's solution is
            // snapped toward them, and a true result from SnapAngleToTarget is counted as a
            // switch.
            double solutionAngle = double.NaN;
            Vector3d startAxis = Vector3d.Unset;
            int firstSolutionIndex = -1;

            // Find the first solution in the patch.
            for (int i = 0; i < cut.Count; i++)
            {
                HeadHeadMachineSolution mps1 = (HeadHeadMachineSolution)cut.Points[i].Solution;

                if (mps1.PrimaryAxisAngles.Length == 1)
                {
                    firstSolutionIndex = i;
                    solutionAngle = mps1.PrimaryAxisAngles[0];
                    startAxis = mps1.Orientation;
                    break;
                }
            }

            // If a first solution could not be found, solve the first solution
            // with machine choice in orther to assign a orientation axis.
            // this might never be the case since we test for the number of solutions of
            // a path at the beginning of the path generation.
            if (firstSolutionIndex == -1)
            {
                HeadHeadMachineSolution firstMachineSolution = (HeadHeadMachineSolution)cut.FirstMachineSolution;

                int currentSolutionsFound = int.MaxValue;
                int[] currentSolutionsCount = new int[firstMachineSolution.PrimaryAxisAngles.Length];
                double[] currentSolutionDeltaY = new double[firstMachineSolution.PrimaryAxisAngles.Length];

                for (int i = 0; i < firstMachineSolution.PrimaryAxisAngles.Length; i++)
                {
                    solutionAngle = firstMachineSolution.PrimaryAxisAngles[i];
                    currentSolutionDeltaY[i] = Math.Abs(solutionAngle);
                    startAxis = firstMachineSolution.Orientation;
                    int currentSolutionsCounter = 0;

                    for (int j = 1; j < cut.Count; j++)
                    {
                        HeadHeadMachineSolution testSolution = (HeadHeadMachineSolution)cut.Points[j].Solution.Duplicate();

                        if (testSolution.SnapAngleToTarget(startAxis, solutionAngle, MinAngle, MaxAngle))
                        {
                            currentSolutionsCounter++;

                            // A candidate is dropped as soon as it has more switches than the best
                            // found so far. Its stored count is then only a partial one that
                            // already exceeds the best.
                            if (currentSolutionsCounter > currentSolutionsFound)
                            {
                                break;
                            }
                        }

                        // The carried angle follows each duplicated solution after snapping, so
                        // each step is judged against the point before it.
                        startAxis = testSolution.Orientation;
                        solutionAngle = testSolution.PrimaryAxisAngles[0];
                    }

                    currentSolutionsCount[i] = currentSolutionsCounter;

                    if (currentSolutionsCounter < currentSolutionsFound)
                    {
                        currentSolutionsFound = currentSolutionsCounter;
                    }
                }

                int finalIndex = -1;
                List<int> validIndexes = new List<int>();

                for (int i = 0; i < firstMachineSolution.PrimaryAxisAngles.Length; i++)
                {
                    if (currentSolutionsCount[i] == currentSolutionsFound)
                    {
                        validIndexes.Add(i);
                    }
                }

                // When several candidates tie and there is a previous cut, the one whose angle is
                // closest to that cut's first angle is kept, which limits the head's movement
                // between cuts.
                if (validIndexes.Count > 1 && ps.IsUnset() == false)
                {
                    finalIndex = validIndexes[0];
                    double closest = Math.Abs(firstMachineSolution.PrimaryAxisAngles[finalIndex] - ps.PrimaryAxisAngles[0]);

                    for (int i = 1; i < validIndexes.Count; i++)
                    {
                        double angleDifference = Math.Abs(firstMachineSolution.PrimaryAxisAngles[validIndexes[i]] - ps.PrimaryAxisAngles[0]);

                        if (angleDifference < closest)
                        {
                            finalIndex = validIndexes[i];
                            closest = angleDifference;
                        }
                    }
                }
                else
                {
                    // Without a previous solution, or with a single candidate, the tie goes to the
                    // smallest absolute angle.
                    int indexOfSmallest = validIndexes[0];

                    // No previous solution, pick the first solution with smallest angle.
                    for (int i = 1; i < validIndexes.Count; i++)
                    {
                        if (currentSolutionDeltaY[validIndexes[i]] < currentSolutionDeltaY[indexOfSmallest])
                        {
                            indexOfSmallest = validIndexes[i];
                        }
                    }

                    finalIndex = indexOfSmallest;
                }


                // The first point keeps only the chosen angle. The forward walk below then starts
                // from point 0 using it.
                firstMachineSolution.KeepSingleAngle(finalIndex);
                solutionAngle = firstMachineSolution.PrimaryAxisAngles[0];
                startAxis = firstMachineSolution.Orientation;

                firstSolutionIndex = 0;
            }
            else
            {
                // Walks backward from the fixed point. A switch between i and i+1 is recorded as
                // index i, so the split comes after point i.
                for (int i = firstSolutionIndex - 1; i > -1; i--)
                {
                    HeadHeadMachineSolution solution = (HeadHeadMachineSolution)cut.Points[i].Solution;

                    if (solution.SnapAngleToTarget(startAxis, solutionAngle, MinAngle, MaxAngle))
                    {
                        if (__debug__)
                        {
                            string angles = "";

                            foreach (var angle in solution.PrimaryAxisAngles)
                            {
                                angles += $"{angle}:";
                            }

                            RhinoApp.WriteLine($"Switch from {solutionAngle:F3} to {angles} propagated from orientation {startAxis}. New orientation : {solutionAngle}");
                        }

                        correctionIndexes.Add(i);
                    }

                    startAxis = solution.Orientation;
                    solutionAngle = solution.PrimaryAxisAngles[0];
                }

                // The forward walk starts again from the fixed point's own solution. The backward
                // walk does not affect it.
                HeadHeadMachineSolution firstSolution = (HeadHeadMachineSolution)cut.Points[firstSolutionIndex].Solution;

                startAxis = firstSolution.Orientation;
                solutionAngle = firstSolution.PrimaryAxisAngles[0];
            }

            for (int i = firstSolutionIndex + 1; i < cut.Count; i++)
            {
                HeadHeadMachineSolution solution = (HeadHeadMachineSolution)cut.Points[i].Solution;

                // Going forward, a switch found at point i is recorded at i-1, so in both
                // directions the recorded index is the last point before the switch.
                if (solution.SnapAngleToTarget(startAxis, solutionAngle, MinAngle, MaxAngle))
                {
                    if (__debug__)
                    {
                        string angles = "";

                        foreach (var angle in solution.PrimaryAxisAngles)
                        {
                            angles += $"{angle}:";
                        }

                        RhinoApp.WriteLine($"Switch from {solutionAngle} to {angles}  propagated from orientation {startAxis}, new angle is {solutionAngle}");
                    }

                    correctionIndexes.Add(i - 1);
                }

                startAxis = solution.Orientation;
                solutionAngle = solution.PrimaryAxisAngles[0];
            }

            if (correctionIndexes.Count == 0)
            {
                splitMoves = null;
                return false;
            }

            // Rebuilds the cut point by point. After a point whose index is recorded, the current
            // segment is closed and a retract, Reconfigure and approach are added before the next
            // segment starts.
            for (int i = 0; i < cut.Count; i++)
            {
                allPoints.Add(cut.Points[i]);

                if (correctionIndexes.Contains(i))
                {
                    MovePoint mp0 = allPoints[allPoints.Count - 1];

                    Vector3d orientation1Vector = mp0.ToolAxis;
                    HeadHeadMachineSolution mps1 = (HeadHeadMachineSolution)mp0.Solution;
                    // mps1 is the solution the head has at the split point, and mps2 is the
                    // solution at the next point, which is on the other side of the switch.
                    HeadHeadMachineSolution mps2 = (HeadHeadMachineSolution)cut.Points[i + 1].Solution;

                    // Solves the split point again using the next point's orientation and snaps it
                    // to the next point's angle. This gives the solution the head should have when
                    // cutting resumes at the same spot.
                    HeadHeadMachineSolution mps0 = HeadHeadMachineSolution.BuildSolutions(this, mp0.Point + d * orientation1Vector, orientation1Vector, mps2.Orientation)[0];

                    mps0.SnapAngleToTarget(mps2.Orientation, mps2.PrimaryAxisAngles[0], MinAngle, MaxAngle);

                    var solutionIndex = 0;
                    MovePoint transferPoint;
                    MovePoint cutPoint;
                    FiveAxisCut cutSegment;

                    // If the resolved angle equals the current one, both sides of the split would
                    // get the same solution. The code then looks for a point with several
                    // candidates where one candidate continues from mps1 and another from mps2
                    // without a switch.
                    if (mps1.PrimaryAxisAngles[solutionIndex] == mps0.PrimaryAxisAngles[solutionIndex])
                    {
                        HeadHeadMachineSolution solution11 = HeadHeadMachineSolution.Unset;
                        HeadHeadMachineSolution solution12 = HeadHeadMachineSolution.Unset;
                        bool flag1 = false;

                        Point3d pm0Point = Point3d.Unset;
                        Vector3d pm0Vector = Vector3d.Unset;

                        // The split point itself is tried first, with no orientation given, so the
                        // solver returns all candidates.
                        var solutions0 = HeadHeadMachineSolution.BuildSolutions(this, mp0.Point + d * orientation1Vector, orientation1Vector, Vector3d.Unset);

                        foreach (var solution in solutions0)
                        {
                            if (solution.PrimaryAxisAngles.Length > 1)
                            {
                                solution11 = solution.CloneHeadHead();

                                // A true result from the snap means this candidate cannot continue
                                // from the current solution, so the next candidate is tried.
                                if (solution11.SnapAngleToTarget(mps1.Orientation, mps1.PrimaryAxisAngles[0], MinAngle, MaxAngle) == true)
                                {
                                    continue;
                                }

                                solution12 = solution.CloneHeadHead();

                                if (solution12.SnapAngleToTarget(mps2.Orientation, mps2.PrimaryAxisAngles[0], MinAngle, MaxAngle) == true)
                                {
                                    continue;
                                }

                                flag1 = true;
                                pm0Point = mp0.Point;
                                pm0Vector = mp0.ToolAxis;

                                break;
                            }
                        }

                        if (flag1 == false)
                        {
                            // When the split point gives no pair, a trial point halfway to the
                            // next point is used. Its tool axis is turned about Z to whichever
                            // angle limit is nearer. With limits -90 and 90 and a current angle of
                            // 60, the distance to the minimum (150) is larger, so the axis turns
                            // by 30 degrees toward the maximum.
                            var solutions23 = mps1.PrimaryAxisAngles[solutionIndex] - MinAngle > MaxAngle - mps1.PrimaryAxisAngles[solutionIndex];

                            var point0_3 = mp0.Point + 0.5 * (cut.Points[i + 1].Point - mp0.Point);
                            var orientation3_0 = mp0.ToolAxis;

                            if (solutions23)
                            {
                                orientation3_0.Rotate(RhinoMath.ToRadians(MaxAngle - mps1.PrimaryAxisAngles[0]), Vector3d.ZAxis);
                            }
                            else
                            {
                                orientation3_0.Rotate(RhinoMath.ToRadians(MinAngle - mps1.PrimaryAxisAngles[0]), Vector3d.ZAxis);
                            }

                            var solutions0_3 = HeadHeadMachineSolution.BuildSolutions(this, point0_3 + d * orientation3_0, orientation3_0, Vector3d.Unset);

                            foreach (var solution in solutions0_3)
                            {
                                if (solution.PrimaryAxisAngles.Length <= 1)
                                {
                                    continue;
                                }

                                solution11 = solution.CloneHeadHead();

                                if (solution11.SnapAngleToTarget(mps1.Orientation, mps1.PrimaryAxisAngles[0], MinAngle, MaxAngle) == true)
                                {
                                    continue;
                                }

                                solution12 = solution.CloneHeadHead();

                                if (solution12.SnapAngleToTarget(mps2.Orientation, mps2.PrimaryAxisAngles[0], MinAngle, MaxAngle) == true)
                                {
                                    continue;
                                }

                                flag1 = true;
                                pm0Point = point0_3;
                                pm0Vector = orientation3_0;

                                break;
                            }
                        }

                        if (flag1 == true)
                        {
                            // The same point and tool axis close the old segment with the solution
                            // matching mps1 and open the new segment with the solution matching
                            // mps2.
                            transferPoint = new MovePoint(pm0Point, pm0Vector);
                            transferPoint.Solution = solution11.CloneHeadHead();

                            allPoints.Add(transferPoint.Clone());

                            cutSegment = new FiveAxisCut { Points = allPoints.ToArray() };
                            allPoints.Clear();

                            cutPoint = new MovePoint(pm0Point, pm0Vector);

                            cutPoint.Solution = solution12.CloneHeadHead();

                            allPoints.Add(cutPoint);
                        }
                        else
                        {
                            // No point with a usable pair of candidates was found, so the split
                            // cannot be built and the cut is rejected.
                            throw new EmptyInputException();
                        }
                    }
                    else
                    {
                        // The angles already differ. The split point is used twice: once holding
                        // the current solution to end the segment, and once holding the resolved
                        // one to start the next.
                        transferPoint = mp0.Clone();
                        transferPoint.Solution = mps1.Duplicate();

                        cutPoint = mp0.Clone();
                        cutPoint.Solution = mps0.Duplicate();

                        cutSegment = new FiveAxisCut { Points = allPoints.ToArray() };
                        allPoints.Clear();
                        allPoints.Add(cutPoint);
                    }

                    // The retract leaves from the transfer point, and all of its points keep the
                    // segment's last solution, so the head leaves the part without rotating.
                    var retract = MotionSegment.CreateRetract(transferPoint.Point, zone, rf, transferPoint.ToolAxis, transferPoint.OrientationAxis).Move;

                    for (int j = 0; j < retract.Count; j++)
                    {
                        MovePoint pm2 = retract[j];

                        pm2.Solution = (transferPoint.Solution as HeadHeadMachineSolution).MoveSolution(Origin, pm2.Point + d * pm2.ToolAxis);
                    }

                    // The approach arrives at the cut point holding the solution the next segment
                    // starts with.
                    var leadIn = MotionSegment.CreateApproach(cutPoint.Point, zone, rf, cutPoint.ToolAxis, cutPoint.OrientationAxis).Move;

                    for (int j = 0; j < leadIn.Count; j++)
                    {
                        MovePoint pm2 = leadIn[j];

                        pm2.Solution = (cutPoint.Solution as HeadHeadMachineSolution).MoveSolution(Origin, pm2.Point + d * pm2.ToolAxis);
                    }

                    var lastRetractPoint = retract.LastMovePoint;

                    Reconfigure reconfigure;

                    reconfigure = new Reconfigure();
                    // The head changes solution with both points at the retract's final point,
                    // which is clear of the part.
                    reconfigure.Points = new MovePoint[] { new MovePoint(lastRetractPoint.Point, lastRetractPoint.ToolAxis), new MovePoint(lastRetractPoint.Point, lastRetractPoint.ToolAxis) };

                    reconfigure[0].Solution = (transferPoint.Solution as HeadHeadMachineSolution).MoveSolution(Origin, lastRetractPoint.Point + d * lastRetractPoint.ToolAxis);
                    reconfigure[1].Solution = (cutPoint.Solution as HeadHeadMachineSolution).MoveSolution(Origin, lastRetractPoint.Point + d * lastRetractPoint.ToolAxis);

                    // A split right at the start of a cut can leave an empty segment, and an empty
                    // segment is not added.
                    if (cutSegment.Count > 0)
                    {
                        correctedMoveList.Add((Move)cutSegment);
                    }

                    correctedMoveList.Add(retract);
                    correctedMoveList.Add((Move)reconfigure);
                    correctedMoveList.Add(leadIn);
                }
            }

            // Points after the last split form the final segment.
            if (allPoints.Count > 0)
            {
                correctedMoveList.Add((Move)new FiveAxisCut { Points = allPoints.ToArray() });
            }

            splitMoves = correctedMoveList.ToArray();

            return true;
        }

        /// <summary>
        /// Solves a drill hole with one solution for all its points. The solution is built at the
        /// hole's first point shifted by its tool axis. It is snapped toward the previous drill's
        /// angle when there is one, or reduced to the nearest angle otherwise. Each point then gets
        /// that solution moved to its position offset by translateAmount along the tool axis.
        /// </summary>
        internal void ApplyDrillOrientation(ref DrillHole drillHole, double translateAmount, Vector3d orientationAxis, double previousOrientationAngle)
        {
            HeadHeadMachineSolution drillSolution = HeadHeadMachineSolution.BuildSolutions(this, drillHole.FirstPoint + drillHole.ToolAxis, drillHole.ToolAxis, orientationAxis)[0];

            if (double.IsNaN(previousOrientationAngle))
            {
                drillSolution.ReduceToNearestAngle(this);
            }
            else
            {
                drillSolution.SnapAngleToTarget(orientationAxis, previousOrientationAngle, MinAngle, MaxAngle);
            }

            Vector3d orientationVector = drillHole.ToolAxis;

            // Recalculate toolpath
            for (int i = 0; i < drillHole.Count; i++)
            {
                MovePoint pm = drillHole[i];

                pm.Solution = drillSolution.MoveSolution(Origin, pm.Point + orientationVector * translateAmount);
            }
        }

        /// <summary>
        /// Prepares a transfer between two solved moves and hands it to TryBuildTransferPath, whose
        /// result it returns. It first turns the orientation gradually from the previous solution
        /// to the next one. Each tool axis is projected onto the plane square to its orientation.
        /// If every projection is valid and none reverses direction from the one before, the
        /// projected axes replace the transfer's tool axes; otherwise they are left as they were.
        /// </summary>
        internal bool TryBuildTransfer(
            ref FiveAxisTransfer fiveAxisTransfer,
            HeadHeadMachineSolution previousSolution,
            HeadHeadMachineSolution nextSolution,
            out Reconfigure transferMove,
            double translateAmount,
            RFrame toolFrame,
            Safety safetyZone)
        {
            // First test : Can we simply interpolate between both machine solutions ?
            Vector3d[] orientationAxes = new Vector3d[fiveAxisTransfer.Count];

            // Each point gets an equal share of the rotation. With 5 points the fractions are 0,
            // 0.25, 0.5, 0.75 and 1, so the first and last points get the neighbours' exact
            // orientations.
            double distanceRatio = 1.0 / (fiveAxisTransfer.Count - 1);

            for (int j = 0; j < fiveAxisTransfer.Count; j++)
            {
                orientationAxes[j] = CurveGeometryHelpers.RotateTowardWithDocTolerance(previousSolution.Orientation, nextSolution.Orientation, j * distanceRatio);
            }

            Vector3d[] pointToolAxes = new Vector3d[fiveAxisTransfer.Count];
            bool orientationFail = false;

            for (int j = 0; j < fiveAxisTransfer.Count; j++)
            {
                Vector3d orientationAxis = orientationAxes[j];
                Vector3d toolAxis = fiveAxisTransfer[j].ToolAxis;

                // The Vector3d product is a dot product here. This subtracts the tool axis's
                // component along the orientation and leaves the part square to it.
                Vector3d rejectionAxis = toolAxis - toolAxis * orientationAxis * orientationAxis;

                rejectionAxis.Unitize();

                // A tool axis parallel to the orientation leaves a zero vector that cannot be
                // unitized. A negative dot product with the previous axis means the direction has
                // flipped. Either case stops the projection, and the original tool axes are kept.
                if (rejectionAxis.IsUnitVector == false || j > 0 && pointToolAxes[j - 1] * rejectionAxis < 0.0)
                {
                    orientationFail = true;

                    break;
                }

                pointToolAxes[j] = rejectionAxis;
            }

            if (orientationFail == false)
            {
                for (int j = 0; j < fiveAxisTransfer.Count; j++)
                {
                    fiveAxisTransfer[j].ToolAxis = pointToolAxes[j];
                }
            }

            return TryBuildTransferPath(ref fiveAxisTransfer, previousSolution, nextSolution, out transferMove, translateAmount, toolFrame, safetyZone);
        }

        /// <summary>
        /// Walks the transfer point by point. Each point is solved with the previous point's
        /// orientation and snapped to its angle, and the solution is stored on the point. It
        /// returns false with no move when the whole path and the final step into nextSolution work
        /// without a switch, leaving the per-point solutions in place. Otherwise it returns true
        /// with a two-point Reconfigure from previousSolution to nextSolution at the transfer's
        /// ends.
        /// </summary>
        internal bool TryBuildTransferPath(
            ref FiveAxisTransfer fiveAxisTransfer,
            HeadHeadMachineSolution previousSolution,
            HeadHeadMachineSolution nextSolution,
            out Reconfigure transferMove,
            double translateAmount,
            RFrame toolFrame,
            Safety safetyZone)
        {
            Vector3d orientationAxis = previousSolution.Orientation;
            double angle = previousSolution.PrimaryAxisAngles[0];
            bool pathFail = false;
            int i;
            MovePoint mp;

            for (i = 0; i < fiveAxisTransfer.Count; i++)
            {
                mp = fiveAxisTransfer[i];

                try
                {
                    var solution = HeadHeadMachineSolution.BuildSolutions(this, mp.Point + translateAmount * mp.ToolAxis, mp.ToolAxis, orientationAxis)[0];

                    // A true result from the snap is treated as a switch. The walk stops, and
                    // points after this one keep their old solutions.
                    if (solution.SnapAngleToTarget(orientationAxis, angle, MinAngle, MaxAngle))
                    {
                        pathFail = true;

                        break;
                    }

                    mp.Solution = solution.Duplicate();
                    orientationAxis = solution.Orientation;
                    angle = solution.PrimaryAxisAngles[0];
                }
                catch (Exception)
                {
                    pathFail = true;

                    break;
                }
            }

            if (pathFail == false)
            {
                // The last point must reach the next move's solution without a switch too. This
                // call snaps nextSolution in place, which is why the caller passes a clone.
                pathFail = nextSolution.SnapAngleToTarget(orientationAxis, angle, MinAngle, MaxAngle);
            }

            if (pathFail == false)
            {
                transferMove = null;

                return false;
            }

            // The Reconfigure spans from the transfer's first point and tool axis to its last,
            // holding copies of the two neighbouring solutions.
            transferMove = new Reconfigure();
            transferMove.Points = new MovePoint[] { new MovePoint(fiveAxisTransfer.FirstPoint, fiveAxisTransfer.FirstToolAxis),
                    new MovePoint(fiveAxisTransfer.LastPoint, fiveAxisTransfer.LastToolAxis) };

            transferMove[0].Solution = previousSolution.Duplicate();
            transferMove[1].Solution = nextSolution.Duplicate();

            return true;
        }

        /// <summary>
        /// Gives Point3d.Unset for an unset solution. Otherwise it adds the solution's offset to
        /// the machine home position; for example, home (0,0,100) with offset (10,0,-5) gives
        /// (10,0,95).
        /// </summary>
        internal override Point3d TransformFromSolution(MachineSolution solution)
        {
            if (solution.IsUnset())
            {
                return Point3d.Unset;
            }

            return new Point3d(HomeX, HomeY, HomeZ) + solution.Offset;
        }
    }
}
