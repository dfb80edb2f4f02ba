/*
 * Exception with a fixed message and title and no geometry attached, so its Lines, Points and
 * GeometryItems stay null.
 */
using Rhino.Geometry;
using Rhino.Collections;

class EmptyInputException : ModelException
{
    internal override string Title { get { return "Mixed Internal and External contours not yet supported."; } }

    internal EmptyInputException() : base("Mixed curve will require a Gaussian calculation. The aim of the underlying work is to use the Trigger.IndicateToolSide method as a staging area for such machinery. The examples of such a class produced a result that was unreadable by standard human proportions."){ }
}
