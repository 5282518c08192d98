/*
 * Draws a status row: an icon at the left, a bold Title beside it and a smaller Description
 * wrapped below the title. ComputeItemHeight scales the icon and padding, measures both strings
 * and keeps the results in fields. Render calls it again with the client size remembered from the
 * last ComputeItemHeight call and draws from those fields. Both texts share a "TextBrush" taken
 * from the components cache.
 */
using System;
using System.Drawing;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Extensions;
using CalvaVo.FieldSoftware.RouteReading.Extensions;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View {
    public class StatusIndicatorMenuRenderer : IMenuItemRenderer {
        private int scalledPadding;
        private int scalledIconWidth;
        private int scalledIconHeight;

        private int scalledTitleHeight;
        private int scalledDescriptionHeight;

        private int totalHeight;
        private Size clientSize;

        public StatusIndicatorMenuRenderer() {
            TitleFont = new Font("Tahoma", 12, FontStyle.Bold);
            DescriptionFont = new Font("Tahoma", 8, FontStyle.Regular);
            IconSize = new Size(40, 40);
        }

        #region Implementation of IMenuItemRenderer

        public Font DescriptionFont {
            get;
            set;
        }

        public Size IconSize {
            get;
            set;
        }

        public Font TitleFont {
            get;
            set;
        }

        public int ComputeItemHeight(Graphics g, Size clientSize, object item) {
            this.clientSize = clientSize;
            var viewModel = item as StatusIndicatorViewModel;

            scalledPadding = g.Scale(3);
            scalledIconHeight = g.Scale(IconSize.Height);
            scalledIconWidth = g.Scale(IconSize.Width);

            scalledTitleHeight = (int)g.MeasureString(viewModel.Title, TitleFont).Height;
            SizeF descriptionMeasure = g.MeasureString(viewModel.Description, DescriptionFont);

            // The wrapped description height is lines times line height. The line count is the
            // description's single-line width divided by the space right of the icon, rounded up.
            // With width 240, padding 3 and icon 40, the space is 240 - 25 - 49 = 166; a
            // description 250 wide takes 2 lines, so 2 × 13 = 26.
            scalledDescriptionHeight = (int)(Math.Ceiling(descriptionMeasure.Width / (clientSize.Width - g.Scale(25) - (scalledPadding * 3 + scalledIconWidth))) * descriptionMeasure.Height);
            // Continuing with a title 19 high, the height is 6 + max(40, 19 + 3 + 26) = 54. Short
            // text still leaves room for the full icon height.
            return totalHeight = scalledPadding * 2 + Math.Max(scalledIconHeight, scalledTitleHeight + scalledPadding + scalledDescriptionHeight);
        }

        public void Render(Graphics graphics, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet) {
            ComputeItemHeight(graphics, clientSize, item);

            var viewModel = item as StatusIndicatorViewModel;
            graphics.DrawAlphaImage(components, viewModel.IconResourceName, scalledPadding, verticalOffSet + scalledPadding, scalledIconWidth, scalledIconHeight);

            var brush = components.Get("TextBrush", () => new SolidBrush(SystemColors.ControlLight.ComputeTextColor()));
            graphics.DrawString(viewModel.Title, TitleFont, brush, (scalledPadding * 2) + scalledIconWidth, verticalOffSet + scalledPadding);

            // The description rectangle begins one padding below the title and uses the stored
            // height, so DrawString wraps the text within it.
            RectangleF descriptionArea = new RectangleF(scalledIconWidth + (scalledPadding * 2), verticalOffSet + scalledPadding * 2 + scalledTitleHeight, width - scalledIconWidth - (scalledPadding * 3) - graphics.Scale(25), scalledDescriptionHeight);
            graphics.DrawString(viewModel.Description, DescriptionFont, brush, descriptionArea);
        }

        #endregion
    }
}
