using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Rhino.Geometry;
using RhinoTrim.Models;

/// <summary>
/// The post-processor that ProgramPoster drives: it turns each call into NC text from the
/// templates and blocks of a PostSettings (edited in the SettingsForm pages).
///
/// A template or block holds text with keywords: '$' followed by letters, e.g. "N$F $I" (the
/// line-number example on the grid page). A value block ("X$V") gives one word; a code block
/// ("M3 S$V" with "$M") fills in a code and a value. Motion, arc and cycle templates are made of
/// words: each whitespace-separated word is expanded, words that come out empty (a modal block
/// whose value did not change) are dropped, and the rest are joined with the post's delimiter.
/// Text templates (program, tool and toolpath start/end, reconfigure) are expanded as written.
///
/// Keywords by place:
///   value blocks                      $V
///   code blocks                       $M code, $V value (spindle on, orient, dwell)
///   motion code, arc code, plane      $M (arc and plane blocks), none (linear/rapid code blocks)
///   linear/rotary (rapid) motion      $G code block, $X $Y $Z, $P $S rotary, $F feed (not rapid)
///   arc motion                        $G arc code, $L plane, $X $Y $Z, $I $J $K or $R, $F
///   cycles                            $M cycle code, $C reference-plane retract code, $L plane,
///                                     $X $Y $Z hole position, $R reference plane, $D depth,
///                                     $P dwell, $F feed, $O spindle orientation (taps),
///                                     $Q $QMIN $QRED $QAPP $QRET $QCNT peck blocks (peck only)
///   next/last cycle location          $X $Y $Z, $C retract code (reference/starting plane)
///   cycle stop                        $M
///   program start/end                 $N program name
///   tool loads                        $T tool number, $N tool name
///   toolpath start/end                $N toolpath name, $T tool number
///   before/after reconfigure          $P $S axis angles
///   line numbers                      $F line number, $I line
/// A keyword the place does not know fails with PostConfigException, one with no value here with
/// PostMessageException. The static lists are the help texts shown by the settings pages.
/// </summary>
internal sealed class ArcHelpTexts
{
    /// <summary>
    /// The working plane of a canned cycle, named by the two axes it positions: XY drills along
    /// Z, XZ along Y, YZ along X.
    /// </summary>
    internal enum DrillAxis
    {
        XY,
        XZ,
        YZ
    }

    private readonly PostSettings settings;
    private Program program;
    private readonly Dictionary<string, string> lastWords = new Dictionary<string, string>();
    private double posX, posY, posZ, primaryAngle, secondaryAngle;
    private DrillAxis cycleAxis = DrillAxis.XY;

    internal ArcHelpTexts(PostSettings settings)
    {
        this.settings = settings;
    }

    internal ProgramToolpath ActiveToolpath { get; private set; }

    internal double CuttingRate => ActiveToolpath.SpeedSettings.CuttingRate;

    internal double PlungingRate => ActiveToolpath.SpeedSettings.PlungingRate;

    internal double LeadsRate => ActiveToolpath.SpeedSettings.LeadsRate;

    internal double ToolpathSpindleRate => ActiveToolpath.SpeedSettings.SpindleRate;

    internal SpindleDirection ToolpathSpindleDirection => ActiveToolpath.SpeedSettings.SpindleDir;

    internal void SetActiveToolpath(ProgramToolpath toolpath)
    {
        ActiveToolpath = toolpath;
    }

    #region Program, tools and toolpaths

    /// <summary>
    /// The program start character on its own line, then the start-of-program text.
    /// </summary>
    internal string Begin(Program program)
    {
        this.program = program;
        lastWords.Clear();
        return MarkLine(settings.CommentStart) + Lines(settings.StartCode, "StartOfProgram", false, ("N", program.Name ?? ""));
    }

