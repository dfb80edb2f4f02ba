/*
 * Builds the machine parameters page of the settings dialog and declares the controls of the
 * details page. The constructor creates each input through WidgetFactory and binds it by lambda to
 * one PostSettingsForm property through the data context. It then lays the inputs out in titled
 * group boxes inside one padded TableLayout. No values are copied into the widgets here: they show
 * and save data only when the page's data context is a PostSettingsForm. DetailsPage keeps its
 * controls as fields: text boxes, check boxes, text areas and integer inputs for motion codes,
 * axis blocks, modal flags and coordinate formatting.
 */
#nullable enable

using Eto.Drawing;
using Eto.Forms;

internal partial class SettingsForm : Form
{
  private partial class MachineParametersPage : ScrollableSection
  {
    /// <summary>
    /// Passes the page title from the string table and null to the ScrollableSection base. Every
    /// widget is created before Content is assigned, because the layout object refers to each of
    /// them.
    /// </summary>
    internal MachineParametersPage(PostSettingsForm settings) : base(StringTable.gyy(65474), null){
      spindleCodeCWBox = WidgetFactory.CreateTextBox();
      // BindDataContext binds against the data context rather than a fixed object, so the box
      // reads and writes SpindleCodeCW on whichever PostSettingsForm is current. Every binding
      // below follows the same pattern, and this works only while that context has the
      // PostSettingsForm type.
      spindleCodeCWBox.TextBinding.BindDataContext((PostSettingsForm m) => m.SpindleCodeCW);

      spindleCodeCCWBox = WidgetFactory.CreateTextBox();
      spindleCodeCCWBox.TextBinding.BindDataContext((PostSettingsForm m) => m.SpindleCodeCCW);

      spindleOffBox = WidgetFactory.CreateTextBox();
      spindleOffBox.TextBinding.BindDataContext((PostSettingsForm m) => m.SpindleOff);

      // This box, orientSpindleBlockBox, feedRateBlockBox and machineDwellBlockBox use the wide
      // text box variant. Each of these four is placed in its own group below, under a label that
      // carries a help tooltip.
      spindleOnBox = WidgetFactory.CreateWideTextBox();
      spindleOnBox.TextBinding.BindDataContext((PostSettingsForm m) => m.SpindleOn);

      spindleDecimalPlacesBox = WidgetFactory.CreateIntegerInput(false, false);
      // Integer inputs are bound through ValueBinding rather than TextBinding, so the int property
      // is written directly and not as text.
      spindleDecimalPlacesBox.ValueBinding.BindDataContext((PostSettingsForm m) => m.SpindleDecimalPlaces);

      spindleTrailingZeroesCheck = WidgetFactory.CreateCheckBox();
      // Checked is a bool?, so the bool property is cast to bool? to give the binding matching
      // types.
      spindleTrailingZeroesCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => (bool?)m.SpindleTrailingZeroes);

      orientSpindleCodeBox = WidgetFactory.CreateTextBox();
      orientSpindleCodeBox.TextBinding.BindDataContext((PostSettingsForm m) => m.OrientSpindleCode);

      orientSpindleBlockBox = WidgetFactory.CreateWideTextBox();
      orientSpindleBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.OrientSpindleBlock);

      orientSpindleDecimalPlacesBox = WidgetFactory.CreateIntegerInput(false, false);
      orientSpindleDecimalPlacesBox.ValueBinding.BindDataContext((PostSettingsForm m) => m.SpindleOrientationDecimalPlaces);

