using Eto.Forms;

partial class SettingsForm : Form
{
    private partial class ArcSettingsPanel : ScrollableSection
    {
        /// <summary>
        /// Fields only; Eto creates nothing here, so each control stays null until the panel's
        /// layout code assigns it. The generic argument fixes the parsed type: double here, int for
        /// the two integer boxes.
        /// </summary>
        NumericMaskedTextBox<double> DoubleValueBox;
        TextArea   NotesArea;
        TextBox    LabelBox;
        Eto.Forms.CheckBox EnabledCheck;
        TextBox    FirstTextBox;
        TextBox    SecondTextBox;
        TextBox    ThirdTextBox;
        TextBox    FourthTextBox;
        TextBox    FifthTextBox;
        Eto.Forms.CheckBox FlagCheck;
        TextBox    SixthTextBox;
        /// <summary>
        /// ChoiceList and ModeList are separate RadioButtonList instances, so each keeps its own
        /// single selection.
        /// </summary>
        RadioButtonList ChoiceList;
        Eto.Forms.CheckBox OptionCheck;

        NumericMaskedTextBox<int> IntValueBox;
        Eto.Forms.CheckBox ActiveCheck;

        TextBox SeventhTextBox;
        TextBox EighthTextBox;
        TextBox NinthTextBox;

        NumericMaskedTextBox<int> CountValueBox;
        Eto.Forms.CheckBox VisibleCheck;

        Eto.Forms.CheckBox LockedCheck;
        RadioButtonList ModeList;
        Eto.Forms.CheckBox ReadOnlyCheck;
        TextBox TailTextBox;
    }
}
