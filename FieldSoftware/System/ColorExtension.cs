namespace System.Drawing
{
    public static class ColorExtension
    {
        /// <summary>
        /// Black or white, whichever reads better on the color.
        /// </summary>
        public static Color ComputeTextColor(this Color background)
        {
            var brightness = (background.R * 299 + background.G * 587 + background.B * 114) / 1000;
            return brightness >= 128 ? Color.Black : Color.White;
        }
    }
}
