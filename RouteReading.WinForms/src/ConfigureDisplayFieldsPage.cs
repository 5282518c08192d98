/*
 * Shows the chosen display fields in a MenuListBox bound through a BindingSource, with Up, Down
 * and Add buttons beside it, and turns button clicks, arrow keys and per-item delete taps into
 * events for a presenter. Up, Down and Delete handlers live in the inherited Events list under the
 * string keys below, while AddField hooks straight onto the Add button. Enter on the list toggles
 * a move mode: while it is on, the arrow keys raise Up or Down so the presenter can reorder the
 * selected field. While it is off, arrows at the list edges pass focus between the list and the
 * buttons. The presenter supplies DataContext, then calls Invlidate to repaint after it changes
 * the data.
 */
using System;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.Model;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    using System;
    using System.Collections;
    using System.Drawing;

    public class ConfigureDisplayFieldsPage : BaseUserControl, IConfigureDisplayFieldsPage
    {
        private const string upKey = "ConfigureDisplayFieldsPage.Up";

        private const string downKey = "ConfigureDisplayFieldsPage.Down";

        private const string deletedEventKey = "ConfigureDisplayFieldsPage.Delete";

        private System.ComponentModel.IContainer components;
        private MenuListBox msbSelected;
        private Panel panel1;
        private Button btnDown;
        private Button btnUp;
        private Button btnAdd;
        private BindingSource bsDataContext;
        /// <summary>
        /// True while Enter has switched the list into move mode; the arrow key handlers and the
        /// selection colour both depend on it.
        /// </summary>
        private bool keyboardNagivation;
        private DisplayFieldConfigureMenuRenderer itemRenderer;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigureDisplayFieldsPage));
            this.msbSelected = new MenuListBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnDown = new System.Windows.Forms.Button();
            this.btnUp = new System.Windows.Forms.Button();
            this.btnAdd = new System.Windows.Forms.Button();
            this.bsDataContext = new System.Windows.Forms.BindingSource(this.components);
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).BeginInit();
            this.SuspendLayout();
            // 
            // msbSelected
            // 
            resources.ApplyResources(this.msbSelected, "msbSelected");
            this.msbSelected.ItemFont = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular);
            this.msbSelected.Name = "msbSelected";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.btnDown);
            this.panel1.Controls.Add(this.btnUp);
            this.panel1.Controls.Add(this.btnAdd);
            this.panel1.Name = "panel1";
            // 
            // btnDown
            // 
            resources.ApplyResources(this.btnDown, "btnDown");
            this.btnDown.BackColor = System.Drawing.SystemColors.Window;
            this.btnDown.Name = "btnDown";
            this.btnDown.Click += new System.EventHandler(this.OnDownClick);
            // 
            // btnUp
            // 
            resources.ApplyResources(this.btnUp, "btnUp");
            this.btnUp.BackColor = System.Drawing.SystemColors.Window;
            this.btnUp.Name = "btnUp";
            this.btnUp.Click += new System.EventHandler(this.OnUpClick);
            // 
            // btnAdd
            // 
            resources.ApplyResources(this.btnAdd, "btnAdd");
            this.btnAdd.BackColor = System.Drawing.SystemColors.Window;
            this.btnAdd.Name = "btnAdd";
            // 
            // ConfigureDisplayFieldsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.msbSelected);
            this.Controls.Add(this.panel1);
            this.Name = "ConfigureDisplayFieldsPage";
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bsDataContext)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        public ConfigureDisplayFieldsPage()
        {
            InitializeComponent();
            msbSelected.DataSource = bsDataContext;
            // The renderer is kept in a field so HandleKeyEnter can change its selection colour
            // later.
            msbSelected.DefaultItemRenderer = itemRenderer = new DisplayFieldConfigureMenuRenderer(true);
            // A throwaway Control only supplies a Graphics for the Scale calls; the using block
            // disposes that Graphics.
            using (var g = new Control().CreateGraphics())
            {
                var buttonSize = g.Scale(20);
                // Sized from Width, so it needs the values that InitializeComponent loads from
                // resources. If Scale returns its argument unchanged and Width is 240, the square
                // spans x 195 to 215 and y 4 to 24 within an item.
                var buttonLocation = new System.Drawing.Rectangle(Width - g.Scale(25) - buttonSize, g.Scale(4), buttonSize, buttonSize);
                // A tap inside that square raises Delete with the index of the item that was hit,
                // not the current selection.
                msbSelected.AddCustomHitTarget(buttonLocation, (index) => Events.CallEvent<EventArgs<int>>(deletedEventKey, this, new EventArgs<int>(index)));
            }
            AddKeyHandler(KeyHandlerType.Down, HandleKeyDown, (char)Win32.VirtualKeys.VK_DOWN);
            AddKeyHandler(KeyHandlerType.Enter, HandleKeyEnter, (char)Win32.VirtualKeys.VK_RETURN);
            AddKeyHandler(KeyHandlerType.Up, HandleKeyUp, (char)Win32.VirtualKeys.VK_UP);
        }

        /// <summary>
        /// Returns true only when one of the three cases took the key. In move mode this asks the
        /// presenter to move the item down. From the last item, focus goes to Add. From the Down
        /// button, focus goes back to the first item.
        /// </summary>
        private bool HandleKeyDown()
        {
            var handled = false;
            if (keyboardNagivation && msbSelected.Focused)
            {
                Events.CallEvent(downKey, this, EventArgs.Empty);
                handled = true;
            }
            else if (msbSelected.Focused && msbSelected.SelectedIndex == bsDataContext.Count - 1)
            {
                btnAdd.Focus();
                handled = true;
            }
            else if (btnDown.Focused)
            {
                msbSelected.Focus();
                msbSelected.SelectedIndex = 0;
                handled = true;
            }
            return handled;
        }

        /// <summary>
        /// Repaints the cached items so the new colour is drawn at once: green in move mode, blue
        /// otherwise.
        /// </summary>
        public bool HandleKeyEnter()
        {
            var handled = false;
            if (msbSelected.Focused)
            {
                keyboardNagivation = !keyboardNagivation;
                itemRenderer.DefaultSelectionColor = keyboardNagivation ? Color.Green : Color.FromArgb(20, 121, 200);
                handled = true;
                msbSelected.UpdateCachedRendering();
            }
            return handled;
        }

        /// <summary>
        /// Mirrors HandleKeyDown. From the first item, focus goes to the Down button. From Add,
        /// focus goes to the last item, but only when the list has items.
        /// </summary>
        private bool HandleKeyUp()
        {
            var handled = false;
            if (keyboardNagivation && msbSelected.Focused)
            {
                Events.CallEvent(upKey, this, EventArgs.Empty);
                handled = true;
            }
            else if (msbSelected.Focused && msbSelected.SelectedIndex == 0)
            {
                btnDown.Focus();
                handled = true;
            }
            else if (btnAdd.Focused && bsDataContext.Count > 0)
            {
                msbSelected.Focus();
                msbSelected.SelectedIndex = bsDataContext.Count - 1;
                handled = true;
            }
            return handled;
        }

        void OnDownClick(object sender, System.EventArgs e)
        {
            Events.CallEvent(downKey, this, e);
        }

        void OnUpClick(object sender, System.EventArgs e)
        {
            Events.CallEvent(upKey, this, e);
        }

        #region Implementation of IConfigureDisplayFieldsPage

        /// <summary>
        /// Write-only: the presenter hands in the list, and the list box reads it through the
        /// BindingSource.
        /// </summary>
        public object DataContext { set { bsDataContext.DataSource = value; } }

        public int SelectedIndex { get { return msbSelected.SelectedIndex; } set { msbSelected.SelectedIndex = value; } }

        void IConfigureDisplayFieldsPage.Invlidate()
        {
            msbSelected.UpdateCachedRendering();
        }

        public event System.EventHandler AddField { add { btnAdd.Click += value; } remove { btnAdd.Click -= value; } }

        public event System.EventHandler Down { add { Events.AddHandler(downKey, value); } remove { Events.RemoveHandler(downKey, value); } }

        public event System.EventHandler Up { add { Events.AddHandler(upKey, value); } remove { Events.RemoveHandler(upKey, value); } }

        public event System.EventHandler<EventArgs<int>> Delete
        {
            add { Events.AddHandler(deletedEventKey, value); }
            remove { Events.RemoveHandler(deletedEventKey, value); }
        }

        #endregion
        #region Overrides of BaseUserControl

        /// <summary>
        /// Moves focus to the list once the page is shown, so the arrow keys and Enter act on it
        /// first.
        /// </summary>
        public override void Add(IList controls)
        {
            base.Add(controls);
            msbSelected.Focus();
        }

        #endregion
    }
}
