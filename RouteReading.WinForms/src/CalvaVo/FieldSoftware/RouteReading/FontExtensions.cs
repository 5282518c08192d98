namespace CalvaVo.FieldSoftware.RouteReading
{
    using System.Drawing;

    /// <summary>
    /// Font extension methods.
    /// </summary>
    public static class FontExtensions
    {
        /// <summary>
        /// Determines whether the specified font is italic.
        /// </summary>
        /// <param name="font">The font to check for italics.</param>
        /// <returns>Boolean value indicating if the font is italic.</returns>
        public static bool IsItalic(this Font font)
        {
            // Style is a flags value, so Bold | Italic also counts as italic. A null font throws
            // NullReferenceException.
            return (font.Style & FontStyle.Italic) == FontStyle.Italic;
        }
    }
}
