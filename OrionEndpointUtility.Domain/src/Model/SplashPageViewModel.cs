namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    using System.Security.Principal;

    /// <summary>
    ///    <para>This view model is used as the initial authentication
    ///    control used to prevent the user from continuing the process
    ///    until a valid PIN is entered.</para>
    /// </summary>
    public class SplashPageViewModel
        : SynchronizedBaseEntity , IIdentity
    {

        private string copyright;

        private string language;

        /// <summary>
        /// Exposed twice, through Pin for binding and through Name for IIdentity.
        /// </summary>
        private string pin;

        private bool selectLanguageVisible;

        private string version;

        private string viewLicense;

        private string viewTrademarks;

        public string Copyright
        {
            get
            {
                return this.copyright;
            }
            set
            {
                this.Set( ref this.copyright, value, "Copyright" );
            }
        }

        public string Language
        {
            get
            {
                return this.language;
            }
            set
            {
                this.Set( ref this.language, value, "Language" );
            }
        }

        public string Pin
        {
            get
            {
                return this.pin;
            }
            set
            {
                this.Set( ref this.pin, value, "Pin" );
            }
        }

        public bool SelectLanguageVisible
        {
            get
            {
                return this.selectLanguageVisible;
            }
            set
            {
                this.Set( ref this.selectLanguageVisible, value, "SelectLanguageVisible" );
            }
        }

        public string Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.Set( ref this.version, value, "Version" );
            }
        }

        public string ViewLicense
        {
            get
            {
                return this.viewLicense;
            }
            set
            {
                this.Set( ref this.viewLicense, value, "ViewLicense" );
            }
        }

        public string ViewTrademarks
        {
            get
            {
                return this.viewTrademarks;
            }
            set
            {
                this.Set( ref this.viewTrademarks, value, "ViewTrademarks" );
            }
        }

        /// <summary>
        /// A fixed label for how the identity was established; it does not vary with the PIN.
        /// </summary>
        public string AuthenticationType
        {
            get { return "PIN Entry"; }
        }
        /// <summary>
        /// Returns true for every instance, whatever Pin holds and including before a PIN is
        /// entered, so this property by itself does not tell whether a PIN was supplied.
        /// </summary>
        public bool IsAuthenticated
        {
            get { return true; }
        }
        /// <summary>
        /// The identity name is the raw pin field: null until Pin is first set, and it follows
        /// every later change to Pin.
        /// </summary>
        public string Name
        {
            get { return this.pin; }
        }
    }
}
