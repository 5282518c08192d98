/*
 * Holds one extracted profile file with its serial number, time range, type text and archive flag;
 * the constructor sets all five, and each stays settable for display.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    using System.IO;

    public class ExtractedProfileViewModel
    {
        public ExtractedProfileViewModel(FileInfo fileInfo, string serialNumber, string timeRange, string type, bool isArchive)
        {
            this.FileInfo = fileInfo;
            this.SerialNumber = serialNumber;
            this.TimeRange = timeRange;
            this.Type = type;
            this.IsArchive = isArchive;
        }
        
        public FileInfo FileInfo { get; set; }
        
        public bool IsArchive { get; set; }

        public string SerialNumber { get; set; }

        public string TimeRange { get; set; }

        public string Type { get; set; }
    }
}
