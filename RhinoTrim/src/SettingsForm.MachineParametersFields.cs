internal partial class SettingsForm
{
    private partial class MachineParametersPage : ScrollableSection
    {
        /// <summary>
        /// Text fields for the spindle clockwise, counter-clockwise, off and on codes.
        /// </summary>
        private Eto.Forms.TextBox spindleCodeCWBox;
        private Eto.Forms.TextBox spindleCodeCCWBox;
        private Eto.Forms.TextBox spindleOffBox;
        private Eto.Forms.TextBox spindleOnBox;
        /// <summary>
        /// Integer-only input for the number of decimal places in spindle values, paired with the
        /// trailing-zeroes checkbox below.
        /// </summary>
        private Eto.Forms.NumericMaskedTextBox<int> spindleDecimalPlacesBox;
        private Eto.Forms.CheckBox spindleTrailingZeroesCheck;

        /// <summary>
        /// Orient-spindle and feed-rate groups repeat the same pattern: a code or block text field,
        /// an integer decimal-places box and a trailing-zeroes checkbox.
        /// </summary>
        private Eto.Forms.TextBox orientSpindleCodeBox;
        private Eto.Forms.TextBox orientSpindleBlockBox;
        private Eto.Forms.NumericMaskedTextBox<int> orientSpindleDecimalPlacesBox;
        private Eto.Forms.CheckBox orientSpindleTrailingZeroesCheck;
        private Eto.Forms.TextBox feedRateBlockBox;
        private Eto.Forms.NumericMaskedTextBox<int> feedRateDecimalPlacesBox;
        private Eto.Forms.CheckBox feedRateTrailingZeroesCheck;

        /// <summary>
        /// Feed-rate modal flag, followed by the dwell group with the same code, block,
        /// decimal-places and trailing-zeroes pattern.
        /// </summary>
        private Eto.Forms.CheckBox feedRateModalCheck;
        private Eto.Forms.TextBox machineDwellCodeBox;
        private Eto.Forms.TextBox machineDwellBlockBox;
        private Eto.Forms.NumericMaskedTextBox<int> machineDwellDecimalPlacesBox;
        private Eto.Forms.CheckBox machineDwellTrailingZeroesCheck;
    }
}
