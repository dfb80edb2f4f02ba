/*
 * Backs a modeless program editing window: the constructor creates the dialog, places it at the
 * document's saved location, parents it to Rhino's main window and shows it. Its properties read
 * and write the program model held by the given node, and each setter raises change notifications
 * only when the value really differs, so bound controls refresh. Export runs the program through
 * ProgramPoster and either displays the result or writes it to a chosen file. Browsing and point
 * picking fill in the settings path and the origin, and picking hides the window while Rhino takes
 * input.
 */
using System;
using System.IO;
using Rhino.UI;

internal class ProgramWindowPresenter : PropertyNotifier
{
    private PostDialog editor;
    private bool isFormEnabled;

    internal ProgramWindowPresenter(ProgramNode cell)
    {
        Cell = cell;
        isFormEnabled = true;
        editor = new PostDialog(this);
        // The saved location is converted to a point before the window is shown, so it opens where
        // it was last kept.
        WidgetFactory.PlaceWindow(editor, RhinoTrimDocument.Instance.ProgramFormLocation.ToPoint());
        editor.Owner = Rhino.UI.RhinoEtoApp.MainWindow;

        editor.Show();
    }
    /// <summary>
    /// True only when the editor exists, is visible and has finished loading.
    /// </summary>
    internal bool IsOpen => editor?.Visible == true && editor.Loaded ? true : false;
    internal ProgramNode Cell { get; private set; }
    private RhinoTrim.Models.Program program => Cell.ProgramModel;

