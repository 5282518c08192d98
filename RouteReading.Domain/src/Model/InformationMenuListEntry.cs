/*
 * Holds one information-menu row as display strings, plus an optional search callback.
 */
using System;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public class InformationMenuListEntry
    {
        public string Icon { get; set; }
        public string Percent { get; set; }
        public string Value { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Null unless assigned, since no default is set.
        /// </summary>
        public Action ApplySearch { get; set; }
    }
}
