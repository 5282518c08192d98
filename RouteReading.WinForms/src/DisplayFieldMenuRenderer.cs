/*
 * Draws a label/value row for a DisplayField: the bold Name first, then the Value beside it, with
 * any part of the value that does not fit on that line wrapped into an area below.
 * ComputeItemHeight finds how many characters of the value fit beside the label, then stores that
 * split index and the height of the wrapped block. Render recomputes these values and draws from
 * the same fields, so height and drawing agree. Render reuses the client size stored by the last
 * ComputeItemHeight call, so the width-dependent split assumes that call has already happened.
 */
using System;
using System.Drawing;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Extensions;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.RouteReading.Extensions;

namespace CalvaVo.FieldSoftware.RouteReading.View {
    public class DisplayFieldMenuRenderer : IMenuItemRenderer {
        private Font labelFont;
        private Font valueFont;

        private int itemHeight;

        private int scalledLabelWidth;
        private int scalledLabelHeight;
        private Size clientSize;

        private int scalledPadding;
        private int scalledValueHeight;

        private int valueFirstLineSplitIndex;

        /// <summary>
        /// Setting the size replaces both the bold label font and the regular value font. There is
        /// no getter, and the constructor sets 12 points.
        /// </summary>
        public float FontSize {
            set{
               labelFont = new Font("Tahoma", value, FontStyle.Bold);
               valueFont = new Font("Tahoma", value, FontStyle.Regular);
            } 
        }

        
        public DisplayFieldMenuRenderer() {
            FontSize = 12f;
        }

        #region Implementation of IMenuItemRenderer

        public int ComputeItemHeight(Graphics g, Size clientSize, object item) {
            this.clientSize = clientSize;
            var viewModel = item as DisplayField;

            scalledPadding = g.Scale(3);
           
         
            SizeF labelMeasure = g.MeasureString(viewModel.Name, labelFont);

            scalledLabelHeight = (int)labelMeasure.Height;
            scalledLabelWidth = (int)labelMeasure.Width;


            //If the value is null, don't bother computing anything since it won't be drawn
            if (viewModel.Value.HasValue()) {
                // The space beside the label is the client width minus the label width, three
                // paddings and a Scale(25) strip on the right. With width 240, label 60, padding 3
                // and Scale(25) of 25, that is 240 - 60 - 9 - 25 = 146.
                int scalledAvailableSpace = clientSize.Width - scalledLabelWidth - (scalledPadding * 3) - g.Scale(25);
                // The prefix grows one character at a time. It stops at the full length when
                // everything fits, or at the first prefix whose width reaches the available space,
                // and that prefix becomes the first line.
                valueFirstLineSplitIndex = 1;
                while (valueFirstLineSplitIndex < viewModel.Value.Length && g.MeasureString(viewModel.Value.Substring(0, valueFirstLineSplitIndex), valueFont).Width < scalledAvailableSpace) {
                    valueFirstLineSplitIndex++;
                }

                if (valueFirstLineSplitIndex == viewModel.Value.Length) {
                    itemHeight = scalledPadding * 2 + (int)labelMeasure.Height;
                }
                else {
                    string restOfMessage = viewModel.Value.Substring(valueFirstLineSplitIndex);

                    SizeF restOfMessageMeasure = g.MeasureString(restOfMessage, valueFont);
                    // The wrapped height is a whole number of lines times one line height. The
                    // line count is the remainder's single-line width divided by the wrap width,
                    // rounded up. A remainder 300 wide over a 209-wide area gives 2 lines, so 2 ×
                    // 18 = 36.
                    scalledValueHeight = (int)(Math.Ceiling(restOfMessageMeasure.Width / (clientSize.Width - g.Scale(25) - 2 * scalledPadding)) * restOfMessageMeasure.Height);
                    itemHeight = scalledPadding * 2 + scalledValueHeight + (int)labelMeasure.Height;


                }
            }
            else {
                itemHeight = scalledPadding * 2 + (int)labelMeasure.Height;
            }

           

            return itemHeight;
        }

        public void Render(Graphics graphics, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet) {
            ComputeItemHeight(graphics, clientSize, item);
            var viewModel = item as DisplayField;

            var brush = components.Get("NormalText", () => new SolidBrush(SystemColors.ControlLight.ComputeTextColor()));
           
            graphics.DrawString(viewModel.Name, labelFont, brush, scalledPadding, scalledPadding + verticalOffSet);

            //If the value is null, don't bother drawing anything more. 
            if (viewModel.Value.HasValue()) {
                // A split index equal to the length means the whole value fits beside the label on
                // the first line.
                if (valueFirstLineSplitIndex == viewModel.Value.Length) {
                    graphics.DrawString(viewModel.Value, valueFont, brush, scalledPadding + scalledLabelWidth + scalledPadding, scalledPadding + verticalOffSet);
                }
                else {
                    string firstLine = viewModel.Value.Substring(0, valueFirstLineSplitIndex);
                    string restOfMessage = viewModel.Value.Substring(valueFirstLineSplitIndex);
                    graphics.DrawString(firstLine, valueFont, brush, scalledPadding + scalledLabelWidth + scalledPadding, scalledPadding + verticalOffSet);
                    // The remainder goes into a rectangle that starts under the label and is as
                    // tall as the stored scalledValueHeight, so DrawString wraps it inside that
                    // area.
                    RectangleF descriptionArea = new RectangleF(scalledPadding, verticalOffSet + scalledPadding + scalledLabelHeight, width - (scalledPadding * 2) - graphics.Scale(25), scalledValueHeight);
                    graphics.DrawString(restOfMessage, valueFont, brush, descriptionArea);
                }

            }
        }

        #endregion
    }
}
