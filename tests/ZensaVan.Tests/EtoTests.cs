/*
 * Exercises the project's Eto controls and forms on Eto's headless platform. The helpers below
 * drive a control through its platform callback, as a real backend would on user input, so a test
 * can tell a user change from a change made in code. Typing raises TextChanging and reads back
 * Cancel, and Mouse and Click send press and release events. Most tests count how often the User…
 * events fire after the silent setters (SetText, SetChecked, SetIndex, SetValue and the like) and
 * after a plain property assignment, which these controls treat as a user change.
 */
using System.Globalization;
using Eto;
using Eto.Drawing;
using Eto.Forms;
using Eto.Headless;
using Xunit;
using ZensaVan.EtoCommonLib;
using ZensaVan.EtoCommonLib.Controls;
using ZensaVan.EtoCommonLib.CustomControls;
using ZensaVan.EtoCommonLib.Views;

namespace ZensaVan.Tests
{
    public class EtoTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so the headless platform is
        /// started before every test; Eto widgets need a platform before they can be constructed.
        /// </summary>
        public EtoTests() => HeadlessPlatform.Start();

        /// <summary>
        /// Reaches the object through which the platform reports events to the widget; the cast to
        /// T throws when the callback does not implement the asked interface.
        /// </summary>
        private static T Callback<T>(Widget p_widget) => (T)((ICallbackSource)p_widget).Callback;

        /// <summary>The platform's part when the user edits the box: TextChanging, which its handlers may cancel.</summary>
        private static bool Typing(TextBox p_box, string s_new)
        {
            // The old text is the box's current text and the new text replaces it whole, so
            // handlers judge the full proposed text and not a single keystroke.
            var v_e = new TextChangingEventArgs(p_box.Text, s_new, true);
            // Going through the callback runs the control's own TextChanging handling as well as
            // outside subscribers, just as platform input would.
            Callback<TextBox.ICallback>(p_box).OnTextChanging(p_box, v_e);
            // True means some handler refused the text; this helper never assigns Text, so the box
            // keeps its text either way.
            return v_e.Cancel;
        }

        private static void Mouse(Control p_control, bool b_down, float f_x, float f_y)
        {
            // Primary button, no modifier keys, at a point relative to the control.
            var v_e = new MouseEventArgs(MouseButtons.Primary, Keys.None, new PointF(f_x, f_y));
            if (b_down) Callback<Control.ICallback>(p_control).OnMouseDown(p_control, v_e);
            else Callback<Control.ICallback>(p_control).OnMouseUp(p_control, v_e);
        }

        /// <summary>
        /// The press always lands at (5, 5); passing another release point simulates a release
        /// dragged elsewhere, e.g. (25, 5) lies outside a 20-wide button.
        /// </summary>
        private static void Click(CustomButton p_button, float f_upX = 5, float f_upY = 5)
        {
            Mouse(p_button, true, 5, 5);
            Mouse(p_button, false, f_upX, f_upY);
        }

        [Fact]
        public void AngleTextChanging_Accepts0To360_AndRefusesTextThatIsNoNumber()
        {
            var v_box = new TextBox();
            // Subscribed, so the Typing helper reaches the handler through the box's TextChanging
            // event.
            v_box.TextChanging += ECL.AngleInteger_TextChanging;
            // 360 is the top of the allowed range and is kept; 400 is cancelled.
            Assert.False(Typing(v_box, "360"));
            Assert.True(Typing(v_box, "400"));

            // The culture is pinned so that texts such as "359.5" and "1.5" are read with '.' as
            // the decimal sign on every machine; the finally block puts it back for later tests.
            var v_culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // Each entry pairs a handler with texts it must accept and texts it must cancel.
                // The integer handler cancels a fraction, an empty text and a lone "-"; the float
                // handler cancels anything above 360, even 360.5, and anything below 0.
                foreach (var (v_handler, s_ok, a_refused) in new (EventHandler<TextChangingEventArgs>, string[], string[])[]
                {
                    (ECL.AngleInteger_TextChanging, new[] { "0", "45", "360" }, new[] { "361", "-1", "", "-", "abc", "1.5" }),
                    (ECL.AngleFloat_TextChanging, new[] { "0", "359.5", "360" }, new[] { "360.5", "-0.1", "", "x" }),
                })
                {
                    foreach (string s_text in s_ok.Concat(a_refused))
                    {
                        // Fresh arguments each time, from an empty old text, so one text's Cancel
                        // cannot carry over to the next.
                        var v_e = new TextChangingEventArgs("", s_text, true);
                        // Called directly with a null sender, so neither handler may depend on the
                        // sender.
                        v_handler(null, v_e);
                        // Cancel must be true exactly when the text is in the refused list.
                        Assert.Equal(a_refused.Contains(s_text), v_e.Cancel);
                    }
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = v_culture;
            }
            // Digits and Backspace pass the key filter; a letter does not.
            Assert.True(ECL.IsAllowedKey(Keys.D5) && ECL.IsAllowedKey(Keys.Backspace));
            Assert.False(ECL.IsAllowedKey(Keys.A));
        }

