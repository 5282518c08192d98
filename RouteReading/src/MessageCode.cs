namespace CalvaVo.FieldSoftware.RouteReading
{
    /// <summary>
    /// Represents a message code.
    /// </summary>
    public class MessageCode
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageCode" /> class.
        /// </summary>
        public MessageCode()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageCode" /> class.
        /// </summary>
        /// <param name="id">Code ID.</param>
        /// <param name="type">Code Message Type.</param>
        public MessageCode(int id, MessageCodeType type)
        {
            // Both properties stay settable, so the parameterless constructor can be used with
            // property setters instead.
            Id = id;
            Type = type;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public MessageCodeType Type { get; set; }

        #endregion Properties
    }
}
