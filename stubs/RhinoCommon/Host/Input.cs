// Stand-in for RhinoCommon (part of the Rhino 3D host), not the real library: the command-line
// prompts. Each prompt answers from the words RhinoApp.RunScript typed: `x,y,z` for a point, a
// number, an option's name, an object's id, `Enter`; a prompt with no word waiting is cancelled.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Rhino.Input
{
    public enum GetResult
    {
        NoResult = 0,
        Cancel = 1,
        Nothing = 2,
        Option = 3,
        Number = 4,
        Point = 8,
        Object = 12,
    }

    public static class RhinoGet
    {
        public static Result GetPoint(string prompt, bool acceptNothing, out Point3d point)
        {
            var get = new GetPoint();
            get.SetCommandPrompt(prompt);
            get.AcceptNothing(acceptNothing);
            point = get.Get() == GetResult.Point ? get.Point() : Point3d.Unset;
            return get.CommandResult();
        }

        public static Result GetNumber(string prompt, bool acceptNothing, ref double outputNumber)
        {
            var get = new GetNumber();
            get.SetCommandPrompt(prompt);
            get.AcceptNothing(acceptNothing);
            if (outputNumber != RhinoMath.UnsetValue)
                get.SetDefaultNumber(outputNumber);
            if (get.Get() == GetResult.Number)
                outputNumber = get.Number();
            return get.CommandResult();
        }

        public static Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
        {
            var get = new GetObject();
            get.SetCommandPrompt(prompt);
            get.AcceptNothing(acceptNothing);
            get.GeometryFilter = filter;
            rhObject = get.Get() == GetResult.Object ? get.Object(0) : null;
            return get.CommandResult();
        }

        public static Result GetMultipleObjects(string prompt, bool acceptNothing, ObjectType filter, out ObjRef[] rhObjects)
        {
            var get = new GetObject();
            get.SetCommandPrompt(prompt);
            get.AcceptNothing(acceptNothing);
            get.GeometryFilter = filter;
            rhObjects = get.GetMultiple(1, 0) == GetResult.Object ? get.Objects() : null;
            return get.CommandResult();
        }

        public static Result GetLine(out Line line)
        {
            return new GetLine().Get(out line);
        }
    }
}

namespace Rhino.Input.Custom
{
    [Flags]
    public enum GeometryAttributeFilter
    {
        AcceptAllAttributes = 0,
        ClosedCurve = 4,
        OpenCurve = 8,
    }

    public class CommandLineOption
    {
        internal string[] ListValues;
        internal OptionToggle Toggle;

        internal CommandLineOption(int index, string englishName)
        {
            Index = index;
            EnglishName = englishName;
        }

        public int Index { get; }
        public string EnglishName { get; }
        public int CurrentListOptionIndex { get; internal set; } = -1;
    }

    public class OptionToggle
    {
        internal readonly string OffValue;
        internal readonly string OnValue;

        public OptionToggle(bool initialValue, string offValue, string onValue)
        {
            CurrentValue = initialValue;
            OffValue = offValue;
            OnValue = onValue;
        }

        public bool CurrentValue { get; set; }
    }

    /// <summary>What the Get* prompts share: the prompt, its options and the answer.</summary>
    public abstract class GetBaseClass : IDisposable
    {
        readonly List<CommandLineOption> options = new List<CommandLineOption>();
        readonly List<ObjRef> objects = new List<ObjRef>();
        string prompt;
        bool acceptNothing;
        bool acceptNumber;
        bool acceptZero = true;
        double? defaultNumber;
        GetResult result = GetResult.NoResult;
        CommandLineOption option;
        double number = RhinoMath.UnsetValue;
        Point3d point = Point3d.Unset;

        public void SetCommandPrompt(string prompt)
        {
            this.prompt = prompt;
        }

        public void AcceptNothing(bool enable)
        {
            acceptNothing = enable;
        }

        public void AcceptNumber(bool enable, bool acceptZero)
        {
            acceptNumber = enable;
            this.acceptZero = acceptZero;
        }

        public void SetDefaultNumber(double defaultNumber)
        {
            this.defaultNumber = defaultNumber;
        }

        /// <summary>Adds a command-line option; returns its index (the first is 1).</summary>
        public int AddOption(string englishOption)
        {
            options.Add(new CommandLineOption(options.Count + 1, englishOption));
            return options.Count;
        }

        public int AddOptionList(string englishOptionName, IEnumerable<string> listValues, int listCurrentIndex)
        {
            var index = AddOption(englishOptionName);
            options[index - 1].ListValues = listValues.ToArray();
            options[index - 1].CurrentListOptionIndex = listCurrentIndex;
            return index;
        }

