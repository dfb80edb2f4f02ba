/*
 * Base exception whose Lines, Points and GeometryItems hold optional geometry for display, filled
 * by subclasses, and whose Title they can override.
 */
using System;
using Rhino.Geometry;

class ModelException : Exception
{
    internal Line[] Lines;
    internal Point3d[] Points;
    internal GeometryBase[] GeometryItems;
    internal virtual string Title { get { return "Brief Parisology: Try again..."; } }
    internal ModelException(string message) : base(message){ }
}