        [Fact]
        public void TextBoxPlus_ReportsUserTextButNotSetText()
        {
            var v_box = new TextBoxPlus();
            int n_user = 0;
            v_box.UserTextChanged += (s, e) => n_user++;

            // SetText changes the text without raising UserTextChanged; the assignment of Text
            // below counts as one user change.
            v_box.SetText("code");
            Assert.Equal(("code", 0), (v_box.Text, n_user));
            v_box.Text = "typed";
            Assert.Equal(1, n_user);
        }

        [Fact]
        public void IntegerTextBoxes_KeepTheirTextWithinMinAndMax()
        {
            // Both integer box types go through the same checks; dynamic is used because
            // SetInteger and MinValue are not members of TextBoxPlus.
            foreach (TextBoxPlus v_box in new TextBoxPlus[] { new TextBoxInteger(), new TextBoxPlus_Integer() })
            {
                dynamic v_int = v_box;
                v_box.SetText("50");
                // Under the default limits 101 and "x" are refused by SetText, so the text stays
                // "50".
                v_box.SetText("101");
                v_box.SetText("x");
                Assert.Equal("50", v_box.Text);
                // SetInteger applies the same limits: -1 is refused, 100 is kept.
                v_int.SetInteger(-1);
                Assert.Equal("50", v_box.Text);
                v_int.SetInteger(100);
                Assert.Equal("100", v_box.Text);
                // Raising the minimum to 10 makes 5 out of range, so the text stays "100".
                v_int.MinValue = 10;
                v_int.SetInteger(5);
                Assert.Equal("100", v_box.Text);

                // Typed text must be an integer within 10 and the maximum: 150 is above it, empty
                // text is no number, 5 is below the new minimum, 15.5 is not an integer; only 20
                // passes.
                Assert.True(Typing(v_box, "150"));
                Assert.True(Typing(v_box, ""));
                Assert.True(Typing(v_box, "5"));
                Assert.False(Typing(v_box, "20"));
                Assert.True(Typing(v_box, "15.5"));
            }
        }

        [Fact]
        public void CheckAndRadioButtons_ReportUserChangesOnly()
        {
            var v_check = new CheckBoxPlus();
            int n_check = 0;
            v_check.UserCheckedChanged += (s, e) => n_check++;
            v_check.SetChecked(true);
            Assert.Equal((true, 0), (v_check.Checked, n_check));
            v_check.Checked = false;
            Assert.Equal(1, n_check);

            var v_a = new RadioButtonPlus();
            // Built with the first button, so both belong to one radio group.
            var v_b = new RadioButtonPlus(v_a);
            int n_a = 0, n_b = 0;
            v_a.UserCheckedChanged += (s, e) => n_a++;
            v_b.UserCheckedChanged += (s, e) => n_b++;
            // SetChecked is silent even for the button's own change.
            v_a.SetChecked(true);
            Assert.Equal(0, n_a);
            // Checking b in the group unchecks a: both changed without SetChecked.
            v_b.Checked = true;
            // The group unchecks a, and each button raises UserCheckedChanged once.
            Assert.Equal((false, 1, 1), (v_a.Checked, n_a, n_b));
        }

