/*
 * Lets a user edit a post-processor settings object in an Eto window that stays open beside Rhino,
 * then write it to a resource file. The constructor places and shows the window, and each property
 * below passes edits straight into the held PostSettings object. Any real change sets a dirty
 * flag, which together with a known file path enables Save. Save writes to the current path, while
 * SaveAs first asks for a new one and adopts it; both clear the flag and refresh the Save button
 * and the title. When the closing event reaches HandleClosing it may offer to save, unless
 * CloseForm marked the close as started by code. SaveWindowLocation records where the window was
 * and resets that mark.
 */
using Newtonsoft.Json;
using RhinoTrim.Models;
using System;
using Eto.Forms;
using Rhino.UI;
using System.IO;
using Rhino;
using System.ComponentModel;

internal class PostSettingsForm : PropertyNotifier
{
    /// <summary>
    /// Every property below reads and writes this object directly, and the class keeps no earlier
    /// snapshot, so there is nothing to revert to if the user closes without saving.
    /// </summary>
    PostSettings Settings;
    /// <summary>
    /// Destination for Save. Null or empty means no file yet, which keeps Save disabled, skips the
    /// close prompt and makes FormTitle fall back to "Post Settings". SaveAs replaces it only after
    /// a write succeeds.
    /// </summary>
    string FilePath;
    /// <summary>
    /// Created once in the constructor; nothing in this class sets it back to null, so later code
    /// can keep using it after the window has closed.
    /// </summary>
    SettingsForm _window;
    /// <summary>
    /// True only between CloseForm(true) and the next SaveWindowLocation; while true, HandleClosing
    /// returns at once without prompting.
    /// </summary>
    bool _isClosing = false;
    /// <summary>
    /// Set by any property setter that records a real change; cleared only after Save or SaveAs
    /// finishes writing, so switching a value back to its original still leaves the form dirty.
    /// </summary>
    bool _dirty = false;

     /// <summary>
    /// Constructs a new instance of the Dialog controller that will allow user to edit and save data.
    /// </summary>
    internal PostSettingsForm(PostSettings settings, string filePath)
    {
        Settings = settings;
        FilePath = filePath;
        // The window is handed this controller and owned by Rhino's main window, so it is tied to
        // the host application's window rather than floating on its own.
        _window = new SettingsForm(this)
        {
            Owner = RhinoEtoApp.MainWindow
        };

        // Reuses the position that SaveWindowLocation stored in the document, converted back to a
        // point, so the form reopens where the user last left it.
        WidgetFactory.PlaceWindow(_window, RhinoTrimDocument.Instance.PostSettingsFormLocation.ToPoint());
        // Showing happens last, after owner and position are set, so the window appears in place
        // rather than moving once it is already visible.
        _window.Show();
    }

    /// <summary>
    /// Because _window is never cleared, the null test alone is not enough to spot a closed form;
    /// Visible and Loaded must both still be true as well.
    /// </summary>
    internal bool IsOpen
    {
        get
        {
            // return true if this form still exists, is visible and is loaded
            return _window is object && 
                   _window.Visible &&
                   _window.Loaded;
        }
    }

    /// <summary>
    /// Only IsSaveButtonEnabled is re-announced, since FormTitle depends on FilePath alone. With a
    /// path set, the first edit turns Save on; with no path, _dirty becomes true but the button
    /// stays off until SaveAs supplies one.
    /// </summary>
    void SetDirty()
    {
        _dirty = true;
        OnPropertyChanged("IsSaveButtonEnabled");
    }

    /// <summary>
    /// Pass true when code, not the user, closes the window, so HandleClosing skips its save
    /// prompt; false keeps the prompt. If the window reference is null, nothing happens and the
    /// flag is left as it was.
    /// </summary>
    internal void CloseForm(bool value)
    {
        var win = _window;
        if (win is object)
        {
            // The flag must be set before Close, because the closing event that reads it runs
            // during the Close call.
            _isClosing = value;
            _window.Close();
        }
    }

    /// <summary>
    /// Writes the current settings to FilePath whether or not anything changed. It does not check
    /// the path itself, so callers rely on IsSaveButtonEnabled (dirty and a non-empty path) to
    /// decide when to offer it.
    /// </summary>
    internal void Save()
    {
        var filePath = FilePath;
        var settings = Settings;
        var addIfNotExists = true;

        // Same third argument as in SaveAs. Any exception from the write passes straight to the
        // caller, and HandleClosing catches it to keep the window open.
        DocumentResourceFiles.WriteFile(filePath,
                                        settings,
                                        addIfNotExists);

        // Reached only after a successful write, so a failed save leaves the form dirty and Save
        // still enabled.
        _dirty = false;
        OnPropertyChanged("IsSaveButtonEnabled");
        // FilePath is unchanged here, but the title is announced again just as SaveAs does after a
        // save.
        OnPropertyChanged("FormTitle");
    }
    
