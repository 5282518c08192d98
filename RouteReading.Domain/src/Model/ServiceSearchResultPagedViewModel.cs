/*
 * Holds the display state for one paged search result as plain strings and flags, with no logic
 * beyond routing every setter through Set with a property name literal. A caller fills the
 * numbered pairs and the title and sets both paging flags, and anything listening sees each change
 * under the name passed to Set.
 */
namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    /// <summary>
    /// Paged search result row with up to five label and value pairs plus paging button states,
    /// raising change notices through Set.
    /// </summary>
    public class ServiceSearchResultPagedViewModel : SynchronizedBaseEntity
    {
        /// <summary>
        /// Nothing is initialised here, so all strings start null and both paging flags start
        /// false.
        /// </summary>
        public ServiceSearchResultPagedViewModel()
        {
        }

        private bool previousEnabled;
        private bool nextEnabled;

        /// <summary>
        /// Field and value members share a number but are not linked in code, so a caller filling
        /// slot 3 must set both DisplayField3 and DisplayFieldValue3; unused slots stay null.
        /// </summary>
        private string displayField1;
        public string DisplayField1
        {
            get { return displayField1; }
            // The literal passed to Set must match the property name, here and in every setter
            // below, or the notice goes out under a different name.
            set { Set(ref displayField1, value, "DisplayField1"); }
        }

        private string displayFieldValue1;
        public string DisplayFieldValue1
        {
            get { return displayFieldValue1; }
            set { Set(ref displayFieldValue1, value, "DisplayFieldValue1"); }
        }

        private string displayField2;
        public string DisplayField2
        {
            get { return displayField2; }
            set { Set(ref displayField2, value, "DisplayField2"); }
        }

        private string displayFieldValue2;
        public string DisplayFieldValue2
        {
            get { return displayFieldValue2; }
            set { Set(ref displayFieldValue2, value, "DisplayFieldValue2"); }
        }

        private string displayField3;
        public string DisplayField3
        {
            get { return displayField3; }
            set { Set(ref displayField3, value, "DisplayField3"); }
        }

        private string displayFieldValue3;
        public string DisplayFieldValue3
        {
            get { return displayFieldValue3; }
            set { Set(ref displayFieldValue3, value, "DisplayFieldValue3"); }
        }

        private string displayField4;
        public string DisplayField4
        {
            get { return displayField4; }
            set { Set(ref displayField4, value, "DisplayField4"); }
        }

        private string displayFieldValue4;
        public string DisplayFieldValue4
        {
            get { return displayFieldValue4; }
            set { Set(ref displayFieldValue4, value, "DisplayFieldValue4"); }
        }

        private string displayField5;
        public string DisplayField5
        {
            get { return displayField5; }
            set { Set(ref displayField5, value, "DisplayField5"); }
        }

        private string displayFieldValue5;
        public string DisplayFieldValue5
        {
            get { return displayFieldValue5; }
            set { Set(ref displayFieldValue5, value, "DisplayFieldValue5"); }
        }

        /// <summary>
        /// Neither paging flag is derived from any page count here; the caller decides both, and
        /// they can be true or false together.
        /// </summary>
        public bool PreviousEnabled
        {
            get { return previousEnabled; }
            set { Set(ref previousEnabled, value, "PreviousEnabled"); }
        }

        public bool NextEnabled
        {
            get { return nextEnabled; }
            set { Set(ref nextEnabled, value, "NextEnabled"); }
        }

        /// <summary>
        /// The property is TitleText, and the change notice is raised under the name
        /// "TitleText".
        /// </summary>
        private string titleBarText;
        public string TitleText
        {
            get { return titleBarText; }
            set { Set(ref titleBarText, value, "TitleText"); }
        }
    }
}