    /// <summary>
    /// Checks that each tool number stands for one tool in the whole program (the machine tells
    /// tools apart by number only) and, when the tool list is on, lists each tool once as a
    /// comment.
    /// </summary>
    internal string ModalSettings(ProgramToolpath[] toolpaths)
    {
        var text = new StringBuilder();
        var tools = new Dictionary<int, Tool>();
        foreach (var toolpath in toolpaths)
        {
            var tool = toolpath.CuttingTool;
            if (tools.TryGetValue(tool.Number, out var first))
            {
                if (!first.MatchesTool(tool))
                    throw new ProgramPoster.PostConfigException("tool " + tool.Number.ToString(CultureInfo.InvariantCulture));
                continue;
            }
            tools.Add(tool.Number, tool);
            if (settings.UseToolLength)
                text.Append(Comment(tool.Describe()));
        }
        return text.ToString();
    }

    /// <summary>
    /// Loads the first tool.
    /// </summary>
    internal string MachineEnable()
    {
        var tool = ActiveToolpath.CuttingTool;
        return Lines(settings.ToolChangeCode, "LoadFirstTool", false, ("T", ToolNumber(tool?.Number)), ("N", tool?.Name));
    }

    /// <summary>
    /// Changes to the active toolpath's tool, which has the given number.
    /// </summary>
    internal string MachineTool(int toolNumber)
    {
        return Lines(settings.CoolantOnCode, "LoadTool", false, ("T", ToolNumber(toolNumber)), ("N", ActiveToolpath.CuttingTool?.Name));
    }

    /// <summary>
    /// Starts a toolpath: every modal word is written again, the start-of-toolpath text follows
    /// and the spindle is started with the toolpath's speed and direction.
    /// </summary>
    internal string ActivateToolpath(ProgramToolpath toolpath)
    {
        ActiveToolpath = toolpath;
        lastWords.Clear();
        return Lines(settings.SpindleOnCode, "StartOfToolpath", false, ("N", toolpath.Name ?? ""), ("T", ToolNumber(toolpath.CuttingTool?.Number)))
            + OpSpindleEnable(ToolpathSpindleRate, ToolpathSpindleDirection);
    }

    /// <summary>
    /// Ends a toolpath: the end-of-toolpath text, then the spindle-off code.
    /// </summary>
    internal string DeactivateToolpath()
    {
        return Lines(settings.SpindleOffCode, "EndOfToolpath", false, ("N", ActiveToolpath.Name ?? ""), ("T", ToolNumber(ActiveToolpath.CuttingTool?.Number)))
            + Lines(settings.ArcClockwiseCode, "SpindleOff", true);
    }

    /// <summary>
    /// The end-of-program text, then the program end character on its own line.
    /// </summary>
    internal string End()
    {
        return Lines(settings.EndCode, "EndOfProgram", false, ("N", program?.Name ?? "")) + MarkLine(settings.CommentEnd);
    }

    /// <summary>
    /// Numbers the lines of the finished program with the line-number block. Blank lines and the
    /// program start and end characters are left unnumbered; an empty block leaves the text as it
    /// is.
    /// </summary>
    internal string Translate(string text)
    {
        if (string.IsNullOrEmpty(settings.ProgramHeader))
            return text;
        var result = new StringBuilder();
        int number = settings.LineNumberStart;
        foreach (var line in SplitLines(text.TrimEnd('\r', '\n')))
        {
            if (line.Trim().Length == 0 || line == MarkText(settings.CommentStart) || line == MarkText(settings.CommentEnd))
            {
                result.Append(line).Append(Environment.NewLine);
                continue;
            }
            string digits = settings.OutputComments
                ? number.ToString("D" + Math.Max(0, settings.DecimalPlaces), CultureInfo.InvariantCulture)
                : number.ToString(CultureInfo.InvariantCulture);
            result.Append(Substitute(settings.ProgramHeader, "LineNumberBlock", ("F", digits), ("I", line))).Append(Environment.NewLine);
            number += settings.LineNumberIncrement;
        }
        return result.ToString();
    }

    #endregion

    #region Spindle and dwell

    internal string OpSpindleEnable(double rate, SpindleDirection direction)
    {
        string code = direction == SpindleDirection.CCW ? settings.FeedMoveCode : settings.RapidMoveCode;
        return Lines(settings.ArcCounterClockwiseCode, "SpindleOn", true, ("M", code ?? ""), ("V", Format(rate, settings.ProgramNumber, settings.UseProgramNumber)));
    }

