/*
 * A modal Eto dialog for typing one point's x and y in [0, 1], with an optional lock on x. The
 * static Show builds the dialog, shows it over the Rhino main window and writes the result back
 * through its ref parameter only when OK closes it. OK and Cancel swap places on macOS, and both
 * set the dialog's bool result through Close.
 */
using System;
using Eto.Forms;
using Rhino.Geometry;
using Rhino.UI;
using EtoPadding = Eto.Drawing.Padding;
using EtoSize = Eto.Drawing.Size;

namespace galvaVex.GH.UI;

/// <summary>
/// 매퍼 점 숫자 입력 대화상자 (Eto, RhinoEtoApp.MainWindow 부모 + OSX 버튼 순서).
/// </summary>
public class BezierPointDialog : Dialog<bool>
{
    private readonly NumericStepper _x;
    private readonly NumericStepper _y;

    public double X => _x.Value;
    public double Y => _y.Value;

    public BezierPointDialog(string s_title, Point2d pt, bool b_lockX)
    {
        Title = s_title;
        Padding = new EtoPadding(14, 12);
        Resizable = false;

        _x = NewStepper(pt.X);
        // A disabled x stepper only blocks editing; Show still ignores its value and keeps the
        // original x when locked.
        _x.Enabled = !b_lockX;
        _y = NewStepper(pt.Y);

        var ok = new Button { Text = "OK", Width = 84 };
        ok.Click += OnOk;
        var cancel = new Button { Text = "Cancel", Width = 84 };
        cancel.Click += OnCancel;
        // Enter maps to OK and Escape to Cancel.
        DefaultButton = ok;
        AbortButton = cancel;

        // On macOS the confirming button goes on the right; the null cells on either side center
        // the pair.
        Button left = Rhino.Runtime.HostUtils.RunningOnOSX ? cancel : ok;
        Button right = Rhino.Runtime.HostUtils.RunningOnOSX ? ok : cancel;

        var buttons = new TableLayout
        {
            Spacing = new EtoSize(8, 0),
            Rows =
            {
                new TableRow(null, left, right, null),
            },
        };

        var fields = new TableLayout
        {
            Spacing = new EtoSize(8, 0),
            Rows =
            {
                new TableRow(null, Caption("x"), _x, Caption("y"), _y, null),
            },
        };

        Content = new StackLayout
        {
            Orientation = Orientation.Vertical,
            Spacing = 14,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            Items =
            {
                fields,
                buttons,
            },
        };
    }

    private static Label Caption(string text) => new Label
    {
        Text = text,
        VerticalAlignment = VerticalAlignment.Center,
    };

    /// <summary>
    /// Values are bounded to [0, 1]; three decimals are shown, up to six are kept, and the arrows
    /// step by 0.01.
    /// </summary>
    private static NumericStepper NewStepper(double value) => new NumericStepper
    {
        MinValue = 0.0,
        MaxValue = 1.0,
        DecimalPlaces = 3,
        MaximumDecimalPlaces = 6,
        Increment = 0.01,
        Width = 80,
        Value = value,
    };

    public static bool Show(string s_title, ref Point2d pt, bool b_lockX)
    {
        using var dialog = new BezierPointDialog(s_title, pt, b_lockX);
        // Closing the window without a button leaves the default result of false, which is treated
        // the same as Cancel.
        if (!dialog.ShowModal(RhinoEtoApp.MainWindow))
        {
            return false;
        }

        // Y always comes from the dialog; x keeps the incoming pt.X when locked, even though the
        // stepper also holds it.
        pt = new Point2d(b_lockX ? pt.X : dialog.X, dialog.Y);
        return true;
    }

    private void OnOk(object sender, EventArgs e) => Close(true);
    private void OnCancel(object sender, EventArgs e) => Close(false);
}
