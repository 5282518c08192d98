namespace CalvaVo.FieldSoftware.RouteReading
{
    /// <summary>
    /// AmrTechnologyType.
    /// </summary>
    public enum AmrTechnologyType
    {
        /// <summary>
        /// Not a known type.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Manual.
        /// </summary>
        Manual = 1,

        /// <summary>
        /// Touch.
        /// </summary>
        Touch = 2,

        /// <summary>
        /// Trace.
        /// </summary>
        Trace = 4,

        /// <summary>
        /// The orion c e
        /// </summary>
        OrionCe = 8,

        /// <summary>
        /// Ramar.
        /// </summary>
        Ramar = 16,

        /// <summary>
        /// Datamatic.
        /// </summary>
        Datamatic = 32,

        /// <summary>
        /// The permalog c e
        /// </summary>
        PermalogCe = 64,

        /// <summary>
        /// The orion m e
        /// </summary>
        OrionMe = 128,

        /// <summary>
        /// The wireless m bus
        /// </summary>
        WirelessMBus = 256,

        /// <summary>
        /// ORION Cellular.
        /// </summary>
        OrionCellular = 512
    }
}
