namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    /// <summary>
    /// SkippedMode.
    /// </summary>
    public enum SkippedMode
    {
        /// <summary>
        /// The off.
        /// </summary>
        Off,

        /// <summary>
        /// The "on".
        /// </summary>
        On,

        /// <summary>
        /// The trouble code.
        /// </summary>
        TroubleCode,

        /// <summary>
        /// The reader code.
        /// </summary>
        ReaderCode
    }
}