    internal string OpSpindleOrient(double angle)
    {
        return Lines(settings.PostambleCode, "OrientSpindleBlock", true, ("M", settings.PreambleCode ?? ""), ("V", Format(angle, settings.RetractHeight, settings.UseHomePosition)));
    }

    internal string MachineDwell(double time)
    {
        return Lines(settings.CycleTapCode, "MachineDwellBlock", true, ("M", settings.CycleDrillCode ?? ""), ("V", Format(time, settings.CycleDwellTime, settings.UseDwell)));
    }

    #endregion

    #region Linear and rotary motion

    internal string OpWayPointRapid(double x, double y, double z)
    {
        string code = MotionCode(settings.ToolNameFormat, "RapidMotionCodeBlock", settings.UseToolComments);
        return LinearMotion(settings.EndOfProgramCode, "LinearRapidMotion", code, x, y, z, null);
    }

    internal string OpWayPointCut(double x, double y, double z, double feed)
    {
        string code = MotionCode(settings.OptionalStopCode, "LinearMotionCodeBlock", settings.UseOptionalStop);
        return LinearMotion(settings.DwellCode, "LinearMotion", code, x, y, z, feed);
    }

    internal string Op5axisRapid(double x, double y, double z, double primary, double secondary)
    {
        string code = MotionCode(settings.ToolNameFormat, "RapidMotionCodeBlock", settings.UseToolComments);
        return RotaryMotion(settings.RewindCode, "RotaryRapidMotion", code, x, y, z, primary, secondary, null);
    }

    /// <summary>
    /// A rapid that keeps the rotary axes where they are.
    /// </summary>
    internal string Op5axisRapid(double x, double y, double z)
    {
        return Op5axisRapid(x, y, z, primaryAngle, secondaryAngle);
    }

    /// <summary>
    /// With "rapid on rotary only motion" set, a move that changes only the rotary axes (at the
    /// posted precision) is written as a rotary rapid.
    /// </summary>
    internal string Op5axisCut(double x, double y, double z, double primary, double secondary, double feed)
    {
        if (settings.UseLeadingZeros && Linear(x) == Linear(posX) && Linear(y) == Linear(posY) && Linear(z) == Linear(posZ))
            return Op5axisRapid(x, y, z, primary, secondary);
        string code = MotionCode(settings.OptionalStopCode, "LinearMotionCodeBlock", settings.UseOptionalStop);
        return RotaryMotion(settings.PauseCode, "RotaryMotion", code, x, y, z, primary, secondary, feed);
    }

    /// <summary>
    /// Moves the tool up to the machine's home height before the rotary axes turn. Without a
    /// target machine the height is not known and nothing is written.
    /// </summary>
    internal string Op5axisUp()
    {
        if (program?.TargetMachine == null)
            return "";
        return Op5axisRapid(posX, posY, program.TargetMachine.HomeZ);
    }

    /// <summary>
    /// Turns the rotary axes to new angles in place, between the before and after reconfigure
    /// texts.
    /// </summary>
    internal string MachinePositionAxes(double primary, double secondary)
    {
        var angles = new[] { ("P", Rotary(primary)), ("S", Rotary(secondary)) };
        return Lines(settings.AxisBName, "BeforeReconfigure", false, angles)
            + Op5axisRapid(posX, posY, posZ, primary, secondary)
            + Lines(settings.AxisCName, "AfterReconfigure", false, angles);
    }

    private string LinearMotion(string template, string name, string code, double x, double y, double z, double? feed)
    {
        var words = new List<(string, string)> { ("G", code) };
        words.AddRange(AxisWords(x, y, z));
        if (feed.HasValue)
            words.Add(("F", FeedWord(feed.Value)));
        return Lines(template, name, true, words.ToArray());
    }

    private string RotaryMotion(string template, string name, string code, double x, double y, double z, double primary, double secondary, double? feed)
    {
        var words = new List<(string, string)> { ("G", code) };
        words.AddRange(AxisWords(x, y, z));
        words.Add(("P", Modal("P", settings.UseSpaces, Substitute(settings.BlockSkipCode, "PBlock", ("V", Rotary(primary))))));
        words.Add(("S", Modal("S", settings.UseBlockSkip, Substitute(settings.ComponentCode, "SBlock", ("V", Rotary(secondary))))));
        if (feed.HasValue)
            words.Add(("F", FeedWord(feed.Value)));
        primaryAngle = primary;
        secondaryAngle = secondary;
        return Lines(template, name, true, words.ToArray());
    }

