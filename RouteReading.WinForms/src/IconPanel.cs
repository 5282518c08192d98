/*
 * Paints a strip of icons named by resource keys. Left icons run rightward from the left edge and
 * right icons run leftward from the right edge, with Padding pixels between them, drawn at
 * IconSize scaled by the screen DPI. Each paint draws into an offscreen bitmap and copies it to
 * the screen in one call, and background painting is suppressed. The control passes focus on to
 * the next control, and the Set methods replace the key lists without invalidating, so new icons
 * appear on the next paint.
 */
namespace CalvaVo.FieldSoftware.RouteReading.View
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Drawing.Imaging;
  using System.Linq;
  using System.Windows.Forms;
  using CalvaVo.FieldSoftware.Collections;
  using CalvaVo.FieldSoftware.Reflection.Extensions;
  using CalvaVo.FieldSoftware.View;

  public class IconPanel : BaseUserControl
  {
    /// <summary>
    /// Resource keys in drawing order; the first left key sits at the left edge and the first right
    /// key at the right edge.
    /// </summary>
    private List<string> iconsStackedLeft;
    private List<string> iconsStackedRight;

    public IconPanel()
      : base()
    {
      this.padding = 1;
      this.iconSize = new Size(20, 20);

      this.iconsStackedLeft = new List<string>();
      this.iconsStackedRight = new List<string>();
    }

    public int Padding
    {
      get { return this.padding; }
      set
      {
        // The control only repaints when the value actually changes.
        if (this.padding != value)
        {
          this.padding = value;
          this.Invalidate();
        }
      }
    }
    private int padding;

    public Size IconSize
    { 
      get { return this.iconSize; }
      set
      {
        if (this.iconSize != value)
        {
          this.iconSize = value;
          this.Invalidate();
        }
      }
    }
    private Size iconSize;

    public void SetRightIcons(IEnumerable<string> rightIconsResourceKeys)
    {
      // No Invalidate here, so the new keys show on the next paint; a null argument makes ToList
      // throw after the old list has already been cleared.
      this.iconsStackedRight.Clear();
      this.iconsStackedRight = rightIconsResourceKeys.ToList();
    }

    public void SetLeftIcons(IEnumerable<string> leftIconsResourceKeys)
    {
      this.iconsStackedLeft.Clear();
      this.iconsStackedLeft = leftIconsResourceKeys.ToList();
    }

    protected override void OnGotFocus(EventArgs e)
    {
      // The panel never keeps focus: it passes focus forward to the next tab-stop control,
      // searching nested controls and without wrapping.
      this.Parent.SelectNextControl(this, true, true, true, false);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      using (var buffer = new Bitmap(this.Width, this.Height, PixelFormat.Format32bppRgb))
      using (var bufferGraphics = Graphics.FromImage(buffer))
      {
        // Clear the buffer with our background color.
        bufferGraphics.Clear(this.BackColor);

        int currentX;
        // DpiX / 96 is truncated to an integer, so 96 dpi gives 1, 192 gives 2 and 144 also gives
        // 1; both dimensions use DpiX.
        int cy = this.IconSize.Height * (int)(bufferGraphics.DpiX / 96);
        int cx = this.IconSize.Width * (int)(bufferGraphics.DpiX / 96);

        // A fresh cache per paint is handed to every DrawAlphaImage call, and each entry it holds
        // is disposed before the buffer is copied out.
        var imageCache = new Cache<string, IDisposable>();

        // Paste icons in the left slots.
        currentX = this.padding;
        foreach (var currentIcon in this.iconsStackedLeft)
        {
          bufferGraphics.DrawAlphaImage(imageCache, currentIcon, currentX, this.padding, cx, cy);
          // With padding 1 and cx 20, left icons land at x = 1, 22, 43.
          currentX += this.padding + cx;
        }

        // Paste icons in the right slots.
        currentX = this.Width - this.padding - cx;
        foreach (var currentIcon in this.iconsStackedRight)
        {
          // With a width of 240, padding 1 and cx 20, right icons land at x = 219, 198 and so on
          // moving leftward.
          bufferGraphics.DrawAlphaImage(imageCache, currentIcon, currentX, this.padding, cx, cy);
          currentX -= this.padding + cx;
        }

        foreach (var currentIcon in imageCache)
        {
          currentIcon.Value.SafeDispose();
        }

        e.Graphics.DrawImage(buffer, 0, 0);
      }
    }

    /// <summary>
    /// The whole surface is filled in OnPaint, so no background pass is needed.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
      // Do nothing here (keep us from going through to the containers paint logic).
      return;
    }
  }
}
