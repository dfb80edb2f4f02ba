/*
 * Holds a post-processor's output settings and the 2D profile curves a toolpath is built from, and
 * stores both with .NET ISerializable. PostSettings is a flat bag of public fields; each field is
 * written to and read from a SerializationInfo under a fixed string key. ProfileCurve keeps a
 * private duplicate of a Rhino curve together with its travel direction, offset side, tabs and
 * start point. TwoAxisProfileCurve copies, moves and transforms that state into new instances with
 * fresh Ids, and draws the curve's preview. After deserialization, tabs are moved from a holding
 * field into Tabs by an OnDeserialized callback.
 */
using Rhino;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace RhinoTrim.Models
{
    /// <summary>
    /// Settings object saved and restored through ISerializable. The string key for each field, not
    /// the field's name, ties a stored value to that field. So renaming a field is harmless, but
    /// changing a key string in only one of the two Save/Load methods stops that value from
    /// round-tripping.
    /// </summary>
    [Serializable]
    internal class PostSettings : ISerializable
    {
        #region Fields
        /// <summary>
        /// Plain public fields with no validation: any char, string, number or flag can be
        /// assigned, and nothing here checks ranges or cross-field consistency.
        /// </summary>
        public char CommentStart;
        public char CommentEnd;
        public bool UseLineNumbers;
        public string ProgramHeader;
        public int LineNumberStart;
        public int LineNumberIncrement;
        public int DecimalPlaces;
        public bool OutputComments;
        public char BlockDelimiter;
        public char ParameterPrefix;
        public char WordSeparator;
        /// <summary>
        /// Enum-typed field that is stored as its underlying int and cast back on load. An int with
        /// no matching DelimiterKind member still casts without error.
        /// </summary>
        public DelimiterKind OutputUnits;
        public string StartCode;
        public string EndCode;
        public string ToolChangeCode;
        public string CoolantOnCode;
        public bool UseToolLength;
        public bool UseG43;
        public string SpindleOnCode;
        public string SpindleOffCode;
        public string RapidMoveCode;
        public string FeedMoveCode;
        public string ArcClockwiseCode;
        public string ArcCounterClockwiseCode;
        public int ProgramNumber;
        public bool UseProgramNumber;
        public string PreambleCode;
        public string PostambleCode;
        public int RetractHeight;
        public bool UseHomePosition;
        public string HomeCommand;
        public int FeedRateDecimals;
        public bool UseCircularInterpolation;
        public bool UseCannedCycles;
        public string CycleDrillCode;
        public string CycleTapCode;
        public int CycleDwellTime;
        public bool UseDwell;
        public string DwellCode;
        public string PauseCode;
        public string OptionalStopCode;
        public bool UseOptionalStop;
        public string EndOfProgramCode;
        public string RewindCode;
        public string ToolNameFormat;
        public bool UseToolComments;
        public int ToolNumberDigits;
        public bool UseWorkOffset;
        public string WorkOffsetCode;
        public string AbsoluteModeCode;
        public string IncrementalModeCode;
        public bool UseAbsoluteMode;
        public bool UseMetric;
        public bool UseInches;
        public int DecimalPrecision;
        public bool UseTrailingZeros;
        public bool UseLeadingZeros;
        public bool UseSpaces;
        public bool UseBlockSkip;
        public string BlockSkipCode;
        public string ComponentCode;
        public string MirrorCode;
        public string RotationCode;
        public string ScaleCode;
        public string UnitCode;
        public bool UseHelicalArcs;
        public double HelixPitch;
        public string HelixCode;
        public string ThreadCode;
        public string SpeedCode;
        public bool UseSpindleSpeed;
        public string FeedCode;
        /// <summary>
        /// Stored as an int like the other enum fields, under the LENGTHCOMPENSATION key.
        /// </summary>
        public ArcCenterFormat CoordinateSetting;
        public int MaxSpindleSpeed;
        public bool UseFeedOverride;
        public bool UseRapidOverride;
        public int OverrideStep;
        public bool UseG92;
        public bool UseCoordinateSystem;
        /// <summary>
        /// Stored as an int under the SPLIT_METHOD key and cast back to ArcRadiusOrientation on
        /// load.
        /// </summary>
        public ArcRadiusOrientation ArcOutputFormat;
        public bool UseArcRadius;
        public string AxisXName;
        public string AxisYName;
        public string AxisZName;
        public string AxisAName;
        public string AxisBName;
        public string AxisCName;
        public string PlanCode;
        public string ProbeCode;
        public string ChangeCode;
        public string ResumeCode;
        public string CollisionCode;
        public string ClampCode;
        public string UnclampCode;
        public string ToolLengthCode;
        public string WarmupCode;
        public int WarmupSeconds;
        public bool UseWarmup;
        public string CustomCodeOne;
        public string CustomCodeTwo;
        public string CustomCodeThree;
        public string CustomCodeFour;
        public string CustomCodeFive;
        public string CustomCodeSix;
        public string CustomCodeSeven;
        public string CustomCodeEight;
        public string CustomCodeNine;
        public string CustomCodeTen;
        public string CustomCodeEleven;
        public string CustomCodeTwelve;
        public string CustomCodeThirteen;
        public string CustomCodeFourteen;
        public string CustomCodeFifteen;
        public string CustomCodeSixteen;
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves every field at its CLR default: null strings, 0 numbers, false flags, '\0' chars
        /// and enum value 0.
        /// </summary>
        internal PostSettings()
        {
        }
        #endregion

        #region Save/Load
        /// <summary>
        /// Deserialization constructor that the formatter calls for ISerializable types. Each
        /// assignment reads one key through DocumentResourceFiles.GetValueOrDefault, typed to match
        /// the field. The keys and their order match GetObjectData line for line, 114 values in
        /// three groups.
        /// </summary>
        public PostSettings(SerializationInfo info, StreamingContext context)
        {
            //Globals
            CommentStart = DocumentResourceFiles.GetValueOrDefault<char>(info, "LEAD");
            CommentEnd = DocumentResourceFiles.GetValueOrDefault<char>(info, "LAG");
            UseLineNumbers = DocumentResourceFiles.GetValueOrDefault<bool>(info, "WORD_BEFORE_N");
            ProgramHeader = DocumentResourceFiles.GetValueOrDefault<string>(info, "COMMENTEND");
            LineNumberStart = DocumentResourceFiles.GetValueOrDefault<int>(info, "DESCRIPTION_COLUMN");
            LineNumberIncrement = DocumentResourceFiles.GetValueOrDefault<int>(info, "LINE_NO_INCREMENT");
            DecimalPlaces = DocumentResourceFiles.GetValueOrDefault<int>(info, "LINE_NO_START");
            OutputComments = DocumentResourceFiles.GetValueOrDefault<bool>(info, "USE_PROGRAM_NAME");
            BlockDelimiter = DocumentResourceFiles.GetValueOrDefault<char>(info, "DECIMALMARK");
            ParameterPrefix = DocumentResourceFiles.GetValueOrDefault<char>(info, "COMMENTON");
            WordSeparator = DocumentResourceFiles.GetValueOrDefault<char>(info, "COMMENT");
            // The value comes out as an int and is then cast to the enum, matching the (int) cast
            // used when it is written.
            OutputUnits = (DelimiterKind)DocumentResourceFiles.GetValueOrDefault<int>(info, "MACHINE");
            StartCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "AXIS_A");
            EndCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "AXIS_B");
            ToolChangeCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "AXIS_C");
            CoolantOnCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "PROGRAM_NAME");
            UseToolLength = DocumentResourceFiles.GetValueOrDefault<bool>(info, "SUBPROGRAM");
            UseG43 = DocumentResourceFiles.GetValueOrDefault<bool>(info, "BYNAME_NOARCS");
            SpindleOnCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_FIXED_LENGTH");
            SpindleOffCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_MOTION_UP");
            RapidMoveCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_ARM_SAFETY");
            FeedMoveCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "TC_MOTION_UP");
            ArcClockwiseCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "TC_MOTION_DOWN");
            ArcCounterClockwiseCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_START_ARM");
            ProgramNumber = DocumentResourceFiles.GetValueOrDefault<int>(info, "RETRACT_ARC");
            UseProgramNumber = DocumentResourceFiles.GetValueOrDefault<bool>(info, "RETRACT_FEED");
            PreambleCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "LINE_END");
            PostambleCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_CHANGE_ARM");
            RetractHeight = DocumentResourceFiles.GetValueOrDefault<int>(info, "CLAMPRELEASE_PAUSE");
            UseHomePosition = DocumentResourceFiles.GetValueOrDefault<bool>(info, "ATC_SAFETY_MOVE_ARM");
            HomeCommand = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_MOTION_DOWN");
            FeedRateDecimals = DocumentResourceFiles.GetValueOrDefault<int>(info, "CLAMPRELEASE_MODE");
            UseCircularInterpolation = DocumentResourceFiles.GetValueOrDefault<bool>(info, "LOPPRS");
            UseCannedCycles = DocumentResourceFiles.GetValueOrDefault<bool>(info, "RELATIVEARCCENTER");
            CycleDrillCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_START_COOLAND");
            CycleTapCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_STOP_COOLAND");
            CycleDwellTime = DocumentResourceFiles.GetValueOrDefault<int>(info, "LINE_NO_MAX");
            UseDwell = DocumentResourceFiles.GetValueOrDefault<bool>(info, "GENERATE_DOCUMENTATION");

            //Feeds
            DwellCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "CLAMPINGFEED");
            PauseCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "RETRACTFEED");
            OptionalStopCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "TOOLCHANGEFEED");
            UseOptionalStop = DocumentResourceFiles.GetValueOrDefault<bool>(info, "KEEPFEED");
            EndOfProgramCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "FEEDMMUM");
            RewindCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "FEEDIPM");
            ToolNameFormat = DocumentResourceFiles.GetValueOrDefault<string>(info, "FEEDMMREV");
            UseToolComments = DocumentResourceFiles.GetValueOrDefault<bool>(info, "REPEATED_FEED");
            ToolNumberDigits = DocumentResourceFiles.GetValueOrDefault<int>(info, "SPINDLESTARTDELAY");
            UseWorkOffset = DocumentResourceFiles.GetValueOrDefault<bool>(info, "FEEDMODE_DMM");
            WorkOffsetCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "FEEDMMDMM");
            AbsoluteModeCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "FEEDIPDMM");
            IncrementalModeCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "FEEDMMREVDMM");
            UseAbsoluteMode = DocumentResourceFiles.GetValueOrDefault<bool>(info, "FORCE_EOF");
            UseMetric = DocumentResourceFiles.GetValueOrDefault<bool>(info, "SPINDLEHASDELAY");
            UseInches = DocumentResourceFiles.GetValueOrDefault<bool>(info, "FEEDMODE_FRN");
            DecimalPrecision = DocumentResourceFiles.GetValueOrDefault<int>(info, "FEEDRATE_MAX");
            UseTrailingZeros = DocumentResourceFiles.GetValueOrDefault<bool>(info, "Z_CONS_VEL");
            UseLeadingZeros = DocumentResourceFiles.GetValueOrDefault<bool>(info, "SPINDLESTARTWEST");
            UseSpaces = DocumentResourceFiles.GetValueOrDefault<bool>(info, "SPINDLEBRAKEWEST");
            UseBlockSkip = DocumentResourceFiles.GetValueOrDefault<bool>(info, "TOOLINSPINDLECHECK");
            BlockSkipCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_Parameters");
            ComponentCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_Gripper_1");
            MirrorCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_Final_Approach");
            RotationCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_Gripper_2");
            ScaleCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "SPINDLECOMMAND");
            UnitCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "SPINDLESTOP");
            UseHelicalArcs = DocumentResourceFiles.GetValueOrDefault<bool>(info, "SPINDLEWAIT");
            // The only double in the settings. It must be read as double because GetObjectData
            // adds it as a double.
            HelixPitch = DocumentResourceFiles.GetValueOrDefault<double>(info, "FEEDDIVIDER");
            HelixCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_Drop_Off_Location");
            ThreadCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "LENGTHCOMP");
            SpeedCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "NONLENGTHCOMP");
            UseSpindleSpeed = DocumentResourceFiles.GetValueOrDefault<bool>(info, "INCLUDEODDEOB");
            FeedCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "ODDEOB");
            // Another int-to-enum round trip; the matching write casts CoordinateSetting to int.
            CoordinateSetting = (ArcCenterFormat)DocumentResourceFiles.GetValueOrDefault<int>(info, "LENGTHCOMPENSATION");
            MaxSpindleSpeed = DocumentResourceFiles.GetValueOrDefault<int>(info, "NONLENGTHCOMPENSATION");
            UseFeedOverride = DocumentResourceFiles.GetValueOrDefault<bool>(info, "CANNED_TEXT");
            UseRapidOverride = DocumentResourceFiles.GetValueOrDefault<bool>(info, "EXPANDCIRCLE");
            OverrideStep = DocumentResourceFiles.GetValueOrDefault<int>(info, "FIXED_LENGTH");
            UseG92 = DocumentResourceFiles.GetValueOrDefault<bool>(info, "SPLIT_FILE");
            UseCoordinateSystem = DocumentResourceFiles.GetValueOrDefault<bool>(info, "SPLIT_OUTPUT");
            // Int-to-enum cast for ArcOutputFormat, paired with the (int) cast in GetObjectData.
            ArcOutputFormat = (ArcRadiusOrientation)DocumentResourceFiles.GetValueOrDefault<int>(info, "SPLIT_METHOD");
            UseArcRadius = DocumentResourceFiles.GetValueOrDefault<bool>(info, "OUTPUT_REMAINING");
            AxisXName = DocumentResourceFiles.GetValueOrDefault<string>(info, "RAPIDXY");
            AxisYName = DocumentResourceFiles.GetValueOrDefault<string>(info, "TOOLCHANGEENDOB");
            AxisZName = DocumentResourceFiles.GetValueOrDefault<string>(info, "SPINDLEOFFEOB");
            AxisAName = DocumentResourceFiles.GetValueOrDefault<string>(info, "SPINDLEONEOB");
            AxisBName = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_STEP_05");
            AxisCName = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_STEP_06");
            PlanCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_STEP_07");
            ProbeCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_STEP_08");
            ChangeCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "STARTSETTINGS");
            ResumeCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "MISC_VARIABLES");
            CollisionCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "INCREMENTAL_Z");
            ClampCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "TOOLSPECIFIC_PARAM");
            UnclampCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_STEP_09");
            ToolLengthCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "ATC_STEP_10");
            WarmupCode = DocumentResourceFiles.GetValueOrDefault<string>(info, "CANNEDFILENAME");


            // Composite Cutting
            WarmupSeconds = DocumentResourceFiles.GetValueOrDefault<int>(info, "COMPOSITE_CUTTING");
            // The last group pairs each remaining field with its own key in the same order used
            // for writing, ending with CustomCodeSixteen.
            UseWarmup = DocumentResourceFiles.GetValueOrDefault<bool>(info, "COMPOSITE_UPDATE_FEED_RATE");
            CustomCodeOne = DocumentResourceFiles.GetValueOrDefault<string>(info, "LEADIN_INIT");
            CustomCodeTwo = DocumentResourceFiles.GetValueOrDefault<string>(info, "LEADIN_PROCESS");
            CustomCodeThree = DocumentResourceFiles.GetValueOrDefault<string>(info, "LEADIN_FINISH");
            CustomCodeFour = DocumentResourceFiles.GetValueOrDefault<string>(info, "LEAD_OUT_INT");
            CustomCodeFive = DocumentResourceFiles.GetValueOrDefault<string>(info, "LEAD_OUT_PROCESS");
            CustomCodeSix = DocumentResourceFiles.GetValueOrDefault<string>(info, "LEAD_OUT_FINISH");
            CustomCodeSeven = DocumentResourceFiles.GetValueOrDefault<string>(info, "PIERCING_INIT");
            CustomCodeEight = DocumentResourceFiles.GetValueOrDefault<string>(info, "MID_CUT_INIT");
            CustomCodeNine = DocumentResourceFiles.GetValueOrDefault<string>(info, "MID_CUT_FINISH");
            CustomCodeTen = DocumentResourceFiles.GetValueOrDefault<string>(info, "CORNERING_LEADIN_PROCESS");
            CustomCodeEleven = DocumentResourceFiles.GetValueOrDefault<string>(info, "CORNERING_LEADOUT_PROCESS");
            CustomCodeTwelve = DocumentResourceFiles.GetValueOrDefault<string>(info, "STITCHING_INIT");
            CustomCodeThirteen = DocumentResourceFiles.GetValueOrDefault<string>(info, "STITCHING_PROCESS");
            CustomCodeFourteen = DocumentResourceFiles.GetValueOrDefault<string>(info, "STITCHING_FINISH");
            CustomCodeFifteen = DocumentResourceFiles.GetValueOrDefault<string>(info, "CONTOUR_CUTTING_INIT");
            CustomCodeSixteen = DocumentResourceFiles.GetValueOrDefault<string>(info, "CONTOUR_CUTTING_PROCESS");

        }
        /// <summary>
        /// Writes every field under the same key the deserialization constructor reads it from.
        /// Enum fields are cast to int so that the reader's GetValueOrDefault&lt;int&gt; call
        /// matches the stored type. A key written twice would make AddValue throw.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            //Globals
            info.AddValue("LEAD", CommentStart);
            info.AddValue("LAG", CommentEnd);
            info.AddValue("WORD_BEFORE_N", UseLineNumbers);
            info.AddValue("COMMENTEND", ProgramHeader);
            info.AddValue("DESCRIPTION_COLUMN", LineNumberStart);
            info.AddValue("LINE_NO_INCREMENT", LineNumberIncrement);
            info.AddValue("LINE_NO_START", DecimalPlaces);
            info.AddValue("USE_PROGRAM_NAME", OutputComments);
            info.AddValue("DECIMALMARK", BlockDelimiter);
            info.AddValue("COMMENTON", ParameterPrefix);
            info.AddValue("COMMENT", WordSeparator);
            // The enum is written as an int, not as the enum type, so the constructor's int read
            // and cast stay valid.
            info.AddValue("MACHINE", (int)OutputUnits);
            info.AddValue("AXIS_A", StartCode);
            info.AddValue("AXIS_B", EndCode);
            info.AddValue("AXIS_C", ToolChangeCode);
            info.AddValue("PROGRAM_NAME", CoolantOnCode);
            info.AddValue("SUBPROGRAM", UseToolLength);
            info.AddValue("BYNAME_NOARCS", UseG43);
            info.AddValue("ATC_FIXED_LENGTH", SpindleOnCode);
            info.AddValue("ATC_MOTION_UP", SpindleOffCode);
            info.AddValue("ATC_ARM_SAFETY", RapidMoveCode);
            info.AddValue("TC_MOTION_UP", FeedMoveCode);
            info.AddValue("TC_MOTION_DOWN", ArcClockwiseCode);
            info.AddValue("ATC_START_ARM", ArcCounterClockwiseCode);
            info.AddValue("RETRACT_ARC", ProgramNumber);
            info.AddValue("RETRACT_FEED", UseProgramNumber);
            info.AddValue("LINE_END", PreambleCode);
            info.AddValue("ATC_CHANGE_ARM", PostambleCode);
            info.AddValue("CLAMPRELEASE_PAUSE", RetractHeight);
            info.AddValue("ATC_SAFETY_MOVE_ARM", UseHomePosition);
            info.AddValue("ATC_MOTION_DOWN", HomeCommand);
            info.AddValue("CLAMPRELEASE_MODE", FeedRateDecimals);
            info.AddValue("LOPPRS", UseCircularInterpolation);
            info.AddValue("RELATIVEARCCENTER", UseCannedCycles);
            info.AddValue("ATC_START_COOLAND", CycleDrillCode);
            info.AddValue("ATC_STOP_COOLAND", CycleTapCode);
            info.AddValue("LINE_NO_MAX", CycleDwellTime);
            info.AddValue("GENERATE_DOCUMENTATION", UseDwell);

            // Feeds
            info.AddValue("CLAMPINGFEED", DwellCode);
            info.AddValue("RETRACTFEED", PauseCode);
            info.AddValue("TOOLCHANGEFEED", OptionalStopCode);
            info.AddValue("KEEPFEED", UseOptionalStop);
            info.AddValue("FEEDMMUM", EndOfProgramCode);
            info.AddValue("FEEDIPM", RewindCode);
            info.AddValue("FEEDMMREV", ToolNameFormat);
            info.AddValue("REPEATED_FEED", UseToolComments);
            info.AddValue("SPINDLESTARTDELAY", ToolNumberDigits);
            info.AddValue("FEEDMODE_DMM", UseWorkOffset);
            info.AddValue("FEEDMMDMM", WorkOffsetCode);
            info.AddValue("FEEDIPDMM", AbsoluteModeCode);
            info.AddValue("FEEDMMREVDMM", IncrementalModeCode);
            info.AddValue("FORCE_EOF", UseAbsoluteMode);
            info.AddValue("SPINDLEHASDELAY", UseMetric);
            info.AddValue("FEEDMODE_FRN", UseInches);
            info.AddValue("FEEDRATE_MAX", DecimalPrecision);
            info.AddValue("Z_CONS_VEL", UseTrailingZeros);
            info.AddValue("SPINDLESTARTWEST", UseLeadingZeros);
            info.AddValue("SPINDLEBRAKEWEST", UseSpaces);
            info.AddValue("TOOLINSPINDLECHECK", UseBlockSkip);
            info.AddValue("ATC_Parameters", BlockSkipCode);
            info.AddValue("ATC_Gripper_1", ComponentCode);
            info.AddValue("ATC_Final_Approach", MirrorCode);
            info.AddValue("ATC_Gripper_2", RotationCode);
            info.AddValue("SPINDLECOMMAND", ScaleCode);
            info.AddValue("SPINDLESTOP", UnitCode);
            info.AddValue("SPINDLEWAIT", UseHelicalArcs);
            info.AddValue("FEEDDIVIDER", HelixPitch);
            info.AddValue("ATC_Drop_Off_Location", HelixCode);
            info.AddValue("LENGTHCOMP", ThreadCode);
            info.AddValue("NONLENGTHCOMP", SpeedCode);
            info.AddValue("INCLUDEODDEOB", UseSpindleSpeed);
            info.AddValue("ODDEOB", FeedCode);
            info.AddValue("LENGTHCOMPENSATION", (int)CoordinateSetting);
            info.AddValue("NONLENGTHCOMPENSATION", MaxSpindleSpeed);
            info.AddValue("CANNED_TEXT", UseFeedOverride);
            info.AddValue("EXPANDCIRCLE", UseRapidOverride);
            info.AddValue("FIXED_LENGTH", OverrideStep);
            info.AddValue("SPLIT_FILE", UseG92);
            info.AddValue("SPLIT_OUTPUT", UseCoordinateSystem);
            info.AddValue("SPLIT_METHOD", (int)ArcOutputFormat);
            info.AddValue("OUTPUT_REMAINING", UseArcRadius);
            info.AddValue("RAPIDXY", AxisXName);
            info.AddValue("TOOLCHANGEENDOB", AxisYName);
            info.AddValue("SPINDLEOFFEOB", AxisZName);
            info.AddValue("SPINDLEONEOB", AxisAName);
            info.AddValue("ATC_STEP_05", AxisBName);
            info.AddValue("ATC_STEP_06", AxisCName);
            info.AddValue("ATC_STEP_07", PlanCode);
            info.AddValue("ATC_STEP_08", ProbeCode);
            info.AddValue("STARTSETTINGS", ChangeCode);
            info.AddValue("MISC_VARIABLES", ResumeCode);
            info.AddValue("INCREMENTAL_Z", CollisionCode);
            info.AddValue("TOOLSPECIFIC_PARAM", ClampCode);
            info.AddValue("ATC_STEP_09", UnclampCode);
            info.AddValue("ATC_STEP_10", ToolLengthCode);
            info.AddValue("CANNEDFILENAME", WarmupCode);


            // Composite Cutting
            info.AddValue("COMPOSITE_CUTTING", WarmupSeconds);
            info.AddValue("COMPOSITE_UPDATE_FEED_RATE", UseWarmup);
            info.AddValue("LEADIN_INIT", CustomCodeOne);
            info.AddValue("LEADIN_PROCESS", CustomCodeTwo);
            info.AddValue("LEADIN_FINISH", CustomCodeThree);
            info.AddValue("LEAD_OUT_INT", CustomCodeFour);
            info.AddValue("LEAD_OUT_PROCESS", CustomCodeFive);
            info.AddValue("LEAD_OUT_FINISH", CustomCodeSix);
            info.AddValue("PIERCING_INIT", CustomCodeSeven);
            info.AddValue("MID_CUT_INIT", CustomCodeEight);
            info.AddValue("MID_CUT_FINISH", CustomCodeNine);
            info.AddValue("CORNERING_LEADIN_PROCESS", CustomCodeTen);
            info.AddValue("CORNERING_LEADOUT_PROCESS", CustomCodeEleven);
            info.AddValue("STITCHING_INIT", CustomCodeTwelve);
            info.AddValue("STITCHING_PROCESS", CustomCodeThirteen);
            info.AddValue("STITCHING_FINISH", CustomCodeFourteen);
            info.AddValue("CONTOUR_CUTTING_INIT", CustomCodeFifteen);
            info.AddValue("CONTOUR_CUTTING_PROCESS", CustomCodeSixteen);

        }
        #endregion
    }
    #region ProfileCurves
    /// <summary>
    /// Base for a cuttable profile. It owns a duplicate of a Rhino curve and the cutting state
    /// around it. Subclasses supply copy, move, transform, side and direction handling, and
    /// drawing. Instances are created from a curve, by a subclass's private parameterless
    /// constructor, or by deserialization.
    /// </summary>
    [Serializable]
    internal abstract class ProfileCurve : ISerializable
    {
        #region Porperties
        // Properties
        internal Guid Id { get; set; }
        /// <summary>
        /// The instance's own duplicate of the input curve, set in the curve constructor and
        /// replaced with fresh duplicates in the copies made by subclasses.
        /// </summary>
        internal Curve Curve { get; set; }
        /// <summary>
        /// Travel flag. When false, Draw reverses a copy of the curve before drawing its start
        /// point and arrows.
        /// </summary>
        internal bool Direction { get; set; }
        internal CurveSide Side { get; set; }
        /// <summary>
        /// Captured from Curve.IsClosed at construction and then copied across clones and
        /// transforms. It is not recomputed from Curve afterwards.
        /// </summary>
        internal bool IsClosed { get; set; }
        /// <summary>
        /// Tab points kept as a separate array. It is an empty array, not null, after construction
        /// from a curve and after deserialization.
        /// </summary>
        internal Point3d[] Tabs { get; set; }
        /// <summary>
        /// The requested start on the curve. Point3d.Unset means none; Draw then keeps the curve's
        /// own seam.
        /// </summary>
        internal Point3d StartPoint { get; set; }

        /// <summary>
        /// Holds the tab array read during deserialization until RestoreTabs moves it into Tabs.
        /// </summary>
        protected Point3d[] savedTabs;
        #endregion

        #region Implement
        /// <summary>
        /// Copy with a new Id; the stored curve and tab array are not shared with the source.
        /// </summary>
        internal abstract ProfileCurve Clone();
        /// <summary>
        /// Returns a moved copy and leaves this instance unchanged.
        /// </summary>
        internal abstract ProfileCurve Translate2(Vector3d amount);
        /// <summary>
        /// Returns a transformed copy and leaves this instance unchanged.
        /// </summary>
        internal abstract ProfileCurve Transform2(Transform amount);
        /// <summary>
        /// Sets the offset side; the subclass decides how Direction changes with it.
        /// </summary>
        internal abstract void SetDirectionTo(CurveSide side);
        /// <summary>
        /// Recomputes Direction from the curve's orientation and the requested inside/outside side.
        /// </summary>
        internal abstract void UpdateDirection(ClosedCurveSide side, Vector3d originalDir);
        /// <summary>
        /// Draws the curve preview; post selects whether side arrows are drawn in the subclass.
        /// </summary>
        internal abstract void Draw(Rhino.Display.DisplayPipeline display, bool post, Vector3d vDir);

        /// <summary>
        /// The start point carried through a transform; an Unset start point stays Unset, as it
        /// would no longer compare equal to Unset once transformed.
        /// </summary>
        protected Point3d TransformedStartPoint(Transform transform) => StartPoint == Point3d.Unset ? Point3d.Unset : transform * StartPoint;
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves every property at its default, including a null Curve and null Tabs. A subclass
        /// that uses it must assign these before the instance is drawn or copied.
        /// </summary>
        protected ProfileCurve()
        {
        }
        /// <summary>
        /// Builds the default state for a new profile: a fresh Id, travel direction true, Left
        /// side, no tabs, and a start at the curve's own start point.
        /// </summary>
        protected ProfileCurve(Rhino.Geometry.Curve curve)
        {
            Id = Guid.NewGuid();
            // Duplicating means later edits to the caller's curve do not change this profile, and
            // Draw's edits to its own copy do not reach the caller.
            Curve = curve.DuplicateCurve();
            // Read from the duplicate, which has the same shape as the input curve.
            IsClosed = Curve.IsClosed;
            StartPoint = Curve.PointAtStart;
            Direction = true;
            Side = CurveSide.Left;
            Tabs = new Point3d[0];
        }
        #endregion

        #region Save/Load
        /// <summary>
        /// Reads the fields GetObjectData wrote, under the same keys. Tabs is not set here: the tab
        /// array goes into savedTabs, and Tabs is filled by RestoreTabs after the whole graph has
        /// been read.
        /// </summary>
        internal ProfileCurve(SerializationInfo info, StreamingContext context)
        {
            Id = DocumentResourceFiles.GetValueOrDefault<Guid>(info, "ID");
            Curve = DocumentResourceFiles.GetValueOrDefault<Curve>(info, "Curve");
            Direction = DocumentResourceFiles.GetValueOrDefault<bool>(info, "Direction");
            Side = (CurveSide)DocumentResourceFiles.GetValueOrDefault<int>(info, "Side");
            IsClosed = DocumentResourceFiles.GetValueOrDefault<bool>(info, "IsClosed");
            // The key is ExtraPoint, matching the write in GetObjectData; the value lands in
            // savedTabs, not Tabs.
            savedTabs = DocumentResourceFiles.GetValueOrDefault<Point3d[]>(info, "ExtraPoint");
            StartPoint = DocumentResourceFiles.GetValueOrDefault<Point3d>(info, "StartPoint");
        }
        /// <summary>
        /// Runs after the whole object graph is deserialized. If no tabs were saved, Tabs is set
        /// to an empty array, as the curve constructor does.
        /// </summary>
        [OnDeserialized]
        protected void RestoreTabs(StreamingContext context)
        {
            // A non-null savedTabs holds the array read by the constructor.
            if (savedTabs != null)
            {
                // Copied element by element into a new array, so Tabs does not share the array
                // object that came out of deserialization.
                Tabs = new Point3d[savedTabs.Length];
                for (int i = 0; i < savedTabs.Length; i++)
                {
                    Tabs[i] = savedTabs[i];
                }
                // Cleared so the holding array is dropped and a later call to this method sets
                // Tabs to an empty array.
                savedTabs = null;
            }
            else
            {
                Tabs = new Point3d[0];
            }
        }
        /// <summary>
        /// Virtual so a subclass can add its own values. An override must still call this base
        /// version, or the keys the base constructor reads will be missing.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ID", Id);
            info.AddValue("Curve", Curve);
            info.AddValue("Direction", Direction);
            info.AddValue("Side", (int)Side);
            info.AddValue("IsClosed", IsClosed);
            // Tabs is written under ExtraPoint and read back into savedTabs, so a round trip goes
            // ExtraPoint to savedTabs to Tabs.
            info.AddValue("ExtraPoint", Tabs);
            info.AddValue("StartPoint", StartPoint);
        }
        #endregion
    }

    /// <summary>
    /// Profile curve worked in the XY plane: direction is judged looking down the world Z axis, and
    /// side arrows are drawn about Z.
    /// </summary>
    [Serializable]
    internal class TwoAxisProfileCurve : ProfileCurve
    {
        #region Constructor
        /// <summary>
        /// Used by Clone, Translate2 and Transform2, which then set every property themselves.
        /// </summary>
        private TwoAxisProfileCurve() : base() { }

        internal TwoAxisProfileCurve(Rhino.Geometry.Curve curve) : base(curve)
        {
        }
        #endregion

        #region Save/Load
        internal TwoAxisProfileCurve(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }
        #endregion

        #region Implement
        /// <summary>
        /// Copies every property except Id, which is new, so the copy is a distinct profile. The
        /// curve is duplicated and the tab array is copied, so changing the copy's curve or tabs
        /// leaves the source alone.
        /// </summary>
        internal override ProfileCurve Clone()
        {
            var result = new TwoAxisProfileCurve();
            result.Id = Guid.NewGuid();
            result.Curve = Curve.DuplicateCurve();
            result.Direction = Direction;
            result.Side = Side;
            result.IsClosed = IsClosed;
            // LINQ ToArray makes a new array. Point3d is a struct, so the points themselves are
            // copied too.
            result.Tabs = Tabs.ToArray();
            result.StartPoint = StartPoint;
            return result;
        }
        /// <summary>
        /// Sets Direction to true when the curve's orientation seen from +Z matches the side and
        /// requested inside/outside combination. Example: Side Left, side Inside and a
        /// counterclockwise curve give true; the same curve with side Outside gives false. If the
        /// orientation comes back as anything other than Clockwise or CounterClockwise, every
        /// branch sets Direction to false.
        /// </summary>
        internal override void UpdateDirection(ClosedCurveSide side, Vector3d originalDir)
        {
            // Computed on the stored curve, not on the start point or Direction.
            var orientation = Curve.ClosedCurveOrientation(Vector3d.ZAxis);
            // Right side, or any other non-Left value, uses the mirrored rule: Inside is true for
            // clockwise and Outside is true for counterclockwise.
            if (Side == CurveSide.Left)
            {
                if (side == ClosedCurveSide.Inside)
                    Direction = orientation == CurveOrientation.CounterClockwise;
                else
                    Direction = orientation == CurveOrientation.Clockwise;
            }
            else
            {
                if (side == ClosedCurveSide.Inside)
                    Direction = orientation == CurveOrientation.Clockwise;
                else
                    Direction = orientation == CurveOrientation.CounterClockwise;
            }
        }
        /// <summary>
        /// Choosing the side the profile already has does nothing. Choosing a different side
        /// assigns it and toggles Direction once, so switching Left to Right and back restores the
        /// original Direction.
        /// </summary>
        internal override void SetDirectionTo(CurveSide side)
        {
            var tmp = Side;
            if (tmp == side)
            {
                return;
            }
            else
            {
                Side = side;
                // Toggled rather than recomputed: the new value depends only on the old one, not
                // on the curve's orientation.
                Direction = !Direction;
            }
        }
        /// <summary>
        /// Builds a moved copy with a new Id: the tabs, a duplicate of the curve and the start
        /// point are all offset by the same vector. Direction, Side and IsClosed are copied
        /// unchanged.
        /// </summary>
        internal override ProfileCurve Translate2(Vector3d amount)
        {
            // Copy first so that moving the tabs does not alter this instance's array.
            var tmpTabs = Tabs.ToArray();
            for (int i = 0; i < tmpTabs.Length; i++)
            {
                tmpTabs[i] = tmpTabs[i] + amount;
            }
            // Translate changes the curve in place, so it is applied to a duplicate.
            var tmpCurve = Curve.DuplicateCurve();
            tmpCurve.Translate(amount);

            var result = new TwoAxisProfileCurve();
            result.Id = Guid.NewGuid();
            result.Curve = tmpCurve;
            result.Direction = Direction;
            result.IsClosed = IsClosed;
            result.Side = Side;
            // Plain vector addition. Example: a start at (10,0,0) moved by (0,5,0) becomes
            // (10,5,0).
            result.StartPoint = StartPoint + amount;
            result.Tabs = tmpTabs;
            return result;
        }
        /// <summary>
        /// Like Translate2 but applies a full Transform to the tabs, a duplicate of the curve and
        /// the start point, returning a new profile with a new Id. Side and Direction are copied as
        /// they are, even for a transform that mirrors the curve.
        /// </summary>
        internal override ProfileCurve Transform2(Transform amount)
        {
            var tmpTabs = Tabs.ToArray();
            for (int i = 0; i < tmpTabs.Length; i++)
            {
                tmpTabs[i] = amount * tmpTabs[i];
            }
            var tmpCurve = Curve.DuplicateCurve();
            tmpCurve.Transform(amount);
            // Goes through the base helper so that a missing start point stays marked as missing.
            var tmpPoint = TransformedStartPoint(amount);
            var result = new TwoAxisProfileCurve();
            result.Id = Guid.NewGuid();
            result.Curve = tmpCurve;
            result.Direction = Direction;
            result.IsClosed = IsClosed;
            result.Side = Side;
            result.StartPoint = tmpPoint;
            result.Tabs = tmpTabs;
            return result;
        }
        /// <summary>
        /// Works on a duplicate of the curve so that moving the seam and reversing do not change
        /// the stored profile. The steps run in order: the preview is drawn, then the seam is moved
        /// to the start point, then the duplicate is reversed if needed, and then the markers and
        /// arrows are drawn from the adjusted copy. Without the seam and reversal steps, the start
        /// marker and arrows would show the curve's original start and direction.
        /// </summary>
        internal override void Draw(Rhino.Display.DisplayPipeline display, bool post, Vector3d vDir)
        {
            var tmpCurve = Curve.DuplicateCurve();
            // Drawn before the seam change and reversal; neither changes the curve's shape, so the
            // preview looks the same either way.
            PipelineDrawingExtensions.DrawCurvePreview(display, tmpCurve);
            if (IsClosed == true)
            {
                // Moves the seam of the closed copy to the curve parameter nearest the stored
                // start point, so PointAtStart becomes that point.
                if (StartPoint != Point3d.Unset)
                {
                    double t;
                    tmpCurve.ClosestPoint(StartPoint, out t);
                    tmpCurve.ChangeClosedCurveSeam(t);
                }
            }
            // Reversing after the seam move keeps the start at the same point on a closed curve
            // while flipping travel.
            if (Direction == false)
                tmpCurve.Reverse();

            // A closed curve's start and end coincide, so only the green start is drawn; an open
            // curve also gets a red end point.
            if (IsClosed == true)
            {
                display.DrawPoint(tmpCurve.PointAtStart, System.Drawing.Color.Green);
            }
            else
            {
                display.DrawPoint(tmpCurve.PointAtStart, System.Drawing.Color.Green);
                display.DrawPoint(tmpCurve.PointAtEnd, System.Drawing.Color.Red);
            }
            // Tabs are drawn at their stored positions in blue, independent of seam and direction.
            foreach (Point3d ex in Tabs)
            {
                display.DrawPoint(ex, System.Drawing.Color.Blue);
            }

            double[] divs;
            // Chooses the direction-arrow spacing. Above 25 units, the curve is divided every 5
            // units with ends excluded: a 30-unit curve gives arrows at 5, 10, 15, 20 and 25.
            // Otherwise it is split into 5 equal parts with ends excluded, which gives 4 arrows.
            if (tmpCurve.GetLength() > 25.0)
            {
                // The arrow count grows with length here, so long curves get many arrows.
                divs = tmpCurve.DivideByLength(5, false);
            }
            else
            {
                // Always 5 segments, which gives 4 interior points on a short curve.
                divs = tmpCurve.DivideByCount(5, false);
            }
            foreach (double t in divs)
            {
                PipelineDrawingExtensions.DrawCurveDirectionArrow(display, tmpCurve.PointAt(t), tmpCurve.TangentAt(t));
            }


            // Side arrows are drawn only when post is false: one at the start, one at the middle
            // of the domain and, for an open curve, one at the end. All use Side and the Z axis.
            if (post == false)
            {
                PipelineDrawingExtensions.DrawCurveSideArrow(display, tmpCurve.PointAtStart, tmpCurve.TangentAtStart, Side, Vector3d.ZAxis);
                // The midpoint of the parameter domain, not of arc length. Example: a domain of
                // [2, 10] gives t2 = 2 + 8/2 = 6.
                var t2 = tmpCurve.Domain[0] + (tmpCurve.Domain[1] - tmpCurve.Domain[0]) / 2.0;
                PipelineDrawingExtensions.DrawCurveSideArrow(display, tmpCurve.PointAt(t2), tmpCurve.TangentAt(t2), Side, Vector3d.ZAxis);
                if (IsClosed == false)
                {
                    PipelineDrawingExtensions.DrawCurveSideArrow(display, tmpCurve.PointAtEnd, tmpCurve.TangentAtEnd, Side, Vector3d.ZAxis);
                }
            }
        }
        #endregion
    }
    #endregion
}
