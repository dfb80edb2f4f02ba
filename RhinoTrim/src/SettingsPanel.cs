/*
 * Builds a preferences panel with three pages that edit one shared LicenseSettings view model. The
 * constructor passes the same settings instance to each page. Each page stores it and also sets it
 * as its DataContext, so Eto bindings read and write that one object. Two-way bindings send user
 * edits back to the model. One-way bindings only let model state, such as whether a control is
 * enabled, drive the control. Some license details are read once from RhinoTrimDocument.License
 * while the page is being built and are not bound. Folder paths cannot be typed: releasing the
 * mouse over a path box opens a folder dialog that writes to the model, and a reset button next to
 * it clears the value.
 */
using Eto.Drawing;
using Eto.Forms;

/// <summary>
/// The preferences panel for use in the Rhino Preferences Dialog.
/// </summary>
class SettingsPanel : Panel
{
    // Members
    ///////////////////////////////////////////////////////////////////////////

    private LicenseSettings settings; // Reference to our Shared Data (AKA the view model).
    /// <summary>
    /// Holds the pages in the order they are added; it becomes this panel's Content once all pages
    /// have been added.
    /// </summary>
    private ItemListPanel itemList; // The preferences stack panel displays all groups inline.

    // Constructors
    ///////////////////////////////////////////////////////////////////////////
    // Setup the entire panel, creating all of the groups and so forth based on the Shared Data (AKA the view model)

    /// <summary>
    /// Constructs an empty preferences panel as well as the default panel and descendant panels.
    /// </summary>
    internal SettingsPanel(LicenseSettings settings)
    {
        this.settings = settings; // Hold on to the view model so we can retrieve values as well as manipulate it to keep the model/view in sync.
        DataContext = this.settings; // Set our data context to the view model as well so that we can leverage the eto built-in data binding.
        itemList = new ItemListPanel(); // Setup a new panel that will hold all of the preference groups.
        // Width and height are passed to ItemListPanel as given, before any page is added.
        itemList.GridSize = new Size(125, -1);
        itemList.PanelSize = new Size(500, 650);
        // Add groups to the panel to the stack in the order we want them to be displayed.
        itemList.AddItem(new LicensePage(this.settings));
        // All three pages get the same settings instance, so a value changed on one page is the
        // value the other pages bind to.
        itemList.AddItem(new FolderPathsPage(this.settings));
        itemList.AddItem(new ProgramExtensionPage(this.settings));
        // Set the content for this panel to the stack panel we use to group all the displayed groups together in a single panel.
        Content = itemList;
    }

    // Classes
    ///////////////////////////////////////////////////////////////////////////
    // Group Panels

    private class LicensePage : ScrollableSection
    {
        // Constructors
        ///////////////////////////////////////////////////////////////////////

