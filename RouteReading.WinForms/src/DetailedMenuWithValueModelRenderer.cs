/*
 * Draws menu items that carry a title, an optional value in parentheses, a description and an
 * optional right-pointing arrow. ComputeItemHeight decides whether title and value fit on one row.
 * If they don't, it adds a row for the value and stores the result in the model's TotalHeight,
 * which Render then uses for the selection background. Render makes the same fit test against the
 * width it is given, then places the value and the description to match. Brushes and pens come
 * from the shared cache by name and are built only when a name is first asked for.
 */
using System;
using CalvaVo.FieldSoftware.Geos;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.View;
using System.Drawing;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public class DetailedMenuWithValueModelRenderer : DetailedMenuRenderer
    {
        /// <summary>
        /// The item must be a DetailedMenuWithValueModel; anything else becomes null and throws at
        /// the first member access. This sets model.TotalHeight as a side effect.
        /// </summary>
        public override int ComputeItemHeight(Graphics g, Size clientSize, object item)
        {
            var model = item as DetailedMenuWithValueModel;
            var height = base.ComputeItemHeight(g, clientSize, item);
            string valueText = "(" + model.ValueString + ")";
            SizeF measurement = g.MeasureString(valueText, model.ValueFont);
            SizeF titleMeasurement = g.MeasureString(model.Title, model.TitleFont);

            var padding = g.Scale(model.Padding);
            // The 35 scaled units reserve room for the arrow. If Scale returns its argument
            // unchanged, with width 240 and padding 4 the room is 240 - 12 - 35 = 193, so a
            // 150-wide title plus a 60-wide value needs the extra row.
            if (clientSize.Width - padding * 3 - g.Scale(35) < titleMeasurement.Width + measurement.Width)
            {
                height += ((int)measurement.Height + g.Scale(model.Padding));
            }

            return model.TotalHeight = height;
        }

        /// <summary>
        /// Relies on ComputeItemHeight having already set TotalHeight for this model, since the
        /// selection background is drawn with it.
        /// </summary>
        public override void Render(Graphics g, Collections.Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet)
        {
            var model = item as DetailedMenuWithValueModel;

            var titleBrush = components.Get("TitleBrush", () =>
            {
                return new SolidBrush(Color.Black);
            });
            var descriptionBrush = components.Get("DescriptionBrush", () =>
            {
                return new SolidBrush(Color.Gray);
            });
            var padding = g.Scale(model.Padding);

            var titleMeasurement = g.MeasureString(model.Title, model.TitleFont);
            var valueText = !string.IsNullOrEmpty(model.ValueString) ? "(" + model.ValueString + ")" : "";
            var valueMeasurement = !string.IsNullOrEmpty(model.ValueString) ? g.MeasureString(valueText, model.ValueFont) : new SizeF(0f, 0f);
            // The same test as ComputeItemHeight, except that an empty value counts as zero width
            // here.
            bool valueUnderneath = width - padding * 3 - g.Scale(35) < titleMeasurement.Width + valueMeasurement.Width;
            if (isSelected)
            {
                g.DrawVistaStyleKey(new Rectangle(0, verticalOffSet, width, model.TotalHeight), model.ActionEnabled ? Color.FromArgb(20, 121, 200) : Color.LightGray);
                // When an item is selected, title and description share one white brush so they
                // stay readable on the coloured key.
                descriptionBrush = titleBrush = components.Get("SelectedBrush", () =>
                {
                    return new SolidBrush(Color.White);
                });
            }

            g.DrawString(model.Title, model.TitleFont, titleBrush, padding * 2, verticalOffSet + padding);
            var arrowRectangle = new System.Drawing.Rectangle(width - g.Scale(35) - padding, verticalOffSet + padding * 2, g.Scale(8), g.Scale(20));
            if (!string.IsNullOrEmpty(model.ValueString))
            {
                valueText = "(" + model.ValueString + ")";
                valueMeasurement = g.MeasureString(valueText, model.ValueFont);
                // The right edge of the value sits just left of the arrow area. When the value
                // moves underneath, its top shifts down by the title height.
                var valueTextRect = new RectangleF(width - g.Scale(35) - padding * 2 - arrowRectangle.Width - valueMeasurement.Width, (valueUnderneath ? titleMeasurement.Height : 0) + verticalOffSet + padding + 2, valueMeasurement.Width, valueMeasurement.Height);
                g.DrawString(valueText, model.ValueFont, isSelected ? components.Get("SelectedBrush", () =>
                {
                    return new SolidBrush(Color.White);
                }) : components.Get("ValueBrush", () =>
                {
                    return new SolidBrush(Color.Blue);
                }), valueTextRect);
            }

            // The description starts below the title, and drops by the value height as well when
            // the value sits underneath.
            var rectangle = new RectangleF(padding * 2, (valueUnderneath ? valueMeasurement.Height : 0) + verticalOffSet + (float)(padding * 1.5 + model.TitleHeightScalled), width - padding * 4 - g.Scale(25), model.DescriptionHeightScalled);
            g.DrawString(model.Description, model.DescriptionFont, descriptionBrush, rectangle);

            if (model.ArrowVisible)
            {
                var arrowPen = components.Get("ArrorPen", () =>
                {
                    return new Pen(Color.Gray, 2);
                });
                if (isSelected)
                {
                    arrowPen = components.Get("SelectedArrowPen", () =>
                    {
                        return new Pen(Color.White, 2);
                    });
                }
                // These two lines form a chevron: top-left to middle-right, then back to
                // bottom-left, inside an 8 by 20 scaled box.
                g.DrawLine(arrowPen, arrowRectangle.X, arrowRectangle.Y, arrowRectangle.X + arrowRectangle.Width, arrowRectangle.Y + arrowRectangle.Height / 2);
                g.DrawLine(arrowPen, arrowRectangle.X + arrowRectangle.Width, arrowRectangle.Y + arrowRectangle.Height / 2, arrowRectangle.X, arrowRectangle.Y + arrowRectangle.Height);
            }
        }
    }
}
