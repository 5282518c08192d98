/*
 * Holds the PIN typed on an entry page and a progress flag. It also serves as an IIdentity whose
 * Name is that PIN, so it can be passed to code that expects an identity.
 */
using System;
using System.Security.Principal;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public class PinEntryPageModel : SynchronizedBaseEntity, IIdentity
    {
        public PinEntryPageModel()
        {
            // Starting empty keeps Name non-null before any digit is entered.
            pin = String.Empty;
        }

        public string PIN
        {
            get { return pin; }
            set { Set(ref pin, value, "PIN"); }
        }

        public bool ShowProgress
        {
            get { return showProgress; }
            set { Set(ref showProgress, value, "ShowProgress"); }
        }

        private string pin;
        private bool showProgress;

        //IIdentity interface members
        public string AuthenticationType { get { return "PIN Entry"; } }
        /// <summary>
        /// Not derived from the PIN; whatever checks the PIN must set it.
        /// </summary>
        public bool IsAuthenticated { get; set; }
        public string Name { get { return pin; } }
    }
}
