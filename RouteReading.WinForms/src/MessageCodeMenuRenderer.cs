namespace CalvaVo.FieldSoftware.RouteReading.View
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Linq;
    using CalvaVo.FieldSoftware.Collections;
    using CalvaVo.FieldSoftware.RouteReading.Model;
    using CalvaVo.FieldSoftware.View;

    /// <summary>
    /// Draws a message code item: the id, then its value, with an optional error cross at the right
    /// edge.
    /// </summary>
    public class MessageCodeMenuRenderer:IMenuItemRenderer
    {
        /// <summary>
        /// The font for the name of the message code.
        /// </summary>
        private Font titleFont;

        /// <summary>
        /// The font for the name of the value.
        /// </summary>
        private Font valueTextFont;    

        /// <summary>
        /// <see cref="itemHeight"/> holds the item height
        /// </summary>
        private int itemHeight;

        /// <summary>
        /// <see cref="nameWidth"/> holds the name width
        /// </summary>
        private int nameWidth;

        /// <summary>
        /// <see cref="titleTextHeight"/> holds the titleTextHeight
        /// </summary>
        private int titleTextHeight;

        /// <summary>
        /// <see cref="scalledIconWidth"/> holds the scaled icon width
        /// </summary>
        private int scalledIconWidth;

        /// <summary>
        /// <see cref="scalledIconHeight"/> holds the scalled icon height
        /// </summary>
        private int scalledIconHeight;

        /// <summary>
        /// <see cref="scalledValueHeight"/> holds the scaled value height
        /// </summary>
        private int scalledValueHeight;

        /// <summary>
        /// <see cref="scalledValueWidth"/> holds the scaled value width
        /// </summary>
        private int scalledValueWidth;
       
        /// <summary>
        /// <see cref="scalledPadding"/> holds the scalled padding
        /// </summary>
        private int scalledPadding;

        /// <summary>
        /// <see cref="clientSize"/> holds the  client size
        /// </summary>
        private Size clientSize;

        /// <summary>
        /// <see cref="IsCross"/> If IsCross is true, the item should show a cross.
        /// </summary>
        private bool IsCross;

        /// <summary>
        /// <see cref="MessageCodeMenuRenderer"/> Initializes a new instance of the <see cref="MessageCodeMenuRenderer"/> class.
        /// </summary>
        public MessageCodeMenuRenderer(bool IsCross)
        {
            this.titleFont = new Font("Tahoma", 12f, FontStyle.Bold);        
            this.valueTextFont = new Font("Tahoma", 12f, FontStyle.Regular);
            // The cross setting is fixed for the renderer's whole life and applies to every item
            // it draws.
            this.IsCross = IsCross;
            this.IconSize = new Size(16, 16);           
        }

        /// <summary>
        /// Gets or sets the size of the icon
        /// </summary>
        public Size IconSize { get; set; }

        /// <summary>
        /// Computes the message code item height
        /// </summary>
        /// <param name="g">The <see cref="Graphics"></see>Graphics</param>
        /// <param name="clientSize">The <see cref="Size"></see>client size</param>
        /// <param name="item">The message code item</param>
        /// <returns> The message code item height</returns>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Caller disposes of this")]
        public int ComputeItemHeight(Graphics g, Size clientSize, object item)
        {
            this.clientSize = clientSize;

            var dto = item as MessageCodeViewModel;

            this.scalledPadding = g.Scale(5);
            this.scalledIconHeight = g.Scale(this.IconSize.Height);
            this.scalledIconWidth = g.Scale(this.IconSize.Width);
            // Measuring "A" gives one line of bold text height, whatever the item's content.
            this.titleTextHeight = (int)g.MeasureString("A", this.titleFont).Height;
            this.nameWidth = (int)g.MeasureString(dto.Id.ToString(), this.titleFont).Width;
            this.scalledValueWidth = (int)g.MeasureString(dto.Value, this.valueTextFont).Width;
            this.scalledValueHeight = (int)g.MeasureString(dto.Value, this.titleFont).Height;

            #region Computation of Height for value.
            // The string may wrap to more than one line. So find out the height needed to display this.
            SizeF valueTextSize = g.MeasureString(dto.Value, this.valueTextFont);
            // This overwrites the height measured just above. The number of wrapped lines is the
            // value width divided by the width left after a 25 margin, the icon and three
            // paddings, rounded up. For example, width 300 over an available 150 gives 2 lines. If
            // the client width leaves zero or less room, the division gives no usable height.
            this.scalledValueHeight = (int)(Math.Ceiling(valueTextSize.Width / (clientSize.Width - g.Scale(25) - (this.scalledPadding * 3 + this.scalledIconWidth))) * valueTextSize.Height);
            #endregion Computation of Height for value.

            // The row fits whichever is taller, the icon or the wrapped value, plus padding above
            // and below.
            return this.itemHeight = (this.scalledPadding * 2) + Math.Max(this.scalledIconHeight, this.scalledValueHeight);
        }

        /// <summary>
        /// Renders the message code item
        /// </summary>
        /// <param name="graphics"><see cref="Graphics"></see>Graphics</param>
        /// <param name="components"><see cref="Cache"></see>A disposable cache</param>
        /// <param name="item">The message code item</param>
        /// <param name="isSelected">The isselected value</param>
        /// <param name="width">The width</param>
        /// <param name="verticalOffSet">The height</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Caller takes care of this")]
        public void Render(Graphics graphics, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet)
        {
            // This re-measures with the client size from the last ComputeItemHeight call, because
            // the value height depends on it.
            this.ComputeItemHeight(graphics, this.clientSize, item);

            var dto = item as MessageCodeViewModel;

            Brush brush = null;
            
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

            // An id of -1 means the item has no code, so only its value is shown.
            if (dto.Id != -1)
            {
                graphics.DrawString(dto.Id.ToString(), this.titleFont, brush, this.scalledPadding, this.scalledPadding + verticalOffSet);
            }

            // With no id the value starts at the left padding; otherwise it starts after the id
            // and one more padding.
            int singleLineNameX = dto.Id == -1 ? this.scalledPadding : this.scalledPadding + this.nameWidth + this.scalledPadding;
            int singleLineNameY = this.scalledPadding + verticalOffSet;

            // Only values without an id are drawn into a rectangle, so they can wrap. Values with
            // an id are drawn on a single line.
            if (dto.Id == -1)
            {
                RectangleF rectangle = new RectangleF(
                                                singleLineNameX,
                                                singleLineNameY,
                                                width - this.scalledIconWidth - this.scalledPadding * 2,
                                                this.scalledValueHeight);

                graphics.DrawString(
                    dto.Value,
                    this.valueTextFont,
                    components.Get("TextBrush", () => new SolidBrush(SystemColors.ControlLight.ComputeTextColor())),
                    rectangle);
            }
            else
            {
               graphics.DrawString(dto.Value, this.valueTextFont, brush,singleLineNameX, singleLineNameY);
            }

            // The cross is 25 scaled units square. It sits 25 units in from the right edge, clear
            // of the scroll bar area.
            if (this.IsCross)
            {
                int valueImageWidth = graphics.Scale(25);
                graphics.DrawAlphaImage(
                    components,
                    "ErrorCross.png",
                    width - graphics.Scale(25) - valueImageWidth,
                    verticalOffSet + graphics.Scale(4),
                    valueImageWidth,
                    valueImageWidth);
            }
        }
    }
}
