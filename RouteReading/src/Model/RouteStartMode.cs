namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    /// <summary>
    /// RouteStartMode.
    /// </summary>
    public enum RouteStartMode
    {
        /// <summary>
        /// The beginning of the route.
        /// </summary>
        StartOrRoute,

        /// <summary>
        /// The beginning of the route file.
        /// </summary>
        StartOfFIle
    }
}
