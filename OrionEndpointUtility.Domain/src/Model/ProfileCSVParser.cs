/*
 * Loads a profile CSV file in one pass inside the constructor, so every property is filled by the
 * time the object exists. The row numbered 1 supplies twelve header values, kept as raw strings in
 * column order. The row numbered 2 is read past and ignored. Each later row becomes one
 * CsvReading, appended to CsvReadingData in file order. CsvReading is a plain holder with no
 * behaviour of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CalvaVo.FieldSoftware.IO;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    public class ProfileCSVParser
    {
        public ProfileCSVParser(FileInfo file) : this(file.FullName)
        {
        }

        public ProfileCSVParser(string file)
        {
            // The list is created before any row is read, so a file with only a header row still
            // leaves an empty, non-null list.
            this.CsvReadingData = new List<CsvReading>();
            // The using block disposes the reader whether parsing completes or throws.
            using (CsvReader reader = new CsvReader(file))
            {
                foreach (var row in reader.Rows)
                {
                    // Header values are stored unparsed; for example, LoggingIntervalInMinutes
                    // stays the text found in column 1, and any conversion is left to callers.
                    if (row.RowNumber == 1)
                    {
                        this.SerialNumber = row.Columns[0];
                        this.LoggingIntervalInMinutes = row.Columns[1];
                        this.TechnologyID = row.Columns[2];
                        this.TechnologyDesc = row.Columns[3];
                        this.RegisterTypeID = row.Columns[4];
                        this.RegisterTypeDesc = row.Columns[5];
                        this.TestCircleID = row.Columns[6];
                        this.TestCircleDesc = row.Columns[7];
                        this.UserID = row.Columns[8];
                        this.LoggingStartDateTime = row.Columns[9];
                        this.LoggingStopDateTime = row.Columns[10];
                        this.PressureCompensation = row.Columns[11];
                    }
                    else if (row.RowNumber > 2)
                    {
                        // Only rows numbered above 2 are readings, so the row numbered 2, between
                        // the header and the data, contributes nothing.
                        CsvReading reading = new CsvReading();
                        // When a conversion returns null, the ?? falls back to the type default.
                        // An unreadable count becomes 0, an unreadable flag false and an
                        // unreadable timestamp DateTime.MinValue, with nothing to tell them from
                        // real values.
                        reading.Reading = row.Columns[0].ToInt32() ?? default(int);
                        reading.Consumption = row.Columns[1].ToInt32() ?? default(int);
                        reading.TamperIndicator = row.Columns[2].ToBoolean() ?? default(bool);
                        reading.LeakIndicator = row.Columns[3].ToBoolean() ?? default(bool);
                        reading.BadReadIndicator = row.Columns[4].ToBoolean() ?? default(bool);
                        reading.ReadingDateTime = row.Columns[5].ToDateTime() ?? default(DateTime);
                        this.CsvReadingData.Add(reading);
                    }
                }
            }
        }

        public IList<CsvReading> CsvReadingData { get; set; }
        public string SerialNumber { get; set; }
        public string LoggingIntervalInMinutes { get; set; }
        public string TechnologyID { get; set; }
        public string TechnologyDesc { get; set; }
        public string RegisterTypeID { get; set; }
        public string RegisterTypeDesc { get; set; }
        public string TestCircleID { get; set; }
        public string TestCircleDesc { get; set; }
        public string UserID { get; set; }
        public string LoggingStartDateTime { get; set; }
        public string LoggingStopDateTime { get; set; }
        public string PressureCompensation { get; set; }
    }

    public class CsvReading
    {
        public int Reading { get; set; }
        public int Consumption { get; set; }
        public bool TamperIndicator { get; set; }
        public bool LeakIndicator { get; set; }
        public bool BadReadIndicator { get; set; }
        public DateTime ReadingDateTime { get; set; }
    }
}