        [Fact]
        public void RadioButtonRelated_TagsItsControlsAndKeepsAUserValue()
        {
            var v_box = new TextBox();
            var v_first = new RadioButtonRelated();
            // Relating a control tags it with the radio button and gives the radio button a
            // TagInfo that lists the control.
            v_first.RelateControl("one", v_box);
            Assert.Same(v_first, v_box.Tag);
            var v_info = Assert.IsType<RadioButtonRelated.TagInfo>(v_first.Tag);
            Assert.Same(v_box, Assert.Single(v_info.Controls));
            // SetUserValue stores the value in that TagInfo.
            v_first.SetUserValue(5);
            Assert.Equal(5, v_info.Value);

            // Joins the first button's group, with "two" as its value.
            var v_second = new RadioButtonRelated(v_first, "two");
            v_first.Checked = true;
            v_second.Checked = true;
            // Checking the second button unchecks the first through the group.
            Assert.False(v_first.Checked);
            Assert.Equal("two", ((RadioButtonRelated.TagInfo)v_second.Tag).Value);

            var v_plain = new RadioButtonRelated();
            // With no related control there is no TagInfo, and SetUserValue leaves Tag null.
            v_plain.SetUserValue(1);
            Assert.Null(v_plain.Tag);
        }

        [Fact]
        public void DropDownPlus_SetIndexIsSilent_AndAUserSelectionIsReportedOnce()
        {
            var v_drop = new DropDownPlus();
            foreach (string s_key in new[] { "a", "b", "c" }) v_drop.Items.Add(new ListItem { Text = s_key.ToUpper(), Key = s_key });
            int n_index = 0, n_key = 0, n_value = 0;
            v_drop.UserSelectedIndexChanged += (s, e) => n_index++;
            v_drop.UserSelectedKeyChanged += (s, e) => n_key++;
            v_drop.UserSelectedValueChanged += (s, e) => n_value++;

            // SetIndex selects without any of the three user events.
            v_drop.SetIndex(1);
            Assert.Equal((1, 0, 0, 0), (v_drop.SelectedIndex, n_index, n_key, n_value));

            v_drop.SelectedIndex = 2;
            // A plain SelectedIndex assignment counts as a user selection and raises only the
            // index event, once; the key and value events stay at zero.
            Assert.Equal((1, 0, 0), (n_index, n_key, n_value));
            // SetKey and SetValue are silent: SetValue with the second item leaves the key "b" and
            // all counts unchanged.
            v_drop.SetKey("a");
            v_drop.SetValue(v_drop.Items[1]);
            Assert.Equal(("b", 1, 0, 0), (v_drop.SelectedKey, n_index, n_key, n_value));
        }

        /// <summary>
        /// Loads as a shown window's content does (the list makes its buttons on load); the list is on no window, so the
        /// test loads it itself.
        /// </summary>
        private class LoadedRadioButtonList : RadioButtonListPlus
        {
            /// <summary>
            /// Calls the protected load steps in their order, PreLoad, Load, then LoadComplete; the
            /// list has no buttons before Load.
            /// </summary>
            public void LoadAsShown()
            {
                OnPreLoad(EventArgs.Empty);
                OnLoad(EventArgs.Empty);
                OnLoadComplete(EventArgs.Empty);
            }
        }

        [Fact]
        public void RadioButtonListPlus_SetIndexIsSilent_AndAUserSelectionIsReportedOnce()
        {
            var v_list = new LoadedRadioButtonList();
            foreach (string s_key in new[] { "a", "b", "c" }) v_list.Items.Add(new ListItem { Text = s_key.ToUpper(), Key = s_key });
            int n_index = 0, n_key = 0, n_value = 0;
            v_list.UserIndexChanged += (s, e) => n_index++;
            v_list.UserKeyChanged += (s, e) => n_key++;
            v_list.UserValueChanged += (s, e) => n_value++;

            // Loaded after the items are added, so the list makes a button for each of the three
            // items.
            v_list.LoadAsShown();

            // Silent, like DropDownPlus.SetIndex.
            v_list.SetIndex(1);
            Assert.Equal((1, 0), (v_list.SelectedIndex, n_index));

            // The user clicks the third button.
            n_key = n_value = 0;
            v_list.Children.OfType<RadioButton>().ElementAt(2).Checked = true;
            // The user check moves the selection to 2 and raises the index event once; the key and
            // value events stay at zero.
            Assert.Equal((2, 1, 0, 0), (v_list.SelectedIndex, n_index, n_key, n_value));

            // A SetIndex to another button raises none of the three.
            v_list.SetIndex(0);
            Assert.Equal((0, 1, 0, 0), (v_list.SelectedIndex, n_index, n_key, n_value));
        }

