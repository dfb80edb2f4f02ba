// Resource holders the code names and the first commit does not hold. Their text is hidden like
// StringTable's: each member returns its own name, so keys stay distinct and the code runs.

internal static class Strings
{
    /// <summary>
    /// nameof is fixed when the code is compiled, so Comma returns "Comma" and DefaultMachine
    /// returns "DefaultMachine"; renaming a member changes the string it gives.
    /// </summary>
    internal static string Comma => nameof(Comma);
    internal static string DefaultMachine => nameof(DefaultMachine);
    /// <summary>
    /// Each getter hands back the same literal on every call, so two reads of one key are equal and
    /// also reference-equal, since literals are interned.
    /// </summary>
    internal static string UserSettingsDialogCannedCyclesSectionLabel => nameof(UserSettingsDialogCannedCyclesSectionLabel);
    internal static string UserSettingsDialogCommandSequenceGroupBoxLabel => nameof(UserSettingsDialogCommandSequenceGroupBoxLabel);
    internal static string UserSettingsDialogCycleDepthBlockTextBoxLabel => nameof(UserSettingsDialogCycleDepthBlockTextBoxLabel);
    internal static string UserSettingsDialogCycleDwellBlockTextBoxLabel => nameof(UserSettingsDialogCycleDwellBlockTextBoxLabel);
    internal static string UserSettingsDialogCycleDwellCoordinatePlacesNumericUpDownLabel => nameof(UserSettingsDialogCycleDwellCoordinatePlacesNumericUpDownLabel);
    internal static string UserSettingsDialogCycleDwellTrailingZeroesCheckBoxLabel => nameof(UserSettingsDialogCycleDwellTrailingZeroesCheckBoxLabel);
    internal static string UserSettingsDialogCycleReferencePlaneBlockTextBoxLabel => nameof(UserSettingsDialogCycleReferencePlaneBlockTextBoxLabel);
    internal static string UserSettingsDialogCycleSpindleOrientationBlockLabel => nameof(UserSettingsDialogCycleSpindleOrientationBlockLabel);
    internal static string UserSettingsDialogCycleStopBlockTextBoxLabel => nameof(UserSettingsDialogCycleStopBlockTextBoxLabel);
    internal static string UserSettingsDialogCycleStopCodeTextBoxLabel => nameof(UserSettingsDialogCycleStopCodeTextBoxLabel);
    internal static string UserSettingsDialogDrillCycleBlockTextAreaLabel => nameof(UserSettingsDialogDrillCycleBlockTextAreaLabel);
    internal static string UserSettingsDialogDrillCycleCodeTextBoxLabel => nameof(UserSettingsDialogDrillCycleCodeTextBoxLabel);
    internal static string UserSettingsDialogLastCycleLocationBlockTextAreaLabel => nameof(UserSettingsDialogLastCycleLocationBlockTextAreaLabel);
    internal static string UserSettingsDialogMinimumPeckBlockTextBoxLabel => nameof(UserSettingsDialogMinimumPeckBlockTextBoxLabel);
    /// <summary>
    /// Returns "UserSettingsDialogNCBlockTextBoxTip", spelled and cased exactly as the member.
    /// </summary>
    internal static string UserSettingsDialogNCBlockTextBoxTip => nameof(UserSettingsDialogNCBlockTextBoxTip);
    internal static string UserSettingsDialogNextCycleLocationBlockTextAreaLabel => nameof(UserSettingsDialogNextCycleLocationBlockTextAreaLabel);
    internal static string UserSettingsDialogPeckApproachDistanceBlockTextBoxLabel => nameof(UserSettingsDialogPeckApproachDistanceBlockTextBoxLabel);
    internal static string UserSettingsDialogPeckBlockTextBoxLabel => nameof(UserSettingsDialogPeckBlockTextBoxLabel);
    internal static string UserSettingsDialogPeckDrillCycleBlockTextAreaLabel => nameof(UserSettingsDialogPeckDrillCycleBlockTextAreaLabel);
    internal static string UserSettingsDialogPeckDrillCycleCodeTextBoxLabel => nameof(UserSettingsDialogPeckDrillCycleCodeTextBoxLabel);
    internal static string UserSettingsDialogPeckExitCountBlockTextBoxLabel => nameof(UserSettingsDialogPeckExitCountBlockTextBoxLabel);
    internal static string UserSettingsDialogPeckReductionFactorBlockTextBoxLabel => nameof(UserSettingsDialogPeckReductionFactorBlockTextBoxLabel);
    internal static string UserSettingsDialogPeckRetractDistanceBlockTextBoxLabel => nameof(UserSettingsDialogPeckRetractDistanceBlockTextBoxLabel);
    internal static string UserSettingsDialogReamCycleBlockTextAreaLabel => nameof(UserSettingsDialogReamCycleBlockTextAreaLabel);
    internal static string UserSettingsDialogReamCycleCodeTextBoxLabel => nameof(UserSettingsDialogReamCycleCodeTextBoxLabel);
    internal static string UserSettingsDialogReferencePlaneRetractCodeTextBoxLabel => nameof(UserSettingsDialogReferencePlaneRetractCodeTextBoxLabel);
    internal static string UserSettingsDialogRigidTapCycleBlockTextAreaLabel => nameof(UserSettingsDialogRigidTapCycleBlockTextAreaLabel);
    internal static string UserSettingsDialogStartingPlaneRetractCodeTextBoxLabel => nameof(UserSettingsDialogStartingPlaneRetractCodeTextBoxLabel);
    internal static string UserSettingsDialogTapCycleBlockTextAreaLabel => nameof(UserSettingsDialogTapCycleBlockTextAreaLabel);
    /// <summary>
    /// As with the other members, the returned text is the full member name, prefix included.
    /// </summary>
    internal static string UserSettingsDialogTapCycleCodeTextBoxLabel => nameof(UserSettingsDialogTapCycleCodeTextBoxLabel);
}

