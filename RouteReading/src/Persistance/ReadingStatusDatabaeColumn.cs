using System;
using System.Linq;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Orion;

// ReSharper disable CheckNamespace
namespace CalvaVo.FieldSoftware.RouteReading.Persistance
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Stores a service's reading status as a fixed 3-byte blob.
    /// </summary>
    public class ReadingStatusDatabaeColumn : BlobDatabaseColumn<Service>
    {
        /// <summary>
        /// Initializes a new instance of the ReadingStatusDatabaeColumn class.
        /// </summary>
        public ReadingStatusDatabaeColumn()
            : base("ReadingStatus", 3)
        {
            Get = GetReadingStatus;
            Set = SetReadingStatus;
        }

        /// <summary>
        /// Extracts the ReadingStatus from the Service.
        /// </summary>
        /// <param name="service">The service object being stored in memory.</param>
        private byte[] GetReadingStatus(Service service)
        {
            byte[] result = null;
            if (service.ReadingStatus != null)
            {
                // Null status is stored as null. Otherwise the bytes are always padded or cut to
                // exactly 3.
                result = service.ReadingStatus.ToArray();

                // Because the firmware doesn't manage the leftover values in the 3-byte word, Force the leftover value to zero
                Array.Resize(ref result, 3);
            }
            return result;
        }

        /// <summary>
        /// Assigns the ReadingStatus to the Service.
        /// If the ReadingStatus was captured by an Orion CE or a touch read, only its first byte is used
        /// and a CE status is updated from the serial number.
        /// </summary>
        /// <param name="service">The service object being stored in memory.</param>
        /// <param name="data">The value to copy into the Service object.</param>
        private void SetReadingStatus(Service service, byte[] data)
        {
            // With no captured read technology, the stored status is ignored and ReadingStatus
            // keeps its current value.
            if (service.CapturedReadTechnology.HasValue)
            {
                if (service.CapturedReadTechnology == AmrTechnologyType.OrionCe ||
                    service.CapturedReadTechnology == AmrTechnologyType.Touch)
                {
                    // Only the first byte is kept, e.g. a stored {0x12, 0x00, 0x00} is parsed as
                    // {0x12}.
                    Array.Resize(ref data, 1);
                    service.ReadingStatus = Status.Parse(data);
                    uint? itronId = service.AmrSerialNumber.ToUInt32();
                    if (service.ReadingStatus is CeStatus && itronId.HasValue)
                    {
                        ((CeStatus)service.ReadingStatus).UpdateFromSerialNumber(service.CapturedReadTechnology==AmrTechnologyType.Touch ? 80000001: itronId.Value);
                    }
                }
                else
                {
                    service.ReadingStatus = Status.Parse(data);
                }
            }
        }
    }
}