        public int AddOptionToggle(string englishName, ref OptionToggle toggleValue)
        {
            var index = AddOption(englishName);
            options[index - 1].Toggle = toggleValue;
            return index;
        }

        public void ClearCommandOptions()
        {
            options.Clear();
        }

        public GetResult Result() => result;

        public Result CommandResult()
        {
            switch (result)
            {
                case GetResult.Cancel: return Commands.Result.Cancel;
                case GetResult.Nothing: return Commands.Result.Nothing;
                case GetResult.NoResult: return Commands.Result.Failure;
                default: return Commands.Result.Success;
            }
        }

        public CommandLineOption Option() => option;

        public int OptionIndex() => option?.Index ?? -1;

        public double Number() => number;

        public Point3d Point() => point;

        public int ObjectCount => objects.Count;

        public ObjRef Object(int index) => objects[index];

        public ObjRef[] Objects() => objects.ToArray();

        public void Dispose()
        {
        }

        internal List<ObjRef> PickedObjects => objects;

        internal void SetPoint(Point3d value)
        {
            point = value;
        }

        internal void SetNumber(double value)
        {
            number = value;
        }

        /// <summary>
        /// Asks the prompt: takes waiting words until one answers it. `Enter` gives Nothing where
        /// accepted, or the default number; an option's name (`Name`, `Name=Value`) gives Option;
        /// a number gives Number where accepted; any other word goes to answer, which returns
        /// null for a word it cannot use, or NoResult when it took the word and waits for more. With no word waiting the prompt is cancelled, or, when
        /// whenEmpty gives a result, that result.
        /// </summary>
        internal GetResult Ask(Func<string, GetResult?> answer, Func<GetResult?> onEnter = null, Func<GetResult?> whenEmpty = null)
        {
            option = null;
            while (true)
            {
                if (!CommandLine.TryTake(out string word))
                    return result = whenEmpty?.Invoke() ?? GetResult.Cancel;
                if (CommandLine.IsEnter(word))
                {
                    var entered = onEnter?.Invoke();
                    if (entered.HasValue)
                        return result = entered.Value;
                    if (acceptNothing)
                        return result = GetResult.Nothing;
                    if (defaultNumber.HasValue)
                    {
                        number = defaultNumber.Value;
                        return result = GetResult.Number;
                    }
                    continue;
                }
                if (TryOption(word))
                    return result = GetResult.Option;
                var answered = answer?.Invoke(word);
                if (answered == GetResult.NoResult)
                    continue;
                if (answered.HasValue)
                    return result = answered.Value;
                if (acceptNumber && TryParseNumber(word, out double value) && (acceptZero || value != 0.0))
                {
                    number = value;
                    return result = GetResult.Number;
                }
                RhinoApp.WriteLine($"{prompt}: unknown input \"{word}\"");
            }
        }

        internal static bool TryParseNumber(string word, out double value)
        {
            return double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        bool TryOption(string word)
        {
            var bare = CommandLine.Bare(word);
            var equals = bare.IndexOf('=');
            var name = equals < 0 ? bare : bare.Substring(0, equals);
            var chosen = options.FirstOrDefault(o => string.Equals(o.EnglishName, name, StringComparison.OrdinalIgnoreCase));
            if (chosen == null)
                return false;
            var value = equals < 0 ? null : bare.Substring(equals + 1);
            if (chosen.ListValues != null)
            {
                // The value follows the name after '=' or as the next word; else the list steps on.
                if (value == null && chosen.ListValues.Contains(CommandLine.Peek(), StringComparer.OrdinalIgnoreCase))
                    CommandLine.TryTake(out value);
                var index = value == null ? -1 : Array.FindIndex(chosen.ListValues, v => string.Equals(v, value, StringComparison.OrdinalIgnoreCase));
                chosen.CurrentListOptionIndex = index >= 0 ? index : (chosen.CurrentListOptionIndex + 1) % Math.Max(1, chosen.ListValues.Length);
            }
            else if (chosen.Toggle != null)
            {
                var toggle = chosen.Toggle;
                if (value != null && (string.Equals(value, toggle.OnValue, StringComparison.OrdinalIgnoreCase) || bool.TryParse(value, out bool on) && on))
                    toggle.CurrentValue = true;
                else if (value != null && (string.Equals(value, toggle.OffValue, StringComparison.OrdinalIgnoreCase) || bool.TryParse(value, out bool off) && !off))
                    toggle.CurrentValue = false;
                else
                    toggle.CurrentValue = !toggle.CurrentValue;
            }
            option = chosen;
            return true;
        }
    }