        internal LicensePage(LicenseSettings settings)
            : base(StringTable.gyy(60085), null)
        {
            // Kept so the click handler can call ResetLicenseKey on the same view model the
            // bindings use.
            this.settings = settings;
            // Must be set before the BindDataContext calls below, since those bindings resolve
            // their source through this DataContext.
            DataContext = this.settings;
            askToLoadPlugInCheckBox = WidgetFactory.CreateCheckBox();
            // CheckBox.Checked is a nullable bool, so the binding is typed bool?. TwoWay writes
            // the user's toggle straight into AskToLoadPlugIn.
            askToLoadPlugInCheckBox.BindDataContext<CheckBox, LicenseSettings, bool?>(c => c.Checked, vm => vm.AskToLoadPlugIn, DualBindingMode.TwoWay);

            releaseLicenseCheckBox = WidgetFactory.CreateCheckBox();
            releaseLicenseCheckBox.BindDataContext<CheckBox, LicenseSettings, bool?>(c => c.Checked, vm => vm.ReleaseLicenseOnShutdown, DualBindingMode.TwoWay);

            resetLicenseKeyButton = new Button();
            resetLicenseKeyButton.Text = StringTable.gyy(60233);
            // OneWay because the button only reflects IsResetLicenseKeyEnabled. Clicking it never
            // writes that property back through the binding.
            resetLicenseKeyButton.BindDataContext<Button, LicenseSettings, bool>(c => c.Enabled, vm => vm.IsResetLicenseKeyEnabled, DualBindingMode.OneWay);
            // The handler only calls ResetLicenseKey. Whether the button then becomes disabled
            // depends on how the view model updates IsResetLicenseKeyEnabled.
            resetLicenseKeyButton.Click += OnResetLicenseKeyClick;

            showSupportKeyCheckBox = WidgetFactory.CreateCheckBox();
            showSupportKeyCheckBox.BindDataContext<CheckBox, LicenseSettings, bool?>(c => c.Checked, vm => vm.ShowSupportKey, DualBindingMode.TwoWay);
            // A second binding on the same check box. Checked stays two-way with ShowSupportKey,
            // while Enabled follows HasSupportPlan one way, so the user cannot toggle it without a
            // support plan.
            showSupportKeyCheckBox.BindDataContext<CheckBox, LicenseSettings, bool>(c => c.Enabled, vm => vm.HasSupportPlan, DualBindingMode.OneWay);

            // ReadOnly blocks typing, so despite the TwoWay mode the text only changes when
            // SupportKey changes in the view model.
            supportKey = new TextBox { ReadOnly = true };
            supportKey.BindDataContext<TextBox, LicenseSettings, string>(c => c.Text, vm => vm.SupportKey, DualBindingMode.TwoWay);

            var supportLayout = new TableLayout();
            supportLayout.Padding = new Padding(10);
            supportLayout.Spacing = new Size(5, 5);
            supportLayout.Rows.Add(new TableRow(
                StringTable.gyy(60283),
                askToLoadPlugInCheckBox
                ));
            supportLayout.Rows.Add(new TableRow(
                StringTable.gyy(60160),
                releaseLicenseCheckBox
                ));
            // Organization, license type and expiry are plain strings taken from
            // RhinoTrimDocument.License at construction time. They are not bound, so they do not
            // refresh while the page stays open.
            supportLayout.Rows.Add(new TableRow(
                StringTable.gyy(60198),
                RhinoTrimDocument.License.OrganizationName
                ));
            supportLayout.Rows.Add(new TableRow(
                StringTable.gyy(60210),
                RhinoTrimDocument.License.LicenseType.ToString()
                ));
            // An Expires equal to DateTime.MinValue is not formatted as a date. A separate string
            // table entry is shown instead, so an unset expiry never appears as year 1.
            supportLayout.Rows.Add(new TableRow(
                StringTable.gyy(60353),
                RhinoTrimDocument.License.Expires == System.DateTime.MinValue ? StringTable.gyy(60379) : RhinoTrimDocument.License.Expires.ToString()
                ));
            // AutoSized keeps the reset button at its natural size instead of letting it stretch
            // across the table width.
            supportLayout.Rows.Add(TableLayout.AutoSized(resetLicenseKeyButton));

            TableLayout generalPreferences = new TableLayout();
            generalPreferences.Padding = new Padding(10);
            generalPreferences.Spacing = new Size(5, 5);
            // The page is two stacked group boxes: license details and options first, then the
            // support key section built inline below.
            generalPreferences.Rows.Add(
                new TableRow(
                    new GroupBox()
                    {
                        Text = StringTable.gyy(60267),
                        Padding = 2,
                        Content = supportLayout
                    }
                )
            );
            generalPreferences.Rows.Add(
                new TableRow(
                    new GroupBox()
                    {
                        Text = StringTable.gyy(60369),
                        Padding = 2,
                        Content = new TableLayout()
                        {
                            Padding = 10,
                            Spacing = new Size(5, 5),
                            Rows =
                            {
                                new TableRow(
                                    StringTable.gyy(60414),
                                    showSupportKeyCheckBox
                                ),
                                new TableRow(
                                    StringTable.gyy(60297),
                                    supportKey
                                )
                            }
                        }
                    }
                )
            );

            // Only generalPreferences is assigned as Content; supportLayout reaches the screen as
            // the first group box's content.
            Content = generalPreferences;
        }

        // Eto Event Handlers
        ///////////////////////////////////////////////////////////////////////
        // Event handlers related to the various commands

