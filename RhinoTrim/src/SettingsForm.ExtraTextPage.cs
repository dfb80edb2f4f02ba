internal partial class SettingsForm : Eto.Forms.Form
{
    private partial class ExtraTextPage : ScrollableSection
    {
        /// <summary>
        /// The base section is constructed with a looked-up string and null; the settings object
        /// becomes the data context for everything placed on this page.
        /// </summary>
        internal ExtraTextPage(PostSettingsForm settings) : base(StringTable.Get(65291), null)
        {
            // Set before the bindings are created so that both text areas, once added to the
            // layout, resolve their bindings against this settings object.
            DataContext = settings;

            startOfToolpathArea = new Eto.Forms.TextArea
            {
                SpellCheck = false,
                Width = 200,
                Height = 150,
            };
            // Edits in this area are written back to the settings' StartOfToolpath, and changes to
            // that property show up here.
            startOfToolpathArea.TextBinding.BindDataContext((PostSettingsForm m) => m.StartOfToolpath);
            endOfToolpathArea = new Eto.Forms.TextArea
            {
                SpellCheck = false,
                Width = 200,
                Height = 150,
            };
            endOfToolpathArea.TextBinding.BindDataContext((PostSettingsForm m) => m.EndOfToolpath);

            // The trailing null row is an empty row that absorbs extra height, which keeps the
            // labels and text areas packed at the top.
            Content = new Eto.Forms.TableLayout
            {
                Padding = 10,
                Spacing = new Eto.Drawing.Size(5, 5),
                Rows =
                {
                    new Eto.Forms.Label
                    {
                        // Each tooltip is a fixed prefix string followed by the toolpath's token
                        // names, joined with a looked-up separator string.
                        Text = StringTable.Get(65310),
                        ToolTip = StringTable.Get(65321) + string.Join(StringTable.Get(65334), ArcHelpTexts.StartOfToolpathTokens)
                    },
                    startOfToolpathArea,
                    new Eto.Forms.Label
                    {
                        Text = StringTable.Get(65329),
                        ToolTip = StringTable.Get(65321) + string.Join(StringTable.Get(65334), ArcHelpTexts.EndOfToolpathTokens)
                    },
                    endOfToolpathArea,
                    null
                }
            };
        }
    }
}