    public class GetPointDrawEventArgs : DrawEventArgs
    {
        internal GetPointDrawEventArgs(GetPoint source, DisplayPipeline display, Point3d currentPoint) : base(display)
        {
            Source = source;
            CurrentPoint = currentPoint;
        }

        public GetPoint Source { get; }
        public Point3d CurrentPoint { get; }
    }

    public class GetPoint : GetBaseClass
    {
        readonly List<Point3d> constructionPoints = new List<Point3d>();
        Point3d basePoint = Point3d.Unset;
        Func<Point3d, Point3d> constraint;

        public event EventHandler<GetPointDrawEventArgs> DynamicDraw;

        /// <summary>
        /// Takes a point typed as `x,y,z` (or `x,y`), moves it onto the constraint, and raises
        /// DynamicDraw once with it.
        /// </summary>
        public GetResult Get()
        {
            return Ask(word =>
            {
                if (!TryParsePoint(word, out Point3d typed))
                    return null;
                var picked = constraint == null ? typed : constraint(typed);
                SetPoint(picked);
                // DynamicDraw fires only after the point is chosen, with a fresh DisplayPipeline;
                // in Rhino it fires repeatedly while the mouse moves, before any point is picked.
                DynamicDraw?.Invoke(this, new GetPointDrawEventArgs(this, new DisplayPipeline(), picked));
                return GetResult.Point;
            });
        }

        /// <summary>
        /// The showDistanceInStatusBar argument is ignored here; in Rhino it shows the distance
        /// from the base point in the status bar while the point is being picked.
        /// </summary>
        public void SetBasePoint(Point3d basePoint, bool showDistanceInStatusBar)
        {
            this.basePoint = basePoint;
        }

        public bool TryGetBasePoint(out Point3d basePoint)
        {
            basePoint = this.basePoint;
            return basePoint != Point3d.Unset;
        }

        /// <summary>
        /// This stub only stores construction points and never reads them; in Rhino they are points
        /// the picked point snaps to even when point snapping is off.
        /// </summary>
        public int AddConstructionPoint(Point3d point)
        {
            constructionPoints.Add(point);
            return constructionPoints.Count;
        }

        public int AddConstructionPoints(Point3d[] points)
        {
            constructionPoints.AddRange(points);
            return constructionPoints.Count;
        }

        public void ClearConstructionPoints()
        {
            constructionPoints.Clear();
        }

        public void ClearConstraints()
        {
            constraint = null;
        }

        /// <summary>
        /// allowPickingPointOffObject is ignored, so every typed point moves to the curve whenever
        /// ClosestPoint succeeds; in Rhino, when it is true, a point off the curve can still be
        /// picked.
        /// </summary>
        public bool Constrain(Curve curve, bool allowPickingPointOffObject)
        {
            if (curve == null)
                return false;
            constraint = p => curve.ClosestPoint(p, out double t) ? curve.PointAt(t) : p;
            return true;
        }

        /// <summary>
        /// allowElevator is ignored, so each point is projected straight onto the plane; in Rhino,
        /// when it is true, elevator mode can lift a point off the plane.
        /// </summary>
        public bool Constrain(Plane plane, bool allowElevator)
        {
            constraint = p => p - ((p - plane.Origin) * plane.Normal) * plane.Normal;
            return true;
        }

        public bool Constrain(Line line)
        {
            var direction = line.To - line.From;
            var lengthSquared = direction * direction;
            if (lengthSquared == 0.0)
                return false;
            constraint = p => line.From + ((p - line.From) * direction / lengthSquared) * direction;
            return true;
        }

        /// <summary>
        /// wireDensity, faceIndex and allowPickingPointOffObject are all ignored, so the point goes
        /// to the closest point anywhere on the brep; in Rhino, a faceIndex of 0 or more limits
        /// picks to that one face.
        /// </summary>
        public bool Constrain(Brep brep, int wireDensity, int faceIndex, bool allowPickingPointOffObject)
        {
            if (brep == null)
                return false;
            constraint = p => brep.ClosestPoint(p, out Point3d closest, out ComponentIndex ci, out double s, out double t, 0.0, out Vector3d normal) ? closest : p;
            return true;
        }