    private void HideForm()
    {
        editor?.Minimize();
        isFormEnabled = false;
        // The flag is cleared before the notification is raised, so listeners read the new value.
        OnPropertyChanged(StringTable.Get(38057));
    }
    private void ShowForm()
    {
        editor?.BringToFront();
        isFormEnabled = true;
        OnPropertyChanged(StringTable.Get(38079));
    }
    internal void CloseForm() => editor?.Close();
    internal void SaveFormLocation()
    {
        // Only the window position is kept; then the program list ends its edit session, which
        // enables the program buttons again.
        RhinoTrimDocument.Instance.ProgramFormLocation = new RhinoTrim.Models.WindowLocation(editor.Location);
        RhinoTrimDocument.Programs.ClearEditSession();
    }
    internal void ExportProgram()
    {
        // TryCreate fails for an empty or relative setting; the dialog then keeps its own default
        // directory.
        bool useDirectory = Uri.TryCreate(RhinoTrim.RhinoTrim.DefaultProgramLocation, UriKind.Absolute, out Uri directory);
        string extension = RhinoTrim.RhinoTrim.DefaultProgramExtension;
        try
        {
            // Evaluation licenses only see the generated code in a viewer; every other license
            // type goes through the save dialog and writes a file.
            switch (RhinoTrimDocument.License.LicenseType)
            {
                case LicenseManager.LicenseType.Evaluation:
                    new TextViewerDialog(ProgramPoster.GenerateProgram(Cell.ProgramModel)).Show();
                    break;
                default:
                    string fileName = DocumentResourceFiles.SanitizeFileName(Name);

                    // If sanitizing leaves no usable name, a fixed name from the string table is
                    // used instead; the extension is appended in both cases.
                    fileName = string.IsNullOrEmpty(fileName) ? StringTable.Get(38221) + extension : fileName + extension;

                    Eto.Forms.SaveFileDialog saveFileDialog = new Eto.Forms.SaveFileDialog
                    {
                        FileName = fileName
                    };

                    if (useDirectory)
                        saveFileDialog.Directory = directory;

                    // A cancelled dialog returns here, before anything is logged or written.
                    if (saveFileDialog.ShowDialog(editor) != Eto.Forms.DialogResult.Ok)
                        return;

                    Rhino.RhinoApp.WriteLine(StringTable.Get(38214) + Name + StringTable.Get(38224) + saveFileDialog.FileName + StringTable.Get(38244));
                    // WriteAllText replaces any existing file at the chosen path.
                    File.WriteAllText(saveFileDialog.FileName, ProgramPoster.GenerateProgram(program));

                    if (RhinoTrim.RhinoTrim.OpenProgramAfterPosting)
                    {
                        // The file is already written at this point, so a failure to open it only
                        // loses the preview.
                        try
                        {
                            System.Diagnostics.Process.Start(saveFileDialog.FileName);
                        }
                        catch (Exception)
                        {
                            // Opening process may have been blocked by another application
                        }
                    }
                    break;
            }
        }
        catch (ProgramPoster.PostProcessException exception)
        {
            Dialogs.ShowMessage(exception.Message, exception.Title);
        }
        catch (Exception)
        {
            new MessageDialog(StringTable.Get(38246)).ShowModal();
        }
    }
    internal void BrowsePostProcessor()
    {
        bool useDirectory = Uri.TryCreate(RhinoTrim.RhinoTrim.DefaultPostProcessorLocation, UriKind.Absolute, out Uri directory);
        Eto.Forms.OpenFileDialog openFileDialog = new Eto.Forms.OpenFileDialog
        {
            Title = StringTable.Get(38162),
            Filters =
            {
                new Eto.Forms.FileFilter(StringTable.Get(38197), new[]{ StringTable.Get(38366), StringTable.Get(38356) }),
            },
            CheckFileExists = true
        };

        if (useDirectory)
            openFileDialog.Directory = directory;

        if (openFileDialog.ShowDialog(editor) != Eto.Forms.DialogResult.Ok)
            return;

        // Assigning through the property, not the model, raises the notifications that enable the
        // post button.
        PostSettingsPath = openFileDialog.FileName;
    }
    internal void PickPostOrigin()
    {
        // The window is minimized and marked disabled because it is modeless and could otherwise
        // still be clicked while Rhino waits for a point.
        HideForm();

        // acceptNothing lets the user finish without a point; the origin changes only on Success,
        // so a cancel keeps the previous value.
        if (Rhino.Input.RhinoGet.GetPoint(StringTable.Get(38354), acceptNothing: true, out Rhino.Geometry.Point3d origin) == Rhino.Commands.Result.Success)
            PostOrigin = origin;

        // Runs whatever the pick result was, so the window always comes back.
        ShowForm();
    }
    /// <summary>
    ///     Allow user input on forms; disabled while a point is being picked in Rhino
    ///     (forms don't use a modal - meaning you can still click on
    ///     the form even though another window is active)
    /// </summary>
    internal bool IsFormEnabled => isFormEnabled;
    /// <summary>
    ///     Enables and disables postprocess button within form
    /// </summary>
    internal bool IsPostButtonEnabled => !string.IsNullOrEmpty(PostSettingsPath);
    internal string Name
    {
        get => program.Name;
        set
        {
            if (Cell.Name != value)
            {
                Cell.Name = value;
                OnPropertyChanged(StringTable.Get(38389));
            }
        }
    }
    /// <summary>
    /// The path is stored in the program's Notes field; IsPostButtonEnabled is computed from it, so
    /// clearing the path disables posting.
    /// </summary>
    internal string PostSettingsPath
    {
        get => program.Notes;
        set
        {
            if (program.Notes != value)
            {
                program.Notes = value;
                OnPropertyChanged(StringTable.Get(38386));
                OnPropertyChanged(StringTable.Get(38275));
            }
        }
    }
    internal Rhino.Geometry.Point3d PostOrigin
    {
        get => program.Origin;
        set
        {
            // Point3d inequality compares coordinates exactly, so any tiny change counts as a
            // change.
            if (program.Origin != value)
            {
                program.Origin = value;
                OnPropertyChanged(StringTable.Get(38319));
            }
        }
    }
    internal bool IgnoreMachineLinearLimits 
    {
        // Stored in the program's IsActive flag; the setter notifies only when the flag flips.
        get => program.IsActive;
        set
        {
            var oldLimits = program.IsActive;
            if (oldLimits != value)
            {
                program.IsActive = value;
                OnPropertyChanged(StringTable.Get(38306));
            }
        }
    }
}
