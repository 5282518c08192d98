namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    /// <summary>
    /// TransferMethod.
    /// </summary>
    public enum TransferMethod
    {
        /// <summary>
        /// Memory Stick.
        /// </summary>
        MemoryStick = 1,

        /// <summary>
        /// FTP.
        /// </summary>
        Ftp = 2,

        /// <summary>
        /// FTP Combined.
        /// </summary>
        FtpCombined = 3,

        /// <summary>
        /// DataSynchronization.
        /// </summary>
        DataSynchronization = 4
    }
}
