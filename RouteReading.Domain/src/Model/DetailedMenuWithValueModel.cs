/*
 * Menu entry model that adds a value string and its font to the base detailed menu. The full
 * constructor sets a 9-point regular Tahoma value font and shows the arrow.
 */
using System;
using System.Drawing;
using CalvaVo.FieldSoftware.Shell.Model;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public class DetailedMenuWithValueModel : DetailedMenuModel
    {
        public DetailedMenuWithValueModel(Action action, string title, string description, string value, bool actionEnabled)
            : base(action, title, description, actionEnabled)
        {
            ValueFont = new Font("Tahoma", 9F, FontStyle.Regular);
            ValueString = value;
            ArrowVisible = true;
        }

        /// <summary>
        /// Convenience overload that always creates the entry with its action enabled.
        /// </summary>
        public DetailedMenuWithValueModel(Action action, string title, string description, string value)
            : this(action, title, description, value, true)
        {
        }

        public Font ValueFont { get; set; }

        public string ValueString { get; set; }
    }
}
