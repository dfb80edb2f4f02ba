/*
 * Builds a Rhino dockable Eto panel that drives and displays a toolpath playback held by a
 * SimulationController. BuildLayout makes that controller the DataContext and the vm field, then
 * creates every control and binds it to controller properties; buttons call controller methods
 * through lambdas. Most enable and disable states come from controller flags such as IsPlaying,
 * AreCollisionsLoading and the collision model count. The constructor builds the layout with a
 * null controller. Each call to BuildLayout replaces all controls and Content. The three IPanel
 * event handlers store the panel's current dock bar id on RhinoTrimDocument.Instance, and closing
 * also shuts the controller down.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Runtime.InteropServices;
using Rhino.Geometry;
using Rhino.UI;
using RhinoTrim.Models;

namespace RhinoTrim.UI.Panels
{
    /// <summary>
    /// PanelID reads typeof(SimulatePanel).GUID, which comes from this attribute, so changing the
    /// Guid changes the id passed to Rhino.UI.Panels.PanelDockBar.
    /// </summary>
    [Guid("0E7780CA-F004-4AE7-B918-19E655F7C7B1")]
    public class SimulatePanel:Panel,IPanel
    {
        #region Fields
        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed panel.
        /// </summary>
        internal static SimulatePanel Instance;
        /// <summary>
        /// Same object as DataContext after BuildLayout. Button lambdas read this field when
        /// clicked, not when created, so they act on whichever controller was passed to BuildLayout
        /// last.
        /// </summary>
        SimulationController vm;
        Label lblToolpathName, 
            lblCollisionStatus,
            lblMachineX, 
            lblMachineY, 
            lblMachineZ,
            lblMachineMainAxis,
            lblMachineSecondaryAxis,
            lblSimulationPointA,
            lblSimulationPointC;
        ImageView btnPrev,btnPrevFrame, btnPlay, btnNextFrame, btnNext, btnStop,
            btnClearCollisions, btnAddCollisions, btnDetectCollisions, btnCancelDetection,
                  btnSeekPrevCollision, btnSeekNextCollision;
        Slider spdSimulationSpeed, sldrSimulation;
        NumericMaskedTextBox<int> numSimulationPoint;
        Label lblLastIndex;
        RadioButtonList rdlSimulationMode;
        CheckBox chkToolpathDrawTool,
                 chkToolpathShadeTool,
                 chkMachineDrawStructure,
                 chkMachineShadeStructure,
                 chkToolpathDrawMachine,
                 chkToolpathShadeMachine,
                 chkToolpathDrawToolAxes,
                 chkToolpathDrawOrientationAxes,
                 chkIgnoreToolCollisions,
                 chkIgnoreHolderCollisions,
                 chkIgnoreStaticPartsCollisions,
                 chkStopAtCollisions,
                 chkStopAtReconfigures,
                 chkPreviewCollisionModels;
        #endregion
        #region Designer
        /// <summary>
        /// Sets DataContext first and only then creates and binds the controls, so each new binding
        /// resolves against the given controller at once. With a null model the bindings stay
        /// unresolved and controls show their defaults.
        /// </summary>
        internal void BuildLayout(SimulationController model)
        {
            #region Sub Components
            DataContext = vm = model;
            // One-way: the panel follows IsPanelEnabled but never writes it back.
            this.BindDataContext(c => c.Enabled, (SimulationController m) => m.IsPanelEnabled, DualBindingMode.OneWay);

            lblToolpathName = new Label();
            lblToolpathName.TextBinding.BindDataContext((SimulationController m) => m.ToolpathName);

            // The same !IsPlaying converter gates rewind, both frame steps, fast forward, the
            // index slider and the mode list, so navigation is frozen while playback runs.
            btnPrev = new WidgetFactory.IconButton("resources.VcrPrev16.png", "Rewind", "Go to first movement", () => vm.Rewind(), 24);
            btnPrev.BindDataContext(c => c.Enabled,
                Binding.Property((SimulationController m) => m.IsPlaying).Convert(p => !p));

            // Steps through the CurrentIndex setter, so any clamping at 0 or LastIndex is up to
            // the controller.
            btnPrevFrame = new WidgetFactory.IconButton("resources.VcrPrevFrame16.png", "Playback", "Previous movement", () => vm.CurrentIndex--, 24);
            btnPrevFrame.BindDataContext(c => c.Enabled,
                Binding.Property((SimulationController m) => m.IsPlaying).Convert(p => !p));

            // Toggles IsPlaying. The pause icon given here is only the initial image; the binding
            // below replaces it whenever IsPlaying changes.
            btnPlay = new WidgetFactory.IconButton("resources.VcrPause16.png", "Playback", "Play/Pause", () => vm.IsPlaying = !vm.IsPlaying, 24);
            Image playIcon = WidgetFactory.LoadIcon("resources.VcrPlay16.png", new Size(24, 24));
            Image pauseIcon = WidgetFactory.LoadIcon("resources.VcrPause16.png", new Size(24, 24));
            // The two icons are loaded once and captured by the converter, so toggling swaps
            // cached images instead of reloading the resource each time.
            btnPlay.BindDataContext(c => c.Image,
                Binding.Property((SimulationController m) => m.IsPlaying).Convert(playing => playing ? playIcon : pauseIcon),
                DualBindingMode.OneWay);

            btnNextFrame = new WidgetFactory.IconButton("resources.VcrNextFrame16.png", "Forward", "Next movement", () => vm.CurrentIndex++, 24);
            btnNextFrame.BindDataContext(c => c.Enabled,
                Binding.Property((SimulationController m) => m.IsPlaying).Convert(p => !p));

            btnNext = new WidgetFactory.IconButton("resources.VcrNext16.png", "Skip", "Go to last movement", () => vm.FastForward(), 24);
            btnNext.BindDataContext(c => c.Enabled,
                Binding.Property((SimulationController m) => m.IsPlaying).Convert(p => !p));

            // Calls Shutdown, the same call PanelClosing makes. It has no Enabled binding, so it
            // stays clickable while playing.
            btnStop = WidgetFactory.IconButton.CreateIconButtonTwo("resources.VcrSeek16.png", () => vm.Shutdown(), 24);

            // Speed is an integer step from 1 to 10 with one tick per step.
            spdSimulationSpeed = new Slider
            {
                MinValue = 1,
                MaxValue = 10,
                Orientation = Orientation.Horizontal,
                TickFrequency = 1,
                ToolTip="Simulation speed"
            };
            // No mode is given, so the binding uses the default mode and the slider both shows and
            // sets Speed.
            spdSimulationSpeed.BindDataContext(s => s.Value, (SimulationController m) => m.Speed);
            // MaxValue and TickFrequency are read from LastIndex once, when the layout is built,
            // and are not bound. With a null controller both are 0. With LastIndex 250, the range
            // is 0 to 250 and ticks fall only at 0 and 250.
            sldrSimulation = new Slider
            {
                MinValue = 0,
                MaxValue = vm?.LastIndex ?? 0,
                Orientation = Orientation.Horizontal,
                TickFrequency = (int)Math.Round(vm?.LastIndex ?? 0d),
                ToolTip = "Movements' path index"
            };
            // The slider, the numeric box and the frame buttons all write the same CurrentIndex
            // property, so they show one shared position.
            sldrSimulation.BindDataContext(s => s.Value, (SimulationController m) => m.CurrentIndex);
            sldrSimulation.BindDataContext(c => c.Enabled,
                Binding.Property((SimulationController m) => m.IsPlaying).Convert(p => !p));

            // Sized to 45 pixels; it sits next to the "/ N" label in the speed row.
            numSimulationPoint = WidgetFactory.CreateIntegerInput(false, false);
            numSimulationPoint.Width = 45;
            // Typing a number here sets CurrentIndex directly, which jumps playback to that
            // movement.
            numSimulationPoint.ValueBinding.BindDataContext((SimulationController m) => m.CurrentIndex);
            numSimulationPoint.ToolTip = "Movement's path index";
            lblLastIndex = new Label();
            // For LastIndex 250 the label reads "/ 250". It is one-way because the text is derived
            // and cannot be converted back.
            lblLastIndex.TextBinding.BindDataContext(
                Binding.Property((SimulationController m) => m.LastIndex).Convert(i => $"/ {i}"),
                DualBindingMode.OneWay);

            // The two items use the same string for both arguments, and the mode converter below
            // must use exactly those strings.
            rdlSimulationMode = WidgetFactory.CreateRadioList(Orientation.Horizontal);
            rdlSimulationMode.Items.Add(WidgetFactory.CreateListItem("Free Play", "Free Play"));
            rdlSimulationMode.Items.Add(WidgetFactory.CreateListItem("Simulate With Machine", "Simulate With Machine"));
            // Maps the enum to a key and back. Any mode other than FreePlay shows as "Simulate
            // With Machine", and any selected key other than "Free Play" becomes
            // SimulateWithMachine.
            rdlSimulationMode.SelectedKeyBinding.BindDataContext(
                Binding.Property((SimulationController m) => m.Mode).Convert(
                    v => v == PlaybackMode.FreePlay? "Free Play": "Simulate With Machine",
                    s => s == "Free Play"?PlaybackMode.FreePlay: PlaybackMode.SimulateWithMachine));
            rdlSimulationMode.BindDataContext(c => c.Enabled,
                Binding.Property((SimulationController m) => m.IsPlaying).Convert(p => !p));
            
            // Each draw/shade pair binds Checked to a controller flag. The shade box's Enabled
            // follows its draw flag, so shading can only be toggled while drawing is on.
            chkToolpathDrawTool = WidgetFactory.CreateCheckBox(false, "Draw working tool");
            chkToolpathDrawTool.CheckedBinding.BindDataContext((SimulationController m)=>m.DrawTool);
            chkToolpathShadeTool = WidgetFactory.CreateCheckBox(false, "Shade working tool");
            chkToolpathShadeTool.CheckedBinding.BindDataContext((SimulationController m)=>m.ShadeTool);
            chkToolpathShadeTool.BindDataContext(c => c.Enabled, (SimulationController m) => m.DrawTool, DualBindingMode.OneWay);
            // This box labelled static structure writes DrawMachine, and its shade partner at 136
            // is enabled by DrawMachine.
            chkMachineDrawStructure = WidgetFactory.CreateCheckBox(false, "Draw static machine structure");
            chkMachineDrawStructure.CheckedBinding.BindDataContext((SimulationController m)=>m.DrawMachine);
            // This box labelled "Draw machine" writes DrawStaticMachine, and its shade partner
            // below is enabled by DrawStaticMachine.
            chkToolpathDrawMachine = WidgetFactory.CreateCheckBox(false, "Draw machine");
            chkToolpathDrawMachine.CheckedBinding.BindDataContext((SimulationController m)=>m.DrawStaticMachine);
            chkToolpathShadeMachine = WidgetFactory.CreateCheckBox(false, "Shade machine");
            chkToolpathShadeMachine.CheckedBinding.BindDataContext((SimulationController m)=>m.ShadeStaticMachine);
            chkToolpathShadeMachine.BindDataContext(c => c.Enabled, (SimulationController m) => m.DrawStaticMachine, DualBindingMode.OneWay);
            chkMachineShadeStructure = WidgetFactory.CreateCheckBox(false, "Shade static machine structure");
            chkMachineShadeStructure.CheckedBinding.BindDataContext((SimulationController m)=>m.ShadeMachine);
            chkMachineShadeStructure.BindDataContext(c =>c.Enabled, (SimulationController m)=>m.DrawMachine, DualBindingMode.OneWay);
            chkToolpathDrawToolAxes = WidgetFactory.CreateCheckBox(false, "Draw tool axes");
            chkToolpathDrawToolAxes.CheckedBinding.BindDataContext((SimulationController m)=>m.DrawToolAxes);
            chkToolpathDrawOrientationAxes = WidgetFactory.CreateCheckBox(false, "Draw orientation axes");
            chkToolpathDrawOrientationAxes.CheckedBinding.BindDataContext((SimulationController m) => m.DrawOrientationAxes);
            // These collision checkboxes have no text; their captions come from the string cells
            // beside them in the layout's TableRows.
            chkIgnoreToolCollisions = WidgetFactory.CreateCheckBox();
            chkIgnoreToolCollisions.CheckedBinding.BindDataContext((SimulationController m) => m.IgnoreShankCollisions);
            chkIgnoreHolderCollisions = WidgetFactory.CreateCheckBox();
            chkIgnoreHolderCollisions.CheckedBinding.BindDataContext((SimulationController m) => m.IgnoreHolderCollisions);
            chkIgnoreStaticPartsCollisions = WidgetFactory.CreateCheckBox();
            chkIgnoreStaticPartsCollisions.CheckedBinding.BindDataContext((SimulationController m) => m.IgnoreStaticMachineCollisions);
            chkStopAtCollisions = WidgetFactory.CreateCheckBox();
            chkStopAtCollisions.CheckedBinding.BindDataContext((SimulationController m) => m.StopAtCollisions);

            // Enabled only when CollisionModels holds at least one item; a null list counts as
            // empty. The binding reacts to change notices for the CollisionModels property, not to
            // changes made inside the list.
            btnClearCollisions = WidgetFactory.IconButton.CreateIconButtonTwo("resources.ClearCollisions18.png", () => vm.ClearCollisionModels(), 18);
            btnClearCollisions.BindDataContext(c => c.Enabled,
                Binding.Property((SimulationController m) => m.CollisionModels).Convert(l => (l?.Count ?? 0) > 0),
                DualBindingMode.OneWay);
            // Adding collision objects is blocked while collisions are loading. The cancel button
            // at 170 is bound to the same flag without negation, so exactly one of the two is
            // enabled at any time.
            btnAddCollisions = WidgetFactory.IconButton.CreateIconButtonOne("resources.ShowAlerts18.png", () => vm.AddCollisionObjects(), 18);
            btnAddCollisions.BindDataContext(c => c.Enabled,
                Binding.Property((SimulationController m) => m.AreCollisionsLoading).Convert(b => !b),
                DualBindingMode.OneWay);
            // Uses the same non-empty test as the clear button, so previewing is only possible
            // once collision models exist.
            chkPreviewCollisionModels = WidgetFactory.CreateCheckBox();
            chkPreviewCollisionModels.CheckedBinding.BindDataContext((SimulationController m) => m.PreviewCollisionModels);
            chkPreviewCollisionModels.BindDataContext(c => c.Enabled,
                Binding.Property((SimulationController m) => m.CollisionModels).Convert(l => (l?.Count ?? 0) > 0),
                DualBindingMode.OneWay);
            chkPreviewCollisionModels.ToolTip = "Preview collision models";
            lblCollisionStatus = new Label();
            lblCollisionStatus.TextBinding.BindDataContext((SimulationController m) => m.CollisionStatus);
            // The lambda discards whatever LoadCollisionsAsync returns, so the click handler does
            // not wait for it. Progress is shown through CollisionStatus and AreCollisionsLoading.
            btnDetectCollisions = new WidgetFactory.IconButton("resources.DetectCollisions18.png", "Collisions", "Detect collisions", () => vm.LoadCollisionsAsync(), 18);
            btnDetectCollisions.BindDataContext(c => c.Enabled, (SimulationController m) => m.IsDetectCollisionsEnabled, DualBindingMode.OneWay);
            btnCancelDetection = WidgetFactory.IconButton.CreateIconButtonTwo("resources.Detecting18.png", () => vm.CancelCollisionLoad(), 18);
            btnCancelDetection.BindDataContext(c => c.Enabled, (SimulationController m) => m.AreCollisionsLoading, DualBindingMode.OneWay);
            // Both seek buttons share IsSeekCollisionEnabled. They reuse the frame-step icons at
            // 18 pixels to match the collision row.
            btnSeekPrevCollision = new WidgetFactory.IconButton("resources.VcrPrevFrame16.png", "Playback", "Seek collision", () => vm.SeekPreviousCollision(), 18);
            btnSeekPrevCollision.BindDataContext(c => c.Enabled, (SimulationController m) => m.IsSeekCollisionEnabled, DualBindingMode.OneWay);
            btnSeekNextCollision = new WidgetFactory.IconButton("resources.VcrNextFrame16.png", "Forward", "Seek collision", () => vm.SeekNextCollision(), 18);
            btnSeekNextCollision.BindDataContext(c => c.Enabled, (SimulationController m) => m.IsSeekCollisionEnabled, DualBindingMode.OneWay);

            // Shows the point's X coordinate (indexer 0) with default double formatting, for
            // example 12.5 becomes "12.5". The label is empty when the controller reports
            // Point3d.Unset.
            lblMachineX = new Label();
            lblMachineX.TextBinding.BindDataContext(
                Binding.Property((SimulationController m) => m.MachineLinearCoordinates).Convert(p => p == Point3d.Unset ? "" : $"{p[0]}"),
                DualBindingMode.OneWay);
            // Text turns red while XTravelLimit is true and black otherwise. Y and Z below use the
            // same pattern with indexers 1 and 2 and their own limit flags.
            lblMachineX.BindDataContext(c => c.TextColor,
                Binding.Property((SimulationController m) => m.XTravelLimit).Convert(b => b ? Colors.Red : Colors.Black),
                DualBindingMode.OneWay);
            lblMachineX.BindDataContext(c => c.Enabled, (SimulationController m) => m.AreLinearAxesValuesEnabled, DualBindingMode.OneWay);
            lblMachineY = new Label();
            lblMachineY.TextBinding.BindDataContext(
                Binding.Property((SimulationController m) => m.MachineLinearCoordinates).Convert(p => p == Point3d.Unset ? "" : $"{p[1]}"),
                DualBindingMode.OneWay);
            lblMachineY.BindDataContext(c => c.TextColor,
                Binding.Property((SimulationController m) => m.YTravelLimit).Convert(b => b ? Colors.Red : Colors.Black),
                DualBindingMode.OneWay);
            lblMachineY.BindDataContext(c => c.Enabled, (SimulationController m) => m.AreLinearAxesValuesEnabled, DualBindingMode.OneWay);
            lblMachineZ = new Label();
            lblMachineZ.TextBinding.BindDataContext(
                Binding.Property((SimulationController m) => m.MachineLinearCoordinates).Convert(p => p == Point3d.Unset ? "" : $"{p[2]}"),
                DualBindingMode.OneWay);
            lblMachineZ.BindDataContext(c => c.TextColor,
                Binding.Property((SimulationController m) => m.ZTravelLimit).Convert(b => b ? Colors.Red : Colors.Black),
                DualBindingMode.OneWay);
            lblMachineZ.BindDataContext(c => c.Enabled, (SimulationController m) => m.AreLinearAxesValuesEnabled, DualBindingMode.OneWay);

            // Axis names appear only when Machine is a ThreePlusTwoAxisMachine. Any other machine
            // type, or null, gives an empty label.
            lblMachineMainAxis = new Label();
            lblMachineMainAxis.TextBinding.BindDataContext(
                Binding.Property((SimulationController m) => m.Machine).Convert(m => (m as ThreePlusTwoAxisMachine)?.PrimaryAxisLabel ?? ""));
            lblMachineSecondaryAxis = new Label();
            lblMachineSecondaryAxis.TextBinding.BindDataContext(
                Binding.Property((SimulationController m) => m.Machine).Convert(m => (m as ThreePlusTwoAxisMachine)?.SecondaryAxisLabel ?? ""));
            // Angles are fixed to two decimals, so 90 shows as "90.00", unlike the linear
            // coordinates, which use default formatting.
            lblSimulationPointA = new Label();
            lblSimulationPointA.TextBinding.BindDataContext(
                Binding.Property((SimulationController m) => m.SimulationPoint)
                    .Convert(p => p.PrimaryAxisAngle.ToString("0.00")));
            lblSimulationPointC = new Label();
            lblSimulationPointC.TextBinding.BindDataContext(
                Binding.Property((SimulationController m) => m.SimulationPoint)
                    .Convert(p => p.SecondaryAxisAngle.ToString("0.00")));

            // Its caption is the string placed after it in the rotary axis group.
            chkStopAtReconfigures = WidgetFactory.CreateCheckBox();
            chkStopAtReconfigures.CheckedBinding.BindDataContext((SimulationController m) => m.StopAtReconfigures);

            #endregion

            #region Form
            // Each group box is wrapped in TableLayout.AutoSized so it takes its natural height.
            // Bare strings in Items and TableRows become Eto labels through implicit conversion.
            Content = new TableLayout
            {
                Padding = 5,
                Spacing = new Size(5,5),
                Rows =
                {
                    TableLayout.AutoSized(lblToolpathName),
                    TableLayout.AutoSized(new GroupBox
                    {
                        Text = "Play programming",
                        Padding=5,
                        Content = new TableLayout
                        {
                            Spacing = new Size(2, 2),
                            Rows =
                            {
                                new StackLayout
                                {
                                    // Transport buttons appear in the order first, previous, play,
                                    // next, last, stop.
                                    Orientation=Orientation.Horizontal,
                                    Spacing = 2,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Items =
                                    {
                                        null,
                                        btnPrev,btnPrevFrame, btnPlay, btnNextFrame,btnNext, btnStop,
                                        null
                                    }
                                },
                                new StackLayout
                                {
                                    Orientation = Orientation.Horizontal,
                                    Spacing = 2,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Items =
                                    {
                                        null,
                                        spdSimulationSpeed,numSimulationPoint,lblLastIndex,
                                        null
                                    }
                                },
                                new TableRow(sldrSimulation),
                                new TableRow(rdlSimulationMode)
                            }
                        }
                    }),
                    TableLayout.AutoSized(new GroupBox
                    {
                        Text = "Machine axis position",
                        Padding = 5,
                        Content = new TableLayout
                        {
                            Spacing = new Size(5,5),
                            Rows =
                            {
                                new StackLayout
                                {
                                    Orientation = Orientation.Horizontal,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Spacing = 2,
                                    Items =
                                    {
                                        "X",lblMachineX,null
                                    }
                                },
                                new StackLayout
                                {
                                    Orientation = Orientation.Horizontal,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Spacing = 2,
                                    Items =
                                    {
                                        "Y",lblMachineY,null
                                    }
                                },
                                new StackLayout
                                {
                                    Orientation = Orientation.Horizontal,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Spacing = 2,
                                    Items =
                                    {
                                        "Z",lblMachineZ,null
                                    }
                                }
                            }
                        }
                    }),
                    TableLayout.AutoSized(new GroupBox
                    {
                        Text = "Rotatory axis position",
                        Padding = 5,
                        Content = new TableLayout
                        {
                            Spacing = new Size(5,5),
                            Rows =
                            {
                                new StackLayout
                                {
                                    // The secondary axis row (angle from SecondaryAxisAngle) is
                                    // placed above the primary axis row.
                                    Orientation = Orientation.Horizontal,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Spacing = 2, 
                                    Items =
                                    {
                                        lblMachineSecondaryAxis, lblSimulationPointC,null
                                    }
                                },
                                new StackLayout
                                {
                                    Orientation = Orientation.Horizontal,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Spacing = 2,
                                    Items =
                                    {
                                        lblMachineMainAxis,lblSimulationPointA,null
                                    }
                                },
                                new StackLayout
                                {
                                    Orientation = Orientation.Horizontal,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Spacing = 2,
                                    Items =
                                    {
                                        chkStopAtReconfigures,"Stop at reconfigures",null
                                    }
                                }
                            }
                        }
                    }),

                    TableLayout.AutoSized(new GroupBox
                    {
                        Text = "Draw options",
                        Padding = 5,
                        Content = new TableLayout
                        {
                            Spacing = new Size(2, 2),
                            Rows =
                            {
                                new TableRow(chkToolpathDrawTool,chkToolpathShadeTool),
                                new TableRow(chkMachineDrawStructure,chkMachineShadeStructure),
                                new TableRow(chkToolpathDrawMachine,chkToolpathShadeMachine),
                                new TableRow(chkToolpathDrawToolAxes,chkToolpathDrawOrientationAxes)
                            }
                        }
                    }),
                    TableLayout.AutoSized(new GroupBox
                    {
                        Text = "Collision detection restrictions",
                        Padding=5,
                        Content = new TableLayout
                        {
                            Spacing = new Size(2, 2),
                            Rows =
                            {
                                new TableRow("Ignore tool",chkIgnoreToolCollisions),
                                new TableRow("Ignore holder",chkIgnoreHolderCollisions),
                                new TableRow("Ignore static parts",chkIgnoreStaticPartsCollisions),
                                new TableRow("Stop at collisions",chkStopAtCollisions),
                                new StackLayout
                                {
                                    Orientation=Orientation.Horizontal,
                                    Spacing = 5,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Items =
                                    {
                                        "Collision groups",
                                        null,
                                        chkPreviewCollisionModels,btnClearCollisions, btnAddCollisions
                                    }
                                },
                                new StackLayout
                                {
                                    Orientation = Orientation.Horizontal,
                                    Spacing=5,
                                    VerticalContentAlignment = VerticalAlignment.Center,
                                    Items =
                                    {
                                        lblCollisionStatus,null,btnDetectCollisions,btnCancelDetection,btnSeekPrevCollision,btnSeekNextCollision
                                    }
                                }
                            }
                        }
                        
                    })
                }
                };
            #endregion
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Builds the controls before any controller exists so the panel can be shown right away. A
        /// controller is attached by calling BuildLayout again with a model.
        /// </summary>
        public SimulatePanel()
        {
            Instance = this;
            BuildLayout(null);
        }
        #endregion

        #region IPanel Members

        /// <summary>
        /// Returns the ID of this panel.
        /// </summary>
        internal static Guid PanelID
        {
            // Reflects the Guid attribute on the class, so the value is the same for every
            // instance.
            get { return typeof(SimulatePanel).GUID; }
        }
        #endregion
        #region Panel Events

        /// <summary>
        /// Shuts down playback only when a controller is attached, then records the dock bar the
        /// panel sits in.
        /// </summary>
        public void PanelClosing(uint documentSerialNumber, bool onCloseDocument)
        {
            vm?.Shutdown();
            // PanelDockBar returns the id of the dock bar hosting this panel. Because close, hide
            // and show all write it, the document always holds the latest location.
            RhinoTrimDocument.Instance.SimulatePanelDockId = Rhino.UI.Panels.PanelDockBar(PanelID);
        }

        /// <summary>
        /// Unlike closing, hiding leaves the controller running and only records the dock location.
        /// </summary>
        public void PanelHidden(uint documentSerialNumber, ShowPanelReason reason)
        {
            RhinoTrimDocument.Instance.SimulatePanelDockId = Rhino.UI.Panels.PanelDockBar(PanelID);
        }

        public void PanelShown(uint documentSerialNumber, ShowPanelReason reason)
        {
            // Storing the id on show as well keeps the value current after the panel is moved and
            // reopened.
            RhinoTrimDocument.Instance.SimulatePanelDockId = Rhino.UI.Panels.PanelDockBar(PanelID);
        }
        #endregion
    }
}
