using Eto.Drawing;
using Eto.Forms;

using Rhino.UI;
using System;


namespace ZensaVan.EtoCommonLib.Views
{
    /// <summary>
    /// Sample modeless window whose screen position is remembered between openings.
    /// </summary>
    internal class EtoModalessForm : Form
    {
        public EtoModalessForm() : base()
        {
            Maximizable = false;
            Minimizable = false;
            Padding = new Padding(5);
            Resizable = false;
            ShowInTaskbar = false;
            // The title follows the runtime type name, so a derived form shows its own class name.
            Title = GetType().Name;
            // With no window frame there is no title-bar close box, so the OK button is the way to
            // close it.
            WindowStyle = WindowStyle.None;

            #region Buttons

            Button button1 = new Button() { Text = "Hello" };
            button1.Click += (sender, e) => OnHelloButton();

            Button button2 = new Button() { Text = "OK" };
            button2.Click += (sender, e) => Close();

            #endregion


            #region TableLayout

            TableLayout tableLayout1 = new TableLayout
            {
                Padding = new Padding(5, 10, 5, 5), // It is mearsurement for out layout on the Form
                Spacing = new Size(5, 5), // Spacing between each control inside the TableLayout
                Rows =
                       {
                            new TableRow(null, button1, null),
                       }
            };

            TableLayout tableLayout2 = new TableLayout
            {
                Padding = new Padding(5, 10, 5, 5), // It is mearsurement for out layout on the Form
                Spacing = new Size(5, 5), // Spacing between each control inside the TableLayout
                Rows =
                {
                     new TableRow(null, button2, null),
                }
            };

            Content = new TableLayout
            {
                Padding = new Padding(5), // It is mearsurement for out layout on the Form
                Spacing = new Size(5, 5), // Spacing between each control inside the TableLayout
                Rows =
                       {
                            new TableRow(tableLayout1),
                            new TableRow(tableLayout2),
                       }
            };
            #endregion
        }

        #region Overrides - 파생된 메서드를 사용하여 UI를 처리할 수 있다.

        protected override void OnLoadComplete(EventArgs p_e)
        {
            base.OnLoadComplete(p_e);
            // Restores after loading completes, so the saved position is applied to the fully
            // laid-out window.
            this.RestorePosition();

            // Important : When a REMEMBER window opens, RESTORE the last position.
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs p_e)
        {
            // Saved before base.OnClosing, so the position is stored even if a Closing handler
            // cancels the close.
            this.SavePosition();

            // Important : When a REMEMBER window closes, SAVE the last position.
            base.OnClosing(p_e);
        }

        #endregion

        #region Methods

        protected void OnHelloButton()
        {
            // Passing this makes the message box modal to this window.
            MessageBox.Show(this, "Hello Rhino!", Title , MessageBoxButtons.OK, MessageBoxType.Information);
        }

        #endregion
    }
}
