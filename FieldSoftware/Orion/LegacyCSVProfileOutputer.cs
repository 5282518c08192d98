using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace CalvaVo.FieldSoftware.Orion
{
    /// <summary>
    /// Writes an extracted profile as CSV, in a file named by serial number and capture time:
    ///   row 1  serial, interval, technology id, technology, register type id, register type,
    ///          resolution code, resolution, user, first read, last read, pressure factor
    ///   row 2  the reading columns' names
    ///   rows   reading, consumption, tamper, leak, bad read, date (oldest first)
    /// The old format (for the legacy profile viewer) leaves out the pressure factor and writes
    /// dates as month/day/year.
    /// </summary>
    public class LegacyCSVProfileOutputer
    {
        public DateTime CapturedOn { get; set; }
        public string Interval { get; set; }
        public float PressureFactor { get; set; }
        public IEnumerable<OrionProfileRead> Readings { get; set; }
        public string ReadResolutionCode { get; set; }
        public string ReadResolutionDescription { get; set; }
        public string SerialNumber { get; set; }
        public Status Status { get; set; }
        public string UserPin { get; set; }

        public FileInfo Save(bool oldFormat, string[] directory)
        {
            var file = directory.Concat(new[] { string.Format(CultureInfo.InvariantCulture, "{0}_{1:yyyyMMddHHmmss}.csv", SerialNumber, CapturedOn) }).ToArray().EnsureFileLocation();
            var dateFormat = oldFormat ? "MM/dd/yyyy HH:mm" : "yyyy-MM-dd HH:mm:ss";
            var reads = Readings.Where(item => item.Valid).OrderBy(item => item.ReadingDate).ToList();
            Func<DateTime?, string> date = value => value.HasValue ? value.Value.ToString(dateFormat, CultureInfo.InvariantCulture) : string.Empty;
            using (var writer = new StreamWriter(file.FullName, false))
            {
                writer.WriteLine(string.Join(",", new[]
                {
                    SerialNumber, Interval, ((int)Status.EndpointType).ToString(CultureInfo.InvariantCulture), Status.EndpointType.ToString(),
                    Status.IsCellular() ? "1" : "0", Status.IsCellular() ? "Cellular" : "Mobile", ReadResolutionCode, ReadResolutionDescription.EscapeCsv(), UserPin,
                    date(reads.Select(item => item.ReadingDate).FirstOrDefault()), date(reads.Select(item => item.ReadingDate).LastOrDefault()),
                    oldFormat ? string.Empty : PressureFactor.ToString(CultureInfo.InvariantCulture)
                }));
                writer.WriteLine("Reading,Consumption,Tamper,Leak,Bad Read,Date");
                foreach (var read in reads)
                {
                    writer.WriteLine(string.Join(",", new[]
                    {
                        read.FullReading.ToString(), read.Consumption.ToString(), read.Statuses.Contains(StatusIndicator.Tamper).ToString(),
                        read.Statuses.Contains(StatusIndicator.Leak).ToString(), (!read.FullReading.HasValue).ToString(), date(read.ReadingDate)
                    }));
                }
            }
            return file;
        }
    }
}
