/*
 * Lists the document's images in a grid, lets the user pick an export folder, and hands the
 * selection to PackerEngine to export the images and optionally strip the embedded copies. The
 * grid's rows come from PackerEngine.Scan, and a later call rescans. The text box shows a
 * shortened form of _selectedDir, while ExportDir decides the real target: either the folder
 * derived from the 3dm path or the last folder shown. Run passes the selected file names to
 * PackerEngine.Pack, logs a summary to the Rhino command line and shows error boxes for failures.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.Runtime;
using Rhino.UI;

using ZensaVan.EtoCommonLib.Controls;

using galvaVex.ImagePacker.Core;

using CustomControls = ZensaVan.EtoCommonLib.CustomControls;

namespace galvaVex.ImagePacker.UI;

//===============================================================
/// <summary>
/// Pick which embedded images to export, pick where they go, and decide
/// whether the 3dm gives them up too. The grid gets the screen and the
/// output controls hug the bottom. The two actions read in the order the
/// choice is really made: Export Only first, the destructive one second.
/// </summary>
public class DialogMain : Form
{
    /// <summary>
    /// Report matches this text anywhere in an unresolved path, ignoring case, to choose a separate
    /// message for those paths.
    /// </summary>
    private const string RDK_TEXTURE_CACHE = "Texture$Cache$";

    private const int FOLDER_ICON_SIZE   =  18;
    private const int PATH_BUTTON_SIZE   =  20;
    /// <summary>
    /// Also the width of _dummy1Lbl, which indents the path box under the radio buttons.
    /// </summary>
    private const int PATH_TEXT_MARGIN   =  12;   // trailing pad when fitting the middle-ellipsized path
    private const int BUTTON_HEIGHT      =  30;

    /// <summary>
    /// May be null or unsaved; AutoExportDir then yields an empty folder.
    /// </summary>
    private readonly RhinoDoc _doc;

    private Label      _shortcut1Lbl;
    private Label      _shortcut2Lbl;
    private GridView   _imagesGrd;
    private Label      _pathLbl;
    private RadioButtonPlus _autoCreateRdo;
    private RadioButtonPlus _selectPathRdo;
    private Label      _dummy1Lbl;
    private TextBox    _pathTxt;
    private CustomControls.ImageButton _openBtn;
    private Button     _exportOnlyBtn;
    private Button     _exportDeleteBtn;
    private Button     _closeBtn;

    /// <summary>
    /// Full path behind the path box. ExportDir returns it when the select-folder option is
    /// checked; SetPathText is the only writer.
    /// </summary>
    private string _selectedDir = "";
    /// <summary>
    /// Last folder returned by the folder dialog. It is kept apart from _selectedDir, which the
    /// auto-created option overwrites, so switching back to the select-folder option can restore
    /// it.
    /// </summary>
    private string _pickedDir   = "";

    //===============================================================
    #region initialization
    //===============================================================
    public DialogMain(RhinoDoc p_doc)
    {
        _doc = p_doc;

        this.UseRhinoStyle();

        InitializeComponents();
        // Runs before RegisterEvent, so it calls the radio handlers directly and raises no events.
        // The initial Checked = true set in InitializeComponents has likewise triggered nothing.
        LoadComponentsValue();
        InitializeLayout();
        RegisterEvent();
    }

    //-------------------------------------------------------------------
    private void InitializeComponents()
    {
        Title = "Image Packer";

        _shortcut1Lbl = new Label { Text = GL.STR("Ctrl + Click: Select or Deselect individually") };
        _shortcut2Lbl = new Label { Text = GL.STR("Shift + Click: Select a range") };

        // Each row is an ImageResource. Text columns get a two-space prefix as a visual indent,
        // and the Embedded column turns the flag into Yes or No.
        _imagesGrd = new GridView
        {
            DataStore = null,
            Columns =
            {
                new GridColumn
                {
                    HeaderText = GL.STR("Name"),
                    HeaderTextAlignment = TextAlignment.Center,
                    DataCell = new TextBoxCell { Binding = Binding.Property<ImageResource, string>(row => "  " + row.NameWithoutExtension) },
                    Width = 200,
                },
                new GridColumn
                {
                    HeaderText = GL.STR("Extension"),
                    HeaderTextAlignment = TextAlignment.Center,
                    DataCell = new TextBoxCell { Binding = Binding.Property<ImageResource, string>(row => "  " + row.Extension) },
                    Width = 80,
                },
                new GridColumn
                {
                    HeaderText = GL.STR("Path"),
                    HeaderTextAlignment = TextAlignment.Center,
                    DataCell = new TextBoxCell { Binding = Binding.Property<ImageResource, string>(row => "  " + row.DisplayPath) },
                    Width = 340,
                },
                new GridColumn
                {
                    HeaderText = GL.STR("Embedded"),
                    HeaderTextAlignment = TextAlignment.Center,
                    DataCell = new TextBoxCell
                    {
                        Binding = Binding.Property<ImageResource, string>(row => row.IsEmbedded ? GL.STR("Yes") : GL.STR("No")),
                        TextAlignment = TextAlignment.Center,
                    },
                    Width =  80,
                },
                new GridColumn
                {
                    HeaderText = GL.STR("Size"),
                    HeaderTextAlignment = TextAlignment.Center,
                    DataCell = new TextBoxCell
                    {
                        Binding = Binding.Property<ImageResource, string>(row => row.SizeText),
                        TextAlignment = TextAlignment.Center,
                    },
                    Width = 100,
                },
            },
            Height = 300,
            AllowMultipleSelection = true,
        };

        _pathLbl = new Label { Text = GL.STR("Path") };

        _autoCreateRdo = new RadioButtonPlus { Text = GL.STR("Auto-created folder (at 3dm file path)") };
        _selectPathRdo = new RadioButtonPlus(_autoCreateRdo) { Text = GL.STR("Select specific folder") };
        // The auto-created folder is the starting choice; LoadComponentsValue applies it.
        _autoCreateRdo.Checked = true;

        _dummy1Lbl = new Label { Text = " ", Width = PATH_TEXT_MARGIN };

        // Read-only, so the path only changes through the radio buttons and the folder button.
        _pathTxt = new TextBox
        {
            PlaceholderText = GL.STR("Select path..."),
            ReadOnly = true,
        };

        _openBtn = new CustomControls.ImageButton
        {
            Image = Res.OpenFolder(FOLDER_ICON_SIZE),
            Size  = new Size(PATH_BUTTON_SIZE, PATH_BUTTON_SIZE),
        };

        _exportOnlyBtn = new Button
        {
            Text   = GL.STR("Export Images Only"),
            Height = BUTTON_HEIGHT,
        };

        _exportDeleteBtn = new Button
        {
            Text   = GL.STR("Export Images, Delete Embedded Images"),
            Height = BUTTON_HEIGHT,
        };

        _closeBtn = new Button
        {
            Text   = GL.STR("Close"),
            Height = BUTTON_HEIGHT,
        };
    }

    //-------------------------------------------------------------------
    private void InitializeLayout()
    {
        var space      = new Size(7, 7);
        var vSpaceTiny = new Size(7, 3);
        var pad        = new Padding(0, 3);       // spacer rows between the blocks

        // BUTTON_HEIGHT (30) is reused here as the outer margin on all sides.
        var layout = new DynamicLayout
        {
            DefaultPadding = new Padding(BUTTON_HEIGHT),
            DefaultSpacing = space
        };

        layout.BeginVertical(new Padding(0), vSpaceTiny);
        // The trailing null cells take the spare width, so the labels stay at their natural width
        // on the left.
        layout.AddRow(_shortcut1Lbl, null, null);
        layout.AddRow(_shortcut2Lbl, null, null);
        layout.EndVertical();

        layout.BeginVertical(pad, space);
        layout.AddRow(null);
        layout.EndVertical();

        // Scaling in both directions gives the grid all extra space when the form is resized; the
        // other blocks keep their size.
        layout.BeginVertical(new Padding(0), space, true, true);
        layout.Add(_imagesGrd, true, true);
        layout.EndVertical();

        layout.BeginVertical(pad, space);
        layout.AddRow(null);
        layout.EndVertical();

        layout.BeginVertical(new Padding(0), space);
        layout.AddRow(_pathLbl, null);
        layout.EndVertical();

        layout.BeginVertical(new Padding(0), space);
        layout.AddRow(_autoCreateRdo, null);
        layout.AddRow(_selectPathRdo, null);
        layout.EndVertical();

        layout.BeginVertical(new Padding(0, 2), space);
        layout.BeginHorizontal();
        layout.Add(_dummy1Lbl);
        layout.Add(_pathTxt, true);
        layout.Add(_openBtn);
        layout.EndHorizontal();
        layout.EndVertical();

        layout.BeginVertical(pad, space);
        layout.AddRow(null);
        layout.EndVertical();

        layout.BeginVertical(new Padding(0), space, true, false);
        // The null cells at both ends centre the three buttons in the bottom row.
        layout.AddRow(null, _exportOnlyBtn, _exportDeleteBtn, _closeBtn, null);
        layout.EndVertical();

        Content = layout;
    }

    //-------------------------------------------------------------------
    private void LoadComponentsValue()
    {
        // Calls the matching radio handler by hand to set the path box's text colour and path,
        // because no events are wired up yet.
        if (_autoCreateRdo.Checked)
        {
            OnAutoCreateRadio_CheckedChanged(null, null);
        }
        else
        {
            OnSelectPathRadio_CheckedChanged(null, null);
        }

        // Shows the auto-created folder and then scans, so the grid is filled against that folder
        // at start.
        SetPathText(AutoExportDir());
        ReloadImages();
    }

    //-------------------------------------------------------------------
    private void RegisterEvent()
    {
        // The ellipsized path depends on the box width, so any resize fits it again.
        SizeChanged               += OnDialogMain_SizeChanged;

        _autoCreateRdo.CheckedChanged += OnAutoCreateRadio_CheckedChanged;
        _selectPathRdo.CheckedChanged += OnSelectPathRadio_CheckedChanged;

        _openBtn.Click               += OnOpenBtn_Click;

        _exportOnlyBtn.Click         += OnExportOnlyBtn_Click;
        _exportDeleteBtn.Click       += OnExportDeleteBtn_Click;
        _closeBtn.Click              += OnCloseButton_Click;
    }

    #endregion //initialization
    //===============================================================
    #region event method
    //===============================================================
    private void OnDialogMain_SizeChanged(object? p_sender, EventArgs p_e)
    {
        UpdatePathText();
    }

    //-------------------------------------------------------------------
    private void OnAutoCreateRadio_CheckedChanged(object? p_sender, EventArgs p_e)
    {
        // Grey text marks the path as derived from the 3dm rather than chosen.
        _pathTxt.TextColor = Colors.LightSlateGray;

        if (_autoCreateRdo.Checked)
        {
            SetPathText(AutoExportDir());
        }
    }

    //-------------------------------------------------------------------
    private void OnSelectPathRadio_CheckedChanged(object? p_sender, EventArgs p_e)
    {
        // Normal text colour for a chosen folder, picked by the host's dark-mode state.
        _pathTxt.TextColor = HostUtils.RunningInDarkMode ? Colors.White : Colors.Black;

        // If no folder has been picked yet, the box keeps the path it already showed.
        if (_selectPathRdo.Checked && !string.IsNullOrEmpty(_pickedDir))
        {
            SetPathText(_pickedDir);
        }
    }

    //-------------------------------------------------------------------
    private void OnOpenBtn_Click(object? p_sender, EventArgs p_e)
    {
        var dlg = new SelectFolderDialog { Title = GL.STR("Export Folder") };
        // A cancelled dialog leaves the path and the radio choice as they were.
        if (dlg.ShowDialog(this) != DialogResult.Ok)
        {
            return;
        }

        // Kept so the select-folder option can show this folder again after the user visits the
        // auto-created option.
        _pickedDir = dlg.Directory ?? "";
        SetPathText(dlg.Directory);
        // Checking the radio raises its CheckedChanged, which sets the chosen-path text colour.
        _selectPathRdo.Checked = true;
    }

    //-------------------------------------------------------------------
    private void OnExportOnlyBtn_Click(object? p_sender, EventArgs p_e)
    {
        // Export without deletion never asks for a backup.
        Run(false, false);
    }

    //-------------------------------------------------------------------
    private void OnExportDeleteBtn_Click(object? p_sender, EventArgs p_e)
    {
        var alert = new DialogAlertDelete();
        // Any result other than Yes aborts; the No button returns Cancel.
        if (alert.ShowModal(this) != DialogResult.Yes)
        {
            return;
        }

        Run(true, alert.BackupRequested);
    }

    //-------------------------------------------------------------------
    private void OnCloseButton_Click(object? p_sender, EventArgs p_e)
    {
        Close();
    }

    #endregion //event method
    //===============================================================
    #region private method
    //===============================================================
    private string AutoExportDir()
    {
        // An unsaved document has no path, so no folder can be derived and an empty string goes to
        // Scan and Pack.
        if (_doc == null || string.IsNullOrEmpty(_doc.Path))
        {
            return "";
        }

        // Folder beside the 3dm, named after it.
        string name = System.IO.Path.GetFileNameWithoutExtension(_doc.Path);
        // Example: a document at D:\work\chair.3dm gives D:\work\chair_Embedded.
        return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_doc.Path), name + "_Embedded");
    }

    //-------------------------------------------------------------------
    private string ExportDir()
    {
        // The auto branch recomputes from the document path rather than trusting the text box.
        return _autoCreateRdo.Checked ? AutoExportDir() : _selectedDir;
    }

    //-------------------------------------------------------------------
    // Keeps the full path behind the text box and in its tooltip; the box
    // shows it middle-ellipsized to the width it has now.
    private void SetPathText(string? s_path)
    {
        // A null folder is stored as an empty string, so later code never sees null.
        _selectedDir = s_path ?? "";
        _pathTxt.ToolTip = _selectedDir;
        UpdatePathText();
    }

    //-------------------------------------------------------------------
    private void UpdatePathText()
    {
        // The margin is taken off before fitting. If nothing is left (width 0 or less) or there is
        // no path, the text goes in as is.
        int width = _pathTxt.Width - PATH_TEXT_MARGIN;
        if (string.IsNullOrEmpty(_selectedDir) || width <= 0)
        {
            _pathTxt.Text = _selectedDir;
            return;
        }

        // Fall back to the system font when the box reports none.
        var font = _pathTxt.Font ?? SystemFonts.Default();
        // A 1x1 bitmap supplies a Graphics object only for MeasureString; both are disposed on
        // return.
        using var bmp = new Bitmap(1, 1, PixelFormat.Format32bppRgba);
        using var g   = new Graphics(bmp);

        if (g.MeasureString(font, _selectedDir).Width <= width)
        {
            _pathTxt.Text = _selectedDir;
            return;
        }

        // Keeps the first and last path parts and drops inner ones from the left, inserting "..."
        // after the first. Example: C:\Users\a\proj\Textures tries C:\...\a\proj\Textures, then
        // C:\...\proj\Textures, then C:\...\Textures, stopping at the first that fits.
        var parts = new List<string>(_selectedDir.Split(System.IO.Path.DirectorySeparatorChar));
        while (parts.Count > 2)
        {
            parts.RemoveAt(1);

            // Works on a copy so the "..." marker is never added to parts and removed again on the
            // next pass.
            var candidate = new List<string>(parts);
            candidate.Insert(1, "...");
            string text = string.Join(System.IO.Path.DirectorySeparatorChar.ToString(), candidate);

            if (g.MeasureString(font, text).Width <= width)
            {
                _pathTxt.Text = text;
                return;
            }
        }

        // Reached when even the first part plus the last one do not fit; only the last part is
        // shown, after "...".
        _pathTxt.Text = "..." + System.IO.Path.DirectorySeparatorChar + parts[parts.Count - 1];
    }

    //-------------------------------------------------------------------
    // File names of the selected rows; null when nothing is selected.
    private ICollection<string>? SelectedFileNames()
    {
        // Ignoring case, so two selected rows whose file names differ only in letter case count
        // once.
        var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        foreach (object item in _imagesGrd.SelectedItems)
        {
            if (item is ImageResource r)
            {
                names.Add(r.FileName);
            }
        }

        // An empty selection becomes null rather than an empty set when passed to Pack.
        return names.Count == 0 ? null : names;
    }

    //-------------------------------------------------------------------
    private void ReloadImages()
    {
        // Scans against the current export folder, so the rows reflect that target.
        _imagesGrd.DataStore = PackerEngine.Scan(_doc, ExportDir());
    }

    //-------------------------------------------------------------------
    private void Run(bool b_deleteEmbedded, bool b_backup)
    {
        // Uses the folder and selection as they are at the moment of the click.
        var result = PackerEngine.Pack(_doc, ExportDir(), SelectedFileNames(), b_deleteEmbedded, b_backup);

        // On an error nothing is logged and the grid is not rescanned.
        if (result.Error != null)
        {
            MessageBox.Show(this, result.Error, MessageBoxType.Error);
            return;
        }

        // The summary is logged first, then the grid is rescanned to show the document and folder
        // after the pack.
        Report(result, b_deleteEmbedded);
        ReloadImages();

        if (result.BackupFailed)
        {
            // Shown after the summary; the pack itself still completed.
            MessageBox.Show(this, GL.STR("ImagePacker: could not make the backup", _doc!.Path), MessageBoxType.Error);
        }

        // Reports only when deletion was requested, did not happen and embedded images remain;
        // with zero left there is nothing to warn about.
        if (b_deleteEmbedded && !result.EmbeddedDeleted && result.EmbeddedLeft > 0)
        {
            // Deletion was asked for, yet embedded images are still in the document.
            MessageBox.Show(this,
                GL.STR("ImagePacker: the save did not drop the embedded images", result.EmbeddedLeft),
                MessageBoxType.Error);
        }
    }

    //-------------------------------------------------------------------
    private static void Report(PackResult p_result, bool b_deleteRequested)
    {
        if (p_result.SelectionWidened)
        {
            RhinoApp.WriteLine(GL.STR("ImagePacker: the selection was widened to all embedded images"));
        }

        // The folder named is the directory of the first exported file, and it is empty when
        // nothing was exported.
        RhinoApp.WriteLine(GL.STR("ImagePacker: exported {0} image(s) to {1}", p_result.Exported.Count, p_result.Exported.Count > 0 ? System.IO.Path.GetDirectoryName(p_result.Exported[0].ExportedPath) : ""));

        // Exported rows flagged as embedded count as extracted from the 3dm and the rest as copied
        // from disk. Example: 5 exported with 3 embedded logs 3 extracted, 2 copied.
        int fromDocument = 0;
        foreach (var r in p_result.Exported)
        {
            if (r.IsEmbedded)
            {
                fromDocument++;
            }
        }

        RhinoApp.WriteLine(GL.STR("ImagePacker: {0} extracted from the 3dm, {1} copied from disk", fromDocument, p_result.Exported.Count - fromDocument));

        if (p_result.AlreadyInPlace > 0)
        {
            RhinoApp.WriteLine(GL.STR("ImagePacker: {0} image(s) were already in that folder", p_result.AlreadyInPlace));
        }

        if (p_result.SkippedFactory > 0)
        {
            RhinoApp.WriteLine(GL.STR("ImagePacker: {0} Rhino factory image(s) were left alone", p_result.SkippedFactory));
        }

        RhinoApp.WriteLine(GL.STR("ImagePacker: relinked {0} render content(s), {1} material(s)", p_result.RelinkedContents, p_result.RelinkedMaterials));

        if (!string.IsNullOrEmpty(p_result.BackupPath))
        {
            RhinoApp.WriteLine(GL.STR("ImagePacker: backed up to {0}", p_result.BackupPath));
        }

        if (!string.IsNullOrEmpty(p_result.SavedPath))
        {
            RhinoApp.WriteLine(GL.STR("ImagePacker: saved {0}", p_result.SavedPath));
        }

        // Without a deletion request, the embedded count from before the pack is logged.
        if (!b_deleteRequested)
        {
            RhinoApp.WriteLine(GL.STR("ImagePacker: embedding was left as it was - {0} embedded image(s)", p_result.EmbeddedBefore));
        }

        // Everything below is about unresolved texture paths, so it is skipped when there are
        // none.
        if (p_result.Unresolved.Count == 0)
        {
            return;
        }

        // The total count is logged only when it matters: deletion was asked for but did not
        // happen.
        if (b_deleteRequested && !p_result.EmbeddedDeleted)
        {
            RhinoApp.WriteLine(GL.STR("ImagePacker: {0} texture file(s) could not be resolved", p_result.Unresolved.Count));
        }

        foreach (string path in p_result.Unresolved)
        {
            // Paths that contain the texture-cache marker get a different message from other
            // unresolved paths.
            RhinoApp.WriteLine(path.IndexOf(RDK_TEXTURE_CACHE, StringComparison.OrdinalIgnoreCase) >= 0
                ? GL.STR("ImagePacker: no source image in the document - {0}", path)
                : GL.STR("ImagePacker: unresolved - {0}", path));
        }
    }

    #endregion //private method
    //===============================================================
}