/// <summary>
/// Localised UI text by key; Get returns the key.
/// </summary>
internal static class RG
{
    /// <summary>
    /// Gives the key back unchanged: Get("UI_NAME") equals RG.UI_NAME, and a null key comes back as
    /// null.
    /// </summary>
    internal static string Get(string key) => key;

    /// <summary>
    /// Each property yields its own name, so reading RG.UI_NAME and calling Get(nameof(RG.UI_NAME))
    /// give the same string.
    /// </summary>
    internal static string UI_ALIGN_TOOL_AXES_TOOLTIP => nameof(UI_ALIGN_TOOL_AXES_TOOLTIP);
    internal static string UI_COPY_TOOL_AXES_TOOLTIP => nameof(UI_COPY_TOOL_AXES_TOOLTIP);
    internal static string UI_CURVE_SAMPLING_RATIO => nameof(UI_CURVE_SAMPLING_RATIO);
    internal static string UI_MOVE_TOOL_AXES_TOOLTIP => nameof(UI_MOVE_TOOL_AXES_TOOLTIP);
    internal static string UI_NAME => nameof(UI_NAME);
    internal static string UI_OFFSET_REGION_ANGLE_TOLERANCE => nameof(UI_OFFSET_REGION_ANGLE_TOLERANCE);
    internal static string UI_OFFSET_REGION_ANGLE_TOLERANCE_TOOLTIP => nameof(UI_OFFSET_REGION_ANGLE_TOLERANCE_TOOLTIP);
    internal static string UI_PLANAR_CUT_TOLERANCE => nameof(UI_PLANAR_CUT_TOLERANCE);
    internal static string UI_PLANAR_CUT_TOLERANCE_TOOLTIP => nameof(UI_PLANAR_CUT_TOLERANCE_TOOLTIP);
    internal static string UI_REVERSE_ALL_CURVES_TOOLTIP => nameof(UI_REVERSE_ALL_CURVES_TOOLTIP);
    internal static string UI_REVERSE_CURVES_TOOLTIP => nameof(UI_REVERSE_CURVES_TOOLTIP);
    internal static string UI_ROTATE_TOOL_AXES_TOOLTIP => nameof(UI_ROTATE_TOOL_AXES_TOOLTIP);
    internal static string UI_SET_CURVE_START_POINT_TOOLTIP => nameof(UI_SET_CURVE_START_POINT_TOOLTIP);
    internal static string UI_SET_TABS_TOOLTIP => nameof(UI_SET_TABS_TOOLTIP);
    internal static string UI_SET_TOOL_AXES_ORIENTATION_TOOLTIP => nameof(UI_SET_TOOL_AXES_ORIENTATION_TOOLTIP);
    internal static string UI_SIMULATION_SETTINGS => nameof(UI_SIMULATION_SETTINGS);
    internal static string UI_TOGGLE_ALL_CURVES_TOOLTIP => nameof(UI_TOGGLE_ALL_CURVES_TOOLTIP);
    internal static string UI_TOGGLE_CURVE_SIDE_TOOLTIP => nameof(UI_TOGGLE_CURVE_SIDE_TOOLTIP);
    /// <summary>
    /// Returns "UI_TOOL_OFFSET_DRIVE_CENTER", upper case and underscores kept.
    /// </summary>
    internal static string UI_TOOL_OFFSET_DRIVE_CENTER => nameof(UI_TOOL_OFFSET_DRIVE_CENTER);
}

