namespace CalvaVo.FieldSoftware.RouteReading.View
{
    using System;
    using CalvaVo.FieldSoftware.View;

    /// <summary>
    /// Selects entry direction for auto-lookup of routes.
    /// </summary>
    public partial class TextEntryDirectionPage : BaseUserControl, ITextEntryDirectionPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TextEntryDirectionPage"/> class.
        /// </summary>
        public TextEntryDirectionPage()
        {
            this.InitializeComponent();
            // This must follow InitializeComponent, which creates the list box.
            this.entryDirectionListBox.DefaultItemRenderer = new EntryDirectionMenuRenderer();
        }

        /// <summary>
        /// Sets the data context.
        /// </summary>
        public object DataContext
        {
            // This is set on the list box itself, not through the binding source.
            set { this.entryDirectionListBox.DataSource = value; }
        }

        /// <summary>
        /// Invalidates the items this instance.
        /// </summary>
        void ITextEntryDirectionPage.Invalidate()
        {
            // The list box draws from a cached rendering, so items are re-rendered here for a
            // changed direction to show.
            this.entryDirectionListBox.UpdateCachedRendering();
        }

        /// <summary>
        /// Occurs when the direction changes from South to North and North to South.
        /// </summary>
        public event EventHandler<EventArgs<int>> ChangeDirection { add { this.entryDirectionListBox.ItemSelected += value; } remove { this.entryDirectionListBox.ItemSelected -= value; } }

        /// <summary>
        /// Adds the specified set of controls.
        /// </summary>
        /// <param name="controls">The controls to add.</param>
        public override void Add(System.Collections.IList controls)
        {
            base.Add(controls);

            // Focus moves to the direction list only after the base has added the controls, so key
            // input goes to it at once.
            this.entryDirectionListBox.Focus();
        }
    }
}
