using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Collections;

namespace CalvaVo.FieldSoftware.View
{
    public partial class BaseUserControl
    {
        /// <summary>
        /// Sizes the child controls laid out for 96 dpi to the screen's dpi.
        /// </summary>
        protected void ScaleControls()
        {
            using (var graphics = CreateGraphics())
            {
                var factor = graphics.DpiY / 96f;
                if (Math.Abs(factor - 1f) > 0.01f)
                {
                    foreach (Control control in Controls)
                        control.Scale(new SizeF(factor, factor));
                }
            }
        }
    }

    public partial class BaseForm
    {
        /// <summary>
        /// A handler of pressed keys, given by key code ((char)Keys.Up); it returns whether it used
        /// the key.
        /// </summary>
        public void AddKeyHandler(KeyHandlerType type, Func<bool> handler, params char[] keys)
        {
            keyHandlers.Add(handler, keys);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (keyHandlers.HandleKeyDown(e.KeyCode))
                e.Handled = true;
            base.OnKeyDown(e);
        }
    }

    /// <summary>
    /// The key codes the views name, as Windows CE gives them.
    /// </summary>
    public static class Win32
    {
        public enum VirtualKeys
        {
            VK_RETURN = 0x0D,
            VK_UP = 0x26,
            VK_DOWN = 0x28
        }
    }

    /// <summary>
    /// A list whose rows can hold tap targets; SelectedIndexChanged follows the highlighted row.
    /// </summary>
    public partial class MenuListBox
    {
        private readonly List<KeyValuePair<Rectangle, Action<int>>> hitTargets = new List<KeyValuePair<Rectangle, Action<int>>>();
        private bool hitTargetsHooked;

        public event EventHandler SelectedIndexChanged
        {
            add { list.SelectedIndexChanged += value; }
            remove { list.SelectedIndexChanged -= value; }
        }

        /// <summary>
        /// The property shown of each row when there is no renderer.
        /// </summary>
        public string DisplayMember
        {
            get { return list.DisplayMember; }
            set { list.DisplayMember = value; }
        }

        /// <summary>
        /// A rectangle, from the top left of each row, where a tap runs the action with the row's
        /// index.
        /// </summary>
        public void AddCustomHitTarget(Rectangle target, Action<int> action)
        {
            hitTargets.Add(new KeyValuePair<Rectangle, Action<int>>(target, action));
            if (hitTargetsHooked)
                return;
            hitTargetsHooked = true;
            list.MouseDown += (sender, e) =>
            {
                var index = list.IndexFromPoint(e.Location);
                if (index < 0)
                    return;
                var row = list.GetItemRectangle(index);
                var inRow = new Point(e.X - row.Left, e.Y - row.Top);
                foreach (var hit in hitTargets.Where(item => item.Key.Contains(inRow)).ToList())
                    hit.Value(index);
            };
        }

        /// <summary>
        /// Shows the row at the top of the list.
        /// </summary>
        public void ScrollToTop(int index)
        {
            InvokeIfRequired(() =>
            {
                if (index >= 0 && index < list.Items.Count)
                    list.TopIndex = index;
            });
        }
    }
}

namespace CalvaVo.FieldSoftware
{
    public static class CoreSoftwareUtilities
    {
        /// <summary>
        /// The name of the property the expression reads (x => x.Name gives "Name").
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T, object>> property)
        {
            var body = property.Body;
            var conversion = body as UnaryExpression;
            if (conversion != null)
                body = conversion.Operand;
            return ((MemberExpression)body).Member.Name;
        }
    }
}

namespace CalvaVo.FieldSoftware.Collections
{
    public partial class Cache<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
    {
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            lock (items)
                return items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace System.Drawing
{
    public static class AlphaImageExtensions
    {
        /// <summary>
        /// Draws the registered image of the name (GlobalResources) scaled into the rectangle,
        /// with its transparency; the image is kept in the cache under its name. An image not
        /// registered (or no name) draws nothing.
        /// </summary>
        public static void DrawAlphaImage(this Graphics graphics, Cache<string, IDisposable> cache, string name, int x, int y, int width, int height)
        {
            if (string.IsNullOrEmpty(name))
                return;
            var image = (Image)cache.Get<IDisposable>(name, () =>
            {
                var stream = CalvaVo.FieldSoftware.GlobalResources.GetStream(name);
                return stream == null ? null : Image.FromStream(stream);
            });
            if (image != null)
                graphics.DrawImage(image, new Rectangle(x, y, width, height));
        }
    }
}
