namespace CalvaVo.FieldSoftware.ESeriesProgrammer.Model
{
    public class SplashPageViewModel : SynchronizedBaseEntity, System.Security.Principal.IIdentity
    {
        /// <summary>
        /// Backing fields for the bound properties; each one is written only through Set in its
        /// property setter.
        /// </summary>
        private string copyright;
        private string language;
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
                this.Set(ref this.copyright, value, "Copyright");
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
                this.Set(ref this.language, value, "Version");
            }
        }

        /// <summary>
        /// The entered PIN; the IIdentity Name property below returns this same field.
        /// </summary>
        public string Pin
        {
            get
            {
                return this.pin;
            }

            set
            {
                this.Set(ref this.pin, value, "Pin");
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
                this.Set(ref this.selectLanguageVisible, value, "SelectLanguageVisible");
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
                this.Set(ref this.version, value, "Version");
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
                this.Set(ref this.viewLicense, value, "ViewLicense");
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
                this.Set(ref this.viewTrademarks, value, "ViewTrademarks");
            }
        }

        /// <summary>
        /// A fixed label required by IIdentity; it does not change with the PIN or any other state.
        /// </summary>
        public string AuthenticationType
        {
            get
            {
                return "PIN Entry";
            }
        }

        /// <summary>
        /// Returns true for any state, including a null or empty PIN; no PIN check is made in this
        /// class.
        /// </summary>
        public bool IsAuthenticated
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The identity name is the raw PIN field, so it is null until Pin has been set.
        /// </summary>
        public string Name
        {
            get
            {
                return this.pin;
            }
        }
    }
}
