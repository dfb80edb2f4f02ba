/*
 * Models drilling toolpaths as a list of holes plus parameter groups for drilling, peck,
 * countersink, tap and hole settings. Serialization writes the holes as an array, which is rebuilt
 * into the list after deserialization. Data that lacks the drill/tap flag is converted from the
 * older drilling settings. Generate turns the holes into moves through ToolpathBuilder. The three
 * Cut overloads build linear, polar or mirrored patterns by rebuilding Holes and then
 * regenerating. The two-axis, three-axis and multi-axis subclasses differ only in their type and
 * constructor defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using Rhino;
using Rhino.FileIO;
using Rhino.Geometry;

namespace RhinoTrim.Models
{
  [Serializable]
  abstract class DrillingToolpath : Toolpath
  {
    internal List<Hole> Holes;

    /// <summary>
    /// Holds the holes read by the deserialization constructor until OnDeserializedMethod moves
    /// them into Holes.
    /// </summary>
    Hole[] _holesArray;

    [OnDeserialized]
    void OnDeserializedMethod(StreamingContext context)
    {
      // A missing array leaves an empty list, so Holes is never null after loading. The temporary
      // array is then dropped.
      Holes = new List<Hole>();
      if (_holesArray != null)
      {
        foreach (Hole h in _holesArray)
        {
          Holes.Add(h);
        }
      }
      _holesArray = null;
    }

    internal DrillingParameters DrillingSettings;
    internal DrillTapParameters DrillTapSettings;
    internal PeckDrillParameters PeckDrillSettings;
    internal CounterSinkParameters CounterSinkSettings;
    internal TapParameters TapSettings;
    internal HoleParameters HoleSettings;

    internal DrillingToolpath()
    {
      // Defaults are a Z hole axis, a plain drill operation and the default peck settings. The
      // subclass constructors adjust these afterwards.
      Holes = new List<Hole>();
      HoleSettings.HoleAxis = Vector3d.ZAxis;
      DrillTapSettings.OperationType = DrillTapOperation.Drill;
      PeckDrillSettings = PeckDrillParameters.Default;
    }

    internal DrillingToolpath(DrillingToolpath copyThis, bool deepCopy, bool undo)
      : base(copyThis, deepCopy, undo)
    {
      DrillingSettings = copyThis.DrillingSettings;
      // The type is set to MultiAxisDrilling here, and each subclass copy constructor sets its own
      // type again. The copy gets a new list, so adding or removing holes leaves the source list
      // unchanged, but the entries are added without Clone.
      Type = ToolpathType.MultiAxisDrilling;
      Holes = new List<Hole>();
      for (var holeIndex = 0; holeIndex < copyThis.Holes.Count; holeIndex++)
      {
        Holes.Add(copyThis.Holes[holeIndex]);
      }
      DrillTapSettings = copyThis.DrillTapSettings;
      PeckDrillSettings = copyThis.PeckDrillSettings;
      CounterSinkSettings = copyThis.CounterSinkSettings;
      TapSettings = copyThis.TapSettings;
      HoleSettings = copyThis.HoleSettings;
    }

    internal DrillingToolpath(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      _holesArray = DocumentResourceFiles.GetValueOrDefault<Hole[]>(info, "Holes");
      DrillTapSettings = DocumentResourceFiles.GetValueOrDefault<DrillTapParameters>(info, "DrillParams");
      PeckDrillSettings = DocumentResourceFiles.GetValueOrDefault<PeckDrillParameters>(info, "PeckDrillParams");
      CounterSinkSettings = DocumentResourceFiles.GetValueOrDefault<CounterSinkParameters>(info, "CounterSinkParams");
      TapSettings = DocumentResourceFiles.GetValueOrDefault<TapParameters>(info, "TapParams");
      HoleSettings = DocumentResourceFiles.GetValueOrDefault<HoleParameters>(info, "HoleParams");
      DrillingSettings = DocumentResourceFiles.GetValueOrDefault<DrillingParameters>(info, "DrillingParams");

      // GetObjectData always stores this flag as true, so this block runs only when the flag reads
      // false. In that case it rebuilds DrillTapSettings from DrillingSettings: MultiPeck selects
      // PeckDrill, and ThroughDrill maps to RelativeToHoleDepth.
      var noDrillTapParams = DocumentResourceFiles.GetValueOrDefault<bool>(info, "NoDrillTapParams");
      if (!noDrillTapParams)
      {
        DrillTapSettings.OutputCycle = DrillingSettings.OutputDrillingCycle;
        DrillTapSettings.OperationType = DrillingSettings.MultiPeck
                                      ? DrillTapOperation.PeckDrill
                                      : DrillTapOperation.Drill;
        DrillTapSettings.RelativeToHoleDepth = DrillingSettings.ThroughDrill;
        DrillTapSettings.Depth = DrillingSettings.DrillDepth;
        DrillTapSettings.Start = DrillingSettings.Start;
        // The peck settings are reset to their defaults, and the stored peck is carried over only
        // when the operation is a peck drill.
        PeckDrillSettings = PeckDrillParameters.Default;
        if (DrillTapSettings.OperationType == DrillTapOperation.PeckDrill)
        {
          PeckDrillSettings.Peck = DrillingSettings.Peck;
        }
      }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("DrillingParams", DrillingSettings);
      // Holes are stored as an array under the same key the deserialization constructor reads.
      info.AddValue("Holes", Holes?.ToArray());
      info.AddValue("DrillParams", DrillTapSettings);
      info.AddValue("NoDrillTapParams", true);
      info.AddValue("PeckDrillParams", PeckDrillSettings);
      info.AddValue("CounterSinkParams", CounterSinkSettings);
      info.AddValue("TapParams", TapSettings);
      info.AddValue("HoleParams", HoleSettings);
    }

    internal override InputException[] Generate(CancellationToken token)
    {
      // A null move array clears the toolpath instead of keeping stale moves. The method always
      // returns null.
      Move[] moves = ToolpathBuilder.BuildMoves(this);
      if (moves != null)
      {
        Moves = moves;
        HasPreview = true;
      }
      else
      {
        Clear();
      }

      return null;
    }

    internal override void Clear()
    {
      base.Clear();
    }

    internal override ProgramToolpath ToProgram()
    {
      return new DrillingProgramToolpath(this);

    }

    #region Transformations

    /// <summary>
    /// Builds a grid of count copies along the frame's X direction and lineCount rows along its Y
    /// direction. For example, 2 holes with count 3 and lineCount 2 give 12 holes. Without
    /// keepOriginals the first 2 are removed, leaving 10.
    /// </summary>
    internal override void Cut(CancellationToken token, RFrame source, int count, int lineCount, double spacing, double lineSpacing, bool keepOriginals)
    {
      // The holes are cloned before Holes is cleared, so the later transforms work on copies
      // rather than on list entries.
      var originalHoles = new Hole[Holes.Count];
      for (var i = 0; i < Holes.Count; i++)
      {
        var hole = Holes[i];
        originalHoles[i] = hole.Clone();
      }

      Holes.Clear();

      var cache = new Hole[originalHoles.Length * count];
      var holeIndex = 0;
      for (var j = 0; j < count; j++)
      {
        foreach (Hole hole in originalHoles)
        {
          cache[holeIndex++] = hole.TranslatedBy(j * spacing * source.XDirection);
        }
      }

      // Each pass adds clones of the current row, then shifts the cache by lineSpacing, so row i
      // sits at i times lineSpacing.
      for (var i = 0; i < lineCount; i++)
      {
        for (var j = 0; j < cache.Length; j++)
        {
          Holes.Add(cache[j].Clone());
          cache[j] = cache[j].TranslatedBy(lineSpacing * source.YDirection);
        }
      }

      if (!keepOriginals)
      {
        // The first originalHoles.Length entries are the untranslated row (offset j = 0, row i =
        // 0), which are the original holes.
        Holes.RemoveRange(0, originalHoles.Length);
      }

      Generate(token);
    }

    /// <summary>
    /// Rotates copies about the frame's Z axis at its origin, with the angle given in degrees. The
    /// rotations add up, so count 4 with angle 90 adds copies at 90, 180 and 270 degrees, plus the
    /// originals when they are kept.
    /// </summary>
    internal override void Cut(CancellationToken token, RFrame source, int count, double angle, bool keepOriginals)
    {
      var originalHoles = new Hole[Holes.Count];
      for (var i = 0; i < Holes.Count; i++)
      {
        var hole = Holes[i];
        originalHoles[i] = hole.Clone();
      }

      Holes.Clear();

      if (keepOriginals)
      {
        foreach (Hole h in originalHoles)
        {
          Holes.Add(h.Clone());
        }
      }

      var rotation = Transform.Rotation(RhinoMath.ToRadians(angle), source.ZDirection, source.Origin);
      for (var i = 1; i < count; i++)
      {
        for (var j = 0; j < originalHoles.Length; j++)
        {
          originalHoles[j] = originalHoles[j].TransformedBy(rotation);
        }

        foreach (Hole h in originalHoles)
        {
          Holes.Add(h.Clone());
        }
      }

      Generate(token);
    }

    internal override void Cut(CancellationToken token, Plane mirrorPlane, bool keepOriginals, bool mirror, bool mirrorFrame)
    {
      // When no frame matches EndId, a frame is built from the toolpath's own start point and
      // axis.
      var frame = RhinoTrimDocument.RFrames.FindFrame(EndId);
      if (frame == null)
      {
        frame = new RFrame(StartPoint, Axis);
      }

      var mirroredFrame = frame.Duplicate();
      // With mirrorFrame set, the toolpath's start point and axis move to the mirrored frame, and
      // EndId is cleared so the old frame is no longer referenced.
      if (mirrorFrame)
      {
        mirroredFrame = mirroredFrame.Mirror(mirrorPlane);
        StartPoint = mirroredFrame.Origin;
        Axis = mirroredFrame.ZDirection;
        EndId = Guid.Empty;
      }

      var cache = new Hole[Holes.Count];

      for (var i = 0; i < Holes.Count; i++)
      {
        cache[i] = Holes[i].Clone();
      }

      Holes.Clear();

      if (keepOriginals)
      {
        foreach (Hole h in cache)
        {
          Holes.Add(h.Clone());
        }
      }

      // The mirrored copies are added after any kept originals.
      var transform = Transform.Mirror(mirrorPlane);
      for (var i = 0; i < cache.Length; i++)
      {
        cache[i] = cache[i].TransformedBy(transform);
      }

      foreach (Hole h in cache)
      {
        Holes.Add(h.Clone());
      }

      Generate(token);
    }

    #endregion

  }

  [Serializable]
  class TwoAxisDrillingToolpath : DrillingToolpath
  {
    internal TwoAxisDrillingToolpath()
    {
      Type = ToolpathType.TwoAxisDrilling;
      EndId = Guid.Empty;
      // Two-axis drilling has no end frame and uses a single hole axis.
      HoleSettings.UseSingleHoleAxis = true;
    }

    internal TwoAxisDrillingToolpath(TwoAxisDrillingToolpath copyThis, bool deepCopy, bool undo)
      : base(copyThis, deepCopy, undo)
    {
      // The type is set again because the base copy constructor sets MultiAxisDrilling.
      Type = ToolpathType.TwoAxisDrilling;
    }

    internal TwoAxisDrillingToolpath(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    internal override Toolpath Duplicate(bool deepCopy, bool undo)
    {
      return new TwoAxisDrillingToolpath(this, deepCopy, undo);
    }
  }

  [Serializable]
  class ThreeAxisDrillingToolpath : DrillingToolpath
  {
    internal ThreeAxisDrillingToolpath()
    {
      Type = ToolpathType.ThreeAxisDrilling;
      // Three-axis drilling uses a single hole axis but keeps the default end frame.
      HoleSettings.UseSingleHoleAxis = true;
    }

    internal ThreeAxisDrillingToolpath(ThreeAxisDrillingToolpath copyThis, bool deepCopy, bool undo)
      : base(copyThis, deepCopy, undo)
    {
      Type = ToolpathType.ThreeAxisDrilling;
    }

    internal ThreeAxisDrillingToolpath(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    internal override Toolpath Duplicate(bool deepCopy, bool undo)
    {
      return new ThreeAxisDrillingToolpath(this, deepCopy, undo);
    }
  }

  [Serializable]
  class MultiAxisDrillingToolpath : DrillingToolpath
  {
    internal MultiAxisDrillingToolpath()
    {
      Type = ToolpathType.MultiAxisDrilling;
      // Multi-axis drilling turns off cycle output by default.
      DrillTapSettings.OutputCycle = false;
    }

    internal MultiAxisDrillingToolpath(MultiAxisDrillingToolpath copyThis, bool deepCopy, bool undo)
      : base(copyThis, deepCopy, undo)
    {
      Type = ToolpathType.MultiAxisDrilling;
    }

    internal MultiAxisDrillingToolpath(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    internal override Toolpath Duplicate(bool deepCopy, bool undo)
    {
      return new MultiAxisDrillingToolpath(this, deepCopy, undo);
    }
  }
}
