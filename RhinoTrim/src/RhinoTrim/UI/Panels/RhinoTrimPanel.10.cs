using Eto.Drawing;
using Eto.Forms;
using Control = Eto.Forms.Control;
using Panel = Eto.Forms.Panel;

namespace RhinoTrim.UI.Panels
{
    public partial class RhinoTrimPanel : Panel, Rhino.UI.IPanel
    {
    }
}
