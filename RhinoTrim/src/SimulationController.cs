/*
 * Drives toolpath playback and collision review for one toolpath cell, and serves as the property
 * source for the simulate panel. The constructor builds a ToolpathPlayer, opens the panel, turns
 * on the machine conduit and wires a one-shot timer. Each tick advances the player and, while
 * playing, arms the timer again; tick notifications are posted to the captured UI context.
 * Collision detection runs on a worker task and reports progress through a Progress callback, and
 * the seek methods walk the events it finds. The player, conduits and timer sit in static fields
 * that the nested conduits read directly, so the most recently constructed controller owns them
 * until Shutdown clears them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using RhinoTrim.Models;
using RhinoTrim.UI.Panels;

internal class SimulationController : PropertyNotifier
{
  internal ToolpathCell Source;

  /// <summary>
  /// Static so the nested conduits can reach it without a controller reference. Each new controller
  /// replaces it, and Shutdown sets it to null, which the conduits check before drawing.
  /// </summary>
  static ToolpathPlayer _player = null!;

  static bool _isPanelEnabled;

  static CollisionConduit _drawCollisionModelsConduit = null!;

  static MachineConduit _drawConduit = null!;

  /// <summary>
  /// Captured when the type is first initialized. Timer ticks run on a pool thread, so the tick
  /// handlers use this context to raise property changes on the thread that was current at that
  /// point.
  /// </summary>
  static readonly SynchronizationContext? _uiContext = SynchronizationContext.Current;

  static readonly int _msPerFrame = 25;

  /// <summary>
  /// One-shot timer (AutoReset is false). Playback keeps going only because each tick handler sets
  /// Interval again, which arms a disabled one-shot timer for one more tick.
  /// </summary>
  static System.Timers.Timer _timer = null!;

  bool _isCounterPlaying;

  static int _speed = 1;

  PlaybackMode _mode = PlaybackMode.Interval;

  /// <summary>
  /// Set only when a detection pass finishes without being cancelled. CollisionStatus shows a count
  /// only after such a pass.
  /// </summary>
  bool _isCollisionsRunThroughComplete;

  /// <summary>
  /// Despite its name, this is the backing flag for AreCollisionsLoading. It is true while a
  /// detection task is running.
  /// </summary>
  bool _isDisplayingCollisions;

  /// <summary>
  /// Starts true and is set true again whenever the collision geometry changes.
  /// IsDetectCollisionsEnabled offers detection only while it is true.
  /// </summary>
  bool _areCollisionsOutdated = true;

  CancellationTokenSource _cancellationTokenSource = null!;

  double _collisionProgress;

  internal SimulationController(ToolpathCell cell)
  {
    Source = cell;

    // Must exist before BuildLayout below, because the panel binds to properties that read through
    // _player.
    _player = new ToolpathPlayer(Source.Toolpath);

    // We'll put our controls into docked panels. This will make the panels easily accessible to the user.

    Rhino.UI.Panels.OpenPanel(RhinoTrimDocument.Instance.SimulatePanelDockId, SimulatePanel.PanelID);
    
    SimulatePanel.Instance.BuildLayout(this);

    IsPanelEnabled = true;

    _drawConduit = new MachineConduit { Enabled = true }; // displayed at all times
    _drawCollisionModelsConduit = new CollisionConduit { Enabled = false };

    _isCounterPlaying = false;
    
    _isDisplayingCollisions = false;

    _timer = new System.Timers.Timer();
    // With AutoReset off the timer never ticks on its own schedule. IsPlaying starts it and the
    // handlers arm it again.
    _timer.AutoReset = false;

    // _mode is initialized to Interval, so a new controller always takes the interval branch. The
    // Mode setter swaps the handler later.
    if (_mode == PlaybackMode.Frequency)
    {
      // Integer division: speed 1 gives 100 ms and speed 4 gives 25 ms.
      _timer.Interval = 100 / _speed;
      _timer.Elapsed += new System.Timers.ElapsedEventHandler(SimulationFrameAdvanceFrequency);
    }
    else
    {
      _timer.Interval = _msPerFrame;
      _timer.Elapsed += new System.Timers.ElapsedEventHandler(SimulationFrameAdvanceInterval);
    }

    OnPropertyChanged(StringTable.Get(46958));
    OnPropertyChanged(StringTable.Get(46967));
    OnPropertyChanged(StringTable.Get(46852));
    OnPropertyChanged(StringTable.Get(46873));

    RhinoDoc.ActiveDoc?.Views.Redraw();
  }

  internal void Shutdown()
  {
    // Cancels a detection task that is still running, so it does not keep working on a player that
    // is about to be dropped.
    if (_isDisplayingCollisions) CancelCollisionLoad();

    // The conduits are disabled before the static references are cleared. Their draw callbacks
    // also return early once _player is null.
    if (_drawConduit != null) _drawConduit.Enabled = false;
    if (_drawCollisionModelsConduit != null) _drawCollisionModelsConduit.Enabled = false;
    _drawConduit = null!;
    _drawCollisionModelsConduit = null!;
    _player = null!;
    // Disposing stops any pending tick. The handlers also return early if they do run, because
    // _player is null by then.
    _timer?.Dispose();
    Source = null!;

    OnPropertyChanged(StringTable.Get(46894));
    OnPropertyChanged(StringTable.Get(46883));
    OnPropertyChanged(StringTable.Get(46901));

    IsPanelEnabled = false;
    
    RhinoTrimDocument.Toolpaths.ClearPreview();
    
    RhinoDoc.ActiveDoc?.Views.Redraw();
  }

  internal Machine? Machine => _player?.Machine;

  internal Tool? Tool => _player?.Tool;

  internal bool IsPanelEnabled
  {
    get => _isPanelEnabled;
    set
    {
      if (_isPanelEnabled != value)
      {
        _isPanelEnabled = value;
        
        OnPropertyChanged(StringTable.Get(47045));
      }
    }
  }

  /// <summary>
  /// When Source or its toolpath is null, the concatenation adds an empty string, so only the
  /// prefix remains.
  /// </summary>
  internal string ToolpathName => "Ctrl+t " + Source?.Toolpath?.Name;

  /// <summary>
  /// The display toggles below store their values in static ToolpathPlayer settings, so they apply
  /// to any player. Each one notifies and redraws only when the value actually changes.
  /// </summary>
  internal bool DrawTool
  {
    get => ToolpathPlayer.ShowTool;
    set
    {
      if (ToolpathPlayer.ShowTool != value)
      {
        ToolpathPlayer.ShowTool = value;
        
        OnPropertyChanged(StringTable.Get(47080));
      
        RhinoDoc.ActiveDoc.Views.Redraw();
      }
    }
  }

  internal bool ShadeTool
  {
    get => ToolpathPlayer.ShadedTool;
    set
    {
      if (ToolpathPlayer.ShadedTool != value)
      {
        ToolpathPlayer.ShadedTool = value;
        
        OnPropertyChanged(StringTable.Get(47073));
      
        RhinoDoc.ActiveDoc.Views.Redraw();
      }
    }
  }

  internal bool DrawMachine
  {
    get => ToolpathPlayer.ShowMachine;
    set
    {
      if (ToolpathPlayer.ShowMachine != value)
      {
        ToolpathPlayer.ShowMachine = value;
        
        OnPropertyChanged(StringTable.Get(47099));
      
        RhinoDoc.ActiveDoc.Views.Redraw();
      }
    }
  }

  internal bool DrawStaticMachine
  {
    get => ToolpathPlayer.ShowFixture;
    set
    {
      if (ToolpathPlayer.ShowFixture != value)
      {
        ToolpathPlayer.ShowFixture = value;
        
        OnPropertyChanged(StringTable.Get(46991));

        RhinoDoc.ActiveDoc?.Views.Redraw();
      }
    }
  }

  internal bool ShadeStaticMachine
  {
    get => ToolpathPlayer.ShadedFixture;
    set
    {
      if (ToolpathPlayer.ShadedFixture != value)
      {
        ToolpathPlayer.ShadedFixture = value;
        
        OnPropertyChanged(StringTable.Get(47001));

        RhinoDoc.ActiveDoc?.Views.Redraw();
      }
    }
  }

  internal bool ShadeMachine
  {
    get => ToolpathPlayer.ShadedMachine;
    set
    {
      if (ToolpathPlayer.ShadedMachine != value)
      {
        ToolpathPlayer.ShadedMachine = value;
        
        OnPropertyChanged(StringTable.Get(47012));
      
        RhinoDoc.ActiveDoc.Views.Redraw();
      }
    }
  }

  internal bool DrawToolAxes
  {
    get => ToolpathPlayer.DrawHighlighted;
    set
    {
      if (ToolpathPlayer.DrawHighlighted != value)
      {
        ToolpathPlayer.DrawHighlighted = value;
        
        OnPropertyChanged(StringTable.Get(47033));
      
        RhinoDoc.ActiveDoc.Views.Redraw();
      }
    }
  }

  internal bool DrawOrientationAxes
  {
    get => ToolpathPlayer.DrawWithCollisions;
    set
    {
      if (ToolpathPlayer.DrawWithCollisions != value)
      {
        ToolpathPlayer.DrawWithCollisions = value;
        
        OnPropertyChanged(StringTable.Get(46158));

        RhinoDoc.ActiveDoc.Views.Redraw();
      }
    }
  }

  /// <summary>
  /// Hiding a collision kind changes which events count as visible for CollisionStatus,
  /// IsSeekCollisionEnabled and the seek methods. That is why several dependent properties are
  /// notified here.
  /// </summary>
  internal bool IgnoreShankCollisions
  {
    get => ToolpathPlayer.ShankCollisionsHidden;
    set
    {
      if (ToolpathPlayer.ShankCollisionsHidden != value)
      {
        ToolpathPlayer.ShankCollisionsHidden = value;
        
        OnPropertyChanged(StringTable.Get(46170));
        OnPropertyChanged(StringTable.Get(46176));
        OnPropertyChanged(StringTable.Get(46095));
        
        RhinoDoc.ActiveDoc?.Views.Redraw();
      }
    }
  }

  internal bool IgnoreHolderCollisions
  {
    get => ToolpathPlayer.HolderCollisionsHidden;
    set
    {
      if (ToolpathPlayer.HolderCollisionsHidden != value)
      {
        ToolpathPlayer.HolderCollisionsHidden = value;
        
        OnPropertyChanged(StringTable.Get(46111));
        OnPropertyChanged(StringTable.Get(46118));
        OnPropertyChanged(StringTable.Get(46285));
        
        RhinoDoc.ActiveDoc?.Views.Redraw();
      }
    }
  }

  internal bool IgnoreStaticMachineCollisions
  {
    get => ToolpathPlayer.MachineCollisionsHidden;
    set
    {
      if (ToolpathPlayer.MachineCollisionsHidden != value)
      {
        ToolpathPlayer.MachineCollisionsHidden = value;
        
        OnPropertyChanged(StringTable.Get(46301));
        OnPropertyChanged(StringTable.Get(46307));
        OnPropertyChanged(StringTable.Get(46218));
        
        RhinoDoc.ActiveDoc?.Views.Redraw();
      }
    }
  }

  /// <summary>
  /// Frequency-mode tick: steps forward one point per tick. When TryStepForward returns true,
  /// playback is turned off on the UI context; otherwise only the position bindings are refreshed.
  /// </summary>
  void SimulationFrameAdvanceFrequency(object sender, System.Timers.ElapsedEventArgs e)
  {
    if (_player is null) return;

    var flag = _player.TryStepForward();

    if (flag)
    {
      _uiContext!.Post(_ => 
      {        
        // Runs inside the posted callback, so the IsPlaying notifications are also raised on the
        // UI context.
        IsPlaying = false;
        OnPropertyChanged(StringTable.Get(47975));
        OnPropertyChanged(StringTable.Get(47991));
        OnPropertyChanged(StringTable.Get(47876));
        OnPropertyChanged(StringTable.Get(47917));
        OnPropertyChanged(StringTable.Get(47906));
        OnPropertyChanged(StringTable.Get(47927));
      }, null);
    }
    else
    {
      _uiContext!.Post(_ => 
      {        
        OnPropertyChanged(StringTable.Get(48068));
        OnPropertyChanged(StringTable.Get(48084));
        OnPropertyChanged(StringTable.Get(48105));
        OnPropertyChanged(StringTable.Get(48114));
        OnPropertyChanged(StringTable.Get(48007));
        OnPropertyChanged(StringTable.Get(48020));
      }, null);
    }

    RhinoDoc.ActiveDoc?.Views.Redraw();

    // Arms the next tick, again at 100 / _speed ms, so a speed change made during playback takes
    // effect on the next step.
    if (_isCounterPlaying) _timer.Interval = 100 / _speed;
  }

  /// <summary>
  /// Interval-mode tick: advances the player by one 25 ms frame scaled by _speed. When Advance
  /// returns true, playback stops, just as in frequency mode.
  /// </summary>
  void SimulationFrameAdvanceInterval(object sender, System.Timers.ElapsedEventArgs e)
  {
    if (_player is null) return;

    var flag = _player.Advance(_msPerFrame, _speed);

    if (flag)
    {
      _uiContext!.Post(_ => 
      {        
        IsPlaying = false;
        OnPropertyChanged(StringTable.Get(48041));
        OnPropertyChanged(StringTable.Get(48057));
        OnPropertyChanged(StringTable.Get(47182));
        OnPropertyChanged(StringTable.Get(47191));
        OnPropertyChanged(StringTable.Get(47204));
        OnPropertyChanged(StringTable.Get(47225));
      }, null);
    }
    else
    {
      _uiContext!.Post(_ => 
      {        
        OnPropertyChanged(StringTable.Get(47118));
        OnPropertyChanged(StringTable.Get(47134));
        OnPropertyChanged(StringTable.Get(47123));
        OnPropertyChanged(StringTable.Get(47156));
        OnPropertyChanged(StringTable.Get(47305));
        OnPropertyChanged(StringTable.Get(47326));
      }, null);
    }

    RhinoDoc.ActiveDoc?.Views.Redraw();

    // Arms the next one-shot tick at the fixed frame length. If IsPlaying is already false, the
    // timer is left disarmed.
    if (_isCounterPlaying) _timer.Interval = _msPerFrame;
  }

  internal ToolPathPoint SimulationPoint => _player?.CurrentPoint ?? ToolPathPoint.Unset;

  /// <summary>
  /// Setting true starts the one-shot timer. Setting false does not stop the timer; it only keeps
  /// the tick handlers from arming it again.
  /// </summary>
  internal bool IsPlaying
  {
    get => _isCounterPlaying;
    set
    {
      if (_isCounterPlaying != value)
      {
        _isCounterPlaying = value;
        
        if (_isCounterPlaying) _timer.Start();
        
        OnPropertyChanged(StringTable.Get(46234));
        OnPropertyChanged(StringTable.Get(46252));
        OnPropertyChanged(StringTable.Get(46256));
        OnPropertyChanged(StringTable.Get(46424));
        OnPropertyChanged(StringTable.Get(46434));
      }
    }
  }
  
  internal int LastIndex => _player?.LastIndex ?? 0;

  /// <summary>
  /// Compares only the index, so assigning the current index does nothing, even if the player sits
  /// partway into that segment.
  /// </summary>
  internal int CurrentIndex
  {
    get => _player?.CurrentPoint.Index ?? 0;
    set
    {
      if (_player.CurrentPoint.Index != value)
      {
        _player.SeekTo(value);

        OnPropertyChanged(StringTable.Get(46345));
        OnPropertyChanged(StringTable.Get(46361));
        OnPropertyChanged(StringTable.Get(46370));
        OnPropertyChanged(StringTable.Get(46391));
        OnPropertyChanged(StringTable.Get(46532));
        OnPropertyChanged(StringTable.Get(46553));

        RhinoDoc.ActiveDoc?.Views.Redraw();
      }
    }
  }
  
  internal int Speed
  {
    get => _speed;
    set
    {
      if (_speed != value)
      {
        _speed = value;
        
        OnPropertyChanged(StringTable.Get(46574));
      }
    }
  }

  /// <summary>
  /// Replaces the Elapsed handler. Delegates created from the same method and instance compare
  /// equal, so the -= removes the handler added earlier. In frequency mode the interval switches to
  /// 100 / _speed only after the first tick.
  /// </summary>
  internal PlaybackMode Mode
  {
    get => _mode;
    set
    {
      if (_mode != value)
      {
        _mode = value;

        if (_mode == PlaybackMode.Interval) 
        {
          _timer.Elapsed -= new System.Timers.ElapsedEventHandler(SimulationFrameAdvanceFrequency);
          _timer.Elapsed += new System.Timers.ElapsedEventHandler(SimulationFrameAdvanceInterval);
        }
        else 
        {
          _timer.Elapsed -= new System.Timers.ElapsedEventHandler(SimulationFrameAdvanceInterval);
          _timer.Elapsed += new System.Timers.ElapsedEventHandler(SimulationFrameAdvanceFrequency);
        }
        
        OnPropertyChanged(StringTable.Get(46564));
      }
    }
  }
  
  internal bool StopAtReconfigures
  {
    get => ToolpathPlayer.StopAtReconfigure;
    set
    {
      if (ToolpathPlayer.StopAtReconfigure != value)
      {
        ToolpathPlayer.StopAtReconfigure = value;
        
        OnPropertyChanged(StringTable.Get(46561));
      }
    }
  }

  /// <summary>
  /// Clearing IsPlaying first keeps a tick from arming the timer again after the seek. The extra
  /// redraw covers the case where the index was already 0 and the CurrentIndex setter skipped its
  /// own redraw.
  /// </summary>
  internal void Rewind()
  {
    IsPlaying = false;
    CurrentIndex = 0;
      
    RhinoDoc.ActiveDoc?.Views.Redraw();
  }

  internal void FastForward()
  {
    IsPlaying = false;
    CurrentIndex = LastIndex;
      
    RhinoDoc.ActiveDoc?.Views.Redraw();
  }

  internal bool AreLinearAxesValuesEnabled => Machine != null;
  
  internal Point3d MachineLinearCoordinates
  {
    get
    {
      // Unset when there is no player or point. The machine then maps the point's machine solution
      // to linear coordinates, or gives Unset when there is no machine.
      if (SimulationPoint == ToolPathPoint.Unset) return Point3d.Unset;

      var solution = SimulationPoint.MachineSolution;

      return Machine?.TransformFromSolution(solution) ?? Point3d.Unset;
    }
  }

  /// <summary>
  /// A non-Unset point implies Machine was non-null, which makes the null-forgiving access safe.
  /// The result is true when X is below Machine.Travel or above Machine.ToolLength.
  /// </summary>
  internal bool XTravelLimit
  {
    get
    {
      var point = MachineLinearCoordinates;

      if (point != Point3d.Unset)
        return (point[0] < Machine!.Travel || point[0] > Machine.ToolLength) ? true : false;

      return false;
    }
  }

  /// <summary>
  /// Same pattern for Y, using Machine.FeedRate as the lower bound and Machine.ToolDiameter as the
  /// upper bound.
  /// </summary>
  internal bool YTravelLimit
  {
    get
    {
      var point = MachineLinearCoordinates;

      if (point != Point3d.Unset)
        return (point[1] < Machine!.FeedRate || point[1] > Machine.ToolDiameter) ? true : false;

      return false;
    }
  }

  /// <summary>
  /// Same pattern for Z, using Machine.SpindleSpeed as the lower bound and Machine.RetractHeight as
  /// the upper bound.
  /// </summary>
  internal bool ZTravelLimit
  {
    get
    {
      var point = MachineLinearCoordinates;

      if (point != Point3d.Unset)
        return (point[2] < Machine!.SpindleSpeed || point[2] > Machine.RetractHeight) ? true : false;

      return false;
    }
  }

  internal void CancelCollisionLoad()
  {
    _cancellationTokenSource.Cancel();
  }

  /// <summary>
  /// async void: the caller cannot await it. Code after the await resumes on the context captured
  /// when it was called, so the notifications below run there.
  /// </summary>
  internal async void LoadCollisionsAsync()
  {
    AreCollisionsLoading = true;

    // Old results are dropped before the pass starts, so a cancelled pass leaves only what was
    // found before cancellation.
    _player.Collisions.Clear();

    OnPropertyChanged(StringTable.Get(47331));
    OnPropertyChanged(StringTable.Get(47347));
    OnPropertyChanged(StringTable.Get(47235));
    OnPropertyChanged(StringTable.Get(47274));

    _collisionProgress = 0.0;
    // Progress<T> captures the current synchronization context when it is created, so each
    // progress report updates _collisionProgress and notifies on the caller's thread.
    var progress = new Progress<double>(value =>
    {
      _collisionProgress = value;
      OnPropertyChanged(StringTable.Get(47315));
    });

    _cancellationTokenSource = new CancellationTokenSource();
    var token = _cancellationTokenSource.Token;

    await Task.Run(() => _player.DetectCollisions(token, progress));
    
    // A cancelled run keeps _isCollisionsRunThroughComplete false, so CollisionStatus shows "--"
    // instead of a partial count.
    if (token.IsCancellationRequested) _isCollisionsRunThroughComplete = false;
    else _isCollisionsRunThroughComplete = true;

    _collisionProgress = 0.0;

    OnPropertyChanged(StringTable.Get(47347));

    // Cleared whether or not the run was cancelled. Detection is offered again only after the
    // collision models change.
    _areCollisionsOutdated = false;

    AreCollisionsLoading = false;

    OnPropertyChanged(StringTable.Get(47274));
    OnPropertyChanged(StringTable.Get(47235));
    OnPropertyChanged(StringTable.Get(47331));

    RhinoDoc.ActiveDoc?.Views.Redraw();
  }

  /// <summary>
  /// False while playing or while a detection task runs. Otherwise it is true only when the
  /// collision results are outdated.
  /// </summary>
  internal bool IsDetectCollisionsEnabled => (IsPlaying || _isDisplayingCollisions) ? false : _areCollisionsOutdated;

  internal bool AreCollisionsLoading
  {
    get => _isDisplayingCollisions;
    set
    {
      if (_isDisplayingCollisions != value)
      {
        _isDisplayingCollisions = value;

        OnPropertyChanged(StringTable.Get(46476));
      }
    }
  }

  /// <summary>
  /// The setter compares list references, so assigning the same list after changing its contents
  /// raises no notifications.
  /// </summary>
  internal List<ClashSpan> CollisionEvents
  {
    get => _player?.Collisions;
    set
    {
      var @new = _player.Collisions;

      if (ReferenceEquals(@new, value) is false)
      {
        _player.Collisions = value;

        OnPropertyChanged(StringTable.Get(46489));
        OnPropertyChanged(StringTable.Get(46505));
        OnPropertyChanged(StringTable.Get(46515));
      }
    }
  }

  internal List<GeometryBase> CollisionModels => _player?.Geometries;

  internal void AddCollisionObjects()
  {
    IsPanelEnabled = false;

    // The panel is disabled while the user picks objects in the viewport, then enabled again
    // below. This applies whether or not the pick succeeds.
    var result = RhinoGet.GetMultipleObjects("Select meshes and/or polysurfaces", false,
             ObjectType.Mesh | ObjectType.Surface | ObjectType.Brep,
             out var objRefs);

    if (result == Result.Success && objRefs != null && objRefs.Length > 0)
    {
      var geometries = new GeometryBase[objRefs.Length];

      var addedModels = false;

      for (var i = 0; i < geometries.Length; i++)
      {
        var geometry = objRefs[i].Geometry();

        var duplicate = false;

        // Each geometry is checked against everything already in the list, including geometry
        // added earlier in this loop. Picking the same object twice therefore adds it only once.
        foreach (var collisionModel in _player.Geometries)
        {
          if (GeometryBase.GeometryEquals(collisionModel, geometry))
          {
            duplicate = true;
            break;
          }
        }

        if (!duplicate)
        {
          addedModels = true;
          _player.Geometries.Add(geometry);
        }
      }

      if (addedModels)
      {
        // for now any change fully invalidates the detected collisions

        _areCollisionsOutdated = true;

        OnPropertyChanged(StringTable.Get(47620));
        OnPropertyChanged(StringTable.Get(47662));
      }
    }

    IsPanelEnabled = true;
  }

  /// <summary>
  /// Clears the player's list in place and marks the results as outdated, even if the list was
  /// already empty.
  /// </summary>
  internal void ClearCollisionModels()
  {
    var collisionModels = _player.Geometries;

    collisionModels.Clear();

    // for now any change fully invalidates the detected collisions

    _areCollisionsOutdated = true;

    OnPropertyChanged(StringTable.Get(47678));
    OnPropertyChanged(StringTable.Get(47808));
  }

  internal bool IsSeekCollisionEnabled
  {
    // False while playing. Otherwise it is true when at least one collision event belongs to a
    // kind that is not hidden.
    get => IsPlaying is false ? (CollisionEvents?.Any(c => !_player.IsCollisionHidden(c.Kind)) ?? false) : false;
  }

  internal string CollisionStatus
  {
    get
    {
      // While loading, this shows progress as a percentage, for example 0.25 as 25.00% in an
      // English culture. After a completed run it shows the number of visible events; otherwise it
      // shows "--".
      if (_isDisplayingCollisions)
        return $"{_collisionProgress:P}";

      else if (_isCollisionsRunThroughComplete)
        return $"{CollisionEvents?.Where(c => !_player.IsCollisionHidden(c.Kind)).Count() ?? 0}";
        
      else return "--";
    }
  }

  /// <summary>
  /// Expects events ordered by StartSegment and then StartParameter. Moves to the first event after the
  /// current point, comparing offsets within the same index. It wraps to the first event when none
  /// is ahead.
  /// </summary>
  internal void SeekNextCollision()
  {
    var seekIndex = -1;
    var seekPoint = Point3d.Unset;
    var seekOffset = double.MinValue;

    // Indexing [0] below requires at least one visible event. IsSeekCollisionEnabled reports
    // whether one exists.
    var relevantCollisionEvents = CollisionEvents.Where(c => !_player.IsCollisionHidden(c.Kind)).ToList();

    foreach (var @event in relevantCollisionEvents)
    {
      // Example: events start at segments 2, 5 and 9, and the player is at segment 5, parameter
      // 0.3. An event at 5 with parameter 0.1 is not ahead, so the seek lands on segment 9. From
      // segment 10 nothing is ahead, so the seek wraps to segment 2.
      if (@event.StartSegment > CurrentIndex || (@event.StartSegment == CurrentIndex && @event.StartParameter > SimulationPoint.PointParam))
      {
        seekIndex = @event.StartSegment;
        seekPoint = @event.StartPoint;
        seekOffset = @event.StartParameter;

        break;
      }
    }

    if (seekIndex == -1)
    {
      var @event = relevantCollisionEvents[0];

      seekIndex = @event.StartSegment;
      seekPoint = @event.StartPoint;
      seekOffset = @event.StartParameter;
    }

    // Seeks with the event's start point and parameter, so the player lands inside the segment
    // rather than at its start.
    _player.SeekWithPoint(seekIndex, seekPoint, seekOffset);

    OnPropertyChanged(StringTable.Get(47749));
    OnPropertyChanged(StringTable.Get(47765));

    RhinoDoc.ActiveDoc?.Views.Redraw();
  }

  internal void SeekPreviousCollision()
  {
    var seekIndex = -1;
    var seekPoint = Point3d.Unset;
    var seekOffset = double.MinValue;

    var relevantCollisionEvents = CollisionEvents.Where(c => !_player.IsCollisionHidden(c.Kind)).ToList();

    // Scans backward for the last event that starts before the current point. The ordering is the
    // same one SeekNextCollision relies on.
    for (var i = relevantCollisionEvents.Count - 1; i > -1; i--)
    {
      var @event = relevantCollisionEvents[i];

      if (@event.StartSegment < CurrentIndex || (@event.StartSegment == CurrentIndex && @event.StartParameter < SimulationPoint.PointParam))
      {
        seekIndex = @event.StartSegment;
        seekPoint = @event.StartPoint;
        seekOffset = @event.StartParameter;

        break;
      }
    }

    // When nothing lies behind the current point, the seek wraps to the last visible event. This
    // also needs at least one visible event.
    if (seekIndex == -1)
    {
      var @event = relevantCollisionEvents[relevantCollisionEvents.Count - 1];

      seekIndex = @event.StartSegment;
      seekPoint = @event.StartPoint;
      seekOffset = @event.StartParameter;
    }

    _player.SeekWithPoint(seekIndex, seekPoint, seekOffset);

    OnPropertyChanged(StringTable.Get(47786));
    OnPropertyChanged(StringTable.Get(47802));

    RhinoDoc.ActiveDoc?.Views.Redraw();
  }

  /// <summary>
  /// Turns the wireframe preview of the collision models on or off. The conduit starts disabled,
  /// and Shutdown disables it again.
  /// </summary>
  internal bool PreviewCollisionModels
  {
    get => _drawCollisionModelsConduit?.Enabled ?? false;
    set
    {
      if (_drawCollisionModelsConduit.Enabled != value)
      {
        _drawCollisionModelsConduit.Enabled = value;
        OnPropertyChanged(StringTable.Get(47951));
        RhinoDoc.ActiveDoc?.Views.Redraw();
      }
    }
  }

  internal bool StopAtCollisions
  {
    get => ToolpathPlayer.CollisionCheckEnabled;
    set
    {
      if (ToolpathPlayer.CollisionCheckEnabled != value)
      {
        ToolpathPlayer.CollisionCheckEnabled = value;
        
        OnPropertyChanged(StringTable.Get(47958));
      }
    }
  }

  /// <summary>
  /// Always enabled while the controller is active. It widens the view bounds to the player's
  /// extents so the machine is not clipped, then draws the player after document objects.
  /// </summary>
  internal class MachineConduit : DisplayConduit
  {
    protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
    {
      if (_player == null) return;

      e.IncludeBoundingBox(_player.ComputeBounds());
    }

    protected override void PostDrawObjects(DrawEventArgs e)
    {
      if (_player == null) return;

      _player.Draw(e.Display);
    }
  }

  /// <summary>
  /// Includes each collision model's bounds, then draws every model as a pink wireframe over the
  /// scene.
  /// </summary>
  internal class CollisionConduit : DisplayConduit
  {
    protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
    {
      if (_player == null) return;

      foreach (var geometry in _player.Geometries)
      {
        e.IncludeBoundingBox(geometry.GetBoundingBox(false));
      }
    }

    protected override void PostDrawObjects(DrawEventArgs e)
    {
      if (_player == null) return;

      foreach (var geometry in _player.Geometries)
      {
        PipelineDrawingExtensions.DrawWireframe(e.Display, geometry, Color.Pink);
      }
    }
  }
}
