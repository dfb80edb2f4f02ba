using System.Collections.Generic;
using Rhino.PlugIns;
using Rhino.FileIO;
using Rhino.UI;

namespace RhinoTrimPlugIn
{
    /// <summary>
    /// <para>Every RhinoCommon .rhp assembly must have one and only one PlugIn-derived
    /// class. DO NOT create instances of this class yourself. It is the
    /// responsibility of Rhino to create an instance of this class.</para>
    /// <para>To complete plug-in information, please also see all PlugInDescription
    /// attributes in AssemblyInfo.cs (you might need to click "Project" ->
    /// "Show All Files" to see it in the "Solution Explorer" window).</para>
    /// </summary>
    public class RhinoTrimPlugIn : Rhino.PlugIns.PlugIn
    {
      public static RhinoTrimPlugIn Instance { get; private set; }

      public RhinoTrimPlugIn()
      {
        // Instance is set here because Rhino, not the plug-in, creates this object.
        Instance = this;
      }

      /// <summary>
      /// Loading at startup lets RhinoTrim initialise before any document is opened, so
      /// ReadDocument always finds it ready.
      /// </summary>
      public override PlugInLoadTime LoadTime
      {
        get { return Rhino.PlugIns.PlugInLoadTime.AtStartup; }
      }
      protected override Rhino.PlugIns.LoadReturnCode OnLoad(ref string errorMessage)
      {
        // A false return aborts loading quietly; RhinoTrim is expected to fill errorMessage, since
        // no dialog is shown.
        if (!RhinoTrim.RhinoTrim.OnLoad(this, ref errorMessage))
          return LoadReturnCode.ErrorNoDialog;

        return base.OnLoad(ref errorMessage);
      }
      protected override void OnShutdown()
      {
        // RhinoTrim is shut down before the base class so it can still use the plug-in during
        // cleanup.
        RhinoTrim.RhinoTrim.OnShutdown(this);
        base.OnShutdown();
      }
      protected override bool ShouldCallWriteDocument(FileWriteOptions options)
      {
        // don't get called when writing geometry-only or selected objects only
        return !(options.WriteGeometryOnly || options.WriteSelectedObjectsOnly);
      }
      /// <summary>
      /// Data written here is only read back by ReadDocument, so the two must keep the same layout
      /// and order in RhinoTrim.
      /// </summary>
      protected override void WriteDocument(Rhino.RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
      {
        RhinoTrim.RhinoTrim.WriteDocument(doc, archive, options);
      }
      protected override void ReadDocument(Rhino.RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
      {
        RhinoTrim.RhinoTrim.ReadDocument(doc, archive, options);
      }
      protected override void OptionsDialogPages(List<OptionsDialogPage> pages)
      {
        pages.Add(new RhinoTrim.UI.OptionsPage());
      }
      protected override void DocumentPropertiesDialogPages(Rhino.RhinoDoc doc, List<OptionsDialogPage> pages)
      {
        pages.Add(new RhinoTrim.UI.DocumentPropertiesPage());
      }
    }
}