    /// <summary>
    /// Asks for a new file, writes the settings there and, only if that works, makes it the path
    /// that later Saves use. The dialog's owner is the settings window.
    /// </summary>
    internal void SaveAs()
    {
        Uri uri;
        // The default location must parse as an absolute URI; a relative, empty or malformed value
        // makes TryCreate return false, and the dialog then opens in its own default folder.
        var isDefaultPath = Uri.TryCreate(RhinoTrim.RhinoTrim.DefaultPostProcessorLocation, UriKind.Absolute, out uri);

        // Proposes the name RhinoTrimPost and offers a single filter entry that matches both
        // .rtpost and .xml files.
        var dlg = new SaveFileDialog()
        {
            FileName = "RhinoTrimPost",
            Filters =
                {
                    new FileFilter("RhinoTrim Post Processors (*.rtpost)", 
                                   "*.rtpost", 
                                   "*.xml")
                }
        };

        if (isDefaultPath)
        {
            dlg.Directory = uri;
        }

        // Any result other than Ok, such as the user cancelling, leaves the file, FilePath and the
        // dirty flag as they were.
        if (dlg.ShowDialog(_window) == DialogResult.Ok)
        {
            // Leading and trailing spaces are trimmed, so a name typed as " mill.rtpost " is saved
            // as "mill.rtpost".
            var filePath = dlg.FileName.Trim();

            // The write comes before FilePath is replaced. If it throws, the exception is not
            // caught here, the old path stays in use and the form stays dirty.
            DocumentResourceFiles.WriteFile(filePath, 
                                            Settings, 
                                            true);

            // From here on, FormTitle shows this path and a plain Save writes to it.
            FilePath = filePath;
            _dirty = false;
            OnPropertyChanged("IsSaveButtonEnabled");
            OnPropertyChanged("FormTitle");
        }
    }

    /// <summary>
    /// This stores the window position in the document so the next form opens in the same place,
    /// then tells Programs the form is gone, which enables New and Edit post-processor again. It
    /// also clears _isClosing, so a later close that was not started through CloseForm prompts again.
    /// </summary>
    internal void SaveWindowLocation()
    {
        _isClosing = false;

        // The stored WindowLocation is what the constructor turns back into a point the next time
        // the form opens.
        RhinoTrimDocument.Instance.PostSettingsFormLocation = new WindowLocation(_window.Location);

        RhinoTrimDocument.Programs.ClearPostProcessor();
    }

