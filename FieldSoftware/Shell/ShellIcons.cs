using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Shell.Presenter;

namespace CalvaVo.FieldSoftware.Shell
{
    /// <summary>
    /// Icons a page shows at the right of the title bar (registered images, by name); a tap on
    /// one runs its action.
    /// </summary>
    public partial class ShellForm
    {
        public void AddIcon(string name, Action action)
        {
            InvokeIfRequired(() =>
            {
                var stream = GlobalResources.GetStream(name);
                var icon = new PictureBox { Dock = DockStyle.Right, Width = 24, SizeMode = PictureBoxSizeMode.Zoom, Image = stream == null ? null : Image.FromStream(stream) };
                if (action != null)
                    icon.Click += (sender, e) => action();
                title.Controls.Add(icon);
            });
        }

        public void ClearIcons()
        {
            InvokeIfRequired(() =>
            {
                foreach (var icon in title.Controls.Cast<Control>().ToList())
                    icon.Dispose();
            });
        }

        /// <summary>
        /// Runs the change to the title bar on the window's thread, then draws it again.
        /// </summary>
        public void Invalidate(Action change)
        {
            InvokeIfRequired(() =>
            {
                change();
                title.Invalidate();
            });
        }
    }

    public static class MenuHostIconExtensions
    {
        public static void AddIcon(this IMenuHost host, string name, Action action)
        {
            var shell = host as ShellForm;
            if (shell != null)
                shell.AddIcon(name, action);
        }

        public static void ClearIcons(this IMenuHost host)
        {
            var shell = host as ShellForm;
            if (shell != null)
                shell.ClearIcons();
        }

        public static void Invalidate(this IMenuHost host, Action change)
        {
            var shell = host as ShellForm;
            if (shell != null)
                shell.Invalidate(change);
            else
                change();
        }
    }
}
