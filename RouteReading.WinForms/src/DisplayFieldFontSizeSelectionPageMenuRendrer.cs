namespace CalvaVo.FieldSoftware.RouteReading.View
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using CalvaVo.FieldSoftware.Collections;
    using CalvaVo.FieldSoftware.RouteReading.Model;
    using CalvaVo.FieldSoftware.View;

    /// <summary>
    /// A <see cref="DisplayFieldFontSizeSelectionPageMenuRendrer"/> class that renders the font size list items.
    /// </summary>
    public class DisplayFieldFontSizeSelectionPageMenuRendrer : IMenuItemRenderer
    {
        /// <summary>
        /// <see cref="itemHeight"/> holds the item height
        /// </summary>
        private int itemHeight;
        
        /// <summary>
        /// <see cref="scalledServiceTypeHeight"/> holds the scaled service type height
        /// </summary>
        private int scalledServiceTypeHeight;

        /// <summary>
        /// <see cref="scalledServiceTypeWidth"/> holds the scaled service type width
        /// </summary>
        private int scalledServiceTypeWidth;

        /// <summary>
        /// <see cref="scalledPadding"/> holds the scaled padding
        /// </summary>
        private int scalledPadding;

        /// <summary>
        /// <see cref="clientSize"/> holds the client size
        /// </summary>
        private Size clientSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayFieldFontSizeSelectionPageMenuRendrer"/> class.
        /// </summary>
        public DisplayFieldFontSizeSelectionPageMenuRendrer()
        {
            // The font size number is always drawn bold at 12 points, whatever size it names.
            this.FontTypeIdFont = new Font("Tahoma", 12, FontStyle.Bold);
        }

        /// <summary>
        /// Gets or sets the font type ID font
        /// </summary>
        public Font FontTypeIdFont { get; set; }

        /// <summary>
        /// Gets or sets the font type description font
        /// </summary>
        public Font FontTypeDescriptionFont { get; set; }

        /// <summary>
        /// Computes the item height
        /// </summary>
        /// <param name="g">The <see cref="Graphics"></see>Graphics</param>
        /// <param name="clientSize">The <see cref="Size"></see>client size</param>
        /// <param name="item">The font size item</param>
        /// <returns> The item height</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Caller disposes of this")]
        public int ComputeItemHeight(Graphics g, Size clientSize, object item)
        {
            this.clientSize = clientSize;

            var dto = item as DisplayFieldFontSizeSelectionPageModel;

            // The description is drawn at the size it describes, so FontTypeId must be a valid
            // positive point size. A new font is made on every call and the previous one is disposed.
            var previousDescriptionFont = this.FontTypeDescriptionFont;
            this.FontTypeDescriptionFont = new Font("Tahoma", dto.FontTypeId, FontStyle.Regular);
            if (previousDescriptionFont != null)
            {
                previousDescriptionFont.Dispose();
            }

            this.scalledPadding = g.Scale(3);

            // Width and height come from the bold number font; the description height is measured
            // separately below.
            this.scalledServiceTypeWidth = (int)g.MeasureString(dto.FontTypeId.ToString(), this.FontTypeIdFont).Width;
            this.scalledServiceTypeHeight = (int)g.MeasureString(dto.FontTypeId.ToString(), this.FontTypeIdFont).Height;

            var descriptionHeight = (int)g.MeasureString(dto.FontTypeDescription, this.FontTypeDescriptionFont).Height;
           
            // The row height is three paddings plus the taller of the number and description text
            // heights. For example, a padding of 3 and a text height of 15 give 3*3 + 15 = 24.
            return this.itemHeight = (this.scalledPadding * 3) + Math.Max(this.scalledServiceTypeHeight, descriptionHeight);
        }

        /// <summary>
        /// Renders the font size item
        /// </summary>
        /// <param name="graphics"><see cref="Graphics"></see>Graphics</param>
        /// <param name="components"><see cref="Cache"></see>A disposable cache</param>
        /// <param name="item">The font size item</param>
        /// <param name="isSelected">The isselected value</param>
        /// <param name="width">The width</param>
        /// <param name="verticalOffSet">The height</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Caller takes care of this")]
        public void Render(Graphics graphics, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet)
        {
            // Measuring again here sets the widths and padding for this item before drawing. It
            // uses the client size saved by the last ComputeItemHeight call.
            this.ComputeItemHeight(graphics, this.clientSize, item);

            var dto = item as DisplayFieldFontSizeSelectionPageModel;

            Brush brush = null;

            // The highlight is drawn only for items marked Selectable. A selected item that is not
            // Selectable still gets a white description brush further down.
            if (isSelected && dto.Selectable)
            {
                graphics.DrawVistaStyleKey(
                    new Rectangle(0, verticalOffSet, width, this.itemHeight),
                    Color.FromArgb(20, 121, 200));

                brush = components.Get(
                                "Selected",
                                () => new SolidBrush(Color.White));
            }
            else
            {
                brush = components.Get(
                                "Normal",
                                () => new SolidBrush(SystemColors.ControlLight.ComputeTextColor()));
            }

            // dto is used without a null check, so every item must be a
            // DisplayFieldFontSizeSelectionPageModel.
            graphics.DrawString(dto.FontTypeId.ToString(), this.FontTypeIdFont, brush, (float)this.scalledPadding, this.scalledPadding + verticalOffSet);

            // The description starts after the number plus four paddings in total: one before the
            // number and three after it.
            graphics.DrawString(
                dto.FontTypeDescription,
                this.FontTypeDescriptionFont,
                isSelected ? components.Get("SelectedBrush", () => new SolidBrush(Color.White)) : components.Get("ValueBrush", () => new SolidBrush(Color.Blue)),
                this.scalledPadding + this.scalledServiceTypeWidth + (this.scalledPadding * 3),
                verticalOffSet + this.scalledPadding);
        }
    }
}