    private (string, string)[] AxisWords(double x, double y, double z)
    {
        var words = new[]
        {
            ("X", Modal("X", settings.UseAbsoluteMode, Substitute(settings.WorkOffsetCode, "XBlock", ("V", Linear(x))))),
            ("Y", Modal("Y", settings.UseMetric, Substitute(settings.AbsoluteModeCode, "YBlock", ("V", Linear(y))))),
            ("Z", Modal("Z", settings.UseInches, Substitute(settings.IncrementalModeCode, "ZBlock", ("V", Linear(z)))))
        };
        posX = x;
        posY = y;
        posZ = z;
        return words;
    }

    private string MotionCode(string block, string name, bool modal)
    {
        return Modal("G", modal, Substitute(block, name));
    }

    private string FeedWord(double feed)
    {
        return Modal("F", settings.UseCannedCycles, Substitute(settings.HomeCommand, "FeedRateBlock", ("V", Format(feed, settings.FeedRateDecimals, settings.UseCircularInterpolation))));
    }

    #endregion

    #region Arcs

    /// <summary>
    /// An arc in the YZ plane (normal along X), from the current point to the arc end.
    /// </summary>
    internal string OpOrientX(Arc arc, double feed) => ArcMove(arc, feed, 0);

    /// <summary>
    /// An arc in the ZX plane (normal along Y).
    /// </summary>
    internal string OpOrientY(Arc arc, double feed) => ArcMove(arc, feed, 1);

    /// <summary>
    /// An arc in the XY plane (normal along Z).
    /// </summary>
    internal string OpOrientZ(Arc arc, double feed) => ArcMove(arc, feed, 2);

    /// <summary>
    /// Arcs sweeping less than the minimum arc angle are cut as a straight move to their end.
    /// The arc runs counter-clockwise when its normal points along the positive plane axis. The
    /// centre is written per the arc center format: I/J/K from the arc start (Incremental), I/J/K
    /// as centre coordinates (Absolute), or a radius R; a signed radius is negative for arcs over
    /// 180 degrees (orientation Negative) or for arcs up to 180 degrees (orientation Positive).
    /// </summary>
    private string ArcMove(Arc arc, double feed, int axis)
    {
        Point3d end = arc.EndPoint;
        double sweep = Math.Abs(arc.AngleDomain.T1 - arc.AngleDomain.T0);
        if (sweep * 180.0 / Math.PI < settings.HelixPitch)
            return OpWayPointCut(end.X, end.Y, end.Z, feed);

        bool counterClockwise = arc.Plane.Normal[axis] > 0;
        string arcCode = counterClockwise ? settings.UnitCode : settings.ScaleCode;
        string planeCode = axis == 2 ? settings.HelixCode : axis == 1 ? settings.ThreadCode : settings.SpeedCode;
        string code = Modal("G", settings.UseHelicalArcs, Substitute(settings.RotationCode, "ArcMotionCodeBlock", ("M", arcCode ?? "")));
        string plane = Modal("L", settings.UseSpindleSpeed, Substitute(settings.FeedCode, "ArcPlaneBlock", ("M", planeCode ?? "")));

        string i = "", j = "", k = "", r = "";
        if (settings.CoordinateSetting == ArcCenterFormat.Radius)
        {
            bool large = sweep > Math.PI;
            bool negative = settings.UseCoordinateSystem && (settings.ArcOutputFormat == ArcRadiusOrientation.Negative ? large : !large);
            string radius = Format(negative ? -arc.Radius : arc.Radius, settings.OverrideStep, settings.UseG92);
            r = Modal("R", settings.UseArcRadius, Substitute(settings.AxisXName, "RBlock", ("V", radius)));
        }
        else
        {
            Vector3d center = settings.CoordinateSetting == ArcCenterFormat.Absolute ? arc.Center - Point3d.Origin : arc.Center - arc.StartPoint;
            if (axis != 0)
                i = Modal("I", settings.UseRapidOverride, Substitute(settings.AxisYName, "IBlock", ("V", CenterValue(center.X))));
            if (axis != 1)
                j = Modal("J", settings.UseRapidOverride, Substitute(settings.AxisZName, "JBlock", ("V", CenterValue(center.Y))));
            if (axis != 2)
                k = Modal("K", settings.UseRapidOverride, Substitute(settings.AxisAName, "KBlock", ("V", CenterValue(center.Z))));
        }

        var words = new List<(string, string)> { ("G", code), ("L", plane) };
        words.AddRange(AxisWords(end.X, end.Y, end.Z));
        words.AddRange(new[] { ("I", i), ("J", j), ("K", k), ("R", r), ("F", FeedWord(feed)) });
        return Lines(settings.MirrorCode, "ArcMotion", true, words.ToArray());
    }

