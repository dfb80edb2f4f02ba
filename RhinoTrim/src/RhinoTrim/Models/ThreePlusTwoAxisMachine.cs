/*
 * Base for multi-axis machines that carry a primary and a secondary axis label. The labels are
 * copied with the machine, serialized after the base machine's data and read back under their
 * property names. Solution generation is left to subclasses through GetSolutions, CreateSolution
 * and GenerateMoves.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Rhino.Geometry;

namespace RhinoTrim.Models
{
    [Serializable]
    internal abstract class ThreePlusTwoAxisMachine : Machine
    {
        private string _primaryAxisLabel;
        private string _secondaryAxisLabel;

        internal string PrimaryAxisLabel
        {
            get => _primaryAxisLabel;
            set => _primaryAxisLabel = value;
        }

        internal string SecondaryAxisLabel
        {
            get => _secondaryAxisLabel;
            set => _secondaryAxisLabel = value;
        }

        internal ThreePlusTwoAxisMachine()
        {
        }

        internal ThreePlusTwoAxisMachine(ThreePlusTwoAxisMachine machine)
          : base(machine)
        {
            // Null or empty labels in the source become empty strings, so a copied machine never
            // holds null labels.
            PrimaryAxisLabel = string.IsNullOrEmpty(machine.PrimaryAxisLabel) ? "" : string.Copy(machine.PrimaryAxisLabel);
            SecondaryAxisLabel = string.IsNullOrEmpty(machine.SecondaryAxisLabel) ? "" : string.Copy(machine.SecondaryAxisLabel);
        }

        internal ThreePlusTwoAxisMachine(SerializationInfo info, StreamingContext context)
          : base(info, context)
        {
            // The keys come from nameof, so renaming either property changes the stored key and
            // earlier data would not match.
            PrimaryAxisLabel = DocumentResourceFiles.GetValueOrDefault<string>(info, nameof(PrimaryAxisLabel));
            SecondaryAxisLabel = DocumentResourceFiles.GetValueOrDefault<string>(info, nameof(SecondaryAxisLabel));
        }

        internal override bool IsFiveAxis() => false;

        /// <summary>
        /// Returns true while IsFiveAxis stays false. FiveAxisMachine overrides both to return
        /// true.
        /// </summary>
        internal override bool IsMultiAxis() => true;

        /// <summary>
        /// The head positions that put the tool on the axis point, or null when it is out of reach.
        /// </summary>
        internal abstract FiveAxisMachineSolution[] GetSolutions(ToolAxis toolAxis);

        internal abstract FiveAxisMachineSolution CreateSolution();

        /// <summary>
        /// Gives every point of the moves its machine solution, lifted by translateAmount along
        /// translateAxis.
        /// </summary>
        internal abstract List<Move> GenerateMoves(List<MoveHolder> moveList, Vector3d translateAxis, double translateAmount);

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(PrimaryAxisLabel), PrimaryAxisLabel);
            info.AddValue(nameof(SecondaryAxisLabel), SecondaryAxisLabel);
        }
    }
}