/// <summary>
/// Every member returns its own name, e.g. ContextMenuCopy gives "ContextMenuCopy".
/// </summary>
internal static class RhinoTrimPanelLanguage
{
    internal static string ContextMenuCopy => nameof(ContextMenuCopy);
    internal static string ContextMenuDelete => nameof(ContextMenuDelete);
    internal static string ContextMenuDuplicate => nameof(ContextMenuDuplicate);
    internal static string ContextMenuEdit => nameof(ContextMenuEdit);
    internal static string DeleteButtonToolTip => nameof(DeleteButtonToolTip);
    internal static string NewRFrameButtonAdd => nameof(NewRFrameButtonAdd);
    internal static string NewTestRFrameButton => nameof(NewTestRFrameButton);
    internal static string NewToolButtonAdd => nameof(NewToolButtonAdd);
    /// <summary>
    /// The Record menu keys return names that differ from ContextMenuDelete and the others, so the
    /// two menus never share a string.
    /// </summary>
    internal static string RecordContextMenuDelete => nameof(RecordContextMenuDelete);
    internal static string RecordContextMenuDuplicate => nameof(RecordContextMenuDuplicate);
    internal static string RecordContextMenuEdit => nameof(RecordContextMenuEdit);
    internal static string RecordContextMenuExport => nameof(RecordContextMenuExport);
    internal static string ToolToolTipBackup => nameof(ToolToolTipBackup);
}

/// <summary>
/// These are properties, not const fields, so they can't be used where C# needs a constant
/// expression, such as attribute arguments or case labels.
/// </summary>
internal static class Constants
{
    internal static string CalculatingPleaseWait => nameof(CalculatingPleaseWait);
    internal static string Error => nameof(Error);
    internal static string Exception => nameof(Exception);
    /// <summary>
    /// Returns "SpecifyTransformAngleReferencePlane", which differs from the next key only in the
    /// middle of the name.
    /// </summary>
    internal static string SpecifyTransformAngleReferencePlane => nameof(SpecifyTransformAngleReferencePlane);
    internal static string SpecifyTransformReferencePlane => nameof(SpecifyTransformReferencePlane);
    internal static string SpecifyXSpacingPrompt => nameof(SpecifyXSpacingPrompt);
    internal static string SpecifyYSpacingPrompt => nameof(SpecifyYSpacingPrompt);
    internal static string StopCalculation => nameof(StopCalculation);
}

/// <summary>
/// TOOLS gives "TOOLS" and TOOLS_TOOLTIP gives "TOOLS_TOOLTIP".
/// </summary>
internal static class Names
{
    internal static string TOOLS => nameof(TOOLS);
    internal static string TOOLS_TOOLTIP => nameof(TOOLS_TOOLTIP);
}

/// <summary>
/// Each member returns its name in the same case, e.g. padlock gives "padlock".
/// </summary>
internal static class Images
{
    internal static string calculate_format => nameof(calculate_format);
    internal static string exit => nameof(exit);
    internal static string padlock => nameof(padlock);
    internal static string save => nameof(save);
}

/// <summary>
/// Icon_Reset gives "Icon_Reset".
/// </summary>
internal static class ResourceFinder
{
    internal static string Icon_Reset => nameof(Icon_Reset);
}

/// <summary>
/// File types the dialogs filter on. A tool component is written as a .json file (see
/// ToolpathPropertiesDialog.SaveComponentToFile), so that is the extension its filter shows.
/// </summary>
internal sealed class RFileTypes
{
    /// <summary>
    /// Created once, when the class is first initialised, and shared by every reader.
    /// </summary>
    internal static readonly RFileTypes ToolComponent = new RFileTypes(".json");

    /// <summary>
    /// Readonly and set only by the constructor, so an instance's extension never changes.
    /// </summary>
    private readonly string extension;

    /// <summary>
    /// Private, so instances can be made only inside this class; ToolComponent is the only one
    /// created here.
    /// </summary>
    private RFileTypes(string extension)
    {
        this.extension = extension;
    }

    /// <summary>
    /// Returns the stored text as is, leading dot included: ToolComponent.AsFile() gives ".json".
    /// </summary>
    internal string AsFile() => extension;
}

