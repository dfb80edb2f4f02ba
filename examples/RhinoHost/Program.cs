// Example host: does Rhino's part of starting RhinoTrim, on the Rhino stand-in (stubs/RhinoCommon):
// sets up the headless Eto platform, makes a document, creates the plug-in, loads it (OnLoad runs the
// licence check), prints the result and the plug-in's message, and shuts it down.
using System;
using Rhino.PlugIns;
using Rhino.UI.Headless;

namespace RhinoHost
{
    static class Program
    {
        static int Main()
        {
            HeadlessPlatform.EnsureInitialized();
            Rhino.RhinoDoc.Create(null);
            var plugIn = new RhinoTrimPlugIn.RhinoTrimPlugIn();
            var result = PlugIn.LoadPlugIn(plugIn, out string message);
            Console.WriteLine("RhinoTrim load: " + result);
            Console.WriteLine("Message: " + message);
            PlugIn.ShutdownPlugIn(plugIn);
            return 0;
        }
    }
}
