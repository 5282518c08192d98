/*
 * Holds the PIN typed on the splash page and presents it as an IIdentity whose Name is the PIN
 * itself.
 */
using System.Security.Principal;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.Model
{
    public class SplashScreenModel : SynchronizedBaseEntity, IIdentity
    {
        string pin;
        public string PIN
        {
            get { return pin; }
            // PIN is the only property here routed through the base Set; AuthenticationType and
            // IsAuthenticated are plain auto-properties.
            set { base.Set(ref pin, value); }
        }

        public string AuthenticationType
        {
            get;
            set;
        }

        public bool IsAuthenticated
        {
            get;
            set;
        }

        public string Name
        {
            get { return pin; }
        }
    }
}