    /// <summary>
    /// This sets e.Cancel only when the requested save fails, so the window stays open with its
    /// changes. The only choice offered is whether to save first, through a Yes/No box.
    /// </summary>
    internal void HandleClosing(object sender, 
                                CancelEventArgs e)
    {
        // Closing was requested by code, no prompt needed.
        if (_isClosing)
        {
            // The flag is not reset here; it stays true until SaveWindowLocation clears it.
            return;
        }
        else
        {
            // only ask when there are unsaved changes and a file to save them to.
            if (!_dirty || 
                string.IsNullOrEmpty(FilePath))
            {
                // When there is no path, the window closes without asking even if there are edits,
                // and those edits are never written to a file.
                return;
            }

            // Answering No lets the close go ahead and leaves the file on disk unchanged.
            var result = MessageBox.Show(
                "Save Post processsor settings before closing?", 
                MessageBoxButtons.YesNo, 
                MessageBoxType.Information,
                MessageBoxDefaultButton.Default);

            if (result == DialogResult.Yes)
            {
                // If Save throws, the error is shown and closing is cancelled, so the changes
                // stay in the open form.
                try
                {
                    Save();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, MessageBoxType.Error);
                    e.Cancel = true;
                }
            }
        }
    }

    /// <summary>
    /// Example: after an edit with FilePath "a.rtpost" this is true; after Save or SaveAs it is
    /// false again; with an empty path it stays false no matter how many edits are made.
    /// </summary>
    internal bool IsSaveButtonEnabled { get { return _dirty && !string.IsNullOrEmpty(FilePath); } }
    /// <summary>
    /// Always true, because SaveAs gets its path from the dialog and does not need an existing
    /// FilePath.
    /// </summary>
    internal bool IsSaveAsButtonEnabled { get { return true; } }

    /// <summary>
    /// Shows the full saved path once one exists. It is re-announced after Save and SaveAs but not
    /// after edits, so it carries no unsaved-changes marker.
    /// </summary>
    internal string FormTitle
    {
        get => !string.IsNullOrEmpty(FilePath) 
             ? FilePath 
             : "Post Settings";
    }

    /// <summary>
    /// Each property from here on follows the same pattern. The getter reads straight from
    /// Settings. The setter acts only when the new value differs from the stored one: it writes the
    /// value, calls OnPropertyChanged with no argument, then SetDirty. So assigning the value
    /// already held neither notifies nor marks the form dirty.
    /// </summary>
    internal char ProgramStartChar 
    { 
           get => Settings.CommentStart; 
           set
            {
                // Chars are compared by code unit, so 'a' and 'A' are different and either change
                // dirties the form.
                if (Settings.CommentStart != value)
                {
                    Settings.CommentStart = value;
                    // The write above comes first, so anything reacting to this notification
                    // already reads the new character.
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Paired with ProgramStartChar, but each character is checked and stored on its own; nothing
    /// stops both from being the same.
    /// </summary>
    internal char ProgramEndChar { 
           get => Settings.CommentEnd;
           set
            {
                if (Settings.CommentEnd != value)
                {
                    Settings.CommentEnd = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Toggling this on and then off again leaves the form dirty, because only a save clears the
    /// flag.
    /// </summary>
    internal bool PrintLineNumbers {
           get => Settings.UseLineNumbers; 
           set
            {
                if (Settings.UseLineNumbers != value)
                {
                    Settings.UseLineNumbers = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// String inequality compares contents, so typing the same text again is ignored. Null and ""
    /// differ, though, so clearing a null value to empty counts as an edit.
    /// </summary>
    internal string LineNumberBlock {
           get => Settings.ProgramHeader; 
           set
            {
                if (Settings.ProgramHeader != value)
                {
                    Settings.ProgramHeader = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// No range check is made: zero or a negative start number is stored exactly as given.
    /// </summary>
    internal int FirstLineNumber {
           get => Settings.LineNumberStart; 
           set
            {
                if (Settings.LineNumberStart != value)
                {
                    Settings.LineNumberStart = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Any int is accepted, including 0 or a negative step; nothing here enforces a positive
    /// increment.
    /// </summary>
    internal int LineNumberIncrement {
           get => Settings.LineNumberIncrement; 
           set
            {
                if (Settings.LineNumberIncrement != value)
                {
                    Settings.LineNumberIncrement = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Backed by Settings.DecimalPlaces; the value is stored without bounds, so a negative digit
    /// count passes through unchanged.
    /// </summary>
    internal int LineNumberDigits {
           get => Settings.DecimalPlaces; 
           set
            {
                if (Settings.DecimalPlaces != value)
                {
                    Settings.DecimalPlaces = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.OutputComments; the stored bool is exactly what the UI last set.
    /// </summary>
    internal bool LineNumberAddLeadingZeroes {
           get => Settings.OutputComments; 
           set
            {
                if (Settings.OutputComments != value)
                {
                    Settings.OutputComments = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.BlockDelimiter. '\0' is a valid char here and is stored like any
    /// other.
    /// </summary>
    internal char CommentStartChar {
           get => Settings.BlockDelimiter; 
           set
            {
                if (Settings.BlockDelimiter != value)
                {
                    Settings.BlockDelimiter = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.ParameterPrefix, with the same single-character comparison as the
    /// other char properties.
    /// </summary>
    internal char CommentEndChar {
           get => Settings.ParameterPrefix; 
           set
            {
                if (Settings.ParameterPrefix != value)
                {
                    Settings.ParameterPrefix = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.WordSeparator; a space and a tab are different chars, so switching
    /// between them dirties the form.
    /// </summary>
    internal char DelimiterChar {
           get => Settings.WordSeparator; 
           set
            {
                if (Settings.WordSeparator != value)
                {
                    Settings.WordSeparator = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Enum values are compared by their underlying value, so choosing the entry already selected
    /// does nothing; the enum type here differs from no other check.
    /// </summary>
    internal DelimiterKind Delimiter {
        get => Settings.OutputUnits; 
        set
            {
                if (Settings.OutputUnits != value)
                {
                    Settings.OutputUnits = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }
    /// <summary>
    /// Multi-line text is compared as a whole, so any added or removed character, even a line
    /// break, counts as a change.
    /// </summary>
    internal string StartOfProgram {
           get => Settings.StartCode; 
           set
            {
                if (Settings.StartCode != value)
                {
                    Settings.StartCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.EndCode; as with every string property here, null and empty are
    /// treated as different values.
    /// </summary>
    internal string EndOfProgram {
           get => Settings.EndCode; 
           set
            {
                if (Settings.EndCode != value)
                {
                    Settings.EndCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.ToolChangeCode; no trimming is done, so trailing spaces are stored
    /// and count as a change.
    /// </summary>
    internal string LoadFirstTool {
           get => Settings.ToolChangeCode; 
           set
            {
                if (Settings.ToolChangeCode != value)
                {
                    Settings.ToolChangeCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.CoolantOnCode; the text goes into the settings object untouched.
    /// </summary>
    internal string LoadTool {
           get => Settings.CoolantOnCode; 
           set
            {
                if (Settings.CoolantOnCode != value)
                {
                    Settings.CoolantOnCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseToolLength; setting true while already true returns before any
    /// notification.
    /// </summary>
    internal bool PrintToolList {
           get => Settings.UseToolLength; 
           set
            {
                if (Settings.UseToolLength != value)
                {
                    Settings.UseToolLength = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseG43; like the other bools, it only dirties the form on a real
    /// flip.
    /// </summary>
    internal bool UseTwoDigitToolNumberFormat {
           get => Settings.UseG43; 
           set
            {
                if (Settings.UseG43 != value)
                {
                    Settings.UseG43 = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }


    /// <summary>
    /// Reads and writes Settings.SpindleOnCode; whitespace-only text is kept as it is.
    /// </summary>
    internal string StartOfToolpath {
           get => Settings.SpindleOnCode; 
           set
            {
                if (Settings.SpindleOnCode != value)
                {
                    Settings.SpindleOnCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }


    /// <summary>
    /// Reads and writes Settings.SpindleOffCode, the counterpart stored next to SpindleOnCode.
    /// </summary>
    internal string EndOfToolpath {
           get => Settings.SpindleOffCode; 
           set
            {
                if (Settings.SpindleOffCode != value)
                {
                    Settings.SpindleOffCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.RapidMoveCode; the comparison is case-sensitive, so "g0" replacing
    /// "G0" counts as an edit.
    /// </summary>
    internal string SpindleCodeCW {
           get => Settings.RapidMoveCode; 
           set
            {
                if (Settings.RapidMoveCode != value)
                {
                    Settings.RapidMoveCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.FeedMoveCode under the same case-sensitive comparison.
    /// </summary>
    internal string SpindleCodeCCW {
           get => Settings.FeedMoveCode; 
           set
            {
                if (Settings.FeedMoveCode != value)
                {
                    Settings.FeedMoveCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.ArcClockwiseCode.
    /// </summary>
    internal string SpindleOff {
           get => Settings.ArcClockwiseCode; 
           set
            {
                if (Settings.ArcClockwiseCode != value)
                {
                    Settings.ArcClockwiseCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.ArcCounterClockwiseCode.
    /// </summary>
    internal string SpindleOn {
           get => Settings.ArcCounterClockwiseCode; 
           set
            {
                if (Settings.ArcCounterClockwiseCode != value)
                {
                    Settings.ArcCounterClockwiseCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.ProgramNumber; any int, including negative values, is stored
    /// unchanged.
    /// </summary>
    internal int SpindleDecimalPlaces {
           get => Settings.ProgramNumber; 
           set
            {
                if (Settings.ProgramNumber != value)
                {
                    Settings.ProgramNumber = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseProgramNumber.
    /// </summary>
    internal bool SpindleTrailingZeroes {
           get => Settings.UseProgramNumber; 
           set
            {
                if (Settings.UseProgramNumber != value)
                {
                    Settings.UseProgramNumber = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.PreambleCode; long multi-line values are compared in full on every
    /// set.
    /// </summary>
    internal string OrientSpindleCode {
           get => Settings.PreambleCode; 
           set
            {
                if (Settings.PreambleCode != value)
                {
                    Settings.PreambleCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.PostambleCode.
    /// </summary>
    internal string OrientSpindleBlock {
           get => Settings.PostambleCode; 
           set
            {
                if (Settings.PostambleCode != value)
                {
                    Settings.PostambleCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.RetractHeight as an int, so only whole numbers can arrive through
    /// this property.
    /// </summary>
    internal int SpindleOrientationDecimalPlaces {
           get => Settings.RetractHeight; 
           set
            {
                if (Settings.RetractHeight != value)
                {
                    Settings.RetractHeight = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseHomePosition.
    /// </summary>
    internal bool SpindleOrientationTrailingZeroes {
           get => Settings.UseHomePosition; 
           set
            {
                if (Settings.UseHomePosition != value)
                {
                    Settings.UseHomePosition = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.HomeCommand.
    /// </summary>
    internal string FeedRateBlock    { 
           get => Settings.HomeCommand; 
           set
            {
                if (Settings.HomeCommand != value)
                {
                    Settings.HomeCommand = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.FeedRateDecimals with no bounds check.
    /// </summary>
    internal int FeedRateDecimalPlaces { 
           get => Settings.FeedRateDecimals; 
           set
            {
                if (Settings.FeedRateDecimals != value)
                {
                    Settings.FeedRateDecimals = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseCircularInterpolation.
    /// </summary>
    internal bool FeedRateTrailingZeroes { 
           get => Settings.UseCircularInterpolation; 
           set
            {
                if (Settings.UseCircularInterpolation != value)
                {
                    Settings.UseCircularInterpolation = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseCannedCycles.
    /// </summary>
    internal bool IsFeedRateModal    { 
           get => Settings.UseCannedCycles;
           set
            {
                if (Settings.UseCannedCycles != value)
                {
                    Settings.UseCannedCycles = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.CycleDrillCode.
    /// </summary>
    internal string MachineDwellCode       { 
           get => Settings.CycleDrillCode; 
           set
            {
                if (Settings.CycleDrillCode != value)
                {
                    Settings.CycleDrillCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.CycleTapCode.
    /// </summary>
    internal string MachineDwellBlock      { 
           get => Settings.CycleTapCode; 
           set
            {
                if (Settings.CycleTapCode != value)
                {
                    Settings.CycleTapCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.CycleDwellTime as a whole number; zero is stored like any other
    /// value.
    /// </summary>
    internal int MachineDwellDecimalPlaces { 
           get => Settings.CycleDwellTime; 
           set
            {
                if (Settings.CycleDwellTime != value)
                {
                    Settings.CycleDwellTime = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseDwell.
    /// </summary>
    internal bool MachineDwellTrailingZeroes { 
           get => Settings.UseDwell; 
           set
            {
                if (Settings.UseDwell != value)
                {
                    Settings.UseDwell = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.DwellCode.
    /// </summary>
    internal string LinearMotion           { 
           get => Settings.DwellCode; 
           set
            {
                if (Settings.DwellCode != value)
                {
                    Settings.DwellCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.PauseCode.
    /// </summary>
    internal string RotaryMotion           { 
           get => Settings.PauseCode; 
           set
            {
                if (Settings.PauseCode != value)
                {
                    Settings.PauseCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.OptionalStopCode.
    /// </summary>
    internal string LinearMotionCodeBlock { 
           get => Settings.OptionalStopCode; 
           set
            {
                if (Settings.OptionalStopCode != value)
                {
                    Settings.OptionalStopCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseOptionalStop.
    /// </summary>
    internal bool IsLinearMotionCodeModal  { 
           get => Settings.UseOptionalStop;
           set
            {
                if (Settings.UseOptionalStop != value)
                {
                    Settings.UseOptionalStop = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.EndOfProgramCode, a separate field from the EndCode behind
    /// EndOfProgram.
    /// </summary>
    internal string LinearRapidMotion      { 
           get => Settings.EndOfProgramCode; 
           set
            {
                if (Settings.EndOfProgramCode != value)
                {
                    Settings.EndOfProgramCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.RewindCode.
    /// </summary>
    internal string RotaryRapidMotion      { 
           get => Settings.RewindCode; 
           set
            {
                if (Settings.RewindCode != value)
                {
                    Settings.RewindCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }
    
    /// <summary>
    /// Reads and writes Settings.ToolNameFormat; the text is stored as-is and not checked here.
    /// </summary>
    internal string RapidMotionCodeBlock   { 
           get => Settings.ToolNameFormat; 
           set
            {
                if (Settings.ToolNameFormat != value)
                {
                    Settings.ToolNameFormat = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseToolComments.
    /// </summary>
    internal bool IsRapidMotionCodeModal   { 
           get => Settings.UseToolComments;
           set
            {
                if (Settings.UseToolComments != value)
                {
                    Settings.UseToolComments = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.ToolNumberDigits, unbounded like the other int properties.
    /// </summary>
    internal int LinearCoordinateDecimalPlaces { 
           get => Settings.ToolNumberDigits; 
           set
            {
                if (Settings.ToolNumberDigits != value)
                {
                    Settings.ToolNumberDigits = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseWorkOffset.
    /// </summary>
    internal bool LinearCoordinateTrailingZeroes { 
           get => Settings.UseWorkOffset; 
           set
            {
                if (Settings.UseWorkOffset != value)
                {
                    Settings.UseWorkOffset = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.WorkOffsetCode.
    /// </summary>
    internal string XBlock { 
           get => Settings.WorkOffsetCode; 
           set
            {
                if (Settings.WorkOffsetCode != value)
                {
                    Settings.WorkOffsetCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.AbsoluteModeCode.
    /// </summary>
    internal string YBlock { 
           get => Settings.AbsoluteModeCode; 
           set
            {
                if (Settings.AbsoluteModeCode != value)
                {
                    Settings.AbsoluteModeCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.IncrementalModeCode.
    /// </summary>
    internal string ZBlock         { 
           get => Settings.IncrementalModeCode; 
           set
            {
                if (Settings.IncrementalModeCode != value)
                {
                    Settings.IncrementalModeCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }
    
    /// <summary>
    /// Reads and writes Settings.UseAbsoluteMode; nothing here ties it to the incremental code
    /// above.
    /// </summary>
    internal bool IsXModal  { 
           get => Settings.UseAbsoluteMode;
           set
            {
                if (Settings.UseAbsoluteMode != value)
                {
                    Settings.UseAbsoluteMode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseMetric. It is set on its own, so this and IsZModal can both be
    /// true at once.
    /// </summary>
    internal bool IsYModal  { 
           get => Settings.UseMetric;
           set
            {
                if (Settings.UseMetric != value)
                {
                    Settings.UseMetric = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseInches, independent of UseMetric for the same reason.
    /// </summary>
    internal bool IsZModal  { 
           get => Settings.UseInches;
           set
            {
                if (Settings.UseInches != value)
                {
                    Settings.UseInches = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }
    
    /// <summary>
    /// Reads and writes Settings.MirrorCode.
    /// </summary>
    internal string ArcMotion              { 
           get => Settings.MirrorCode; 
           set
            {
                if (Settings.MirrorCode != value)
                {
                    Settings.MirrorCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.RotationCode.
    /// </summary>
    internal string ArcMotionCodeBlock     { 
           get => Settings.RotationCode; 
           set
            {
                if (Settings.RotationCode != value)
                {
                    Settings.RotationCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.ScaleCode.
    /// </summary>
    internal string ArcCodeCW              { 
           get => Settings.ScaleCode; 
           set
            {
                if (Settings.ScaleCode != value)
                {
                    Settings.ScaleCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UnitCode.
    /// </summary>
    internal string ArcCodeCCW             { 
           get => Settings.UnitCode; 
           set
            {
                if (Settings.UnitCode != value)
                {
                    Settings.UnitCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseHelicalArcs.
    /// </summary>
    internal bool IsArcCodeModal           { 
           get => Settings.UseHelicalArcs;
           set
            {
                if (Settings.UseHelicalArcs != value)
                {
                    Settings.UseHelicalArcs = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Double != is an exact comparison: 0.1 against 0.1000000001 counts as a change. Because NaN
    /// never equals itself, assigning NaN while NaN is stored still notifies and dirties the form
    /// each time.
    /// </summary>
    internal double ArcMinAngle              { 
           get => Settings.HelixPitch; 
           set
            {
                if (Settings.HelixPitch != value)
                {
                    Settings.HelixPitch = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.HelixCode.
    /// </summary>
    internal string ArcXYPlaneCode         { 
           get => Settings.HelixCode; 
           set
            {
                if (Settings.HelixCode != value)
                {
                    Settings.HelixCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.ThreadCode.
    /// </summary>
    internal string ArcZXPlaneCode         { 
           get => Settings.ThreadCode; 
           set
            {
                if (Settings.ThreadCode != value)
                {
                    Settings.ThreadCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.SpeedCode.
    /// </summary>
    internal string ArcYZPlaneCode         { 
           get => Settings.SpeedCode; 
           set
            {
                if (Settings.SpeedCode != value)
                {
                    Settings.SpeedCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseSpindleSpeed.
    /// </summary>
    internal bool IsArcPlaneModal          { 
           get => Settings.UseSpindleSpeed;
           set
            {
                if (Settings.UseSpindleSpeed != value)
                {
                    Settings.UseSpindleSpeed = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.FeedCode.
    /// </summary>
    internal string ArcPlaneBlock          { 
           get => Settings.FeedCode; 
           set
            {
                if (Settings.FeedCode != value)
                {
                    Settings.FeedCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// The property and its enum type share the name ArcCenterFormat; inside the class the name
    /// refers to the property unless the context needs the type.
    /// </summary>
    internal ArcCenterFormat ArcCenterFormat { 
           get => Settings.CoordinateSetting;  
           set
            {
                if (Settings.CoordinateSetting != value)
                {
                    Settings.CoordinateSetting = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.MaxSpindleSpeed; no limit is applied before storing.
    /// </summary>
    internal int ArcCenterCoordinateDecimalPlaces { 
           get => Settings.MaxSpindleSpeed; 
           set
            {
                if (Settings.MaxSpindleSpeed != value)
                {
                    Settings.MaxSpindleSpeed = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseFeedOverride.
    /// </summary>
    internal bool ArcCenterCoordinateTrailingZeroes { 
           get => Settings.UseFeedOverride; 
           set
            {
                if (Settings.UseFeedOverride != value)
                {
                    Settings.UseFeedOverride = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseRapidOverride.
    /// </summary>
    internal bool IsArcCenterModal { 
           get => Settings.UseRapidOverride; 
           set
            {
                if (Settings.UseRapidOverride != value)
                {
                    Settings.UseRapidOverride = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }
    
    /// <summary>
    /// Reads and writes Settings.OverrideStep; zero and negative steps are accepted.
    /// </summary>
    internal int ArcRadiusCoordinateDecimalPlaces { 
           get => Settings.OverrideStep; 
           set
            {
                if (Settings.OverrideStep != value)
                {
                    Settings.OverrideStep = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseG92.
    /// </summary>
    internal bool ArcRadiusCoordinateTrailingZeroes { 
           get => Settings.UseG92; 
           set
            {
                if (Settings.UseG92 != value)
                {
                    Settings.UseG92 = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseCoordinateSystem.
    /// </summary>
    internal bool IsArcRadiusSigned { 
           get => Settings.UseCoordinateSystem; 
           set
            {
                if (Settings.UseCoordinateSystem != value)
                {
                    Settings.UseCoordinateSystem = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.ArcOutputFormat; an enum value outside the declared members would
    /// still be stored, since nothing checks it.
    /// </summary>
    internal ArcRadiusOrientation ArcRadiusNegativeOrientation { 
           get => Settings.ArcOutputFormat; 
           set
            {
                if (Settings.ArcOutputFormat != value)
                {
                    Settings.ArcOutputFormat = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseArcRadius.
    /// </summary>
    internal bool IsArcRadiusModal { 
           get => Settings.UseArcRadius; 
           set
            {
                if (Settings.UseArcRadius != value)
                {
                    Settings.UseArcRadius = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.AxisXName; an empty name is accepted.
    /// </summary>
    internal string RBlock { 
           get => Settings.AxisXName; 
           set
            {
                if (Settings.AxisXName != value)
                {
                    Settings.AxisXName = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.AxisYName.
    /// </summary>
    internal string IBlock { 
           get => Settings.AxisYName; 
           set
            {
                if (Settings.AxisYName != value)
                {
                    Settings.AxisYName = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.AxisZName.
    /// </summary>
    internal string JBlock { 
           get => Settings.AxisZName; 
           set
            {
                if (Settings.AxisZName != value)
                {
                    Settings.AxisZName = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.AxisAName; duplicate names across axes are not detected.
    /// </summary>
    internal string KBlock { 
           get => Settings.AxisAName; 
           set
            {
                if (Settings.AxisAName != value)
                {
                    Settings.AxisAName = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.DecimalPrecision.
    /// </summary>
    internal int RotaryCoordinateDecimalPlaces { 
           get => Settings.DecimalPrecision; 
           set
            {
                if (Settings.DecimalPrecision != value)
                {
                    Settings.DecimalPrecision = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseTrailingZeros.
    /// </summary>
    internal bool RotaryCoordinateTrailingZeroes { 
           get => Settings.UseTrailingZeros; 
           set
            {
                if (Settings.UseTrailingZeros != value)
                {
                    Settings.UseTrailingZeros = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseLeadingZeros, a separate flag from UseTrailingZeros; both may
    /// be true.
    /// </summary>
    internal bool RapidMotionOnRotaryOnlyLinearMoves { 
           get => Settings.UseLeadingZeros; 
           set
            {
                if (Settings.UseLeadingZeros != value)
                {
                    Settings.UseLeadingZeros = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }
    
    /// <summary>
    /// Reads and writes Settings.UseSpaces.
    /// </summary>
    internal bool IsPrimaryRotaryAxisModal { 
           get => Settings.UseSpaces; 
           set
            {
                if (Settings.UseSpaces != value)
                {
                    Settings.UseSpaces = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseBlockSkip.
    /// </summary>
    internal bool IsSecondaryRotaryAxisModal { 
           get => Settings.UseBlockSkip; 
           set
            {
                if (Settings.UseBlockSkip != value)
                {
                    Settings.UseBlockSkip = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.BlockSkipCode; it is stored whatever the state of UseBlockSkip.
    /// </summary>
    internal string PBlock  { 
           get => Settings.BlockSkipCode; 
           set
            {
                if (Settings.BlockSkipCode != value)
                {
                    Settings.BlockSkipCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.ComponentCode.
    /// </summary>
    internal string SBlock { 
           get => Settings.ComponentCode; 
           set
            {
                if (Settings.ComponentCode != value)
                {
                    Settings.ComponentCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.AxisBName.
    /// </summary>
    internal string BeforeReconfigure { 
           get => Settings.AxisBName; 
           set
            {
                if (Settings.AxisBName != value)
                {
                    Settings.AxisBName = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.AxisCName.
    /// </summary>
    internal string AfterReconfigure  { 
           get => Settings.AxisCName; 
           set
            {
                if (Settings.AxisCName != value)
                {
                    Settings.AxisCName = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.PlanCode.
    /// </summary>
    internal string CycleStopCode { 
           get => Settings.PlanCode; 
           set
            {
                if (Settings.PlanCode != value)
                {
                    Settings.PlanCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.ProbeCode.
    /// </summary>
    internal string CycleStopBlock { 
           get => Settings.ProbeCode; 
           set
            {
                if (Settings.ProbeCode != value)
                {
                    Settings.ProbeCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.ChangeCode.
    /// </summary>
    internal string NextCycleLocationBlock { 
           get => Settings.ChangeCode; 
           set
            {
                if (Settings.ChangeCode != value)
                {
                    Settings.ChangeCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.ResumeCode.
    /// </summary>
    internal string LastCycleLocationBlock { 
           get => Settings.ResumeCode; 
           set
            {
                if (Settings.ResumeCode != value)
                {
                    Settings.ResumeCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.CollisionCode.
    /// </summary>
    internal string StartingPlaneRetractCode { 
           get => Settings.CollisionCode; 
           set
            {
                if (Settings.CollisionCode != value)
                {
                    Settings.CollisionCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.ClampCode.
    /// </summary>
    internal string ReferencePlaneRetractCode { 
           get => Settings.ClampCode; 
           set
            {
                if (Settings.ClampCode != value)
                {
                    Settings.ClampCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UnclampCode.
    /// </summary>
    internal string CycleReferencePlaneBlock { 
           get => Settings.UnclampCode; 
           set
            {
                if (Settings.UnclampCode != value)
                {
                    Settings.UnclampCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.ToolLengthCode.
    /// </summary>
    internal string CycleDepthBlock { 
           get => Settings.ToolLengthCode; 
           set
            {
                if (Settings.ToolLengthCode != value)
                {
                    Settings.ToolLengthCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.WarmupCode.
    /// </summary>
    internal string CycleDwellBlock { 
           get => Settings.WarmupCode; 
           set
            {
                if (Settings.WarmupCode != value)
                {
                    Settings.WarmupCode = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.WarmupSeconds; a negative count is stored unchanged.
    /// </summary>
    internal int CycleDwellCoordinatePlaces { 
           get => Settings.WarmupSeconds; 
           set
            {
                if (Settings.WarmupSeconds != value)
                {
                    Settings.WarmupSeconds = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Reads and writes Settings.UseWarmup.
    /// </summary>
    internal bool CycleDwellTrailingZeroes { 
           get => Settings.UseWarmup; 
           set
            {
                if (Settings.UseWarmup != value)
                {
                    Settings.UseWarmup = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }
    
    /// <summary>
    /// From here to the end of the class, sixteen string properties map in order onto
    /// Settings.CustomCodeOne through CustomCodeSixteen, one field each, with the same compare,
    /// write, notify and dirty steps.
    /// </summary>
    internal string DrillCycleCode { 
           get => Settings.CustomCodeOne; 
           set
            {
                if (Settings.CustomCodeOne != value)
                {
                    Settings.CustomCodeOne = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Second in the custom-code run: Settings.CustomCodeTwo.
    /// </summary>
    internal string DrillCycleBlock { 
           get => Settings.CustomCodeTwo; 
           set
            {
                if (Settings.CustomCodeTwo != value)
                {
                    Settings.CustomCodeTwo = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Settings.CustomCodeThree.
    /// </summary>
    internal string PeckDrillCycleCode { 
           get => Settings.CustomCodeThree; 
           set
            {
                if (Settings.CustomCodeThree != value)
                {
                    Settings.CustomCodeThree = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Settings.CustomCodeFour.
    /// </summary>
    internal string PeckDrillCycleBlock { 
           get => Settings.CustomCodeFour; 
           set
            {
                if (Settings.CustomCodeFour != value)
                {
                    Settings.CustomCodeFour = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Settings.CustomCodeFive.
    /// </summary>
    internal string PeckBlock { 
           get => Settings.CustomCodeFive; 
           set
            {
                if (Settings.CustomCodeFive != value)
                {
                    Settings.CustomCodeFive = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Settings.CustomCodeSix.
    /// </summary>
    internal string MinimumPeckBlock { 
           get => Settings.CustomCodeSix; 
           set
            {
                if (Settings.CustomCodeSix != value)
                {
                    Settings.CustomCodeSix = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Settings.CustomCodeSeven; the text is free-form and not parsed as a number here.
    /// </summary>
    internal string PeckReductionFactorBlock { 
           get => Settings.CustomCodeSeven; 
           set
            {
                if (Settings.CustomCodeSeven != value)
                {
                    Settings.CustomCodeSeven = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }
    
    /// <summary>
    /// Settings.CustomCodeEight.
    /// </summary>
    internal string PeckApproachDistanceBlock { 
           get => Settings.CustomCodeEight; 
           set
            {
                if (Settings.CustomCodeEight != value)
                {
                    Settings.CustomCodeEight = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Settings.CustomCodeNine.
    /// </summary>
    internal string PeckRetractDistanceBlock { 
           get => Settings.CustomCodeNine; 
           set
            {
                if (Settings.CustomCodeNine != value)
                {
                    Settings.CustomCodeNine = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Settings.CustomCodeTen.
    /// </summary>
    internal string PeckExitCountBlock { 
           get => Settings.CustomCodeTen; 
           set
            {
                if (Settings.CustomCodeTen != value)
                {
                    Settings.CustomCodeTen = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Settings.CustomCodeEleven.
    /// </summary>
    internal string ReamCycleCode { 
           get => Settings.CustomCodeEleven; 
           set
            {
                if (Settings.CustomCodeEleven != value)
                {
                    Settings.CustomCodeEleven = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Settings.CustomCodeTwelve.
    /// </summary>
    internal string ReamCycleBlock { 
           get => Settings.CustomCodeTwelve; 
           set
            {
                if (Settings.CustomCodeTwelve != value)
                {
                    Settings.CustomCodeTwelve = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Settings.CustomCodeThirteen.
    /// </summary>
    internal string TapCycleCode { 
           get => Settings.CustomCodeThirteen; 
           set
            {
                if (Settings.CustomCodeThirteen != value)
                {
                    Settings.CustomCodeThirteen = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Settings.CustomCodeFourteen.
    /// </summary>
    internal string TapCycleBlock { 
           get => Settings.CustomCodeFourteen; 
           set
            {
                if (Settings.CustomCodeFourteen != value)
                {
                    Settings.CustomCodeFourteen = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Settings.CustomCodeFifteen.
    /// </summary>
    internal string RigidTapCycleBlock { 
           get => Settings.CustomCodeFifteen; 
           set
            {
                if (Settings.CustomCodeFifteen != value)
                {
                    Settings.CustomCodeFifteen = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }

    /// <summary>
    /// Last of the run, Settings.CustomCodeSixteen; like every setter here, a real change makes
    /// Save available only when FilePath is set.
    /// </summary>
    internal string CycleSpindleOrientationBlock { 
           get => Settings.CustomCodeSixteen; 
           set
            {
                if (Settings.CustomCodeSixteen != value)
                {
                    Settings.CustomCodeSixteen = value;
                    OnPropertyChanged();
                    SetDirty();
                }
            }
    }
}
