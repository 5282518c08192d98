using System;
using System.Drawing;
using Res = CalvaVo.FieldSoftware.OrionEndpointUtility.Properties.Resources;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View.MenuItemRenderers
{
    /// <summary>
    /// Draws the property items on ModemPropertyForm
    /// </summary>
    public class ModemPropertyMenuRenderer : IMenuItemRenderer
    {
        private int scalledPadding;
        private int scalledIconWidth;
        private int scalledIconHeight;
        private int scalledTitleHeight;
        private int scalledDescriptionHeight;
        private int totalHeight;
        private Size clientSize;

        public ModemPropertyMenuRenderer()
        {
            TitleFont = new Font("Tahoma", 10, FontStyle.Bold);
            DescriptionFont = new Font("Tahoma", 8, FontStyle.Regular);
            IconSize = new Size(0, 0);
        }

        /// <summary>
        /// Gets or sets the title displayed for an item
        /// </summary>
        public string Title
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the name of the indicator displayed for an item
        /// </summary>
        public string IndicatorName
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the datetime description displayed for an item
        /// </summary>
        public string DateTimeDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the font used to draw the description
        /// </summary>
        public Font DescriptionFont
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the size of the icon
        /// </summary>
        public Size IconSize
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the font used to draw the title
        /// </summary>
        public Font TitleFont
        {
            get;
            set;
        }

        /// <summary>
        /// Computes the height required to display a selection
        /// </summary>
        /// <param name="g">Graphics context used to calculate height</param>
        /// <param name="clientSize">The size of the client area</param>
        /// <param name="item">The item to compute the height for</param>
        public int ComputeItemHeight(Graphics g, Size clientSize, object item)
        {
            this.clientSize = clientSize;
            ModemPropertyFormViewModel row = item as ModemPropertyFormViewModel;
            this.scalledPadding = g.Scale(3);
            scalledIconHeight = g.Scale(this.IconSize.Height);
            scalledIconWidth = g.Scale(this.IconSize.Width);
            scalledTitleHeight = (int)g.MeasureString(row.Title, TitleFont).Height;
            var sizeF = g.MeasureString(row.Description, DescriptionFont);
            // Description lines are estimated from its one-line width over the usable width
            // (client width less 25 scaled for the scroll bar, three paddings and the icon); e.g.
            // 500 px over 200 px rounds up to 3 lines, times the line height.
            scalledDescriptionHeight = (int)(Math.Ceiling(sizeF.Width / (clientSize.Width - g.Scale(25) - (scalledPadding * 3 + scalledIconWidth))) * sizeF.Height);
            // The item is padded above and below and is as tall as the larger of the icon or the
            // title, padding and description stacked.
            totalHeight = this.scalledPadding * 2 + Math.Max(scalledIconHeight, scalledTitleHeight + scalledPadding + scalledDescriptionHeight);

            return totalHeight;
        }

        /// <summary>
        /// Renders the specified selection within the graphics context
        /// </summary>
        /// <param name="graphics">Graphics context in which to draw the selection</param>
        /// <param name="item">Selection being rendered</param>
        /// <param name="isSelected">Whether the selection is selected or not</param>
        /// <param name="width">Logical width of the graphics context</param>
        public void Render(Graphics graphics,
                           Collections.Cache<string, IDisposable> components, 
                           object item, 
                           bool isSelected,
                           int width,
                           int verticalOffSet)
        {
            // Re-measures first because the layout fields are shared by all items and hold the
            // values of whichever item was measured last.
            ComputeItemHeight(graphics, clientSize, item);
            ModemPropertyFormViewModel row = item as ModemPropertyFormViewModel;


            // The brush is kept in the cache by key so it is created once, not on every draw.
            Brush textBrush = components.Get("TextBrush", () => new SolidBrush(ColorExtension.ComputeTextColor(SystemColors.ControlLight)));
            graphics.DrawString(row.Title, TitleFont, textBrush, scalledPadding * 2 + scalledIconWidth, verticalOffSet + scalledPadding);
            // The description box uses the same width reduction as the height estimate, so the
            // wrapped text fits the measured height.
            RectangleF description = new RectangleF(scalledIconWidth+scalledPadding * 2, verticalOffSet + scalledPadding * 2 + scalledTitleHeight, width - scalledIconWidth - scalledPadding * 3 - graphics.Scale(25), scalledDescriptionHeight);
            graphics.DrawString(row.Description, DescriptionFont, textBrush, description );

            // Add "divider" line between menu items.
            Color c = BatteryTitleBar.GetBatteryColorRepresentation();
            // A divider is drawn at the item's bottom in the battery colour; a new Pen is made on
            // every render.
            graphics.DrawLine(new Pen(c),5, totalHeight + verticalOffSet, clientSize.Width-1, totalHeight + verticalOffSet);
        }
    }
}