        private void OnResetLicenseKeyClick(object sender, System.EventArgs e)
        {
            // All reset logic lives in the view model; the page only forwards the click.
            settings.ResetLicenseKey();
        }

        // Members
        ///////////////////////////////////////////////////////////////////////

        private LicenseSettings settings;
        /// <summary>
        /// Controls created in the constructor. Their link to the view model is held by the
        /// bindings set up there.
        /// </summary>
        private CheckBox askToLoadPlugInCheckBox;
        private CheckBox releaseLicenseCheckBox;
        private CheckBox showSupportKeyCheckBox;
        private TextBox supportKey;
        private Button resetLicenseKeyButton;
    }

    /// <summary>
    /// Page with two settings: a default program extension typed into a text box and a toggle for
    /// opening the program after posting.
    /// </summary>
    private class ProgramExtensionPage : ScrollableSection
    {
        // Constructors
        ///////////////////////////////////////////////////////////////////////

        internal ProgramExtensionPage(LicenseSettings settings)
            : base(StringTable.gyy(60319), null)
        {
            this.settings = settings;
            // Set before the bindings below so they resolve against this settings object.
            DataContext = this.settings;

            extensionTextBox = WidgetFactory.CreateTextBox(75, 24);
            // Binds the text box's TextBinding directly to DefaultProgramExtension, so every edit
            // is written back to the model.
            extensionTextBox.TextBinding.BindDataContext((LicenseSettings vm) => vm.DefaultProgramExtension, DualBindingMode.TwoWay);

            openAfterPostingCheckBox = WidgetFactory.CreateCheckBox();
            openAfterPostingCheckBox.BindDataContext<CheckBox, LicenseSettings, bool?>(c => c.Checked, vm => vm.OpenProgramAfterPosting, DualBindingMode.TwoWay);

            TableLayout tableLayout = new TableLayout();
            tableLayout.Padding = new Padding(5);
            tableLayout.Spacing = new Size(2, 2);
            // Each row has a label cell, the control and a trailing null. The null adds an empty
            // third column, so the control is not the last cell in the row.
            tableLayout.Rows.Add(new TableRow(new TableCell(StringTable.gyy(60332)), extensionTextBox, null));
            tableLayout.Rows.Add(new TableRow(new TableCell(StringTable.gyy(60336)), openAfterPostingCheckBox, null));
            // A null row adds an empty row after the two settings rows. It can take up leftover
            // height so the settings stay at the top.
            tableLayout.Rows.Add(null);
            Content = tableLayout;
        }

        // Members
        ///////////////////////////////////////////////////////////////////////

        private LicenseSettings settings;
        private CheckBox openAfterPostingCheckBox;
        private TextBox extensionTextBox;
    }

    /// <summary>
    /// Page for six folder-path settings. Each path has the same trio of parts: a read-only text
    /// box that opens a folder dialog, a reset button that clears the path, and bindings that keep
    /// both in step with the view model.
    /// </summary>
    private class FolderPathsPage : ScrollableSection
    {
        // Constructors
        ///////////////////////////////////////////////////////////////////////