    private string CenterValue(double value) => Format(value, settings.MaxSpindleSpeed, settings.UseFeedOverride);

    #endregion

    #region Canned cycles

    internal string MachineDrill(DrillAxis axis, double clearance, double x, double y, double depth, double dwell)
    {
        return Cycle(settings.CustomCodeTwo, "DrillCycleBlock", settings.CustomCodeOne, axis, clearance, x, y, depth, dwell);
    }

    internal string MachinePeck(DrillAxis axis, double clearance, double x, double y, double depth, double dwell,
        double peck, double minimumPeck, double reductionFactor, double retractDistance, double approachDistance)
    {
        int exitCount = (ActiveToolpath as DrillingProgramToolpath)?.PeckSettings.PeckCount ?? 0;
        return Cycle(settings.CustomCodeFour, "PeckDrillCycleBlock", settings.CustomCodeThree, axis, clearance, x, y, depth, dwell,
            ("Q", Substitute(settings.CustomCodeFive, "PeckBlock", ("V", Linear(peck)))),
            ("QMIN", Substitute(settings.CustomCodeSix, "MinimumPeckBlock", ("V", Linear(minimumPeck)))),
            ("QRED", Substitute(settings.CustomCodeSeven, "PeckReductionFactorBlock", ("V", Linear(reductionFactor)))),
            ("QAPP", Substitute(settings.CustomCodeEight, "PeckApproachDistanceBlock", ("V", Linear(approachDistance)))),
            ("QRET", Substitute(settings.CustomCodeNine, "PeckRetractDistanceBlock", ("V", Linear(retractDistance)))),
            ("QCNT", Substitute(settings.CustomCodeTen, "PeckExitCountBlock", ("V", exitCount.ToString(CultureInfo.InvariantCulture)))));
    }

    internal string MachineReaming(DrillAxis axis, double clearance, double x, double y, double depth, double dwell)
    {
        return Cycle(settings.CustomCodeTwelve, "ReamCycleBlock", settings.CustomCodeEleven, axis, clearance, x, y, depth, dwell);
    }

    internal string MachineTapping(DrillAxis axis, double clearance, double x, double y, double depth, double dwell, double orientation)
    {
        return Cycle(settings.CustomCodeFourteen, "TapCycleBlock", settings.CustomCodeThirteen, axis, clearance, x, y, depth, dwell,
            ("O", OrientationWord(orientation)));
    }

    internal string MachineRigidTapping(DrillAxis axis, double clearance, double x, double y, double depth, double dwell, double orientation)
    {
        return Cycle(settings.CustomCodeFifteen, "RigidTapCycleBlock", settings.CustomCodeThirteen, axis, clearance, x, y, depth, dwell,
            ("O", OrientationWord(orientation)));
    }

    /// <summary>
    /// The next hole of an open cycle; more holes follow, so the tool returns to the reference
    /// plane.
    /// </summary>
    internal string MachineDrillCycleApproachAndMove(double x, double y)
    {
        return CycleLocation(settings.ChangeCode, "NextCycleLocationBlock", settings.ClampCode, x, y);
    }

    /// <summary>
    /// The last hole of an open cycle; the tool returns to the starting plane.
    /// </summary>
    internal string MachineDrillCycleApproach(double x, double y)
    {
        return CycleLocation(settings.ResumeCode, "LastCycleLocationBlock", settings.CollisionCode, x, y);
    }

