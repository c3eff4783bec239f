/*
 * A fixed-size, non-resizable modeless window for Rhino. It has a Hello button that opens a
 * message box and an OK button that closes the window. Its screen position is restored once
 * loading completes and saved when it closes, through Rhino.UI's RestorePosition and SavePosition.
 * The constructor builds the whole layout, and nothing changes afterwards.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.ComponentModel;

using Rhino.UI;

namespace ZensaVan.EtoCommonLib.Views
{
    internal class EtoModelessForm : Form
    {
        public EtoModelessForm()
        {
            // This is the method used for modeless forms
            this.Maximizable = false;
            this.Minimizable = false;

            // Initialize window
            this.Padding = new Padding(5);
            this.Resizable = false;
            this.ShowInTaskbar = false;
            // GetType() returns the runtime type, so a derived class shows its own class name as
            // the title.
            this.Title = this.GetType().Name;
            this.WindowStyle = Eto.Forms.WindowStyle.Default;

            // Create some UI widgets
            var hello_button = new Button { Text = "Hello" };
            hello_button.Click += (sender, e) => this.OnHelloButton();

            var ok_button = new Button { Text = "OK" };
            // Close goes through OnClosing, so the position is saved whether the window is closed
            // here or from its title bar.
            ok_button.Click += (sender, e) => this.Close();

            // Create a table layout and add all the controls
            var button_table1 = new TableLayout
            {
                Padding = new Eto.Drawing.Padding(5, 10, 5, 5),
                Spacing = new Eto.Drawing.Size(5, 5),
                Rows =
                {
                    // Put the cell in the middle to center the button within the dialog
                    new TableRow(null, hello_button, null)
                }
            };

            var button_table2 = new TableLayout
            {
                Padding = new Eto.Drawing.Padding(5, 10, 5, 5),
                Spacing = new Eto.Drawing.Size(5, 5),
                Rows =
                {
                    new TableRow(null, ok_button, null)
                }
            };

            // The two single-button tables become rows of an outer table, which stacks Hello above
            // OK. The null cells on either side center each button.
            var button_table3 = new TableLayout
            {
                Padding = new Eto.Drawing.Padding(5),
                Spacing = new Eto.Drawing.Size(5, 5),
                Rows =
                {
                    new TableRow(button_table1),
                    new TableRow(button_table2)
                }
            };

            this.Content = button_table3;
        }

        protected override void OnLoadComplete(EventArgs p_e)
        {
            base.OnLoadComplete(p_e);
            this.RestorePosition();
        }

        protected override void OnClosing(CancelEventArgs p_e)
        {
            // The position is saved before base.OnClosing raises the Closing handlers, so it is
            // stored even if one of them cancels the close.
            this.SavePosition();
            base.OnClosing(p_e);
        }

        protected void OnHelloButton()
        {
            MessageBox.Show(this, "Hello Rhino!", this.Title);
        }
    }
}
