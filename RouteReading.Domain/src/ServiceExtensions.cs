/*
 * Extension helpers for services and message code types. They detect alert codes, choose code-type
 * labels based on the loaded data file's version, and format gas meter readings.
 */
using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.Model;
using System.Linq;
using CalvaVo.FieldSoftware.RouteReading.Model;

namespace CalvaVo.FieldSoftware.RouteReading
{
    public static class ServiceExtensions
    {
        public static bool HasAlertCode(this Service service)
        {
            if (service.Codes.Count > 0)
            {
                return service.Codes.Any(item => item.Type == MessageCodeType.Alert);
            }
            return false;
        }

        /// <summary>
        /// A null code yields an empty string without calling the data service.
        /// </summary>
        public static string GetText(this MessageCodeType? code, IRouteReadingDataService dataService)
        {
            if (!code.HasValue)
                return String.Empty;
            return code.Value.GetText(dataService);
        }

        /// <summary>
        /// A FileVersion starting with 3 or 4 selects the newer labels, and any other or empty
        /// value selects the older ones. For example, Maintenance gives "Maintenance Code" for
        /// "4.1" and "Trouble Code" for "2.0".
        /// </summary>
        public static string GetText(this MessageCodeType code, IRouteReadingDataService dataService)
        {
            var metaData = dataService.GetMetaData();
            var fileVer = metaData["FileVersion"];
            var use3x = !string.IsNullOrEmpty(fileVer) && (fileVer.StartsWith("3") || fileVer.StartsWith("4"));
            if (code == MessageCodeType.Information)
            {
                if (!use3x)
                    return "Reader Code";
                return "Information Code";
            }
            // Codes other than information and maintenance codes have no label.
            if (code != MessageCodeType.Maintenance)
                return String.Empty;
            if (!use3x)
                return "Trouble Code";
            return "Maintenance Code";
        }

        /// <summary>
        /// Formatting applies only to reads that were captured by a non-manual technology, have a
        /// non-empty reading, and whose resolution id matches a gas drive circle. Otherwise the
        /// reading string is returned unchanged.
        /// </summary>
        public static string FormatReading(this Service service, IEnumerable<GasDriveCircle> gasDriveCircles, RouteReadingSettings settings)
        {
            string reading = service.Reading;
            var gasCircle = gasDriveCircles.Where(item => service.ResolutionId == item.ID).FirstOrDefault();

            if(service.CapturedReadTechnology != null &&
                service.CapturedReadTechnology != AmrTechnologyType.Manual &&
                gasCircle != null &&
                !String.IsNullOrEmpty(reading))
            {
                uint reading1 = reading.ToUInt32().Value;
                // A pressure factor other than 1 scales the reading and truncates it to a whole
                // number. For example, 1234 with factor 1.5 becomes 1851.
                if(service.GasPressureFactor != null && service.GasPressureFactor != 1.0)
                {
                    reading1 = (uint)((reading.ToDouble() * service.GasPressureFactor));
                    reading = reading1.ToString();
                }
                // With index display on, the last SubcountDigitsQuantity digits become a
                // zero-padded suffix. For example, 1851 with 2 digits gives divisor 100, right
                // "51" and "18-51", while 1805 gives "18-05".
                if (settings.ShowIndexReadingForGas && gasCircle.SubcountDigitsQuantity > 0)
                {
                    var divisor = (uint)Math.Pow(10, gasCircle.SubcountDigitsQuantity);
                    var right = (reading1 % divisor).ToString("0".Repeat(gasCircle.SubcountDigitsQuantity));
                    reading1 = reading1 / divisor;
                    reading = reading1.ToString() + "-" + right;
                }
            }
            return reading;
        }
    }
}
