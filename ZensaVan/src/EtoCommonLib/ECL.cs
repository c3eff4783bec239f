/*
 * Static helpers for Eto text input. Two TextChanging handlers reject any proposed text that does
 * not parse as an angle from 0 to 360 inclusive, by setting Cancel on the event args. A key
 * whitelist can be queried separately with IsAllowedKey.
 */
using Eto.Forms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZensaVan.EtoCommonLib
{
    /// <summary>
    /// Class for Eto abbreviation
    /// </summary>
    public static class ECL
    {
        /// <summary>
        /// Holds top-row digits, keypad digits and a few navigation and editing keys; membership is
        /// the only thing IsAllowedKey checks, and nothing here blocks other keys.
        /// </summary>
        private static readonly HashSet<Keys> ALLOWED_KEYS = new HashSet<Keys>
        {
            Keys.D1, Keys.D2, Keys.D3, Keys.D4, Keys.D5, Keys.D6, Keys.D7, Keys.D8, Keys.D9, Keys.D0,
            Keys.Escape, Keys.ContextMenu, Keys.Up, Keys.Minus, Keys.Help,
            Keys.Keypad0, Keys.Keypad1, Keys.Keypad2, Keys.Keypad3, Keys.Keypad4,
            Keys.Keypad5, Keys.Keypad6, Keys.Keypad7, Keys.Keypad8, Keys.Keypad9,
            Keys.Right, Keys.Tab, Keys.End, Keys.Divide, Keys.PageDown, Keys.Space, Keys.Backspace
        };

        #region Event Handler

        #region TextChanging
        /// <summary>
        /// TextBox.Text is Number Check (Integer)
        /// </summary>
        public static void AngleInteger_TextChanging(object p_sender, TextChangingEventArgs p_e)
        {
            try
            {
                // int.Parse throws on empty text, decimals such as "1.5" or numbers beyond int
                // range, and the catch cancels those too, so the box can never be cleared; "360"
                // is kept, "361" is cancelled.
                int value = int.Parse(p_e.NewText);
                if (0 > value || value > 360)
                {
                    p_e.Cancel = true;
                }
            }
            catch
            {
                p_e.Cancel = true;
            }
        }

        /// <summary>
        /// TextBox.Text is Number Check (Float)
        /// </summary>
        public static void AngleFloat_TextChanging(object p_sender, TextChangingEventArgs p_e)
        {
            try
            {
                // double.Parse follows the current culture's decimal separator; "90.5" is kept,
                // "-0.1" and "360.01" are cancelled, and empty text throws and is cancelled.
                double value = double.Parse(p_e.NewText);
                if (0 > value || value > 360)
                {
                    p_e.Cancel = true;
                }
            }
            catch
            {
                p_e.Cancel = true;
            }
        }

        public static bool IsAllowedKey(Keys p_key) => ALLOWED_KEYS.Contains(p_key);

        #endregion

        #endregion
    }
}
