namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    /// <summary>
    /// The Navigation Mode.
    /// </summary>
    public enum NavigationMode
    {
        /// <summary>
        /// Manual.
        /// </summary>
        Manual = 0,

        /// <summary>
        /// Uncompleted.
        /// </summary>
        Uncompleted = 1
    }
}
