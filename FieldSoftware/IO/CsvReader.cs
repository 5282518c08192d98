using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CalvaVo.FieldSoftware.IO
{
    /// <summary>
    /// One line of a CSV file: its number (the first is 1) and its fields.
    /// </summary>
    public class CsvRow
    {
        public CsvRow(int rowNumber, string[] columns)
        {
            RowNumber = rowNumber;
            Columns = columns;
        }

        public int RowNumber { get; private set; }
        public string[] Columns { get; private set; }
    }

    /// <summary>
    /// Reads a CSV file row by row: fields are split at commas; a quoted field may hold commas,
    /// line breaks and doubled quotes ("a ""b""" is a "b").
    /// </summary>
    public class CsvReader : IDisposable
    {
        private readonly TextReader reader;

        public CsvReader(string path)
        {
            reader = new StreamReader(path);
        }

        public IEnumerable<CsvRow> Rows
        {
            get
            {
                var number = 0;
                string[] columns;
                while ((columns = ReadRow()) != null)
                    yield return new CsvRow(++number, columns);
            }
        }

        private string[] ReadRow()
        {
            if (reader.Peek() < 0)
                return null;
            var columns = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            int value;
            while ((value = reader.Read()) >= 0)
            {
                var c = (char)value;
                if (quoted)
                {
                    if (c != '"')
                        field.Append(c);
                    else if (reader.Peek() == '"')
                        field.Append((char)reader.Read());
                    else
                        quoted = false;
                }
                else if (c == '"')
                    quoted = true;
                else if (c == ',')
                {
                    columns.Add(field.ToString());
                    field.Length = 0;
                }
                else if (c == '\n')
                    break;
                else if (c != '\r')
                    field.Append(c);
            }
            columns.Add(field.ToString());
            return columns.ToArray();
        }

        public void Dispose()
        {
            reader.Dispose();
        }
    }
}
