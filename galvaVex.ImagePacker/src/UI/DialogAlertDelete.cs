/*
 * Asks the user to confirm deleting the embedded images and reports whether a backup of the 3dm
 * was wanted. Yes closes the dialog with DialogResult.Yes and No closes it with
 * DialogResult.Cancel. The caller reads BackupRequested after ShowModal returns, while the
 * checkbox still holds the user's choice.
 */
using System;

using Eto.Drawing;
using Eto.Forms;

using Rhino.UI;

using ZensaVan.EtoCommonLib.Controls;

namespace galvaVex.ImagePacker.UI;

//===============================================================
/// <summary>
/// Confirmation before the embedded images go: a warning icon beside the
/// message, the checkbox that offers to back the file up first, then
/// Yes and No at the bottom.
/// No is the button Enter lands on - deleting is never the fall-through.
/// </summary>
internal class DialogAlertDelete : Dialog<DialogResult>
{
    /// <summary>
    /// Width and height in pixels of the warning icon; the same value sets the bitmap's size and
    /// the view's size, so the icon is not scaled.
    /// </summary>
    private const int ALERT_ICON_SIZE = 36;

    private ImageView _alertImg;
    private Label _messageLbl;
    private CheckBoxPlus _backupChk;
    private Button _yesBtn;
    private Button _noBtn;

    /// <summary>
    /// GetValueOrDefault turns an unset (null) check state into false, so only an explicit tick
    /// asks for a backup.
    /// </summary>
    public bool BackupRequested => _backupChk.Checked.GetValueOrDefault();

    //===============================================================
    #region initialization
    //===============================================================
    public DialogAlertDelete()
    {
        // Applied before the controls are built so the dialog takes Rhino's look.
        this.UseRhinoStyle();

        InitializeComponents();
        InitializeLayout();
        RegisterEvent();
    }

    //-------------------------------------------------------------------
    private void InitializeComponents()
    {
        Title = "Image Packer";

        _alertImg = new ImageView
        {
            Image = Res.Warning(ALERT_ICON_SIZE),
            Size  = new Size(ALERT_ICON_SIZE, ALERT_ICON_SIZE),
        };

        _messageLbl = new Label { Text = GL.STR("Are you sure you want to delete this embedded image? ...") };

        // Ticked by default, so a user who goes straight to Yes still gets a backup.
        _backupChk = new CheckBoxPlus
        {
            Text    = GL.STR("Back up the 3dm file first"),
            Checked = true,
        };

        _yesBtn = new Button { Text = GL.STR("Yes") };

        _noBtn = new Button { Text = GL.STR("No") };

        // Enter and Escape both resolve to No, so neither key can start a deletion.
        DefaultButton = _noBtn;
        AbortButton   = _noBtn;
    }

    //-------------------------------------------------------------------
    private void InitializeLayout()
    {
        var space = new Size(15, 15);
        var pad   = new Padding(0, 3);

        var layout = new DynamicLayout
        {
            DefaultPadding = new Padding(20),
            DefaultSpacing = space
        };

        layout.BeginVertical(pad, space);
        layout.AddRow(_alertImg, _messageLbl);
        layout.EndVertical();

        layout.BeginVertical(pad, space);
        // The null cells on each side take up the spare width, which centres the checkbox; the
        // button row below centres Yes and No the same way.
        layout.AddRow(null, _backupChk, null);
        layout.EndVertical();

        layout.BeginVertical(pad, space);
        layout.AddRow(null, _yesBtn, _noBtn, null);
        layout.EndVertical();

        Content = layout;
    }

    //-------------------------------------------------------------------
    private void RegisterEvent()
    {
        _yesBtn.Click += OnBtnYes_Click;
        _noBtn .Click += OnBtnNo_Click;
    }

    #endregion //initialization
    //===============================================================
    #region event method
    //===============================================================
    private void OnBtnYes_Click(object? p_sender, EventArgs p_e) => Close(DialogResult.Yes);
    /// <summary>
    /// No closes with Cancel rather than No, and the caller only goes on when the result is exactly
    /// Yes.
    /// </summary>
    private void OnBtnNo_Click (object? p_sender, EventArgs p_e) => Close(DialogResult.Cancel);

    #endregion //event method
    //===============================================================
}
