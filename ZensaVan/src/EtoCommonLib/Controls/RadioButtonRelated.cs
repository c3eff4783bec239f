/*
 * Links a radio button with a set of other controls through Tag, in both directions. Each related
 * control's Tag points back at the button, and the button's Tag holds a TagInfo that lists those
 * controls along with a free value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Eto.Forms;


namespace ZensaVan.EtoCommonLib.Controls
{
    public class RadioButtonRelated : RadioButtonPlus
    {
        #region Definitions

        public class TagInfo
        {
            public List<Control> Controls { get; set; }

            public object Value { get; set; }

        }
        #endregion

        #region Constructors

        public RadioButtonRelated() : base()
        {

        }

        /// <summary>
        /// Joins p_other's group through the base constructor, then relates the given controls.
        /// </summary>
        public RadioButtonRelated(RadioButtonRelated p_other, object p_value = null, params Control[] p_controls) : base(p_other)
        {
            RelateControl(p_value, p_controls);
        }

        #endregion

        #region Methods

        public void RelateControl(object p_value = null, params Control[] p_controls)
        {

            foreach (var control in p_controls)
            {
                // This overwrites any Tag the control already had.
                control.Tag = this;
            }
            var tag = new TagInfo()
            {
                Controls = p_controls.ToList(),
                Value = p_value
            };
            Tag = tag;
        }

        public void SetUserValue(Object p_userValue)
        {
            // Does nothing when Tag is unset or is not a TagInfo, for example before RelateControl
            // has run.
            if (Tag != null)
            {
                var info = Tag as TagInfo;
                if (info != null)
                {
                    info.Value = p_userValue;
                }
            }
        }
        #endregion
    }
}
