namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    /// <summary>
    /// ManualEntryExceptionProcessing.
    /// </summary>
    public enum ManualEntryExceptionProcessing
    {
        /// <summary>
        /// The accept.
        /// </summary>
        Accept = 0,
        
        /// <summary>
        /// The requires confirmation.
        /// </summary>
        RequiresConfirmation = 1,
        
        /// <summary>
        /// The requires retry entry.
        /// </summary>
        RequiresRetryEntry = 2
    }
}
