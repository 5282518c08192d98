namespace CalvaVo.FieldSoftware.RouteReading
{
    /// <summary>
    /// MessageCodeType.
    /// </summary>
    public enum MessageCodeType
    {
        /// <summary>
        /// The alert severity.
        /// </summary>
        Alert = 0,

        /// <summary>
        /// The information severity.
        /// </summary>
        Information = 1,

        /// <summary>
        /// The maintenance severity.
        /// </summary>
        Maintenance = 2,

        /// <summary>
        /// No severity.
        /// </summary>
        None = -1
    }
}
