/*
 * Model exception carrying only a caller-supplied message and the default title.
 */
using Rhino.Geometry;

class InputException : ModelException
{
    internal InputException(string message) : base(message) { }
}
