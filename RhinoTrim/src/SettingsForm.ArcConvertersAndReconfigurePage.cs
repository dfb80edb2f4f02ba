/*
 * Maps arc settings to short text tokens and builds a page where the text to insert before and
 * after reconfiguration can be edited. EnumConverters turns the arc centre format and radius
 * orientation values into fixed strings and back, falling back to a default whenever the input is
 * not recognised. ReconfigureTextPage binds two text areas to a PostSettingsForm, so that object
 * must be supplied before the bindings are created. CannedCycleEditor declares the controls it
 * uses for canned cycle settings.
 */
using System;
using System.Linq;
using Rhino.Commands;
using Rhino.Input.Custom;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Dynamic;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino;

internal partial class SettingsForm : Eto.Forms.Form
{
    private partial class ArcSettingsPanel : ScrollableSection
    {
        [Serializable]
        internal sealed class EnumConverters
        {
            public static Func<ArcCenterFormat, string> ModeToTextConverter;
            public static Func<string, ArcCenterFormat> TextToModeConverter;
            public static Func<ArcRadiusOrientation, string> FlagToTextConverter;
            public static Func<string, ArcRadiusOrientation> TextToFlagConverter;
            /// <summary>
            /// A single shared instance, created when the type is first initialised.
            /// </summary>
            public static readonly EnumConverters Instance = new EnumConverters();

            /// <summary>
            /// Any value without its own case, including an undefined cast, falls through to "For",
            /// the same token used for Incremental.
            /// </summary>
            internal string ModeToText(ArcCenterFormat format)
            {
                switch (format)
                {
                    case ArcCenterFormat.Incremental:
                        return "For";
                    case ArcCenterFormat.Radius:
                        return "If";
                    case ArcCenterFormat.Absolute:
                        return "As";
                    default:
                        return "For";
                }
            }

            /// <summary>
            /// String equality is ordinal and case-sensitive, so "for", "FOR" or null all fall back
            /// to Incremental. For example, TextToMode(ModeToText(Radius)) gives "If" and then
            /// Radius, so all three named formats survive the round trip.
            /// </summary>
            internal ArcCenterFormat TextToMode(string text)
            {
                if (text == "For")
                {
                    return ArcCenterFormat.Incremental;
                }
                else if (text == "If")
                {
                    return ArcCenterFormat.Radius;
                }
                else if (text == "As")
                {
                    return ArcCenterFormat.Absolute;
                }
                else
                {
                    return ArcCenterFormat.Incremental;
                }
            }

            /// <summary>
            /// Only Positive produces "YES", and every other value, including an undefined one,
            /// produces "NO".
            /// </summary>
            internal string FlagToText(ArcRadiusOrientation orientation)
            {
                if (orientation == ArcRadiusOrientation.Positive)
                {
                    return "YES";
                }
                else
                {
                    return "NO";
                }
            }

            /// <summary>
            /// Only the exact string "YES" gives Positive, so "yes", an empty string or null all
            /// give Negative. Paired with FlagToText, both orientations round-trip.
            /// </summary>
            internal ArcRadiusOrientation TextToFlag(string text)
            {
                if (text == "YES")
                {
                    return ArcRadiusOrientation.Positive;
                }
                else
                {
                    return ArcRadiusOrientation.Negative;
                }
            }
        }
    }

