/*
 * Draws a progress-step row: an icon on the left, the step's Name beside it, and its Text wrapped
 * underneath the name. ComputeItemHeight scales the icon and padding, measures both strings and
 * stores the results in fields. Render calls it again with the client size kept from the last
 * ComputeItemHeight call and lays out the row from those fields. The text brush is shared through
 * the components cache under "TextBrush".
 */
using System;
using System.Drawing;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Extensions;
using CalvaVo.FieldSoftware.RouteReading.Extensions;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View {
    public class ProgressItemMenuRenderer : IMenuItemRenderer {
        private int scalledPadding;
        private int scalledIconWidth;
        private int scalledIconHeight;
        private int scalledMessageHeight;
        private int totalHeight;
        private int scalledNameHeight;
        private Size clientSize;

        /// <summary>
        /// The scaled fields start with unscaled defaults, and each ComputeItemHeight call
        /// overwrites them.
        /// </summary>
        public ProgressItemMenuRenderer() {
            NameFont = new Font("Tahoma", 12, FontStyle.Regular);
            TextFont = new Font("Tahoma", 9, FontStyle.Regular);
            IconSize = new Size(24, 24);
            Padding = 5;
            scalledPadding = 5;
            scalledIconHeight = 24;
            scalledIconWidth = 24;
            scalledMessageHeight = 56; 
            totalHeight = 82;
        }

        public Font NameFont {
            get;
            set;
        }

        public Font TextFont {
            get;
            set;
        }

        public Size IconSize {
            get;
            set;
        }

        public int Padding {
            get;
            set;
        }
        public int ComputeItemHeight(Graphics g, Size clientSize, object item) {
            this.clientSize = clientSize;
            var viewModel = item as RenderedProgressStep;

            scalledIconHeight = g.Scale(IconSize.Height);
            scalledIconWidth = g.Scale(IconSize.Width);
            scalledPadding = g.Scale(Padding);
            scalledNameHeight = (int)g.MeasureString(viewModel.Name, NameFont).Height;
            SizeF messageMeasure = g.MeasureString(viewModel.Text, NameFont);
            // The wrap width is the client width minus Scale(25), three paddings and the icon.
            // With width 240, padding 5 and icon 24, that is 240 - 25 - 39 = 176; a message 400
            // wide then needs 3 lines, so the height is 3 × 14 = 42.
            scalledMessageHeight = (int)(Math.Ceiling(messageMeasure.Width / (clientSize.Width - g.Scale(25) - (scalledPadding * 3 + scalledIconWidth))) * messageMeasure.Height);
            // The height covers the taller of the icon and the text column, which is padding, 2
            // extra pixels, the message and the name. Continuing the example with a name 19 high:
            // 10 + max(24, 5 + 2 + 42 + 19) = 78.
            return totalHeight = scalledPadding * 2 + Math.Max(scalledIconHeight, scalledPadding + 2 + scalledMessageHeight + scalledNameHeight);
        }

        public void Render(Graphics graphics, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet) {
            ComputeItemHeight(graphics, clientSize, item);
            RenderedProgressStep viewModel = item as RenderedProgressStep;

            
            graphics.DrawAlphaImage(components, viewModel.IconName, scalledPadding, verticalOffSet + scalledPadding, scalledIconWidth, scalledIconHeight);


            var brush = components.Get("TextBrush", () => new SolidBrush(SystemColors.ControlLight.ComputeTextColor()));
            graphics.DrawString(viewModel.Name, NameFont, brush, (scalledPadding * 2) + scalledIconWidth,  scalledPadding + verticalOffSet);
            // The message area starts two paddings plus the name height below the row top, to the
            // right of the icon.
            var messageArea = new Rectangle((scalledPadding * 2) + scalledIconWidth, verticalOffSet + scalledPadding * 2 + scalledNameHeight, width - scalledIconWidth - (scalledPadding * 3) - graphics.Scale(25), scalledMessageHeight);
            graphics.DrawString(viewModel.Text, TextFont, brush, messageArea);
        }
    }
}