        [Fact]
        public void SliderAndCalendar_ReportUserChangesOnly()
        {
            var v_slider = new SliderPlus();
            int n_slider = 0;
            v_slider.UserValueChanged += (s, e) => n_slider++;
            // Before ReadyUser is set, even a plain Value assignment raises no user event.
            v_slider.Value = 10;
            Assert.Equal(0, n_slider);
            // ReadyUser is static and shared by every SliderPlus, so the finally block resets it;
            // Kit's assembly attribute keeps tests from running in parallel against it.
            SliderPlus.ReadyUser = true;
            try
            {
                // SetValue stays silent even once the slider is ready.
                v_slider.SetValue(20);
                Assert.Equal((20, 0), (v_slider.Value, n_slider));
                v_slider.Value = 30;
                Assert.Equal(1, n_slider);
            }
            finally
            {
                SliderPlus.ReadyUser = false;
            }

            var v_calendar = new CalendarPlus();
            int n_date = 0, n_range = 0;
            v_calendar.UserSelectedDateChanged += (s, e) => n_date++;
            v_calendar.UserSelectedRangeChanged += (s, e) => n_range++;
            v_calendar.SetDate(new DateTime(2024, 1, 1));
            v_calendar.SetRange(new Range<DateTime>(new DateTime(2024, 1, 1), new DateTime(2024, 1, 5)));
            // SetDate and SetRange raise neither user event.
            Assert.Equal((0, 0), (n_date, n_range));
            v_calendar.SelectedDate = new DateTime(2024, 2, 1);
            v_calendar.SelectedRange = new Range<DateTime>(new DateTime(2024, 1, 1), new DateTime(2024, 1, 9));
            // Assigning SelectedDate and SelectedRange each raise their own user event once.
            Assert.Equal((1, 1), (n_date, n_range));
        }

        [Fact]
        public void CustomButton_ClickPressedToggleAndPersistentStates()
        {
            // A 20 by 20 size makes (25, 5) fall outside the button.
            var v_button = new CustomButton { Size = new Size(20, 20) };
            int n_clicks = 0;
            v_button.Click += (s, e) => n_clicks++;

            Click(v_button);
            // A press and release inside raises one Click and leaves the button unpressed.
            Assert.Equal((1, false), (n_clicks, v_button.Pressed));
            // Released outside the button: no click.
            Click(v_button, 25, 5);
            Assert.Equal(1, n_clicks);
            // Setting Pressed during a press drops it.
            Mouse(v_button, true, 5, 5);
            v_button.Pressed = true;
            Mouse(v_button, false, 5, 5);
            Assert.Equal(1, n_clicks);

            v_button.Pressed = false;
            // In Toggle mode each click flips Pressed.
            v_button.Toggle = true;
            Click(v_button);
            Assert.True(v_button.Pressed);
            Click(v_button);
            Assert.False(v_button.Pressed);

            v_button.Toggle = false;
            // In Persistent mode clicks leave the button pressed; the count of 5 is the first
            // click, the two toggle clicks and these two.
            v_button.Persistent = true;
            Click(v_button);
            Click(v_button);
            Assert.Equal((5, true), (n_clicks, v_button.Pressed));

            // Enabled buttons draw in black; a disabled button ignores the click and draws in 0.4
            // grey at 0.3 alpha.
            Assert.Equal(Colors.Black, v_button.DrawColor);
            v_button.Enabled = false;
            Click(v_button);
            Assert.Equal(5, n_clicks);
            Assert.Equal(Color.FromGrayscale(0.4f, 0.3f), v_button.DrawColor);
        }

