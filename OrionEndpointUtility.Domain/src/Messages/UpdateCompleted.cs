using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Messages
{
    /// <summary>
    /// A record of one finished update. Every field is a string, so the time and the versions are
    /// kept as text and are never parsed here.
    /// </summary>
    public class UpdateCompleted : BaseEntity
    {
        private string endPointSerialNumber;
        private string dateTimeCompleted;
        private string startingFirmwareVersion;
        private string endingFirmawareVersion;
        private string userID;
        private string updateMethod;
        private string csvData;

        public UpdateCompleted()
        {
            // The completion time is captured when the object is built, not when it is sent. It
            // uses local time and is formatted with the current culture by DateTime.ToString(), so
            // the same moment can produce different text on different machines. Assign
            // DateTimeCompleted to record a different moment.
            dateTimeCompleted = DateTime.Now.ToString();
            // The remaining fields start as empty strings so that a new record never holds null. A
            // setter can still store null if a caller passes it.
            endPointSerialNumber = string.Empty;
            startingFirmwareVersion = string.Empty;
            endingFirmawareVersion = string.Empty;
            userID = string.Empty;
            updateMethod = string.Empty;
            csvData = string.Empty;
        }

        #region Properties

        /// <summary>
        /// Gets or sets the end point serial number
        /// </summary>
        public string EndPointSerialNumber
        {
            get
            {
                return endPointSerialNumber;
            }

            set
            {
                Set(ref endPointSerialNumber, value, "EndPointSerialNumber ");
            }
        }

        /// <summary>
        /// Gets or sets the date time end point was completed
        /// </summary>
        public string DateTimeCompleted
        {
            get
            {
                return dateTimeCompleted;
            }

            set
            {
                Set(ref dateTimeCompleted, value, "DateTimeCompleted ");
            }
        }

        /// <summary>
        /// Gets or sets the starting firmware version
        /// </summary>
        public string StartingFirmwareVersion
        {
            get
            {
                return startingFirmwareVersion;
            }

            set
            {
                Set(ref startingFirmwareVersion, value, "StartingFirmwareVersion ");
            }
        }

        /// <summary>
        /// Gets or sets the ending firmware version
        /// </summary>
        public string EndingFirmawareVersion
        {
            get
            {
                return endingFirmawareVersion;
            }

            set
            {
                Set(ref endingFirmawareVersion, value, "EndingFirmawareVersion ");
            }
        }

        /// <summary>
        /// Gets or sets the user id
        /// </summary>
        public string UserID
        {
            get
            {
                return userID;
            }

            set
            {
                Set(ref userID, value, "UserID ");
            }
        }

        /// <summary>
        /// Gets or sets the update method
        /// </summary>
        public string UpdateMethod
        {
            get
            {
                return updateMethod;
            }

            set
            {
                Set(ref updateMethod, value, "UpdateMethod ");
            }
        }

        /// <summary>
        /// Gets or sets the csv data
        /// </summary>
        public string CsvData
        {
            get
            {
                return csvData;
            }

            set
            {
                Set(ref csvData, value, "CsvData ");
            }
        }

        #endregion Properties
    }
}