    private class ReconfigureTextPage : ScrollableSection
    {
        private Eto.Forms.TextArea beforeArea;
        private Eto.Forms.TextArea afterArea;
        internal ReconfigureTextPage(PostSettingsForm settings) : base("pxI6qvMioWZQszx12F89Nw", null)
        {
            // The data context is assigned before the bindings below so that BindDataContext
            // resolves its property paths against these settings.
            DataContext = settings;
            beforeArea = new Eto.Forms.TextArea { 
                SpellCheck = false, Width = 200, Height = 150 
            };
            // A two-way binding writes user edits straight back to BeforeReconfigure and refreshes
            // the area when that property changes.
            beforeArea.TextBinding.BindDataContext((PostSettingsForm s) => s.BeforeReconfigure, Eto.Forms.DualBindingMode.TwoWay);

            afterArea = new Eto.Forms.TextArea { 
                SpellCheck = false, Width = 200, Height = 150 
            };
            // Mirrors the before area, but for AfterReconfigure.
            afterArea.TextBinding.BindDataContext((PostSettingsForm s) => s.AfterReconfigure, Eto.Forms.DualBindingMode.TwoWay);

            // create the main content layout
            Eto.Forms.TableLayout layout = new Eto.Forms.TableLayout
            {
                Padding = 10,
                Spacing = new Eto.Drawing.Size(5, 5)
            };

            // add the content
            layout.Rows.Add(new Eto.Forms.Label { Text = "Before Reconfigurement:", ToolTip = $"Can use local transforms {string.Join(" OR ", ArcHelpTexts.BeforeKeywords)}" });
            layout.Rows.Add(beforeArea);
            // The tooltip joins the allowed keywords with " OR ", so keywords A and B are shown as
            // "A OR B".
            layout.Rows.Add(new Eto.Forms.Label { Text = "After Reconfigurement:", ToolTip = $"Can use local transforms {string.Join(" OR ", ArcHelpTexts.AfterKeywords)}" });
            layout.Rows.Add(afterArea);
            // An empty final row takes up the leftover height, which keeps the labels and areas
            // packed at the top.
            layout.Rows.Add(null);

            // finalize dialog content 

            Content = layout;
        }
    }

    private partial class CannedCycleEditor : ScrollableSection
    {
        /// <summary>
        /// Single-line codes use TextBox, while the cycle location and cycle block fields use
        /// TextArea so they can hold several lines.
        /// </summary>
        private Eto.Forms.TextBox cycleStopCodeBox;
        private Eto.Forms.TextBox cycleStopBlockBox;
        private Eto.Forms.TextArea nextCycleLocationBlockArea;
        private Eto.Forms.TextArea lastCycleLocationBlockArea;
        private Eto.Forms.TextBox startingPlaneRetractCodeBox;
        private Eto.Forms.TextBox referencePlaneRetractCodeBox;
        private Eto.Forms.TextBox cycleReferencePlaneBlockBox;
        private Eto.Forms.TextBox cycleDepthBlockBox;
        private Eto.Forms.TextBox cycleDwellBlockBox;
        /// <summary>
        /// A masked numeric box limits input to integers for the dwell coordinate places.
        /// </summary>
        private Eto.Forms.NumericMaskedTextBox<int> cycleDwellCoordinatePlacesBox;
        private Eto.Forms.CheckBox cycleDwellTrailingZeroesCheck;
        private Eto.Forms.TextBox drillCycleCodeBox;
        private Eto.Forms.TextArea drillCycleBlockArea;
        private Eto.Forms.TextBox peckDrillCycleCodeBox;
        private Eto.Forms.TextArea peckDrillCycleBlockArea;
        private Eto.Forms.TextBox peckBlockBox;
        private Eto.Forms.TextBox minimumPeckBlockBox;
        private Eto.Forms.TextBox peckReductionFactorBlockBox;
        private Eto.Forms.TextBox peckApproachDistanceBlockBox;
        private Eto.Forms.TextBox peckRetractDistanceBlockBox;
        private Eto.Forms.TextBox peckExitCountBlockBox;
        private Eto.Forms.TextBox reamCycleCodeBox;
        private Eto.Forms.TextArea reamCycleBlockArea;
        private Eto.Forms.TextBox tapCycleCodeBox;
        private Eto.Forms.TextArea tapCycleBlockArea;
        private Eto.Forms.TextArea rigidTapCycleBlockArea;
        private Eto.Forms.TextBox cycleSpindleOrientationBlockBox;
    }
}
