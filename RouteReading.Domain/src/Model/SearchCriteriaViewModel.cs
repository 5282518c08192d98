/*
 * View model for one search criterion, with a field to search by, a selection, free text, the
 * colours for each, and focus callbacks. Most properties store into a backing field through the
 * inherited Set helper, passing the property name as a string. The auto-properties and the focus
 * actions skip that helper. ToString builds a one-line summary of the criterion, and the
 * visibility flags decide its shape.
 */
using System;
using System.Drawing;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public class SearchCriteriaViewModel : SynchronizedBaseEntity
    {
        private string searchBy;
        private string searchByText;
        private Color searchByColor;
        private string selection;
        private Color selectionColor;
        private Action selectionFocus;
        private string selectionLabel;
        private bool selectionVisible;
        private string text;
        private Color textColor;
        private Action textFocus;
        private bool textVisible;

        public SearchCriteriaViewModel()
        {
            // SearchBy gets a literal placeholder, which ToString returns while no selection is
            // visible. searchByText is assigned to the field directly, so Set is skipped for it
            // here. All three colours start as SystemColors.ControlLight.
            this.SearchBy = "Select Criteria";
            this.searchByText = Resources.Select_Criteria;
            this.Selection = Resources.Select_Value;
            this.SelectionColor = SystemColors.ControlLight;
            this.SearchByColor = SystemColors.ControlLight;
            this.TextColor = SystemColors.ControlLight;
        }

        public string SearchBy
        {
            get { return searchBy; }
            set { Set(ref searchBy, value, "SearchBy"); }
        }

        public string SearchByText
        {
            get { return searchByText; }
            set { Set(ref searchByText, value, "SearchByText"); }
        }

        public Color SearchByColor
        {
            get { return searchByColor; }
            set { Set(ref searchByColor, value, "SearchByColor"); }
        }

        /// <summary>
        /// SearchByValue, SelectionOptions and SelectionValue are plain auto-properties, so
        /// assigning them does not go through Set.
        /// </summary>
        public object SearchByValue { get; set; }

        public string Selection
        {
            get { return selection; }
            set { Set(ref selection, value, "Selection"); }
        }

        public Color SelectionColor
        {
            get { return selectionColor; }
            set { Set(ref selectionColor, value, "SelectionColor"); }
        }

        public Action SelectionFocus
        {
            // Never returns null. When no action has been assigned, it returns a no-op lambda, so
            // callers can invoke it without checking; TextFocus works the same way.
            get { return selectionFocus ?? (() => { }); }
            set { selectionFocus = value; }
        }

        public string SelectionLabel
        {
            get { return selectionLabel; }
            set { Set(ref selectionLabel, value, "SelectionLabel"); }
        }

        public System.Collections.Generic.IList<SelectionOption> SelectionOptions { get; set; }

        public object SelectionValue { get; set; }

        public bool SelectionVisible
        {
            get { return selectionVisible; }
            set { Set(ref selectionVisible, value, "SelectionVisible"); }
        }

        public string Text
        {
            get { return text; }
            set { Set(ref text, value, "Text"); }
        }

        public Color TextColor
        {
            get { return textColor; }
            set { Set(ref textColor, value, "TextColor"); }
        }

        public Action TextFocus
        {
            get { return textFocus ?? (() => { }); }
            set { textFocus = value; }
        }

        public bool TextVisible
        {
            get { return textVisible; }
            set { Set(ref textVisible, value, "TextVisible"); }
        }

        /// <summary>
        /// Selection visible with text hidden gives "SearchByText Equal Selection". Both visible
        /// gives "SearchByText Selection Text", so Selection takes the middle slot. Any other case,
        /// including text visible alone, returns SearchBy.
        /// </summary>
        public override string ToString()
        {
            if(this.SelectionVisible && !this.TextVisible)
            {
                return string.Format("{0} {1} {2}", this.SearchByText, Resources.Equal, this.Selection);
            }
            else if(this.SelectionVisible && this.TextVisible)
            {
                return string.Format("{0} {1} {2}", this.SearchByText, this.Selection, this.Text);
            }
            else
            {
                return this.SearchBy;
            }
        }
    }
}