      // This check box drives SpindleOrientationTrailingZeroes, in the same way spindleTrailingZeroesCheck
      // drives SpindleTrailingZeroes.
      orientSpindleTrailingZeroesCheck = WidgetFactory.CreateCheckBox();
      orientSpindleTrailingZeroesCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => (bool?)m.SpindleOrientationTrailingZeroes);

      feedRateBlockBox = WidgetFactory.CreateWideTextBox();
      feedRateBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.FeedRateBlock);

      feedRateDecimalPlacesBox = WidgetFactory.CreateIntegerInput(false, false);
      feedRateDecimalPlacesBox.ValueBinding.BindDataContext((PostSettingsForm m) => m.FeedRateDecimalPlaces);

      feedRateTrailingZeroesCheck = WidgetFactory.CreateCheckBox();
      feedRateTrailingZeroesCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => (bool?)m.FeedRateTrailingZeroes);

      // Unlike the other three groups, feed rate has a modal flag next to its decimal places and
      // trailing zeroes settings.
      feedRateModalCheck = WidgetFactory.CreateCheckBox();
      feedRateModalCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => (bool?)m.IsFeedRateModal);

      machineDwellCodeBox = WidgetFactory.CreateTextBox();
      machineDwellCodeBox.TextBinding.BindDataContext((PostSettingsForm m) => m.MachineDwellCode);

      machineDwellBlockBox = WidgetFactory.CreateWideTextBox();
      machineDwellBlockBox.TextBinding.BindDataContext((PostSettingsForm m) => m.MachineDwellBlock);

      machineDwellDecimalPlacesBox = WidgetFactory.CreateIntegerInput(false, false);
      machineDwellDecimalPlacesBox.ValueBinding.BindDataContext((PostSettingsForm m) => m.MachineDwellDecimalPlaces);

      machineDwellTrailingZeroesCheck = WidgetFactory.CreateCheckBox();
      machineDwellTrailingZeroesCheck.BindDataContext(c => c.Checked, (PostSettingsForm m) => (bool?)m.MachineDwellTrailingZeroes);

      // Groups wrapped in TableLayout.AutoSized keep their natural size, while the unwrapped
      // groups that hold a label and a wide box take the full row width. The final null adds an
      // empty last row; Eto scales the last row by default, so spare height goes there and the
      // groups stay packed at the top.
      Content = new TableLayout
      {
        Padding = 10,
        Spacing = new Size(5, 5),
        Rows = {
                  TableLayout.AutoSized(new GroupBox
                  {
                    Text = StringTable.gyy(65516),
                    Padding = 5,
                    Content = new TableLayout
                    {
                      Spacing = new Size(5, 5),
                      Rows = {
                        new TableRow(StringTable.gyy(65508), spindleCodeCWBox),
                        new TableRow(StringTable.gyy(65526), spindleCodeCCWBox),
                        new TableRow(StringTable.gyy(65409), spindleOffBox),
                        new TableRow(StringTable.gyy(65452), spindleDecimalPlacesBox),
                        new TableRow(StringTable.gyy(65466), spindleTrailingZeroesCheck),
                        new TableRow(StringTable.gyy(64605), orientSpindleCodeBox),
                        new TableRow(StringTable.gyy(64619), orientSpindleDecimalPlacesBox),
                        new TableRow(StringTable.gyy(64520), orientSpindleTrailingZeroesCheck)
                      }
                    }
                  }),
                  new GroupBox
                  {
                    Text = StringTable.gyy(64554),
                    Padding = 5,
                    Content = new TableLayout
                    {
                      Spacing = new Size(5, 5),
                      Rows = { new Label {
                                            // The inner table has two rows, with this label above
                                            // its text box. The tooltip is a heading from the
                                            // string table followed by the ArcHelpTexts.god
                                            // entries joined with a table separator. For example,
                                            // entries A and B give the heading, then A, the
                                            // separator and B.
                                            Text = StringTable.gyy(64571),
                                            ToolTip = string.Concat(StringTable.gyy(64712), string.Join(StringTable.gyy(64725), ArcHelpTexts.god))
                                        },
                                spindleOnBox
                              }
                    }
                  },
                  new GroupBox
                  {
                    Text = StringTable.gyy(64720),
                    Padding = 5,
                    Content = new TableLayout
                    {
                      Spacing = new Size(5, 5),
                      Rows = { new Label {
                                            // Same label and tooltip pattern as the spindle on
                                            // group, this time listing the ArcHelpTexts.goe
                                            // entries.
                                            Text = StringTable.gyy(64765),
                                            ToolTip = string.Concat(StringTable.gyy(64712), string.Join(StringTable.gyy(64725), ArcHelpTexts.goe))
                                        },
                                orientSpindleBlockBox
                              }
                    }
                  },
                  TableLayout.AutoSized(new GroupBox
                  {
                    Text = StringTable.gyy(64654),
                    Padding = 3,
                    Content = new TableLayout
                    {
                      Spacing = new Size(3, 3),
                      Rows = {
                        new TableRow(StringTable.gyy(64641), feedRateDecimalPlacesBox),
                        new TableRow(StringTable.gyy(64684), feedRateTrailingZeroesCheck),
                        new TableRow(StringTable.gyy(64698), feedRateModalCheck)
                      }
                    }
                  }),
                  new GroupBox
                  {
                    Text = StringTable.gyy(64839),
                    Padding = 5,
                    Content = new TableLayout
                    {
                      Spacing = new Size(5, 5),
                      Rows = { new Label {
                                            // Same label and tooltip pattern, listing the
                                            // ArcHelpTexts.gos entries above the feed rate block
                                            // box.
                                            Text = StringTable.gyy(64855),
                                            ToolTip = string.Concat(StringTable.gyy(64712), string.Join(StringTable.gyy(64725), ArcHelpTexts.gos))
                                        },
                                feedRateBlockBox
                              }
                    }
                  },
                  TableLayout.AutoSized(new GroupBox
                  {
                    Text = StringTable.gyy(64865),
                    Padding = 5,
                    Content = new TableLayout
                    {
                      Spacing = new Size(5, 5),
                      Rows = {
                        new TableRow(StringTable.gyy(64887), machineDwellCodeBox),
                        new TableRow(StringTable.gyy(64796), machineDwellDecimalPlacesBox),
                        new TableRow(StringTable.gyy(64811), machineDwellTrailingZeroesCheck)
                      }
                    }
                  }),
                  new GroupBox
                  {
                    Text = StringTable.gyy(64975),
                    Padding = 5,
                    Content = new TableLayout
                    {
                      Spacing = new Size(5, 5),
                      Rows = { new Label {
                                            // Same pattern again for the dwell block, listing the
                                            // ArcHelpTexts.got entries. This is the last group
                                            // before the null spacer row.
                                            Text = StringTable.gyy(64987),
                                            ToolTip = string.Concat(StringTable.gyy(64712), string.Join(StringTable.gyy(64725), ArcHelpTexts.got))
                                        },
                                machineDwellBlockBox
                              }
                    }
                  },
                  null
              }
      };
    }
  }

  private partial class DetailsPage : ScrollableSection
  {
    /// <summary>
    /// Linear motion settings: the code block text plus a modal flag, then separate text areas for
    /// the linear and rotary variants of the motion.
    /// </summary>
    private TextBox linearMotionCodeBlockBox;
    private CheckBox linearMotionCodeModalCheck;
    private TextArea linearMotionArea;
    private TextArea rotaryMotionArea;
    /// <summary>
    /// Rapid motion mirrors the linear motion fields: a code block, a modal flag, and linear and
    /// rotary text areas.
    /// </summary>
    private TextBox rapidMotionCodeBlockBox;
    private CheckBox rapidMotionCodeModalCheck;
    private TextArea linearRapidMotionArea;
    private TextArea rotaryRapidMotionArea;
    /// <summary>
    /// One block box and one modal check box for each of X, Y and Z, sharing one decimal places
    /// setting and one trailing zeroes setting.
    /// </summary>
    private TextBox xBlockBox;
    private TextBox yBlockBox;
    private TextBox zBlockBox;
    private CheckBox xModalCheck;
    private CheckBox yModalCheck;
    private CheckBox zModalCheck;
    private NumericMaskedTextBox<int> linearCoordinateDecimalPlacesBox;
    private CheckBox linearCoordinateTrailingZeroesCheck;
    /// <summary>
    /// The rotary axis fields mirror the linear ones: two block boxes with their own modal flags,
    /// plus a shared decimal places input and trailing zeroes check.
    /// </summary>
    private TextBox pBlockBox;
    private CheckBox primaryRotaryAxisModalCheck;
    private TextBox sBlockBox;
    private CheckBox secondaryRotaryAxisModalCheck;
    private NumericMaskedTextBox<int> rotaryCoordinateDecimalPlacesBox;
    private CheckBox rotaryCoordinateTrailingZeroesCheck;
    /// <summary>
    /// A separate check box for rapid motion on moves that are rotary only, kept apart from the
    /// rapid motion code fields above.
    /// </summary>
    private CheckBox rapidMotionOnRotaryOnlyLinearMovesCheck;
  }
}