    /// <summary>
    /// Cancels the open cycle. The motion code and the drilling axis position are unknown
    /// afterwards, so they are written again on the next move.
    /// </summary>
    internal string MachineControllerRetract()
    {
        string text = Lines(settings.ProbeCode, "CycleStopBlock", true, ("M", settings.PlanCode ?? ""));
        ForgetCycleState();
        return text;
    }

    private string Cycle(string template, string name, string cycleCode, DrillAxis axis, double clearance, double x, double y, double depth, double dwell,
        params (string, string)[] extra)
    {
        cycleAxis = axis;
        string planeCode = axis == DrillAxis.XY ? settings.HelixCode : axis == DrillAxis.XZ ? settings.ThreadCode : settings.SpeedCode;
        var words = new List<(string, string)>
        {
            ("M", cycleCode ?? ""),
            ("C", settings.ClampCode ?? ""),
            ("L", Modal("L", settings.UseSpindleSpeed, Substitute(settings.FeedCode, "ArcPlaneBlock", ("M", planeCode ?? "")))),
            ("R", Substitute(settings.UnclampCode, "CycleReferencePlaneBlock", ("V", Linear(clearance)))),
            ("D", Substitute(settings.ToolLengthCode, "CycleDepthBlock", ("V", Linear(depth)))),
            ("P", dwell > 0 ? Substitute(settings.WarmupCode, "CycleDwellBlock", ("V", Format(dwell, settings.WarmupSeconds, settings.UseWarmup))) : ""),
            ("F", FeedWord(CuttingRate))
        };
        words.AddRange(HoleWords(x, y));
        words.AddRange(extra);
        string text = Lines(template, name, true, words.ToArray());
        // The cycle leaves the tool on its reference plane.
        if (axis == DrillAxis.XY) posZ = clearance;
        else if (axis == DrillAxis.XZ) posY = clearance;
        else posX = clearance;
        ForgetCycleState();
        return text;
    }

    private string CycleLocation(string template, string name, string retractCode, double x, double y)
    {
        var words = new List<(string, string)> { ("C", retractCode ?? "") };
        words.AddRange(HoleWords(x, y));
        string text = Lines(template, name, true, words.ToArray());
        ForgetCycleState();
        return text;
    }

    /// <summary>
    /// The two position words of a hole on the cycle's axes; they are always written. The word of
    /// the drilling axis stays empty.
    /// </summary>
    private (string, string)[] HoleWords(double first, double second)
    {
        switch (cycleAxis)
        {
            case DrillAxis.XY: posX = first; posY = second; break;
            case DrillAxis.XZ: posX = first; posZ = second; break;
            default: posY = first; posZ = second; break;
        }
        return new[]
        {
            ("X", cycleAxis == DrillAxis.YZ ? "" : Modal("X", false, Substitute(settings.WorkOffsetCode, "XBlock", ("V", Linear(posX))))),
            ("Y", cycleAxis == DrillAxis.XZ ? "" : Modal("Y", false, Substitute(settings.AbsoluteModeCode, "YBlock", ("V", Linear(posY))))),
            ("Z", cycleAxis == DrillAxis.XY ? "" : Modal("Z", false, Substitute(settings.IncrementalModeCode, "ZBlock", ("V", Linear(posZ)))))
        };
    }

    private void ForgetCycleState()
    {
        lastWords.Remove("G");
        lastWords.Remove(cycleAxis == DrillAxis.XY ? "Z" : cycleAxis == DrillAxis.XZ ? "Y" : "X");
    }

    private string OrientationWord(double angle)
    {
        return Substitute(settings.CustomCodeSixteen, "CycleSpindleOrientationBlock", ("V", Format(angle, settings.RetractHeight, settings.UseHomePosition)));
    }

    #endregion

    #region Expansion and formatting

    /// <summary>
    /// A modal word is left out while it is the same as the last one written under its key.
    /// </summary>
    private string Modal(string key, bool modal, string word)
    {
        if (modal && lastWords.TryGetValue(key, out var last) && last == word)
            return "";
        lastWords[key] = word;
        return word;
    }