        internal FolderPathsPage(LicenseSettings settings)
            : base(StringTable.gyy(59477), null)
        {
            this.settings = settings;
            // Set before the six sets of bindings below, which all resolve against this settings
            // object.
            DataContext = this.settings;

            // ReadOnly plus a pointer cursor makes the box act as a click target. The path can
            // only change through the dialog, the reset button or the view model.
            programLocationTextBox = new TextBox
            {
                Size = new Size(225, 24),
                ReadOnly = true,
                Cursor = Cursors.Pointer,
                ToolTip = StringTable.gyy(59498)
            };
            // MouseUp rather than a text change starts selection, because the box cannot be
            // edited.
            programLocationTextBox.MouseUp += FolderSelectionProgram;
            // The handlers assign the view-model property rather than the text box, and the
            // displayed path follows from this binding.
            programLocationTextBox.TextBinding.BindDataContext((LicenseSettings vm) => vm.DefaultProgramLocation, DualBindingMode.TwoWay);
            programLocationResetButton = new Button();
            programLocationResetButton.Text = StringTable.gyy(59413);
            programLocationResetButton.Size = new Size(24, 24);
            programLocationResetButton.Click += ResetProgramLocation;
            // The converter maps the path to Enabled: "C:\Programs" gives true, while null or ""
            // gives false. The reset button is therefore disabled once the path has been cleared.
            programLocationResetButton.BindDataContext(c => c.Enabled, Binding.Property((LicenseSettings vm) => vm.DefaultProgramLocation).Convert(location => !string.IsNullOrEmpty(location)), DualBindingMode.TwoWay);

            // Same pattern as the program-location pair, for DefaultPostProcessorLocation.
            postProcessorLocationTextBox = new TextBox
            {
                Size = new Size(225, 24),
                ReadOnly = true,
                Cursor = Cursors.Pointer,
                ToolTip = StringTable.gyy(59498)
            };
            postProcessorLocationTextBox.MouseUp += FolderSelectionPostProcessor;
            postProcessorLocationTextBox.TextBinding.BindDataContext((LicenseSettings vm) => vm.DefaultPostProcessorLocation, DualBindingMode.TwoWay);
            postProcessorLocationResetButton = new Button();
            postProcessorLocationResetButton.Text = StringTable.gyy(59413);
            postProcessorLocationResetButton.Size = new Size(24, 24);
            postProcessorLocationResetButton.Click += ResetPostProcessorLocation;
            postProcessorLocationResetButton.BindDataContext(c => c.Enabled, Binding.Property((LicenseSettings vm) => vm.DefaultPostProcessorLocation).Convert(location => !string.IsNullOrEmpty(location)), DualBindingMode.TwoWay);

            // Same pattern again, for DefaultToolpathLocation.
            toolpathLocationTextBox = new TextBox
            {
                Size = new Size(225, 24),
                ReadOnly = true,
                Cursor = Cursors.Pointer,
                ToolTip = StringTable.gyy(59498)
            };
            toolpathLocationTextBox.MouseUp += FolderSelectionToolpath;
            toolpathLocationTextBox.TextBinding.BindDataContext((LicenseSettings vm) => vm.DefaultToolpathLocation, DualBindingMode.TwoWay);
            toolpathLocationResetButton = new Button();
            toolpathLocationResetButton.Text = StringTable.gyy(59413);
            toolpathLocationResetButton.Size = new Size(24, 24);
            toolpathLocationResetButton.Click += ResetToolpathLocation;
            toolpathLocationResetButton.BindDataContext(c => c.Enabled, Binding.Property((LicenseSettings vm) => vm.DefaultToolpathLocation).Convert(location => !string.IsNullOrEmpty(location)), DualBindingMode.TwoWay);

            // Same pattern, for DefaultToolLocation.
            toolLocationTextBox = new TextBox
            {
                Size = new Size(225, 24),
                ReadOnly = true,
                Cursor = Cursors.Pointer,
                ToolTip = StringTable.gyy(59498)
            };
            toolLocationTextBox.MouseUp += FolderSelectionTool;
            toolLocationTextBox.TextBinding.BindDataContext((LicenseSettings vm) => vm.DefaultToolLocation, DualBindingMode.TwoWay);
            toolLocationResetButton = new Button();
            toolLocationResetButton.Text = StringTable.gyy(59413);
            toolLocationResetButton.Size = new Size(24, 24);
            toolLocationResetButton.Click += ResetToolLocation;
            toolLocationResetButton.BindDataContext(c => c.Enabled, Binding.Property((LicenseSettings vm) => vm.DefaultToolLocation).Convert(location => !string.IsNullOrEmpty(location)), DualBindingMode.TwoWay);

            // Same pattern, for DefaultRFrameLocation.
            rFrameLocationTextBox = new TextBox
            {
                Size = new Size(225, 24),
                ReadOnly = true,
                Cursor = Cursors.Pointer,
                ToolTip = StringTable.gyy(59498)
            };
            rFrameLocationTextBox.MouseUp += FolderSelectionRFrame;
            rFrameLocationTextBox.TextBinding.BindDataContext((LicenseSettings vm) => vm.DefaultRFrameLocation, DualBindingMode.TwoWay);
            rFrameLocationResetButton = new Button();
            rFrameLocationResetButton.Text = StringTable.gyy(59413);
            rFrameLocationResetButton.Size = new Size(24, 24);
            rFrameLocationResetButton.Click += ResetRFrameLocation;
            rFrameLocationResetButton.BindDataContext(c => c.Enabled, Binding.Property((LicenseSettings vm) => vm.DefaultRFrameLocation).Convert(location => !string.IsNullOrEmpty(location)), DualBindingMode.TwoWay);

            // Same pattern, for DefaultMachineLocation. It is the last of the six pairs.
            machineLocationTextBox = new TextBox
            {
                Size = new Size(225, 24),
                ReadOnly = true,
                Cursor = Cursors.Pointer,
                ToolTip = StringTable.gyy(59498)
            };
            machineLocationTextBox.MouseUp += FolderSelectionMachine;
            machineLocationTextBox.TextBinding.BindDataContext((LicenseSettings vm) => vm.DefaultMachineLocation, DualBindingMode.TwoWay);
            machineLocationResetButton = new Button();
            machineLocationResetButton.Text = StringTable.gyy(59413);
            machineLocationResetButton.Size = new Size(24, 24);
            machineLocationResetButton.Click += ResetMachineLocation;
            machineLocationResetButton.BindDataContext(c => c.Enabled, Binding.Property((LicenseSettings vm) => vm.DefaultMachineLocation).Convert(location => !string.IsNullOrEmpty(location)), DualBindingMode.TwoWay);

            // The six rows below must list each text box with its own reset button. Mixing up a
            // pair would leave a button whose Enabled state and reset target belong to a different
            // path.
            TableLayout tableLayout = new TableLayout();
            tableLayout.Padding = new Padding(5);
            tableLayout.Spacing = new Size(2, 2);
            // AutoSized keeps the group box at its content size rather than filling the page. Each
            // row is laid out as label, path box, reset button.
            tableLayout.Rows.Add(TableLayout.AutoSized(new GroupBox
            {
                Text = StringTable.gyy(59409),
                Padding = new Padding(5),
                Content = new TableLayout
                {
                    Spacing = new Size(5, 5),
                    Rows =
                    {
                        new TableRow(
                            StringTable.gyy(59439),
                            programLocationTextBox,
                            programLocationResetButton
                        ),
                        new TableRow(
                            StringTable.gyy(59451),
                            postProcessorLocationTextBox,
                            postProcessorLocationResetButton
                        ),
                        new TableRow(
                            StringTable.gyy(59595),
                            toolpathLocationTextBox,
                            toolpathLocationResetButton
                        ),
                        new TableRow(
                            StringTable.gyy(59607),
                            toolLocationTextBox,
                            toolLocationResetButton
                        ),
                        new TableRow(
                            StringTable.gyy(59623),
                            rFrameLocationTextBox,
                            rFrameLocationResetButton
                        ),
                        new TableRow(
                            StringTable.gyy(59633),
                            machineLocationTextBox,
                            machineLocationResetButton
                        )
                    }
                }
            }));
            // The outer table holds only this one group box.
            Content = tableLayout;
        }

