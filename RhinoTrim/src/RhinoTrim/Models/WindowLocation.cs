/*
 * Stores a screen position as two integers that can be serialized, converted to and from an Eto
 * Point, and compared. It also provides an Empty value and the center of the Rhino main window.
 */
using System;
using System.Runtime.Serialization;
using Eto.Drawing;
using Rhino.UI;

namespace RhinoTrim.Models
{
  [Serializable]
  struct WindowLocation : ISerializable
  {
    internal WindowLocation(int x, int y)
    {
      X = x;
      Y = y;
    }

    internal WindowLocation(Point point)
    {
      X = point.X;
      Y = point.Y;
    }

    /// <summary>
    /// Empty sets both coordinates to int.MinValue, so it can be told apart from any real position
    /// using ==.
    /// </summary>
    internal static WindowLocation Empty => new WindowLocation(
      int.MinValue, int.MinValue);

    internal int X;
    internal int Y;

    /// <summary>
    /// The keys read here match the keys written by GetObjectData.
    /// </summary>
    internal WindowLocation(SerializationInfo info, StreamingContext context)
    {
      X = DocumentResourceFiles.GetValueOrDefault<int>(info, "X");
      Y = DocumentResourceFiles.GetValueOrDefault<int>(info, "Y");
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("X", X);
      info.AddValue("Y", Y);
    }

    /// <summary>
    /// The struct's default Equals compares X and Y, so two locations are equal exactly when both
    /// coordinates match.
    /// </summary>
    public static bool operator ==(WindowLocation wl1, WindowLocation wl2) => wl1.Equals(wl2);

    public static bool operator !=(WindowLocation wl1, WindowLocation wl2) => !wl1.Equals(wl2);

    internal Point ToPoint() => new Point(X, Y);

    internal static WindowLocation CenterOfMainWindow()
    {
      // The center is read from the main window's bounds at the time of the call and does not
      // follow later moves of the window.
      return new WindowLocation(RhinoEtoApp.MainWindow.Bounds.Center);
    }
  }
}
