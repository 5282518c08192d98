/*
 * Holds the bindable beacon-pairing state: a short code, a status text and a full-screen flag,
 * each written through the inherited Set helper.
 */
using CalvaVo.FieldSoftware.Orion.Messaging;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    /// <summary>
    /// Bindable state for beacon pairing; status starts as full screen.
    /// </summary>
    public class BeaconPairingPageModel : SynchronizedBaseEntity
    {
        private string shortCode;
        private string processText;
        private bool isStatusFullScreen;

        public BeaconPairingPageModel()
        {
            // Only this flag gets a default; the short code and status start null.
            isStatusFullScreen = true;
        }

        public bool IsStatusFullScreen
        {
            get { return isStatusFullScreen; }
            set { Set(ref isStatusFullScreen, value); }
        }

        public string ShortCode
        {
            get { return shortCode; }
            set { Set(ref shortCode, value); }
        }

        public string Status
        {
            get { return processText; }
            // Passes "Status" explicitly because the backing field is named processText.
            set { Set(ref processText, value, "Status"); }
        }
    }
}