        internal static bool TryParsePoint(string word, out Point3d point)
        {
            point = Point3d.Unset;
            var parts = word.Split(',');
            if (parts.Length < 2 || parts.Length > 3)
                return false;
            var xyz = new double[3];
            for (var i = 0; i < parts.Length; i++)
                if (!TryParseNumber(parts[i], out xyz[i]))
                    return false;
            point = new Point3d(xyz[0], xyz[1], xyz[2]);
            return true;
        }
    }

    public class GetNumber : GetBaseClass
    {
        public GetResult Get()
        {
            return Ask(word =>
            {
                if (!TryParseNumber(word, out double value))
                    return null;
                SetNumber(value);
                return GetResult.Number;
            });
        }
    }

    public class GetOption : GetBaseClass
    {
        public GetResult Get() => Ask(null);
    }

    public class GetObject : GetBaseClass
    {
        public ObjectType GeometryFilter { get; set; } = ObjectType.None;
        public GeometryAttributeFilter GeometryAttributeFilter { get; set; } = GeometryAttributeFilter.AcceptAllAttributes;
        /// <summary>
        /// Accepts never reads SubObjectSelect, so setting it changes nothing in this stub; in
        /// Rhino it decides whether a single face or edge of a polysurface can be picked on its
        /// own.
        /// </summary>
        public bool SubObjectSelect { get; set; } = true;

        /// <summary>Takes one object id.</summary>
        public GetResult Get() => GetMultiple(1, 1);

        /// <summary>
        /// Takes object ids (Guids of the active document's objects that pass the filters) until
        /// maximumNumber (0: no limit) are picked, `Enter` ends the pick, or no id waits.
        /// </summary>
        public GetResult GetMultiple(int minimumNumber, int maximumNumber)
        {
            var picked = PickedObjects;
            picked.Clear();
            var enough = Math.Max(1, minimumNumber);
            return Ask(word =>
            {
                if (!Guid.TryParse(word, out Guid id))
                    return null;
                var rhinoObject = RhinoDoc.ActiveDoc?.Objects.FindId(id);
                if (rhinoObject == null || !Accepts(rhinoObject) || picked.Any(o => o.ObjectId == id))
                    return null;
                picked.Add(new ObjRef(rhinoObject));
                if (maximumNumber > 0 && picked.Count >= maximumNumber)
                    return GetResult.Object;
                var next = CommandLine.Peek() ?? "";
                return Guid.TryParse(next, out Guid _) || CommandLine.IsEnter(next) || picked.Count < enough ? GetResult.NoResult : GetResult.Object;
            },
            onEnter: () => picked.Count >= enough ? GetResult.Object : (GetResult?)null,
            whenEmpty: () => picked.Count >= enough ? GetResult.Object : (GetResult?)null);
        }

        bool Accepts(RhinoObject rhinoObject)
        {
            var type = rhinoObject.ObjectType;
            var filter = GeometryFilter;
            if (filter != ObjectType.None && filter != ObjectType.AnyObject
                && (filter & type) == 0 && !(type == ObjectType.Brep && (filter & ObjectType.PolysrfFilter) != 0))
                return false;
            if (rhinoObject.Geometry is Curve curve)
            {
                if ((GeometryAttributeFilter & GeometryAttributeFilter.OpenCurve) != 0 && curve.IsClosed)
                    return false;
                if ((GeometryAttributeFilter & GeometryAttributeFilter.ClosedCurve) != 0 && !curve.IsClosed)
                    return false;
            }
            return true;
        }
    }

    public class GetLine : IDisposable
    {
        Point3d firstPoint = Point3d.Unset;

        public string SecondPointPrompt { get; set; }
        public bool AcceptZeroLengthLine { get; set; }

        public void SetFirstPoint(Point3d point)
        {
            firstPoint = point;
        }

        /// <summary>Takes the first point (unless set) and the second point.</summary>
        public Result Get(out Line line)
        {
            line = Line.Unset;
            var from = firstPoint;
            if (from == Point3d.Unset)
            {
                var first = new GetPoint();
                if (first.Get() != GetResult.Point)
                    return first.CommandResult();
                from = first.Point();
            }
            while (true)
            {
                var second = new GetPoint();
                second.SetCommandPrompt(SecondPointPrompt);
                second.SetBasePoint(from, true);
                if (second.Get() != GetResult.Point)
                    return second.CommandResult();
                var to = second.Point();
                if (!AcceptZeroLengthLine && from.DistanceTo(to) <= RhinoMath.ZeroTolerance)
                    continue;
                line = new Line(from, to);
                return Commands.Result.Success;
            }
        }

        public void Dispose()
        {
        }
    }
}
