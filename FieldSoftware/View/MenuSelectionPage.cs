/*
 * Draws menu entries as owner-drawn rows and hosts them on a page. DetailedMenuModel carries each
 * entry's fonts, padding and the heights last measured for it. DetailedMenuRenderer writes those
 * heights in ComputeItemHeight and reads them back in Render, so an entry must be measured before
 * it is drawn. MenuSelectionPage fills a MenuListBox with the entries and hands each row to a
 * per-type dispatcher that falls back to DetailedMenuRenderer. It re-raises the list's
 * ItemSelected with the page as sender.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.Shell.View;

namespace CalvaVo.FieldSoftware.Shell.Model
{
    /// <summary>
    /// How an entry is drawn by DetailedMenuRenderer: title over description, the padding around
    /// them (96 dpi), an arrow for entries that open a page; ForceAction runs the action of a
    /// disabled entry too.
    /// </summary>
    public partial class DetailedMenuModel
    {
        private Font titleFont = new Font("Tahoma", 10F, FontStyle.Bold);
        private Font descriptionFont = new Font("Tahoma", 8F, FontStyle.Regular);
        /// <summary>
        /// Padding is kept unscaled; the renderer passes it through Scale before each use.
        /// </summary>
        private int padding = 4;

        public bool ArrowVisible { get; set; }
        public bool ForceAction { get; set; }
        public Font TitleFont { get { return titleFont; } set { titleFont = value; } }
        public Font DescriptionFont { get { return descriptionFont; } set { descriptionFont = value; } }
        public int Padding { get { return padding; } set { padding = value; } }

        /// <summary>
        /// The heights the renderer measured last (the row, its title and its description).
        /// </summary>
        public int TotalHeight { get; set; }
        /// <summary>
        /// Written by ComputeItemHeight and read by Render to place and size the description.
        /// </summary>
        public int TitleHeightScalled { get; set; }
        public int DescriptionHeightScalled { get; set; }
    }
}

namespace CalvaVo.FieldSoftware.View
{
    /// <summary>
    /// Draws a DetailedMenuModel: the title in bold, the description under it, a blue key when
    /// selected (grey when the entry is disabled).
    /// </summary>
    public class DetailedMenuRenderer : IMenuItemRenderer
    {
        public virtual int ComputeItemHeight(Graphics g, Size clientSize, object item)
        {
            var model = (DetailedMenuModel)item;
            var padding = g.Scale(model.Padding);
            // Description wrap width is the client width less four paddings and Scale(25), at
            // least 1; at 240 wide with an unscaled padding of 4 it is 240 - 16 - 25 = 199.
            var width = Math.Max(1, clientSize.Width - padding * 4 - g.Scale(25));
            model.TitleHeightScalled = (int)Math.Ceiling(g.MeasureString(model.Title ?? string.Empty, model.TitleFont).Height);
            model.DescriptionHeightScalled = string.IsNullOrEmpty(model.Description) ? 0 : (int)Math.Ceiling(g.MeasureString(model.Description, model.DescriptionFont, width).Height);
            // One padding goes above the title, half a padding between title and description, and
            // one and a half below; a 17-pixel title with no description gives 17 + 0 + 12 = 29.
            return model.TotalHeight = model.TitleHeightScalled + model.DescriptionHeightScalled + padding * 3;
        }

        public virtual void Render(Graphics g, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet)
        {
            var model = (DetailedMenuModel)item;
            var padding = g.Scale(model.Padding);
            if (isSelected)
                g.DrawVistaStyleKey(new Rectangle(0, verticalOffSet, width, model.TotalHeight), model.ActionEnabled ? Color.FromArgb(20, 121, 200) : Color.LightGray);
            var titleBrush = isSelected ? Brushes.White : model.ActionEnabled ? Brushes.Black : Brushes.Gray;
            var descriptionBrush = isSelected ? Brushes.White : Brushes.Gray;
            g.DrawString(model.Title, model.TitleFont, titleBrush, padding * 2, verticalOffSet + padding);
            // The description is drawn in the same width it was measured in, starting half a
            // padding below the title.
            if (!string.IsNullOrEmpty(model.Description))
                g.DrawString(model.Description, model.DescriptionFont, descriptionBrush, new RectangleF(padding * 2, verticalOffSet + (float)(padding * 1.5 + model.TitleHeightScalled), width - padding * 4 - g.Scale(25), model.DescriptionHeightScalled));
        }
    }

    /// <summary>
    /// A menu page whose entries are drawn by the renderer added for their type (AddRenderer),
    /// else by DetailedMenuRenderer.
    /// </summary>
    public class MenuSelectionPage : BaseUserControl, IMenuSelectionPage
    {
        private readonly MenuListBox list = new MenuListBox { Dock = DockStyle.Fill };
        private readonly TypeRenderer renderer = new TypeRenderer();

        public MenuSelectionPage()
        {
            list.DefaultItemRenderer = renderer;
            // Re-raised with the page as sender; the handler is copied first so an unsubscribe in
            // between cannot leave it null when it is called.
            list.ItemSelected += (sender, e) =>
            {
                var handler = ItemSelected;
                if (handler != null)
                    handler(this, e);
            };
            Controls.Add(list);
        }

        public event EventHandler<EventArgs<int>> ItemSelected;

        public void AddRenderer(Type type, IMenuItemRenderer itemRenderer)
        {
            // Lookup is by exact runtime type, so a renderer added for a base type is not used for
            // its subclasses; adding the same type again replaces the earlier renderer.
            renderer.Renderers[type] = itemRenderer;
        }

        public IList<DetailedMenuModel> MenuDataSource
        {
            set
            {
                // The list gets a copy, so later changes to the caller's list are not shown until
                // the property is set again.
                list.DataSource = value.ToList();
                // The first entry is selected only when the list has no selection after the
                // rebinding.
                if (value.Count > 0 && list.SelectedIndex < 0)
                    list.SelectedIndex = 0;
            }
        }

        public int SelectedMenuIndex
        {
            get { return list.SelectedIndex; }
        }

        /// <summary>
        /// This hides Control.Invalidate instead of overriding it: a call made through a Control
        /// reference does not reach this method.
        /// </summary>
        public new void Invalidate()
        {
            list.UpdateCachedRendering();
        }

        public override void Add(System.Collections.IList controls)
        {
            base.Add(controls);
            // Focus goes to the list after the page is added, so key presses reach the menu.
            list.Focus();
        }

        private class TypeRenderer : IMenuItemRenderer
        {
            public readonly Dictionary<Type, IMenuItemRenderer> Renderers = new Dictionary<Type, IMenuItemRenderer>();
            private readonly DetailedMenuRenderer detailed = new DetailedMenuRenderer();

            private IMenuItemRenderer For(object item)
            {
                IMenuItemRenderer found;
                // Any type without its own renderer falls back to the detailed one.
                return Renderers.TryGetValue(item.GetType(), out found) ? found : detailed;
            }

            public int ComputeItemHeight(Graphics measuringGraphics, Size clientSize, object item)
            {
                return For(item).ComputeItemHeight(measuringGraphics, clientSize, item);
            }

            public void Render(Graphics graphics, Cache<string, IDisposable> components, object item, bool isSelected, int width, int verticalOffSet)
            {
                For(item).Render(graphics, components, item, isSelected, width, verticalOffSet);
            }
        }
    }
}
