/*
 * Holds one Move, read and replaced through the Move property.
 */
using Rhino.Display;
using Rhino.Geometry;
using RhinoTrim.Models;

internal class MoveHolder
{
  private Move move;

  internal Move Move
  {
    get
    {
      return move;
    }
    set
    {
      move = value;
    }
  }
}