    /// <summary>
    /// Expands a template into lines, each ending with a line break. With words set, each line is
    /// expanded word by word and the non-empty words are joined with the delimiter; a line left
    /// empty is dropped.
    /// </summary>
    private string Lines(string template, string name, bool words, params (string Key, string Value)[] values)
    {
        if (string.IsNullOrEmpty(template))
            return "";
        var text = new StringBuilder();
        foreach (var line in SplitLines(template.TrimEnd('\r', '\n')))
        {
            string expanded;
            if (words)
            {
                var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                    .Select(word => Substitute(word, name, values))
                    .Where(word => word.Length > 0);
                expanded = string.Join(Delimiter, parts);
                if (expanded.Length == 0)
                    continue;
            }
            else
            {
                expanded = Substitute(line, name, values);
            }
            text.Append(expanded).Append(Environment.NewLine);
        }
        return text.ToString();
    }

    /// <summary>
    /// Replaces each keyword ('$' and letters, case-insensitive) with its value. A '$' with no
    /// letters after it stays as it is.
    /// </summary>
    private static string Substitute(string text, string name, params (string Key, string Value)[] values)
    {
        if (string.IsNullOrEmpty(text))
            return "";
        var result = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            int end = i + 1;
            if (text[i] == '$')
            {
                while (end < text.Length && char.IsLetter(text[end]))
                    end++;
            }
            if (end == i + 1)
            {
                result.Append(text[i]);
                continue;
            }
            string key = text.Substring(i + 1, end - i - 1).ToUpperInvariant();
            int index = Array.FindIndex(values, v => v.Key == key);
            if (index < 0)
                throw new ProgramPoster.PostConfigException(name, "$" + key);
            if (values[index].Value == null)
                throw new ProgramPoster.PostMessageException(name + " uses $" + key + ", which has no value here");
            result.Append(values[index].Value);
            i = end - 1;
        }
        return result.ToString();
    }

    private static IEnumerable<string> SplitLines(string text)
    {
        return text.Replace("\r\n", "\n").Split('\n');
    }

    private string Delimiter
    {
        get
        {
            switch (settings.OutputUnits)
            {
                case DelimiterKind.Space:
                    return " ";
                case DelimiterKind.Char:
                    return settings.WordSeparator.ToString();
                default:
                    return ",";
            }
        }
    }

    private string Comment(string text)
    {
        return MarkText(settings.BlockDelimiter) + text + MarkText(settings.ParameterPrefix) + Environment.NewLine;
    }

    private static string MarkText(char mark) => mark == '\0' ? "" : mark.ToString();

    private static string MarkLine(char mark) => char.IsWhiteSpace(mark) || mark == '\0' ? "" : mark + Environment.NewLine;

    private string ToolNumber(int? number)
    {
        if (number == null)
            return null;
        return number.Value.ToString(settings.UseG43 ? "00" : "0", CultureInfo.InvariantCulture);
    }

    private string Linear(double value) => Format(value, settings.ToolNumberDigits, settings.UseWorkOffset);

    private string Rotary(double value) => Format(value, settings.DecimalPrecision, settings.UseTrailingZeros);

    /// <summary>
    /// Rounds to the given decimal places; without trailing zeroes, zeroes after the last
    /// significant digit (and a bare decimal point) are left out. Negative zero is written as 0.
    /// </summary>
    private static string Format(double value, int places, bool trailingZeroes)
    {
        places = Math.Max(0, Math.Min(places, 15));
        value = Math.Round(value, places);
        if (value == 0)
            value = 0;
        string format = trailingZeroes || places == 0 ? "F" + places : "0." + new string('#', places);
        return value.ToString(format, CultureInfo.InvariantCulture);
    }

    #endregion

    #region Help texts shown by the settings pages (resource strings)

    internal static string[] god => new[] { nameof(god) };
    internal static string[] goe => new[] { nameof(goe) };
    internal static string[] gof => new[] { nameof(gof) };
    internal static string[] gog => new[] { nameof(gog) };
    internal static string[] goj => new[] { nameof(goj) };
    internal static string[] gok => new[] { nameof(gok) };
    internal static string[] gos => new[] { nameof(gos) };
    internal static string[] got => new[] { nameof(got) };
    internal static string[] gpa => new[] { nameof(gpa) };
    internal static string[] StartOfToolpathTokens => new[] { nameof(StartOfToolpathTokens) };
    internal static string[] EndOfToolpathTokens => new[] { nameof(EndOfToolpathTokens) };
    internal static string[] BeforeKeywords => new[] { nameof(BeforeKeywords) };
    internal static string[] AfterKeywords => new[] { nameof(AfterKeywords) };
    internal static string[] LinearMotionCodeKeywords => new[] { nameof(LinearMotionCodeKeywords) };
    internal static string[] RapidMotionCodeKeywords => new[] { nameof(RapidMotionCodeKeywords) };
    internal static string[] XBlockKeywords => new[] { nameof(XBlockKeywords) };
    internal static string[] YBlockKeywords => new[] { nameof(YBlockKeywords) };
    internal static string[] ZBlockKeywords => new[] { nameof(ZBlockKeywords) };
    internal static string[] PBlockKeywords => new[] { nameof(PBlockKeywords) };
    internal static string[] SBlockKeywords => new[] { nameof(SBlockKeywords) };
    internal static string[] LinearMotionTemplateKeywords => new[] { nameof(LinearMotionTemplateKeywords) };
    internal static string[] RotaryMotionTemplateKeywords => new[] { nameof(RotaryMotionTemplateKeywords) };
    internal static string[] RapidLinearMotionTemplateKeywords => new[] { nameof(RapidLinearMotionTemplateKeywords) };
    internal static string[] RapidRotaryMotionTemplateKeywords => new[] { nameof(RapidRotaryMotionTemplateKeywords) };
    internal static string[] MotionCodeBlockSnippets => new[] { nameof(MotionCodeBlockSnippets) };
    internal static string[] PlaneBlockSnippets => new[] { nameof(PlaneBlockSnippets) };
    internal static string[] IBlockSnippets => new[] { nameof(IBlockSnippets) };
    internal static string[] JBlockSnippets => new[] { nameof(JBlockSnippets) };
    internal static string[] KBlockSnippets => new[] { nameof(KBlockSnippets) };
    internal static string[] RBlockSnippets => new[] { nameof(RBlockSnippets) };
    internal static string[] ArcMotionSnippets => new[] { nameof(ArcMotionSnippets) };
    internal static string[] CycleStopBlock => new[] { nameof(CycleStopBlock) };
    internal static string[] NextCycleLocationBlock => new[] { nameof(NextCycleLocationBlock) };
    internal static string[] LastCycleLocationBlock => new[] { nameof(LastCycleLocationBlock) };
    internal static string[] CycleReferencePlaneBlock => new[] { nameof(CycleReferencePlaneBlock) };
    internal static string[] CycleDepthBlock => new[] { nameof(CycleDepthBlock) };
    internal static string[] CycleDwellBlock => new[] { nameof(CycleDwellBlock) };
    internal static string[] DrillCycleBlock => new[] { nameof(DrillCycleBlock) };
    internal static string[] PeckBlock => new[] { nameof(PeckBlock) };
    internal static string[] MinimumPeckBlock => new[] { nameof(MinimumPeckBlock) };
    internal static string[] PeckReductionFactorBlock => new[] { nameof(PeckReductionFactorBlock) };
    internal static string[] PeckApproachDistanceBlock => new[] { nameof(PeckApproachDistanceBlock) };
    internal static string[] PeckRetractDistanceBlock => new[] { nameof(PeckRetractDistanceBlock) };
    internal static string[] PeckExitCountBlock => new[] { nameof(PeckExitCountBlock) };
    internal static string[] PeckDrillCycleBlock => new[] { nameof(PeckDrillCycleBlock) };
    internal static string[] ReamCycleBlock => new[] { nameof(ReamCycleBlock) };
    internal static string[] CycleSpindleOrientationBlock => new[] { nameof(CycleSpindleOrientationBlock) };
    internal static string[] TapCycleBlock => new[] { nameof(TapCycleBlock) };
    internal static string[] RigidTapCycleBlock => new[] { nameof(RigidTapCycleBlock) };

    #endregion
}
