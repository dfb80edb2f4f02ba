/*
 * Computes where a two-rotation machine must put its axes so that a machine frame lands on a
 * requested point and orientation, then applies, moves, narrows, compares and labels those
 * results. The constructors build three pieces: a tilt rotation about machine.ToolDirection
 * through ReferencePoint, a primary rotation about world Z through PivotPoint, and a translation
 * that carries the rotated machine.Origin onto the requested origin. BuildSolutions decides which
 * constructor to run and drops results left in the unset state. The selection helpers then cut the
 * candidate primary angles down to one. Part-side geometry follows the primary transform,
 * tool-side geometry follows the secondary transform, and the stored inverses undo each.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Rhino;
using Rhino.Geometry;

namespace RhinoTrim.Models
{
    /// <summary>
    /// Serialization adds no state of its own: the deserialization constructor and GetObjectData
    /// defer entirely to the base class.
    /// </summary>
    [Serializable]
    internal class HeadHeadMachineSolution : FiveAxisMachineSolution, ISerializable
    {
        /// <summary>
        /// Leaves every inherited member in its default state; Unset and IsUnset treat that state
        /// as "no solution", so constructors that return early produce it.
        /// </summary>
        HeadHeadMachineSolution() { }

        /// <summary>
        /// Builds a solution for a fixed tilt in degrees. It stays unset if tilt lies outside
        /// machine.HeadRadius..machine.ToolOffset or if no primary angle fits MinAngle..MaxAngle.
        /// </summary>
        internal HeadHeadMachineSolution(HeadHeadMachine machine, Point3d origin, Vector3d orientation, double tilt)
        {
            if (tilt < machine.HeadRadius || tilt > machine.ToolOffset) { return; }

            // The rotation angle is tilt minus HeadLength, so a tilt equal to HeadLength gives the
            // identity; the inverse is the same rotation with the angle negated.
            Transform xformTilt = Transform.Rotation((Math.PI / 180.0) * (tilt - machine.HeadLength), machine.ToolDirection, machine.ReferencePoint);
            Transform xformTiltInv = Transform.Rotation((Math.PI / 180.0) * (machine.HeadLength - tilt), machine.ToolDirection, machine.ReferencePoint);

            // Current orientation once tilted
            Vector3d orientationTilted = machine.Axis;
            orientationTilted.Transform(xformTilt);
            // The primary axis turns about world Z, so only the horizontal heading of the tilted
            // axis matters; dropping Z before measuring keeps the tilt's vertical component out of
            // the angle.
            orientationTilted = new Vector3d(orientationTilted[0], orientationTilted[1], 0);
            orientationTilted.Unitize();

            // Required orientation
            Vector3d orientRequired = new Vector3d(orientation[0], orientation[1], 0);
            orientRequired.Unitize();

            // Angle required to align orientationTilted with orientRequired
            double angleReq = machine.LeadAngle + (180 / Math.PI) * Vector3d.VectorAngle(orientationTilted, orientRequired, Vector3d.ZAxis);

            // Rounding to 8 decimals strips floating residue so the MinAngle/MaxAngle comparisons
            // below are not decided by tiny errors.
            angleReq = Math.Round(angleReq, 8);
            // Built from the measured angle before it is wrapped; later steps change angleReq only
            // by multiples of 360, so this rotation matches every angle stored in
            // PrimaryAxisAngles.
            Transform xformPrimary = Transform.Rotation((Math.PI / 180.0) * (angleReq - machine.LeadAngle), Vector3d.ZAxis, machine.PivotPoint);
            Transform xformPrimaryInv = Transform.Rotation((Math.PI / 180.0) * (machine.LeadAngle - angleReq), Vector3d.ZAxis, machine.PivotPoint);

            // Steps down by 360 until below MinAngle, then adds one 360 back, giving the smallest
            // equivalent angle ≥ MinAngle; e.g. 200 with MinAngle -180 goes 200 → -160 → -520,
            // then back to -160.
            while (angleReq >= machine.MinAngle)
            {
                angleReq -= 360;
            }
            angleReq += 360;

            List<double> primaryAxisAngles = new List<double>();
            // Collects every 360-degree equivalent inside the range; continuing the example with
            // MaxAngle 360, both -160 and 200 are kept and 560 stops the loop.
            while (angleReq >= machine.MinAngle && angleReq <= machine.MaxAngle)
            {
                primaryAxisAngles.Add(angleReq);
                angleReq += 360;
            }

            // No reachable angle: leaving here keeps the unset state that BuildSolutions tests
            // for.
            if (primaryAxisAngles.Count == 0)
            {
                return;
            }

            SecondaryAxisAngle = tilt;
            // False marks that the tilt was fixed by the part orientation rather than left free.
            FreeOrientation = false;
            PrimaryAxisAngles = primaryAxisAngles.ToArray();

            // The resulting orientation is machine.Normal tilted first and then turned by the
            // primary rotation, the same order used in SecondaryAxisTransform.
            Vector3d worldZ = machine.Normal;
            worldZ.Transform(xformTilt);
            worldZ.Transform(xformPrimary);
            Orientation = worldZ;

            Point3d newOrigin = machine.Origin;
            newOrigin.Transform(xformTilt);
            newOrigin.Transform(xformPrimary);
            // Offset is the translation that puts the tilted and rotated machine origin exactly on
            // the requested origin.
            this.Offset = origin - newOrigin;
            Transform xformTrans = Transform.Translation(this.Offset);
            Transform xformTransInv = Transform.Translation(-this.Offset);

            // RhinoCommon applies the right-hand factor of a product first, so the secondary
            // transform does tilt, then primary, then translation. Each inverse applies the
            // inverse pieces in reverse order; the primary pair leaves the tilt out.
            this.PrimaryAxisTransform = xformTrans * xformPrimary;
            this.PrimaryAxisInverseTransform = xformPrimaryInv * xformTransInv;
            this.SecondaryAxisTransform = xformTrans * xformPrimary * xformTilt;
            this.SecondaryAxisInverseTransform = xformTiltInv * xformPrimaryInv * xformTransInv;
        }

        /// <summary>
        /// Builds a solution with secondary angle 0 for a part pointing straight up. If orientation
        /// is Unset, the result is a pure translation with no primary angles.
        /// </summary>
        internal HeadHeadMachineSolution(HeadHeadMachine machine, Point3d origin, Vector3d orientation)
        {
            Transform xformTilt = Transform.Identity;
            Transform xformTiltInv = Transform.Identity;
            if (machine.HeadLength != 0)
            {
                // A rotation by -HeadLength is the tilt constructor's rotation for tilt 0, which
                // matches SecondaryAxisAngle being set to 0 below.
                xformTilt = Transform.Rotation(-(Math.PI / 180.0) * machine.HeadLength, machine.ToolDirection, machine.ReferencePoint);
                xformTiltInv = Transform.Rotation((Math.PI / 180.0) * machine.HeadLength, machine.ToolDirection, machine.ReferencePoint);
            }

            // The heading compared here is the horizontal part of machine.Normal, not a tilted
            // axis, because no tilt is applied before the primary rotation.
            if (orientation != Vector3d.Unset)
            {
                Vector3d orientationTilted = new Vector3d(machine.Normal[0], machine.Normal[1], 0);
                orientationTilted.Unitize();
                Vector3d projOrientation = new Vector3d(orientation[0], orientation[1], 0);
                projOrientation.Unitize();

                double angleReq = machine.LeadAngle + (180 / Math.PI) * Vector3d.VectorAngle(orientationTilted, projOrientation, Vector3d.ZAxis);
                angleReq = Math.Round(angleReq, 8);

                while (angleReq >= machine.MinAngle)
                {
                    angleReq -= 360;
                }
                angleReq += 360;

                List<double> primaryAxisAngles = new List<double>();
                while (angleReq >= machine.MinAngle && angleReq <= machine.MaxAngle)
                {
                    primaryAxisAngles.Add(angleReq);
                    angleReq += 360;
                }


                // No angle in range: the early return leaves the unset state, which BuildSolutions
                // turns into an exception.
                if (!primaryAxisAngles.Any()) { return; }


                // Stores the flattened, unitized requested heading rather than a rotated machine
                // normal.
                this.Orientation = projOrientation;
                this.FreeOrientation = true;
                this.SecondaryAxisAngle = 0;
                this.PrimaryAxisAngles = primaryAxisAngles.ToArray();

                Point3d pt = machine.Origin;
                pt.Transform(xformTilt);
                // PrimaryAxisAngles[0] differs from the measured angle only by a multiple of 360,
                // so this gives the same rotation the measured angle would.
                Transform xformPrimary = Transform.Rotation((Math.PI / 180.0) * (PrimaryAxisAngles[0] - machine.LeadAngle), Vector3d.ZAxis, machine.PivotPoint);
                Transform xformPrimaryInv = Transform.Rotation((Math.PI / 180.0) * (machine.LeadAngle - PrimaryAxisAngles[0]), Vector3d.ZAxis, machine.PivotPoint);
                pt.Transform(xformPrimary);
                this.Offset = origin - pt;
                Transform xformOrigin = Transform.Translation(this.Offset);
                Transform xformOriginInv = Transform.Translation(-this.Offset);
                this.PrimaryAxisTransform = xformOrigin * xformPrimary;
                this.PrimaryAxisInverseTransform = xformPrimaryInv * xformOriginInv;
                this.SecondaryAxisTransform = xformOrigin * xformPrimary * xformTilt;
                this.SecondaryAxisInverseTransform = xformTiltInv * xformPrimaryInv * xformOriginInv;
            }
            else
            {
                // No heading given: no rotation at all, and PrimaryAxisAngles is null.
                // GetMachineLabel and ReduceToNearestAngle check for null; the methods that index
                // PrimaryAxisAngles[0] need a populated array.
                this.FreeOrientation = true;
                this.SecondaryAxisAngle = 0;
                this.Orientation = Vector3d.Unset;
                this.PrimaryAxisAngles = null;

                this.Offset = origin - machine.Origin;
                Transform xformOrigin = Transform.Translation(this.Offset);
                Transform xformOriginInv = Transform.Translation(-this.Offset);
                this.PrimaryAxisTransform = xformOrigin;
                this.PrimaryAxisInverseTransform = xformOriginInv;
                this.SecondaryAxisTransform = xformOrigin;
                this.SecondaryAxisInverseTransform = xformOriginInv;
            }
        }

        /// <summary>
        /// Copies through the base copy constructor; Duplicate and CloneHeadHead both use it.
        /// </summary>
        internal HeadHeadMachineSolution(HeadHeadMachineSolution other)
            : base(other)
        {
        }

        /// <summary>
        /// Deserialization entry point; all stored data is read by the base class.
        /// </summary>
        internal HeadHeadMachineSolution(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Returns the copy typed as the base class; MoveSolution casts it back.
        /// </summary>
        internal override MachineSolution Duplicate()
        {
            return new HeadHeadMachineSolution(this);
        }

        /// <summary>
        /// Same copy as Duplicate but typed, so SelectClosest can test a candidate without changing
        /// the original.
        /// </summary>
        internal HeadHeadMachineSolution CloneHeadHead()
        {
            return new HeadHeadMachineSolution(this);
        }

        /// <summary>
        /// Returns a fresh instance on every read, so callers can mutate it without affecting later
        /// reads.
        /// </summary>
        internal new static HeadHeadMachineSolution Unset
        {
            get { return new HeadHeadMachineSolution(); }
        }

        /// <summary>
        /// Compares every member with a default instance. PrimaryAxisAngles is compared by
        /// reference, so a solution holding an array produced by ToArray in a constructor never
        /// matches.
        /// </summary>
        internal override bool IsUnset()
        {
            HeadHeadMachineSolution solution = Unset;

            return (PrimaryAxisAngles == solution.PrimaryAxisAngles) &&
                (PrimaryAxisInverseTransform == solution.PrimaryAxisInverseTransform) &&
                (PrimaryAxisTransform == solution.PrimaryAxisTransform) &&
                (SecondaryAxisAngle == solution.SecondaryAxisAngle) &&
                (SecondaryAxisInverseTransform == solution.SecondaryAxisInverseTransform) &&
                (SecondaryAxisTransform == solution.SecondaryAxisTransform) &&
                (FreeOrientation == solution.FreeOrientation) &&
                (Orientation == solution.Orientation);
        }

        // For a given part position and orientation, generate a list of one or two machine solutions
        internal static HeadHeadMachineSolution[] BuildSolutions(
            HeadHeadMachine machine, Point3d origin, Vector3d partOrientation, Vector3d inletOrientation)
        {
            // Vector3d is a struct, so unitizing changes only this local copy.
            if (!partOrientation.IsUnitVector)
            {
                partOrientation.Unitize();
            }

            // The comparison is exact: only a part orientation lying on world Z takes the
            // orientation-free path, with inletOrientation used as the heading.
            double angle = RhinoMath.ToDegrees(Vector3d.VectorAngle(Vector3d.ZAxis, partOrientation));
            if (angle == 0)
            {
                HeadHeadMachineSolution solution = new HeadHeadMachineSolution(machine, origin, inletOrientation);
                if (solution.IsUnset())
                {
                    throw new ToolAxisException(origin, partOrientation, "Error: Machine cannot tilt this much");
                }
                return new[] { solution };
            }

            // start_angle is the machine axis tilt from Z in degrees.
            double start_angle = RhinoMath.ToDegrees(Vector3d.VectorAngle(Vector3d.ZAxis, machine.Axis));
            // The two tilts mirror around HeadLength, each differing from it by angle minus
            // start_angle; with HeadLength 0, start_angle 0 and angle 30 they are 30 and -30.
            double degree_tilt_one = machine.HeadLength + (angle - start_angle);
            double degree_tilt_two = 2 * machine.HeadLength - degree_tilt_one;

            // Each constructor returns an unset solution when its tilt or primary angle is out of
            // the machine's range.
            HeadHeadMachineSolution tiltOne = new HeadHeadMachineSolution(machine, origin, partOrientation, degree_tilt_one);
            HeadHeadMachineSolution tiltTwo = new HeadHeadMachineSolution(machine, origin, partOrientation, degree_tilt_two);

            // Throws only when neither mirrored tilt is reachable.
            if (tiltOne.IsUnset() && tiltTwo.IsUnset())
            {
                throw new ToolAxisException(origin, partOrientation, "Error: Machine cannot tilt this much");
            }

            if (tiltOne.IsUnset())
            {
                return new[] { tiltTwo, };
            }
            else if (tiltTwo.IsUnset())
            {
                return new[] { tiltOne };
            }
            else if (inletOrientation == Vector3d.Unset)
            {
                return new[] { tiltOne, tiltTwo };
            }

            // Ranks by the angle between each solution's orientation and the inlet heading; a tie
            // falls through to tiltTwo.
            double tiltOneError = Vector3d.VectorAngle(tiltOne.Orientation, inletOrientation);
            double tiltTwoError = Vector3d.VectorAngle(tiltTwo.Orientation, inletOrientation);

            if (tiltOneError < tiltTwoError)
            {
                return new[] { tiltOne };
            }
            else
            {
                return new[] { tiltTwo };
            }
        }

        /// <summary>
        /// Keeps the primary angle closest to zero, with the earlier index winning ties; [-160,
        /// 200] keeps -160. A null or empty list falls back to machine.LeadAngle. Orientation is
        /// reset to machine.Normal, while the transforms are left as they are.
        /// </summary>
        internal void ReduceToNearestAngle(HeadHeadMachine machine)
        {
            if (PrimaryAxisAngles != null && PrimaryAxisAngles.Length > 0)
            {
                int optAngle = 0;
                for (int i = 1; i < PrimaryAxisAngles.Length; i++)
                {
                    if (Math.Abs(PrimaryAxisAngles[i]) < Math.Abs(PrimaryAxisAngles[optAngle]))
                    {
                        optAngle = i;
                    }
                }
                PrimaryAxisAngles = new[] { PrimaryAxisAngles[optAngle] };
            }
            else
            {
                PrimaryAxisAngles = new[] { machine.LeadAngle };
            }

            Orientation = machine.Normal;
        }



        /// <summary>
        /// A null array or an out-of-range index leaves the angles unchanged.
        /// </summary>
        internal void KeepSingleAngle(int i)
        {
            if (PrimaryAxisAngles != null && i > -1 && i < PrimaryAxisAngles.Length)
            {
                PrimaryAxisAngles = new[] { PrimaryAxisAngles[i] };
            }
        }

        // For a particular solution, reduce the number of flip angle options to 1 and return true if the flip is necessary (so that the inlet can be cut)
        internal bool SnapAngleToTarget(Vector3d orientation, double controlXValue, double controlYValue, double tilt)
        {
            // min tracks the candidate nearest controlXValue, and delta_range tracks range minus
            // distance. Minimizing delta_range picks the candidate farthest from controlXValue,
            // which becomes maxIndex. PrimaryAxisAngles must hold at least one angle.
            double range = tilt - controlYValue;
            double min = Math.Abs(controlXValue - PrimaryAxisAngles[0]);
            double delta_range = range - min;

            int minIndex = 0, maxIndex = 0;

            for (int i = 1; i < PrimaryAxisAngles.Length; i++)
            {
                double temp = Math.Abs(controlXValue - PrimaryAxisAngles[i]);
                double max = range - temp;

                if (temp < min)
                {
                    min = temp;
                    minIndex = i;
                }
                if (max < delta_range)
                {
                    delta_range = max;
                    maxIndex = i;
                }
            }

            // Example: candidates [-160, 200], controlXValue 10, range 0. The distances are 170
            // and 190, min is 170 and delta_range is -190. Neither test holds, so 200 is kept and
            // true is returned.
            if (min < 90 || min <= delta_range)
            {
                // prevent flip and select first solution
                PrimaryAxisAngles = new[] { PrimaryAxisAngles[minIndex] };
                // Inside this branch, true is returned only when the nearest angle is more than 90
                // away.
                return min > 90;
            }
            else
            {
                // Flip OK
                PrimaryAxisAngles = new[] { PrimaryAxisAngles[maxIndex] };
                return true;
            }
        }

        // Translate a given transformation/orientation to a new point in space.
        // returns a new solution representing the translated position
        internal HeadHeadMachineSolution MoveSolution(Point3d fromPt, Point3d toPt)
        {
            // fromPt is taken through SecondaryAxisTransform first, so it is a machine-frame
            // point. The added translation moves its transformed position onto toPt.
            fromPt = this.SecondaryAxisTransform * fromPt;
            Transform trans = Transform.Translation(toPt - fromPt);
            Transform trans_prime = Transform.Translation(fromPt - toPt);

            HeadHeadMachineSolution solution = (HeadHeadMachineSolution)Duplicate();
            // The translation is applied after each forward transform and its negation before each
            // inverse transform, so every pair stays mutually inverse. The original solution is
            // left unchanged.
            solution.PrimaryAxisTransform = trans * PrimaryAxisTransform;
            solution.PrimaryAxisInverseTransform = PrimaryAxisInverseTransform * trans_prime;
            solution.SecondaryAxisTransform = trans * SecondaryAxisTransform;
            solution.SecondaryAxisInverseTransform = SecondaryAxisInverseTransform * trans_prime;

            solution.Offset += toPt - fromPt;
            return solution;
        }

        /// <summary>
        /// Equality looks only at orientation, secondary angle and the first primary angle, using
        /// exact floating comparison. Offsets and transforms are ignored, and both solutions need a
        /// populated angle array.
        /// </summary>
        internal override bool IsEqualTo(MachineSolution other)
        {
            HeadHeadMachineSolution solution = other as HeadHeadMachineSolution;
            if (solution == null) { return false; }

            if (this.Orientation == solution.Orientation && this.SecondaryAxisAngle == solution.SecondaryAxisAngle)
            {
                return PrimaryAxisAngles[0] == solution.PrimaryAxisAngles[0];
            }
            return false;
        }

        /// <summary>
        /// For angles [-160, 200] and tilt 30, this yields PrimaryAxisLabel followed by "-160.00,
        /// 200.00, ", then SecondaryAxisLabel followed by 30. The tilt uses the default number
        /// format, not two decimals.
        /// </summary>
        internal override string GetMachineLabel(ThreePlusTwoAxisMachine machine)
        {
            string angles = "";
            if (PrimaryAxisAngles != null)
            {
                angles = PrimaryAxisAngles[0].ToString("0.00");
                if (PrimaryAxisAngles.Length > 1)
                {
                    angles += ", ";
                    for (int i = 1; i < PrimaryAxisAngles.Length; ++i)
                    {
                        angles += PrimaryAxisAngles[i].ToString("0.00");
                        if (i < PrimaryAxisAngles.Length - 1)
                        {
                            angles += ", ";
                        }
                    }
                }
            }

            return String.Format("{0}{1}, {2}{3}",
                machine.PrimaryAxisLabel, angles,
                machine.SecondaryAxisLabel, SecondaryAxisAngle);
        }

        /// <summary>
        /// Picks the largest dot product of orientation and weights, with the first solution
        /// winning ties; unset weights return the first solution. The array must not be empty.
        /// </summary>
        internal static HeadHeadMachineSolution SelectMostAligned(HeadHeadMachineSolution[] solutions, Vector3d weights)
        {
            if (weights == Vector3d.Unset) { return First(solutions); }

            double val = solutions[0].Orientation * weights;
            int idx = 0;
            for (int i = 1; i < solutions.Length; i++)
            {
                double temp = solutions[i].Orientation * weights;
                if (temp > val)
                {
                    val = temp;
                    idx = i;
                }
            }

            return solutions[idx];
        }

        // Choose a solution relative to the previous one, preferring one that needs no flip
        internal static HeadHeadMachineSolution SelectClosest(HeadHeadMachineSolution[] solutions, HeadHeadMachineSolution previous, double controlXValue, double controlYValue)
        {
            // With no previous solution there is nothing to compare against, so the first
            // candidate is taken.
            if (previous.IsUnset()) { return First(solutions); }

            // Compute Orientation Errors
            double[] orientError = new double[solutions.Length];
            bool[] isFlipped = new bool[solutions.Length];
            for (int i = 0; i < solutions.Length; i++)
            {
                // Negating the dot product makes a smaller error mean an orientation more aligned
                // with the previous one.
                orientError[i] = -(solutions[i].Orientation * previous.Orientation);

                HeadHeadMachineSolution test = solutions[i].CloneHeadHead();
                // Runs on a clone because SnapAngleToTarget rewrites the angle list. It passes the
                // previous first primary angle as the reference and moves controlXValue and
                // controlYValue into the remaining two parameters.
                isFlipped[i] = test.SnapAngleToTarget(previous.Orientation, previous.PrimaryAxisAngles[0], controlXValue, controlYValue);
            }
            int bestIdx_noflip = -1, bestIdx_flipped = -1;
            // Each candidate is either flipped or not, so with a non-empty array at least one of
            // the two indices is set.
            for (int i = 0; i < solutions.Length; i++)
            {
                if (!isFlipped[i] && (bestIdx_noflip == -1 || orientError[i] < orientError[bestIdx_noflip]))
                {
                    bestIdx_noflip = i;
                }

                // Hold on to any flipped solutions as a back up choice
                if (isFlipped[i] && (bestIdx_flipped == -1 || orientError[i] < orientError[bestIdx_flipped]))
                {
                    bestIdx_flipped = i;
                }
            }

            // Return non-flipped solution if we have one (the preferred option)
            // otherwise fall back on flipped solution
            return bestIdx_noflip != -1 ? solutions[bestIdx_noflip] : solutions[bestIdx_flipped];
        }

        internal static HeadHeadMachineSolution First(HeadHeadMachineSolution[] solutions)
        {
            return solutions[0];
        }

        /// <summary>
        /// Treats the part as upright at the world origin, which sends BuildSolutions to the
        /// orientation-free constructor with parent.Normal as the heading; parent is expected to be
        /// a HeadHeadMachine.
        /// </summary>
        internal static FiveAxisMachineSolution FromThreePlusTwo(ThreePlusTwoAxisMachine parent)
        {
            HeadHeadMachine machine = parent as HeadHeadMachine;
            HeadHeadMachineSolution solution = BuildSolutions(machine, Point3d.Origin, Vector3d.ZAxis, parent.Normal)[0];
            solution.ReduceToNearestAngle(machine);
            return solution;
        }

        /// <summary>
        /// Only SecondaryAxisTransform is applied, but both transforms must be set for the call to
        /// succeed.
        /// </summary>
        internal override bool TryGetPoint(Point3d point, out Point3d transformed_point)
        {
            Point3d tempPt = point;
            if (PrimaryAxisTransform != Transform.Unset && SecondaryAxisTransform != Transform.Unset)
            {
                tempPt = SecondaryAxisTransform * tempPt;
                transformed_point = tempPt;
                return true;
            }

            transformed_point = Point3d.Unset;
            return false;
        }

        // Apply the transform for a given combined orientation and angle to this geometry
        internal override void ApplyTransformToGeometry(ref GeometryBase[] p_part, ref GeometryBase[] p_tool)
        {
            GeometryBase[] partList = p_part;
            GeometryBase[] toolList = p_tool;

            for (int i = 0; i < p_part.Length; i++)
            {
                bool worked = partList[i].Transform(PrimaryAxisTransform);
            }

            for (int i = 0; i < p_tool.Length; i++)
            {
                toolList[i].Transform(SecondaryAxisTransform);
            }
        }

        /// <summary>
        /// Applies the inverse transforms to undo ApplyTransformToGeometry on the same two arrays.
        /// </summary>
        internal override void MirrorGeometry(ref GeometryBase[] p_part, ref GeometryBase[] p_tool)
        {
            GeometryBase[] partList = p_part;
            GeometryBase[] toolList = p_tool;

            for (int i = 0; i < p_part.Length; i++)
            {
                bool worked = partList[i].Transform(PrimaryAxisInverseTransform);
            }

            for (int i = 0; i < p_tool.Length; i++)
            {
                toolList[i].Transform(SecondaryAxisInverseTransform);
            }
        }

        // Translate this solution by the given vector
        internal override void Shift(Vector3d translate)
        {
            // Uses the same pre- and post-multiplication pattern as MoveSolution, but changes this
            // instance in place.
            Transform xformTrans = Transform.Translation(translate);
            Transform xformTransInverse = Transform.Translation(-translate);

            PrimaryAxisTransform = xformTrans * PrimaryAxisTransform;
            PrimaryAxisInverseTransform = PrimaryAxisInverseTransform * xformTransInverse;
            SecondaryAxisTransform = xformTrans * SecondaryAxisTransform;
            SecondaryAxisInverseTransform = SecondaryAxisInverseTransform * xformTransInverse;

            Offset += translate;
        }

        /// <summary>
        /// Works on duplicates so the machine's own geometry is never moved. CollisionGeometry
        /// follows the primary transform, and Obstacles, starting at cut_offset, follow the
        /// secondary transform.
        /// </summary>
        internal override bool TryGetGeometry(Machine test_machine, out GeometryBase[] newAssets)
        {
            HeadHeadMachine test = (HeadHeadMachine)test_machine;

            if (test == null) { newAssets = null; return false; }

            // Make Duplicate
            List<GeometryBase> newManMade = new List<GeometryBase>();
            foreach (GeometryBase m in test.CollisionGeometry) { newManMade.Add(m.Duplicate()); }

            foreach (GeometryBase m in newManMade) { m.Transform(PrimaryAxisTransform); }
            int cut_offset = newManMade.Count;

            foreach (GeometryBase m in test.Obstacles) { newManMade.Add(m.Duplicate()); }
            for (int idx = cut_offset; idx < newManMade.Count; ++idx) { newManMade[idx].Transform(SecondaryAxisTransform); }

            newAssets = newManMade.ToArray();

            return true;
        }

        // Required for Serialization
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Everything this class serializes lives in the base class.
            base.GetObjectData(info, context);
        }
    }
}
