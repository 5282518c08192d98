using System.Drawing;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    /// <summary>
    /// Draws BackgroundImage, or PressedImage while the mouse is down, stretched to the control,
    /// with Text centred on top.
    /// </summary>
    public class ImageButtonControl : Control
    {
        System.Drawing.Image backgroundImage;
        System.Drawing.Image pressedImage;
        bool pressed;

        public System.Drawing.Image BackgroundImage
        {
            set
            {
                // BackgroundImage property is new with Compact Framework 3.5, but on older
                // devices that don't have it, just use a member variable instead of
                // overriding the standard .Net BackgroundImage property.
                if (backgroundImage != value)
                {
                    backgroundImage = value;
                    Invalidate();
                }
            }

            get
            {
                return backgroundImage;
            }
        }


        public System.Drawing.Image PressedImage
        {
            set
            {
                if (pressedImage != value)
                {
                    pressedImage = value;
                    Invalidate();
                }
            }

            get
            {
                return pressedImage;
            }
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            pressed = true;
            Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            Image img = pressed ? pressedImage : backgroundImage;
            // Without a pressed image the normal image is drawn for both states.
            if (img == null)
            {
                img = backgroundImage;
            }
            // The whole image is scaled to the control: a 48x48 image on a 96x32 button draws
            // twice as wide and two-thirds as tall.
            e.Graphics.DrawImage(img, new Rectangle(0, 0, Width, Height), new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);

            if (Text.Length > 0)
            {
                SizeF size = e.Graphics.MeasureString(Text, Font);
                // Centred in the client area: text 40 wide on a 100-wide button starts at x = 30.
                e.Graphics.DrawString(Text, Font, new SolidBrush(ForeColor), (ClientSize.Width - size.Width) / 2, (ClientSize.Height - size.Height) / 2);
            }

            // Called after drawing so Paint handlers draw over the image and text.
            base.OnPaint(e);
        }

        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
        {
            // Don't allow default behavior here, which would clear background and make control
            // appear black when window is redrawn, or on an ExCF device (like Ranger 3), which would
            // draw the window default background color instead of this control's background image.
        }
    }
}
