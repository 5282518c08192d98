/*
 * Holds a service id that is fixed at construction, plus a settable flag telling whether that
 * service was serviced.
 */
namespace CalvaVo.FieldSoftware.RouteReading.Messages
{
    public class ChangeDisplayedService
    {
        public ChangeDisplayedService(int id)
        {
            ServiceId = id;
        }

        public int ServiceId { get; private set; }

        public bool Serviced { get; set; }
    }
}