        // Eto Event Handlers
        ///////////////////////////////////////////////////////////////////////
        // Folder Selection Events

        private void FolderSelectionProgram(object sender, MouseEventArgs e)
        {
            // A new dialog is created on each mouse-up. It is modal, with this page as owner.
            var selectFolderDialog = new SelectFolderDialog();
            // Only an OK result changes the setting. Cancelling leaves the current path untouched.
            if (selectFolderDialog.ShowDialog(this) == DialogResult.Ok)
            {
                // The chosen directory goes to the view model, and the text box and the reset
                // button's Enabled update through their bindings.
                settings.DefaultProgramLocation = selectFolderDialog.Directory;
            }
        }

        /// <summary>
        /// Sets null rather than an empty string. Both count as empty for the Enabled converter, so
        /// the button disables itself after use.
        /// </summary>
        private void ResetProgramLocation(object sender, System.EventArgs e)
        {
            settings.DefaultProgramLocation = null;
        }

        /// <summary>
        /// Same dialog flow as the program path, writing DefaultPostProcessorLocation.
        /// </summary>
        private void FolderSelectionPostProcessor(object sender, MouseEventArgs e)
        {
            var selectFolderDialog = new SelectFolderDialog();
            if (selectFolderDialog.ShowDialog(this) == DialogResult.Ok)
            {
                settings.DefaultPostProcessorLocation = selectFolderDialog.Directory;
            }
        }

