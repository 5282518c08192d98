namespace CalvaVo.FieldSoftware.RouteReading
{
    /// <summary>
    /// ServiceBoundary.
    /// </summary>
    public enum ServiceBoundary
    {
        /// <summary>
        /// The route edge.
        /// </summary>
        Route,

        /// <summary>
        /// The wraping forward.
        /// </summary>
        WrapingForward,

        /// <summary>
        /// The wraping backward.
        /// </summary>
        WrapingBackward
    }
}