namespace RhinoTrim.Resources
{
    /// <summary>
    /// Each member returns exactly its own name, case kept: F3 gives "F3" and f3XI gives "f3XI".
    /// </summary>
    internal static class StringResources
    {
        internal static string BJ => nameof(BJ);
        internal static string F0Ae => nameof(F0Ae);
        internal static string F1Ad => nameof(F1Ad);
        internal static string F2B => nameof(F2B);
        internal static string F3 => nameof(F3);
        internal static string G3a => nameof(G3a);
        internal static string G3a2 => nameof(G3a2);
        internal static string G3a2p1 => nameof(G3a2p1);
        internal static string G3a2p2 => nameof(G3a2p2);
        internal static string G3b => nameof(G3b);
        internal static string G3c => nameof(G3c);
        internal static string G3d => nameof(G3d);
        internal static string G4B => nameof(G4B);
        internal static string G4c => nameof(G4c);
        internal static string G4d => nameof(G4d);
        internal static string G5a => nameof(G5a);
        internal static string G5b => nameof(G5b);
        internal static string G5c => nameof(G5c);
        internal static string G5d => nameof(G5d);
        internal static string G5e => nameof(G5e);
        internal static string G5f => nameof(G5f);
        internal static string G6 => nameof(G6);
        internal static string G6b => nameof(G6b);
        internal static string G6c => nameof(G6c);
        internal static string G6d => nameof(G6d);
        internal static string G7e => nameof(G7e);
        internal static string G7f => nameof(G7f);
        internal static string G7g => nameof(G7g);
        internal static string G8a => nameof(G8a);
        internal static string G8b => nameof(G8b);
        internal static string G8c => nameof(G8c);
        internal static string G8d => nameof(G8d);
        internal static string G8e => nameof(G8e);
        /// <summary>
        /// Gives "MachineFileExtension", the member name, with no leading dot.
        /// </summary>
        internal static string MachineFileExtension => nameof(MachineFileExtension);
        internal static string MachineFileExtensionOld => nameof(MachineFileExtensionOld);
        internal static string RmMagentaIcon => nameof(RmMagentaIcon);
        internal static string RmRedIcon => nameof(RmRedIcon);
        internal static string f3XI => nameof(f3XI);
        internal static string pnRzMachineOpen => nameof(pnRzMachineOpen);
    }

    /// <summary>
    /// Returns property names as written, e.g. Diameter gives "Diameter" and UnderShankLength gives
    /// "UnderShankLength".
    /// </summary>
    internal static class PropName
    {
        internal static string Diameter => nameof(Diameter);
        internal static string EdgeThickness => nameof(EdgeThickness);
        internal static string Length => nameof(Length);
        internal static string TaperAngle => nameof(TaperAngle);
        internal static string UnderShankDiameter => nameof(UnderShankDiameter);
        internal static string UnderShankLength => nameof(UnderShankLength);
    }
}

namespace RhinoTrim.References
{
    /// <summary>
    /// No member has an explicit value, so they count from 0 in declaration order:
    /// ToolDialog_FileFilter is 0 and ToolpathDialog_UseButton, the 26th, is 25; inserting a member
    /// shifts every value after it.
    /// </summary>
    internal enum StringId
    {
        ToolDialog_FileFilter,
        ToolDialog_FileLoadError,
        ToolDialog_GenerateButton1,
        ToolDialog_Geometry,
        ToolDialog_Geometry_Length,
        ToolDialog_Geometry_LowerDiameter,
        ToolDialog_Geometry_UpperDiameter,
        ToolDialog_LoadFileButton,
        ToolDialog_LoadFileWindowTitle,
        ToolDialog_Meshing,
        ToolDialog_RevolveButton,
        ToolDialog_SaveFileButton,
        ToolDialog_SetCurvePointsButton,
        ToolDialog_ToolIDInvalid,
        ToolDialog_UpdateButton,
        ToolpathDialog_CancelButton,
        ToolpathDialog_DeleteButton,
        ToolpathDialog_New2AxisDrillingToolpathButton,
        ToolpathDialog_New2AxisToolpathButton,
        ToolpathDialog_New3AxisDrillingToolpathButton,
        ToolpathDialog_New3AxisToolpathButton,
        ToolpathDialog_New5AxisDrillingToolpathButton,
        ToolpathDialog_New5AxisToolpathButton,
        ToolpathDialog_NewDiscToolpathButton,
        ToolpathDialog_Title,
        ToolpathDialog_UseButton
    }

    internal static class Localization
    {
        /// <summary>
        /// Enum.ToString gives the member name, e.g. StringId.ToolpathDialog_Title returns
        /// "ToolpathDialog_Title"; a value with no member, such as (StringId)99, returns "99".
        /// </summary>
        internal static string GetString(StringId id) => id.ToString();
    }
}