        /// <summary>
        /// Clears the post-processor path, which also disables this reset button.
        /// </summary>
        private void ResetPostProcessorLocation(object sender, System.EventArgs e)
        {
            settings.DefaultPostProcessorLocation = null;
        }

        /// <summary>
        /// Same dialog flow, writing DefaultToolpathLocation.
        /// </summary>
        private void FolderSelectionToolpath(object sender, MouseEventArgs e)
        {
            var selectFolderDialog = new SelectFolderDialog();
            if (selectFolderDialog.ShowDialog(this) == DialogResult.Ok)
            {
                settings.DefaultToolpathLocation = selectFolderDialog.Directory;
            }
        }

        /// <summary>
        /// Clears the toolpath location; the bound text box and button follow.
        /// </summary>
        private void ResetToolpathLocation(object sender, System.EventArgs e)
        {
            settings.DefaultToolpathLocation = null;
        }

        /// <summary>
        /// Same dialog flow, writing DefaultToolLocation.
        /// </summary>
        private void FolderSelectionTool(object sender, MouseEventArgs e)
        {
            var selectFolderDialog = new SelectFolderDialog();
            if (selectFolderDialog.ShowDialog(this) == DialogResult.Ok)
            {
                settings.DefaultToolLocation = selectFolderDialog.Directory;
            }
        }

        /// <summary>
        /// Clears the tool location; the bound text box and button follow.
        /// </summary>
        private void ResetToolLocation(object sender, System.EventArgs e)
        {
            settings.DefaultToolLocation = null;
        }

        /// <summary>
        /// Same dialog flow, writing DefaultRFrameLocation.
        /// </summary>
        private void FolderSelectionRFrame(object sender, MouseEventArgs e)
        {
            var selectFolderDialog = new SelectFolderDialog();
            if (selectFolderDialog.ShowDialog(this) == DialogResult.Ok)
            {
                settings.DefaultRFrameLocation = selectFolderDialog.Directory;
            }
        }

        /// <summary>
        /// Clears the RFrame location; the bound text box and button follow.
        /// </summary>
        private void ResetRFrameLocation(object sender, System.EventArgs e)
        {
            settings.DefaultRFrameLocation = null;
        }

        /// <summary>
        /// Same dialog flow, writing DefaultMachineLocation.
        /// </summary>
        private void FolderSelectionMachine(object sender, MouseEventArgs e)
        {
            var selectFolderDialog = new SelectFolderDialog();
            if (selectFolderDialog.ShowDialog(this) == DialogResult.Ok)
            {
                settings.DefaultMachineLocation = selectFolderDialog.Directory;
            }
        }

        /// <summary>
        /// Clears the machine location; the bound text box and button follow.
        /// </summary>
        private void ResetMachineLocation(object sender, System.EventArgs e)
        {
            settings.DefaultMachineLocation = null;
        }

        // Members
        ///////////////////////////////////////////////////////////////////////

        private LicenseSettings settings;
        /// <summary>
        /// One text box and reset button pair for each folder setting, in the same order as the
        /// rows in the layout.
        /// </summary>
        private TextBox programLocationTextBox;
        private Button programLocationResetButton;
        private TextBox postProcessorLocationTextBox;
        private Button postProcessorLocationResetButton;
        private TextBox toolpathLocationTextBox;
        private Button toolpathLocationResetButton;
        private TextBox toolLocationTextBox;
        private Button toolLocationResetButton;
        private TextBox rFrameLocationTextBox;
        private Button rFrameLocationResetButton;
        private TextBox machineLocationTextBox;
        private Button machineLocationResetButton;
    }
}
