/*
 * Holds the extra state of a five-axis machine solution: primary and secondary axis transforms
 * with their inverses, a tool orientation, a free-orientation flag, a secondary axis angle and an
 * array of primary axis angles. Every field is NonSerialized and is instead written by
 * GetObjectData and read back by the serialization constructor, keyed by the field's name. The
 * primary angles are staged in SerializedAxisAngles and moved into PrimaryAxisAngles by the
 * OnDeserialized callback. Derived classes supply the machine label and the steps that transform,
 * mirror and build geometry.
 */
using System;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using Rhino.Geometry;

namespace RhinoTrim.Models
{
    [Serializable]
    abstract class FiveAxisMachineSolution : MachineSolution, ISerializable
    {
        #region Serializeable Values
        /// <summary>
        /// Default serialization skips these fields. GetObjectData stores them under the nameof
        /// strings of these field names, so renaming a field changes the key that existing data is
        /// read back under.
        /// </summary>
        [NonSerialized]
        Transform _primaryAxisTransform;
        [NonSerialized]
        Transform _primaryInverseTransform;

        [NonSerialized]
        Transform _secondaryAxisTransform;
        [NonSerialized]
        Transform _secondaryInverseTransform;

        [NonSerialized]
        Vector3d _orientation;
        [NonSerialized]
        bool _freeOrientation;

        [NonSerialized]
        double _secondaryAxisAngle;
        /// <summary>
        /// Staging array filled only by the serialization constructor. It is null otherwise and is
        /// cleared once its values are copied into PrimaryAxisAngles.
        /// </summary>
        [NonSerialized]
        protected double[] SerializedAxisAngles;
        [NonSerialized]
        double[] _primaryAxisAngles;
        #endregion

        #region Protected Members
        protected FiveAxisMachineSolution() { }

        /// <summary>
        /// Copy constructor. Transforms and vectors are struct values that copy by assignment. The
        /// angle array is copied with ToArray, so the copy and the template never share it, and a
        /// null array stays null.
        /// </summary>
        internal FiveAxisMachineSolution(FiveAxisMachineSolution template)
            : base(template)
        {
            PrimaryAxisTransform = template.PrimaryAxisTransform;
            PrimaryAxisInverseTransform = template.PrimaryAxisInverseTransform;

            SecondaryAxisInverseTransform = template.SecondaryAxisInverseTransform;
            SecondaryAxisTransform = template.SecondaryAxisTransform;

            Orientation = template.Orientation;

            FreeOrientation = template.FreeOrientation;

            SecondaryAxisAngle = template.SecondaryAxisAngle;
            PrimaryAxisAngles = template.PrimaryAxisAngles?.ToArray();
        }

        internal abstract string GetMachineLabel(ThreePlusTwoAxisMachine threePlusTwoAxisMachine);

        #endregion

        #region Constructors
        /// <summary>
        /// Reads each value back under the same key GetObjectData wrote, so the two lists must stay
        /// in step. The angle array goes into SerializedAxisAngles, not PrimaryAxisAngles.
        /// </summary>
        internal FiveAxisMachineSolution(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            PrimaryAxisTransform = DocumentResourceFiles.GetValueOrDefault<Transform>(info, nameof(_primaryAxisTransform));
            PrimaryAxisInverseTransform = DocumentResourceFiles.GetValueOrDefault<Transform>(info, nameof(_primaryInverseTransform));

            SecondaryAxisInverseTransform = DocumentResourceFiles.GetValueOrDefault<Transform>(info, nameof(_secondaryInverseTransform));
            SecondaryAxisTransform = DocumentResourceFiles.GetValueOrDefault<Transform>(info, nameof(_secondaryAxisTransform));

            Orientation = DocumentResourceFiles.GetValueOrDefault<Vector3d>(info, nameof(_orientation));

            FreeOrientation = DocumentResourceFiles.GetValueOrDefault<bool>(info, nameof(_freeOrientation));

            SecondaryAxisAngle = DocumentResourceFiles.GetValueOrDefault<double>(info, nameof(_secondaryAxisAngle));
            SerializedAxisAngles = DocumentResourceFiles.GetValueOrDefault<double[]>(info, nameof(_primaryAxisAngles));
        }
        /// <summary>
        /// Runs after deserialization and copies the staged angles element by element into a new
        /// PrimaryAxisAngles array, then nulls the staging field. When nothing was staged,
        /// PrimaryAxisAngles is left unset.
        /// </summary>
        [OnDeserialized]
        void OnDeSerializationCallback(StreamingContext context)
        {
            if (SerializedAxisAngles != null)
            {
                PrimaryAxisAngles = new double[SerializedAxisAngles.Length];
                for (int i = 0; i < SerializedAxisAngles.Length; i++)
                {
                    PrimaryAxisAngles[i] = SerializedAxisAngles[i];
                }
                SerializedAxisAngles = null;
            }
        }

        /// <summary>
        /// Writes the base data first, then the same keys that the serialization constructor reads.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(_primaryAxisTransform), PrimaryAxisTransform);
            info.AddValue(nameof(_primaryInverseTransform), PrimaryAxisInverseTransform);

            info.AddValue(nameof(_secondaryAxisTransform), SecondaryAxisTransform);
            info.AddValue(nameof(_secondaryInverseTransform), SecondaryAxisInverseTransform);

            info.AddValue(nameof(_orientation), Orientation);

            info.AddValue(nameof(_freeOrientation), FreeOrientation);

            info.AddValue(nameof(_secondaryAxisAngle), SecondaryAxisAngle);
            info.AddValue(nameof(_primaryAxisAngles), PrimaryAxisAngles);
        }
        #endregion

        /// <summary>
        /// The setters are private protected, so only this class and derived classes in the same
        /// assembly can change the solution state.
        /// </summary>
        internal Transform PrimaryAxisTransform { get => _primaryAxisTransform; private protected set => _primaryAxisTransform = value; }
        internal Transform PrimaryAxisInverseTransform { get => _primaryInverseTransform; private protected set => _primaryInverseTransform = value; }

        internal Transform SecondaryAxisTransform { get => _secondaryAxisTransform; private protected set => _secondaryAxisTransform = value; }
        internal Transform SecondaryAxisInverseTransform { get => _secondaryInverseTransform; private protected set => _secondaryInverseTransform = value; }
        
        internal Vector3d Orientation { get => _orientation; private protected set => _orientation = value; }

        internal bool FreeOrientation { get => _freeOrientation; private protected set => _freeOrientation = value; }

        internal double SecondaryAxisAngle { get => _secondaryAxisAngle; private protected set => _secondaryAxisAngle = value; }
        internal double[] PrimaryAxisAngles { get => _primaryAxisAngles; private protected set => _primaryAxisAngles = value; }
        
        /// <summary>
        /// Both geometry arrays are passed by ref, so implementations may replace the arrays
        /// themselves as well as edit their contents.
        /// </summary>
        internal abstract void ApplyTransformToGeometry(ref GeometryBase[] linearMoves, ref GeometryBase[] arcMoves);
        internal abstract void MirrorGeometry(ref GeometryBase[] linearMoves, ref GeometryBase[] arcMoves);

        internal abstract bool TryGetGeometry(Machine machine, out GeometryBase[] geometry);
    }
}
