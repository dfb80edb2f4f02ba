internal partial class SettingsForm
{
    private partial class MachineParametersPage : ScrollableSection
    {
        /// <summary>
        /// Fields are declared here; they are created and bound elsewhere in this partial class.
        /// </summary>
        private Eto.Forms.TextBox firstNameBox;
        private Eto.Forms.TextBox secondNameBox;
        private Eto.Forms.TextBox spindleOffBox;
        private Eto.Forms.TextBox fourthNameBox;
        private Eto.Forms.NumericMaskedTextBox<int> firstCountBox;
        private Eto.Forms.CheckBox firstEnableCheck;

        /// <summary>
        /// Orientation and feed-rate formatting each pair a decimal-places count with a
        /// trailing-zeroes flag.
        /// </summary>
        private Eto.Forms.TextBox orientSpindleCodeBox;
        private Eto.Forms.TextBox orientSpindleBlockBox;
        private Eto.Forms.NumericMaskedTextBox<int> orientSpindleDecimalPlacesBox;
        private Eto.Forms.CheckBox orientSpindleTrailingZeroesCheck;
        private Eto.Forms.TextBox feedRateBlockBox;
        private Eto.Forms.NumericMaskedTextBox<int> feedRateDecimalPlacesBox;
        private Eto.Forms.CheckBox feedRateTrailingZeroesCheck;

        private Eto.Forms.CheckBox fourthEnableCheck;
        private Eto.Forms.TextBox fifthLabelBox;
        private Eto.Forms.TextBox fifthDetailBox;
        private Eto.Forms.NumericMaskedTextBox<int> fifthCountBox;
        private Eto.Forms.CheckBox fifthEnableCheck;
    }
}
