/*
 * Declares the Eto.Forms controls held by the arc section of SettingsForm, a nested
 * ScrollableSection; none of the fields has an initializer, so each stays null until something
 * assigns it.
 */
using Eto.Forms;

partial class SettingsForm : Form
{
    private partial class ArcSettingsPanel : ScrollableSection
    {
        /// <summary>
        /// Typed as double so it can hold a fractional value, while the two decimal-places boxes
        /// use int.
        /// </summary>
        NumericMaskedTextBox<double> ArcMinAngleBox;
        TextArea   ArcMotionArea;
        TextBox    ArcMotionCodeBlockBox;
        Eto.Forms.CheckBox ArcCodeModalCheck;
        TextBox    ArcCodeCWBox;
        TextBox    ArcCodeCCWBox;
        TextBox    ArcXYPlaneCodeBox;
        TextBox    ArcZXPlaneCodeBox;
        TextBox    ArcYZPlaneCodeBox;
        Eto.Forms.CheckBox ArcPlaneModalCheck;
        TextBox    ArcPlaneBlockBox;
        /// <summary>
        /// ArcCenterFormatList and ArcRadiusNegativeOrientationList are separate RadioButtonList instances, so each keeps its own
        /// single selection.
        /// </summary>
        RadioButtonList ArcCenterFormatList;
        Eto.Forms.CheckBox ArcCenterModalCheck;

        /// <summary>
        /// Typed as int, so only whole counts are held; the radius decimal-places box below uses
        /// the same type.
        /// </summary>
        NumericMaskedTextBox<int> ArcCenterDecimalPlacesBox;
        Eto.Forms.CheckBox ArcCenterTrailingZeroesCheck;

        TextBox IBlockBox;
        TextBox JBlockBox;
        TextBox KBlockBox;

        NumericMaskedTextBox<int> ArcRadiusDecimalPlacesBox;
        Eto.Forms.CheckBox ArcRadiusTrailingZeroesCheck;

        Eto.Forms.CheckBox ArcRadiusSignedCheck;
        RadioButtonList ArcRadiusNegativeOrientationList;
        Eto.Forms.CheckBox ArcRadiusModalCheck;
        TextBox RBlockBox;
    }
}
