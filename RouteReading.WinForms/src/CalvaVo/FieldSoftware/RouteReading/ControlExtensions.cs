using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.RouteReading
{
    /// <summary>
    /// Utility methods for Control support.
    /// </summary>
    public static class ControlExtensions
    {
        /// <summary>
        /// To update the changed font to bold when any value is changed.
        /// </summary>
        /// <param name="control"></param>
        /// <param name="changed"></param>
        public static void ToggleChangedFontStyle(this Control control, bool changed)
        {   
            // The style is replaced, not combined. Any other style, such as underline, is dropped
            // in both branches.
            if (changed)
            {
                control.Font = new Font(control.Font.Name, control.Font.Size, FontStyle.Bold | FontStyle.Italic);
            }
            else
            {
                control.Font = new Font(control.Font.Name, control.Font.Size, FontStyle.Regular);
            }
        }


        /// <summary>
        /// Positions the given control to the center of the given container control.
        /// </summary>
        /// <param name="control">The control which needs to be positioned at center of the other control.</param>
        /// <param name="container">The container control with respect to which given control needs to be positioned at center.</param>
        public static void CenterComponent(this Control control, ContainerControl container)
        {
            // Uses outer Width and Height, not the client size. Each half is truncated separately:
            // a container of 101 and a control of 51 gives 50 - 25 = 25. The result is negative
            // when the control is larger than the container.
            int x = container.Width / 2 - control.Width / 2;
            int y = container.Height / 2 - control.Height / 2;
            Point center = new Point(x, y);
            control.Location = center;
        }


        /// <summary>
        /// Positions the given control to the center of X axis of the given container control.
        /// </summary>
        /// <param name="control">The control which needs to be positioned at center at X axis of the other control.</param>
        /// <param name="container">The container control with respect to which given control needs to be positioned at center.</param>
        public static void CenterComponentX(this Control control, ContainerControl container)
        {
            int x = container.Width / 2 - control.Width / 2;
            Point center = new Point(x, control.Location.Y);
            control.Location = center;
        }


        /// <summary>
        /// Positions the given control to the center of Y axis of the given container control.
        /// </summary>
        /// <param name="control">The control which needs to be positioned at center at Y axis of the other control.</param>
        /// <param name="container">The container control with respect to which given control needs to be positioned at center.</param>
        public static void CenterComponentY(this Control control, ContainerControl container)
        {
            int y = container.Height / 2 - control.Height / 2;
            Point center = new Point(control.Location.X, y);
            control.Location = center;
        }

        /// <summary>
        /// Positions the controls in vertical order in the middle of the container.
        /// </summary>
        /// <param name="container">The container control where the controls needs to be aligned(vertical) are present.</param>
        /// <param name="controls">An enumerable collection of the Controls that are to be re-located.</param>
        public static void CenterComponentsVertialColumn(this ContainerControl container, IEnumerable<Control> controls)
        {
            // The controls are enumerated twice, so the sequence must yield the same items in the
            // same order both times. They are stacked with no gaps. With a container height of 300
            // and heights 40 and 60: the total is 100, the first control is at y=100 and the
            // second at y=140. Each is centred horizontally on its own.
            int heightExtents = 0;
            foreach (Control control in controls)
            {
                heightExtents += control.Height;
            }
            heightExtents = container.Height / 2 - heightExtents / 2;
            Point newLocation;
            foreach (Control control in controls)
            {
                newLocation = new Point(container.Width / 2 - control.Width / 2, heightExtents);
                control.Location = newLocation;

                heightExtents += control.Height;
            }
        }


        /// <summary>
        /// Positions the controls in a Horizontal row(next to each other without space).
        /// </summary>
        /// <param name="container">The container control where the controls needs to be aligned to in horizontal row.</param>
        /// <param name="controls"> An enumerable collection of the controls that are to be re-located.</param>
        public static void CenterComponentsInARow(this ContainerControl container, IEnumerable<Control> controls)
        {
            // Same scheme along X. With a container width of 240 and widths 50 and 70: the total
            // is 120, so the controls sit at x=60 and x=110, each centred vertically on its own.
            int widthExtents = 0;
            foreach (Control control in controls)
            {
                widthExtents += control.Width;
            }
            widthExtents = container.Width / 2 - widthExtents / 2;
            Point newLocation;
            foreach (Control control in controls)
            {
                newLocation = new Point(widthExtents, container.Height / 2 - control.Height / 2);
                control.Location = newLocation;

                widthExtents += control.Width;
            }
        }
    }
}
