/*
 * Draws a transfer-summary row with an icon, the strategy name in a large font and the summary
 * text beneath it in a smaller font. ComputeItemHeight derives the row height from the large font
 * alone: two line heights of "A" plus padding, regardless of what the item holds. Render
 * recomputes that height with the client size kept from the last call, paints a selection
 * background when selected, then draws the icon and both texts.
 */
using System;
using System.Drawing;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Extensions;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.RouteReading.Extensions;

namespace CalvaVo.FieldSoftware.RouteReading.View {
    public class TransferSummaryMenuRenderer : IMenuItemRenderer {
        private readonly Font textFont;
        private readonly Font summeryTextFont;
        private int itemHeight;
        private int strategyTextHeight;

        private int scalledPadding;
        private int iconWidth;
        private int scalledIconWidth;
        private int scalledIconHeight;
        private Size clientSize;

        public Size IconSize {
            get;
            set;
        }

        public TransferSummaryMenuRenderer() {
            textFont = new Font("Tahoma", 14, FontStyle.Regular);
            summeryTextFont = new Font("Tahoma", 10, FontStyle.Regular);
            IconSize = new Size(40, 40);
        }

        public int ComputeItemHeight(Graphics g, Size clientSize, object item) {
            this.clientSize = clientSize;
            scalledIconHeight = GraphicsExtensions.Scale(g, IconSize.Height);
            scalledIconWidth = GraphicsExtensions.Scale(g, IconSize.Width);
            strategyTextHeight = (int)g.MeasureString("A", textFont).Height;
            int textHeight = (int)g.MeasureString("A", textFont).Height;
            scalledPadding = GraphicsExtensions.Scale(g, 7);
            // Two large-font line heights give both the text column offset and the row's content
            // height. If "A" measures 22 high and Scale(7) gives 7, this value is 44 and the row
            // is 44 + 14 = 58.
            iconWidth = strategyTextHeight + textHeight;
            itemHeight = iconWidth + scalledPadding * 2;
            return itemHeight;
        }

        public void Render(Graphics graphics, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet) {
            ComputeItemHeight(graphics, clientSize, item);

            TransferSummaryViewModel viewModel = item as TransferSummaryViewModel;

            Brush textBrush = components.Get("NormalText", () => new SolidBrush(Color.Black));

            if (isSelected) {
                // A selected row gets the summary's own SelectionColor when the summary is
                // available and yellow when it is not. The text turns white only in the available
                // case; otherwise the black brush stays.
                graphics.DrawVistaStyleKey(new Rectangle(0, verticalOffSet, width, itemHeight), viewModel.Summary.IsAvailable ? viewModel.Summary.SelectionColor : Color.Yellow);
                if (viewModel.Summary.IsAvailable) {
                    textBrush = components.Get("SelectedText", () => new SolidBrush(Color.White));
                }
            }

            graphics.DrawAlphaImage(components, viewModel.Summary.IconName, scalledPadding, verticalOffSet + scalledPadding, scalledIconWidth, scalledIconHeight);

            // Text starts at iconWidth (the two-line height from ComputeItemHeight) plus two
            // paddings, not at the scaled icon width. The name sits 2 pixels above the padding
            // line, and the summary text sits 3 pixels below the name's line.
            graphics.DrawString(viewModel.Summary.StrategyName, textFont, textBrush, iconWidth + (scalledPadding * 2), verticalOffSet + scalledPadding - 2);
            graphics.DrawString(viewModel.Summary.Text, summeryTextFont, textBrush, iconWidth + (scalledPadding * 2), verticalOffSet + scalledPadding + strategyTextHeight + 3);

        }
    }
}
