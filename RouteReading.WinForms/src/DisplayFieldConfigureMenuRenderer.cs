/*
 * Draws one menu-list row: the item's ToString text, a highlighted background when the row is
 * selected, and optionally a cross image near the right edge. ComputeItemHeight measures the text
 * and stores the layout values in fields. Render calls it again, passing the client size
 * remembered from the previous ComputeItemHeight call, and then draws using those fields. Brushes
 * come from the caller's components cache under the keys "Selected" or "Normal".
 */
using System;
using System.Drawing;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Extensions;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View {
    public class DisplayFieldConfigureMenuRenderer : IMenuItemRenderer {
        private readonly Font titleFont;
        private readonly Font valueTextFont;
        private int itemHeight;
        private int nameWidth;
        private int titleTextHeight;

        private int scalledIconWidth;
        private int scalledIconHeight;

        private int scalledValueHeight;
        private int scalledValueWidth;

        private int scalledPadding;
        private Size clientSize;
        private bool IsCross;
        public Size IconSize {
            get;
            set;
        }

        /// <summary>
        /// IsCross is fixed per instance, so either every row drawn by one renderer shows the cross
        /// image or none does.
        /// </summary>
        public DisplayFieldConfigureMenuRenderer(bool IsCross) {
            titleFont = new Font("Tahoma", 12, FontStyle.Regular);
            valueTextFont = new Font("Tahoma", 10, FontStyle.Regular);
            this.IsCross = IsCross;
            IconSize = new Size(14, 14);
            DefaultSelectionColor = Color.FromArgb(20,121,200);
        }

        public Color DefaultSelectionColor {
            get;
            set;
        }
        /// <summary>
        /// Row height is twice the padding plus the taller of the scaled icon height and the
        /// measured text height. For example, with padding 5, icon 14 and text 19 high, the row is
        /// 10 + max(14, 19) = 29.
        /// </summary>
        public int ComputeItemHeight(Graphics g, Size clientSize, object item) {
            this.clientSize = clientSize;
            scalledPadding = g.Scale(5);
            scalledIconHeight = g.Scale(IconSize.Height);
            scalledIconWidth = g.Scale(IconSize.Width);
            titleTextHeight = (int)g.MeasureString("A", titleFont).Height;
            scalledValueWidth = (int)g.MeasureString(item.ToString(), titleFont).Width;
            scalledValueHeight = (int)g.MeasureString(item.ToString(), titleFont).Height;
            return itemHeight = scalledPadding * 2 + Math.Max(scalledIconHeight, scalledValueHeight);
        }

        public void Render(Graphics graphics, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet) {
            ComputeItemHeight(graphics, clientSize, item);
       
            Brush textBrush = null;

            if (isSelected) {
                // The highlight spans the full width and the itemHeight just recomputed, so it
                // matches the height this row reports.
                graphics.DrawVistaStyleKey(new Rectangle(0, verticalOffSet, width, itemHeight), DefaultSelectionColor);
                textBrush = components.Get("Selected", () => new SolidBrush(Color.White));
              
            }
            else {
                textBrush = components.Get("Normal", () => new SolidBrush(SystemColors.ControlLight.ComputeTextColor()));
            }

            graphics.DrawString(item.ToString(), titleFont, textBrush, scalledPadding, scalledPadding + verticalOffSet);
            if (IsCross) {
                // The cross is a square of Scale(20). Its left edge is Scale(25) plus its own size
                // in from the right edge, and its top is Scale(4) below the row top.
                int imgSize = graphics.Scale(20);
                graphics.DrawAlphaImage(components, "ErrorCross.png", width - graphics.Scale(25) - imgSize, verticalOffSet + graphics.Scale(4), imgSize, imgSize);
            }
        }
    }
}