        /// <summary>Loads as a shown window's content does (see LoadedRadioButtonList).</summary>
        private class LoadedImageButton : ImageButton
        {
            public void LoadAsShown()
            {
                OnPreLoad(EventArgs.Empty);
                OnLoad(EventArgs.Empty);
                OnLoadComplete(EventArgs.Empty);
            }
        }

        [Fact]
        public void ImageButton_TakesItsSizeFromTheImage_AndMakesADisabledImage()
        {
            // A 16 by 16 image.
            var v_image = new Bitmap(16, 16, PixelFormat.Format32bppRgba);
            var v_fitted = new LoadedImageButton { Image = v_image };
            var v_sized = new LoadedImageButton { Image = v_image, Size = new Size(40, 30) };

            v_fitted.LoadAsShown();
            v_sized.LoadAsShown();

            // With no size given, the button takes the image's size plus 4 in each direction (16
            // becomes 20); a size set by the caller is kept as set.
            Assert.Equal(new Size(20, 20), v_fitted.Size);
            Assert.Equal(new Size(40, 30), v_sized.Size);
            // Loading also makes a disabled image the same size as the image.
            Assert.Equal(v_image.Size, v_fitted.DisabledImage.Size);
        }

        private class HoverRoundButton : RoundButton
        {
            /// <summary>
            /// Exposes the protected hover field so the test can read it.
            /// </summary>
            public bool Hover => _hover;
        }

        [Fact]
        public void RoundButton_HoverFollowsTheMouse()
        {
            var v_button = new HoverRoundButton { Text = "Go", Size = new Size(60, 30) };
            var v_e = new MouseEventArgs(MouseButtons.None, Keys.None, new PointF(5, 5));

            // Enter, then leave: the hover field follows each in turn.
            foreach (bool b_enter in new[] { true, false })
            {
                if (b_enter) Callback<Control.ICallback>(v_button).OnMouseEnter(v_button, v_e);
                else Callback<Control.ICallback>(v_button).OnMouseLeave(v_button, v_e);
                Assert.Equal(b_enter, v_button.Hover);
            }
        }

        [Fact]
        public void RoundButton_ReleasedOnTheButton_RaisesClick()
        {
            var v_button = new RoundButton { Text = "Go", Size = new Size(60, 30) };
            int n_clicks = 0;
            v_button.Click += (s, e) => n_clicks++;

            // Press and release at the same point inside the button raise one Click.
            Mouse(v_button, true, 5, 5);
            Mouse(v_button, false, 5, 5);
            Assert.Equal(1, n_clicks);
        }

        [Fact]
        public void Forms_OkCloses_HelloAnswers_AndThePositionIsRemembered()
        {
            // Both form types are checked the same way.
            foreach (Form v_form in new Form[] { new EtoModelessForm(), new EtoModalessForm() })
            {
                Type v_type = v_form.GetType();
                Assert.Equal(v_type.Name, v_form.Title);
                // Each form is titled with its type name and has a fixed size.
                Assert.False(v_form.Resizable || v_form.Maximizable || v_form.Minimizable);
                bool b_closed = false;
                v_form.Closed += (s, e) => b_closed = true;
                v_form.Show();
                // Moved after Show, so the place saved when the form closes is (120, 80).
                v_form.Location = new Point(120, 80);

                var v_buttons = v_form.Children.OfType<Button>().ToDictionary(b => b.Text);
                // Hello leaves the form open; OK closes it.
                Callback<Button.ICallback>(v_buttons["Hello"]).OnClick(v_buttons["Hello"], EventArgs.Empty);
                Assert.False(b_closed);
                Callback<Button.ICallback>(v_buttons["OK"]).OnClick(v_buttons["OK"], EventArgs.Empty);
                Assert.True(b_closed);

                // The second argument lets Activator use a non-public parameterless constructor.
                var v_again = (Form)Activator.CreateInstance(v_type, true);
                v_again.Show();
                // A new form of the same type opens where the closed one was, since positions are
                // remembered by type.
                Assert.Equal(new Point(120, 80), v_again.Location);
                v_again.Close();
            }
            // The modaless form has no window frame.
            Assert.Equal(WindowStyle.None, new EtoModalessForm().WindowStyle);
        }
    }
}
