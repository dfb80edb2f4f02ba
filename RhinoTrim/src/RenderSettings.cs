/*
 * Exposes display settings as change-notifying properties while keeping no values of its own:
 * every getter reads RhinoTrimDocument.Instance and every setter writes back to it. Each setter
 * runs in one order: normalize the input where a rule applies, compare with the stored value,
 * return if equal, otherwise store and raise OnPropertyChanged with a name from StringTable.gyy.
 * Arrow sizes are capped at 1 and thicknesses clamped to 1 through 6; colors, lengths, row height
 * and transfer plane height are stored as given. Values changed on the document without these
 * setters raise no notification from this object.
 */
using System;
using System.Drawing;

internal class RenderSettings : PropertyNotifier
{
    /// <summary>
    /// Restricts a thickness to 1 through 6 inclusive: 9 becomes 6, 0 or -3 become 1, and 4 passes
    /// unchanged. Every thickness setter below runs its input through here before comparing, so
    /// this class never hands the document a thickness outside that range.
    /// </summary>
    private static int ClampThickness(int value)
    {
        if (value > 6)
        {
            return 6;
        }
        if (value < 1)
        {
            return 1;
        }
        return value;
    }

    /// <summary>
    /// Row height gets no range check, so zero or negative values reach the document unchanged.
    /// </summary>
    internal int MainPanelRowHeight
    {
        get { return RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight; }
        set
        {
            // Returning on an equal value means a binding that writes back the value it just read
            // raises no further notification; every setter here has this guard.
            if (RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.RhinoTrimPanelRowHeight = value;
            // The document is updated before notifying, so a handler that reads the getter in
            // response already sees the new value.
            OnPropertyChanged(StringTable.gyy(34442));
        }
    }

    /// <summary>
    /// System.Drawing.Color equality compares more than the ARGB channels: Color.Red and
    /// Color.FromArgb(255, 0, 0) compare unequal, so replacing one with the other still writes and
    /// notifies. This holds for every color property in this class.
    /// </summary>
    internal Color CutColor
    {
        get { return RhinoTrimDocument.Instance.CutColor; }
        set
        {
            if (RhinoTrimDocument.Instance.CutColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.CutColor = value;
            // Listeners learn which property changed only through the name this lookup returns;
            // each setter in this class passes a different table index.
            OnPropertyChanged(StringTable.gyy(34453));
        }
    }

    /// <summary>
    /// PlungeColor, LeadInColor and LeadOutColor repeat CutColor's steps with no validation, so any
    /// Color is accepted, fully transparent ones included.
    /// </summary>
    internal Color PlungeColor
    {
        get { return RhinoTrimDocument.Instance.PlungeColor; }
        set
        {
            if (RhinoTrimDocument.Instance.PlungeColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.PlungeColor = value;
            OnPropertyChanged(StringTable.gyy(34478));
        }
    }

    internal Color LeadInColor
    {
        get { return RhinoTrimDocument.Instance.LeadInColor; }
        set
        {
            if (RhinoTrimDocument.Instance.LeadInColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.LeadInColor = value;
            OnPropertyChanged(StringTable.gyy(34466));
        }
    }

    internal Color LeadOutColor
    {
        get { return RhinoTrimDocument.Instance.LeadOutColor; }
        set
        {
            if (RhinoTrimDocument.Instance.LeadOutColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.LeadOutColor = value;
            OnPropertyChanged(StringTable.gyy(34486));
        }
    }

    /// <summary>
    /// TransferColor and the color properties after it through TransformPreviewColor keep the same
    /// unchecked compare, store and notify steps, each against its own document property.
    /// </summary>
    internal Color TransferColor
    {
        get { return RhinoTrimDocument.Instance.TransferColor; }
        set
        {
            if (RhinoTrimDocument.Instance.TransferColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.TransferColor = value;
            OnPropertyChanged(StringTable.gyy(34635));
        }
    }

    internal Color LinkColor
    {
        get { return RhinoTrimDocument.Instance.LinkColor; }
        set
        {
            if (RhinoTrimDocument.Instance.LinkColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.LinkColor = value;
            OnPropertyChanged(StringTable.gyy(34649));
        }
    }

    internal Color DrillColor
    {
        get { return RhinoTrimDocument.Instance.DrillColor; }
        set
        {
            if (RhinoTrimDocument.Instance.DrillColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.DrillColor = value;
            OnPropertyChanged(StringTable.gyy(34643));
        }
    }

    internal Color DrillPointColor
    {
        get { return RhinoTrimDocument.Instance.DrillPointColor; }
        set
        {
            if (RhinoTrimDocument.Instance.DrillPointColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.DrillPointColor = value;
            OnPropertyChanged(StringTable.gyy(34662));
        }
    }

    internal Color FirstPointColor
    {
        get { return RhinoTrimDocument.Instance.FirstPointColor; }
        set
        {
            if (RhinoTrimDocument.Instance.FirstPointColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.FirstPointColor = value;
            OnPropertyChanged(StringTable.gyy(34678));
        }
    }

    internal Color LastPointColor
    {
        get { return RhinoTrimDocument.Instance.LastPointColor; }
        set
        {
            if (RhinoTrimDocument.Instance.LastPointColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.LastPointColor = value;
            OnPropertyChanged(StringTable.gyy(34566));
        }
    }

    internal Color CutterColor
    {
        get { return RhinoTrimDocument.Instance.CutterColor; }
        set
        {
            if (RhinoTrimDocument.Instance.CutterColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.CutterColor = value;
            OnPropertyChanged(StringTable.gyy(34581));
        }
    }

    internal Color ShankColor
    {
        get { return RhinoTrimDocument.Instance.ShankColor; }
        set
        {
            if (RhinoTrimDocument.Instance.ShankColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.ShankColor = value;
            OnPropertyChanged(StringTable.gyy(34601));
        }
    }

    internal Color HolderColor
    {
        get { return RhinoTrimDocument.Instance.HolderColor; }
        set
        {
            if (RhinoTrimDocument.Instance.HolderColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.HolderColor = value;
            OnPropertyChanged(StringTable.gyy(34620));
        }
    }

    internal Color MachineColor
    {
        get { return RhinoTrimDocument.Instance.MachineColor; }
        set
        {
            if (RhinoTrimDocument.Instance.MachineColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.MachineColor = value;
            OnPropertyChanged(StringTable.gyy(34608));
        }
    }

    internal Color CollisionColor
    {
        get { return RhinoTrimDocument.Instance.CollisionColor; }
        set
        {
            if (RhinoTrimDocument.Instance.CollisionColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.CollisionColor = value;
            OnPropertyChanged(StringTable.gyy(34757));
        }
    }

    internal Color ReconfigureColor
    {
        get { return RhinoTrimDocument.Instance.ReconfigureColor; }
        set
        {
            if (RhinoTrimDocument.Instance.ReconfigureColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.ReconfigureColor = value;
            OnPropertyChanged(StringTable.gyy(34772));
        }
    }

    internal Color HoleColor
    {
        get { return RhinoTrimDocument.Instance.HoleColor; }
        set
        {
            if (RhinoTrimDocument.Instance.HoleColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.HoleColor = value;
            OnPropertyChanged(StringTable.gyy(34789));
        }
    }

    internal Color HolePointColor
    {
        get { return RhinoTrimDocument.Instance.HolePointColor; }
        set
        {
            if (RhinoTrimDocument.Instance.HolePointColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.HolePointColor = value;
            OnPropertyChanged(StringTable.gyy(34815));
        }
    }

    internal Color TransformPreviewColor
    {
        get { return RhinoTrimDocument.Instance.TransformPreviewColor; }
        set
        {
            if (RhinoTrimDocument.Instance.TransformPreviewColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.TransformPreviewColor = value;
            OnPropertyChanged(StringTable.gyy(34702));
        }
    }

    /// <summary>
    /// Each reference-frame axis has its own color, while arrow length, size and thickness exist
    /// once for the frame rather than per axis.
    /// </summary>
    internal Color RFrameXAxisColor
    {
        get { return RhinoTrimDocument.Instance.RFrameXAxisColor; }
        set
        {
            if (RhinoTrimDocument.Instance.RFrameXAxisColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.RFrameXAxisColor = value;
            OnPropertyChanged(StringTable.gyy(34708));
        }
    }

    internal Color RFrameYAxisColor
    {
        get { return RhinoTrimDocument.Instance.RFrameYAxisColor; }
        set
        {
            if (RhinoTrimDocument.Instance.RFrameYAxisColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.RFrameYAxisColor = value;
            OnPropertyChanged(StringTable.gyy(34725));
        }
    }

    internal Color RFrameZAxisColor
    {
        get { return RhinoTrimDocument.Instance.RFrameZAxisColor; }
        set
        {
            if (RhinoTrimDocument.Instance.RFrameZAxisColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.RFrameZAxisColor = value;
            OnPropertyChanged(StringTable.gyy(34742));
        }
    }

    /// <summary>
    /// Lengths have no bound and use exact double equality: negative or zero values are stored, and
    /// a value that differs only by rounding, such as 0.1 + 0.2 against 0.3, counts as a change and
    /// notifies.
    /// </summary>
    internal double RFrameAxisArrowLength
    {
        get { return RhinoTrimDocument.Instance.RFrameAxisArrowLength; }
        set
        {
            if (RhinoTrimDocument.Instance.RFrameAxisArrowLength == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.RFrameAxisArrowLength = value;
            OnPropertyChanged(StringTable.gyy(33863));
        }
    }

    /// <summary>
    /// Sizes are capped from above only: 2.5 is stored as 1, 0.4 is kept, and a negative size is
    /// stored as given.
    /// </summary>
    internal double RFrameAxisArrowSize
    {
        get { return RhinoTrimDocument.Instance.RFrameAxisArrowSize; }
        set
        {
            // The cap is applied before the comparison, so with 1 stored, setting 5 is capped to
            // 1, matches, and returns without storing or notifying.
            double size = Math.Min(value, 1d);
            if (RhinoTrimDocument.Instance.RFrameAxisArrowSize == size)
            {
                return;
            }
            RhinoTrimDocument.Instance.RFrameAxisArrowSize = size;
            OnPropertyChanged(StringTable.gyy(33901));
        }
    }

    internal int RFrameAxisArrowThickness
    {
        get { return RhinoTrimDocument.Instance.RFrameAxisArrowThickness; }
        set
        {
            // Clamped before the comparison: setting 0 stores 1, and with 6 stored, setting 10
            // becomes 6, matches, and raises nothing.
            int thickness = ClampThickness(value);
            if (RhinoTrimDocument.Instance.RFrameAxisArrowThickness == thickness)
            {
                return;
            }
            RhinoTrimDocument.Instance.RFrameAxisArrowThickness = thickness;
            OnPropertyChanged(StringTable.gyy(33913));
        }
    }

    /// <summary>
    /// The tool axis uses the reference frame's scheme for a single axis: color and length stored
    /// as given, size capped at 1, thickness clamped to 1 through 6.
    /// </summary>
    internal Color ToolAxisColor
    {
        get { return RhinoTrimDocument.Instance.ToolAxisColor; }
        set
        {
            if (RhinoTrimDocument.Instance.ToolAxisColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.ToolAxisColor = value;
            OnPropertyChanged(StringTable.gyy(33794));
        }
    }

    internal double ToolAxisArrowLength
    {
        get { return RhinoTrimDocument.Instance.ToolAxisArrowLength; }
        set
        {
            if (RhinoTrimDocument.Instance.ToolAxisArrowLength == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.ToolAxisArrowLength = value;
            OnPropertyChanged(StringTable.gyy(33808));
        }
    }

    internal double ToolAxisArrowSize
    {
        get { return RhinoTrimDocument.Instance.ToolAxisArrowSize; }
        set
        {
            // Math.Min returns NaN for a NaN input, and NaN never equals the stored value, so each
            // NaN assignment writes to the document and notifies again.
            double size = Math.Min(value, 1d);
            if (RhinoTrimDocument.Instance.ToolAxisArrowSize == size)
            {
                return;
            }
            RhinoTrimDocument.Instance.ToolAxisArrowSize = size;
            OnPropertyChanged(StringTable.gyy(33852));
        }
    }

    internal int ToolAxisArrowThickness
    {
        get { return RhinoTrimDocument.Instance.ToolAxisArrowThickness; }
        set
        {
            int thickness = ClampThickness(value);
            if (RhinoTrimDocument.Instance.ToolAxisArrowThickness == thickness)
            {
                return;
            }
            RhinoTrimDocument.Instance.ToolAxisArrowThickness = thickness;
            OnPropertyChanged(StringTable.gyy(33998));
        }
    }

    /// <summary>
    /// Curve side arrows follow the same color, length, size and thickness scheme, with the same
    /// normalization on size and thickness.
    /// </summary>
    internal Color CurveSideArrowColor
    {
        get { return RhinoTrimDocument.Instance.CurveSideArrowColor; }
        set
        {
            if (RhinoTrimDocument.Instance.CurveSideArrowColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.CurveSideArrowColor = value;
            OnPropertyChanged(StringTable.gyy(34005));
        }
    }

    internal double CurveSideArrowLength
    {
        get { return RhinoTrimDocument.Instance.CurveSideArrowLength; }
        set
        {
            if (RhinoTrimDocument.Instance.CurveSideArrowLength == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.CurveSideArrowLength = value;
            OnPropertyChanged(StringTable.gyy(34017));
        }
    }

    internal double CurveSideArrowSize
    {
        get { return RhinoTrimDocument.Instance.CurveSideArrowSize; }
        set
        {
            // With 0.75 stored, setting 1.2 stores 1 and notifies; setting 1.2 again is capped to
            // 1, matches, and returns.
            double size = Math.Min(value, 1d);
            if (RhinoTrimDocument.Instance.CurveSideArrowSize == size)
            {
                return;
            }
            RhinoTrimDocument.Instance.CurveSideArrowSize = size;
            OnPropertyChanged(StringTable.gyy(33934));
        }
    }

    internal int CurveSideArrowThickness
    {
        get { return RhinoTrimDocument.Instance.CurveSideArrowThickness; }
        set
        {
            int thickness = ClampThickness(value);
            if (RhinoTrimDocument.Instance.CurveSideArrowThickness == thickness)
            {
                return;
            }
            RhinoTrimDocument.Instance.CurveSideArrowThickness = thickness;
            OnPropertyChanged(StringTable.gyy(33945));
        }
    }

    /// <summary>
    /// Curve direction arrows repeat the four-setting scheme; only the size and thickness setters
    /// alter their input.
    /// </summary>
    internal Color CurveDirectionArrowColor
    {
        get { return RhinoTrimDocument.Instance.CurveDirectionArrowColor; }
        set
        {
            if (RhinoTrimDocument.Instance.CurveDirectionArrowColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.CurveDirectionArrowColor = value;
            OnPropertyChanged(StringTable.gyy(33953));
        }
    }

    internal double CurveDirectionArrowLength
    {
        get { return RhinoTrimDocument.Instance.CurveDirectionArrowLength; }
        set
        {
            if (RhinoTrimDocument.Instance.CurveDirectionArrowLength == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.CurveDirectionArrowLength = value;
            OnPropertyChanged(StringTable.gyy(34122));
        }
    }

    internal double CurveDirectionArrowSize
    {
        get { return RhinoTrimDocument.Instance.CurveDirectionArrowSize; }
        set
        {
            double size = Math.Min(value, 1d);
            if (RhinoTrimDocument.Instance.CurveDirectionArrowSize == size)
            {
                return;
            }
            RhinoTrimDocument.Instance.CurveDirectionArrowSize = size;
            OnPropertyChanged(StringTable.gyy(34156));
        }
    }

    internal int CurveDirectionArrowThickness
    {
        get { return RhinoTrimDocument.Instance.CurveDirectionArrowThickness; }
        set
        {
            int thickness = ClampThickness(value);
            if (RhinoTrimDocument.Instance.CurveDirectionArrowThickness == thickness)
            {
                return;
            }
            RhinoTrimDocument.Instance.CurveDirectionArrowThickness = thickness;
            OnPropertyChanged(StringTable.gyy(34164));
        }
    }

    /// <summary>
    /// Orientation axis settings use the same scheme: color and length unchecked, size capped,
    /// thickness clamped.
    /// </summary>
    internal Color OrientationAxisColor
    {
        get { return RhinoTrimDocument.Instance.OrientationAxisColor; }
        set
        {
            if (RhinoTrimDocument.Instance.OrientationAxisColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.OrientationAxisColor = value;
            OnPropertyChanged(StringTable.gyy(34073));
        }
    }

    internal double OrientationAxisArrowLength
    {
        get { return RhinoTrimDocument.Instance.OrientationAxisArrowLength; }
        set
        {
            if (RhinoTrimDocument.Instance.OrientationAxisArrowLength == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.OrientationAxisArrowLength = value;
            OnPropertyChanged(StringTable.gyy(34086));
        }
    }

    internal double OrientationAxisArrowSize
    {
        get { return RhinoTrimDocument.Instance.OrientationAxisArrowSize; }
        set
        {
            double size = Math.Min(value, 1d);
            if (RhinoTrimDocument.Instance.OrientationAxisArrowSize == size)
            {
                return;
            }
            RhinoTrimDocument.Instance.OrientationAxisArrowSize = size;
            OnPropertyChanged(StringTable.gyy(34249));
        }
    }

    internal int OrientationAxisArrowThickness
    {
        get { return RhinoTrimDocument.Instance.OrientationAxisArrowThickness; }
        set
        {
            int thickness = ClampThickness(value);
            if (RhinoTrimDocument.Instance.OrientationAxisArrowThickness == thickness)
            {
                return;
            }
            RhinoTrimDocument.Instance.OrientationAxisArrowThickness = thickness;
            OnPropertyChanged(StringTable.gyy(34258));
        }
    }

    internal Color CurvePreviewColor
    {
        get { return RhinoTrimDocument.Instance.CurvePreviewColor; }
        set
        {
            if (RhinoTrimDocument.Instance.CurvePreviewColor == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.CurvePreviewColor = value;
            OnPropertyChanged(StringTable.gyy(34288));
        }
    }

    /// <summary>
    /// Curve preview thickness shares the 1 through 6 clamp used by the arrow thicknesses, so 7 is
    /// stored as 6.
    /// </summary>
    internal int CurvePreviewThickness
    {
        get { return RhinoTrimDocument.Instance.CurvePreviewThickness; }
        set
        {
            int thickness = ClampThickness(value);
            if (RhinoTrimDocument.Instance.CurvePreviewThickness == thickness)
            {
                return;
            }
            RhinoTrimDocument.Instance.CurvePreviewThickness = thickness;
            OnPropertyChanged(StringTable.gyy(34178));
        }
    }

    /// <summary>
    /// Height is stored as given with no bound, so a negative or zero height reaches the document
    /// unchanged.
    /// </summary>
    internal double TransferPlaneHeight
    {
        get { return RhinoTrimDocument.Instance.TransferPlaneHeight; }
        set
        {
            if (RhinoTrimDocument.Instance.TransferPlaneHeight == value)
            {
                return;
            }
            RhinoTrimDocument.Instance.TransferPlaneHeight = value;
            OnPropertyChanged(StringTable.gyy(34216));
        }
    }

    /// <summary>
    /// Nothing is stored per instance, so separate RenderSettings objects read the same document
    /// values, but each raises notifications only for writes made through itself.
    /// </summary>
    public RenderSettings()
    {
    }
}
