using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.Properties;

namespace CalvaVo.FieldSoftware.RouteReading
{
    /// <summary>
    /// The rules a service is judged by: complete, its exceptions, its reading against its limits,
    /// and the checks a loaded account must pass.
    /// </summary>
    public static class ServiceExtensions
    {
        /// <summary>
        /// A service is complete once it has a reading or is skipped.
        /// </summary>
        public static bool IsCompleted(this Service service)
        {
            return !string.IsNullOrEmpty(service.Reading) || service.IsSkipped == true;
        }

        /// <summary>
        /// When the service is skipped, or read with every work item the route file assigned to it
        /// done (as the route's completed count counts it): the latest of its capture times; null
        /// while anything is outstanding.
        /// </summary>
        public static DateTime? IsCompleted(this Service service, IEnumerable<GasDriveCircle> gasDriveCircles, RouteReadingSettings settings)
        {
            if (service.IsSkipped != true && (!service.IsCompleted() || service.WorkItems.Any(item => item.IsAssigned == true && !item.CompletedOn.HasValue)))
                return null;
            return new[] { service.ReadingCapturedOn }.Concat(service.WorkItems.Select(item => item.CompletedOn))
                .Where(item => item.HasValue).Select(item => item.Value).DefaultIfEmpty(DateTime.MinValue).Max();
        }

        public static bool HasTamperException(this Service service)
        {
            return new[] { service.ReadingStatus, service.ExtendedStatus }.Where(item => item != null)
                .Select(item => new ReadingStatusModel(item)).Any(item => item.EndpointTamper || item.MagneticTamper);
        }

        public static bool HasEncoderErrorException(this Service service)
        {
            return new[] { service.ReadingStatus, service.ExtendedStatus }.Where(item => item != null)
                .Select(item => new ReadingStatusModel(item)).Any(item => item.EncoderError);
        }

        /// <summary>
        /// Above the high limit (or at it, inclusive); false without a reading or a limit.
        /// </summary>
        public static bool IsReadingHigh(this Service service, bool inclusive)
        {
            var reading = service.Reading.ToDouble();
            if (!reading.HasValue || !service.RawReadingHighLimit.HasValue)
                return false;
            return inclusive ? reading.Value >= service.RawReadingHighLimit.Value : reading.Value > service.RawReadingHighLimit.Value;
        }

        /// <summary>
        /// Below the low limit (or at it, inclusive); false without a reading or a limit.
        /// </summary>
        public static bool IsReadingLow(this Service service, bool inclusive)
        {
            var reading = service.Reading.ToDouble();
            if (!reading.HasValue || !service.RawReadingLowLimit.HasValue)
                return false;
            return inclusive ? reading.Value <= service.RawReadingLowLimit.Value : reading.Value < service.RawReadingLowLimit.Value;
        }

        /// <summary>
        /// The checks of an account of a version 1 XML or UDC file: an account id, a known service
        /// type, no second service of the same type on the account and no endpoint read by the
        /// same technology twice. Each failure is a Fatal error and the account is not loaded.
        /// The account and its endpoint are then counted as seen.
        /// </summary>
        public static void PopulateLoadErrors(this Service service, IList<Error> errors, IList<LookupItem> serviceTypes, MultiDictionary<string, int> uniqueAccountServices, MultiDictionary<string, AmrTechnologyType> uniqueTransmitters)
        {
            if (string.IsNullOrEmpty(service.AccountId.NullableTrim()))
            {
                errors.Add(new Error(ErrorType.Fatal, Resources.Fatal_Error_Account_is_missing_an_account_id));
                return;
            }

            if (service.ServiceTypeId.HasValue && serviceTypes.Any() && !serviceTypes.Any(item => item.Id == service.ServiceTypeId.Value))
                errors.Add(new Error(ErrorType.Fatal, string.Format(Resources.Invalid_Found, "Service Type", service.AccountId)));
            else if (service.ServiceTypeId.HasValue && uniqueAccountServices.Contains(service.AccountId, service.ServiceTypeId.Value))
                errors.Add(new Error(ErrorType.Fatal, Resources.Fatal_Error_Duplicate_Account_encountered));
            else
                CheckTransmitter(service, errors, uniqueTransmitters);

            if (service.ServiceTypeId.HasValue)
                uniqueAccountServices.AddValue(service.AccountId, service.ServiceTypeId.Value);
        }

        /// <summary>
        /// The checks of an account of a version 3 XML file, whose accounts are told apart by
        /// their read center id.
        /// </summary>
        public static void PopulateLoadProErrors(this Service service, IList<Error> errors, IList<LookupItem> serviceTypes, Dictionary<string, int> uniqueAccountServices, MultiDictionary<string, AmrTechnologyType> uniqueTransmitters)
        {
            if (string.IsNullOrEmpty(service.AccountId.NullableTrim()))
            {
                errors.Add(new Error(ErrorType.Fatal, Resources.Fata_Error_Account_is_missing_an_account_id));
                return;
            }

            var key = service.ReadCenterIdentifier ?? service.AccountId;
            if (uniqueAccountServices.ContainsKey(key))
                errors.Add(new Error(ErrorType.Fatal, Resources.Fatal_Error_Duplicate_Account_encountered));
            else
            {
                uniqueAccountServices.Add(key, 1);
                CheckTransmitter(service, errors, uniqueTransmitters);
            }
        }

        private static void CheckTransmitter(Service service, IList<Error> errors, MultiDictionary<string, AmrTechnologyType> uniqueTransmitters)
        {
            if (string.IsNullOrEmpty(service.AmrSerialNumber.NullableTrim()) || service.ExpectedReadTechnology == AmrTechnologyType.Manual)
                return;
            if (uniqueTransmitters.Contains(service.AmrSerialNumber, service.ExpectedReadTechnology))
                errors.Add(new Error(ErrorType.Fatal, string.Format(CultureInfo.CurrentCulture, Resources.Fatal_Error_Account_was_detected_with_duplicate_endpoint, service.AccountId, service.AmrSerialNumber)));
            else
                uniqueTransmitters.AddValue(service.AmrSerialNumber, service.ExpectedReadTechnology);
        }
    }
}
