using System;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    /// <summary>
    /// Provides instructions for detection of Orion EcoDes Endpoint via IR interface
    /// </summary>
    public partial class OrionIRDetectionPage : BaseUserControl,IOrionIRDetectionPage
    {
        /// <summary>
        /// Name of the event for when read button is clicked
        /// </summary>
        private const string readEventKey = "OrionIRDetectionPage.Read";

        /// <summary>
        /// Initializes a new instance of the OrionIRDetectionPage class
        /// </summary>
        public OrionIRDetectionPage()
        {
            InitializeComponent();
           // Button captions may be longer than one line on the narrow screen, so the button is
           // switched to wrap its text after the designer has applied its resources.
           btnRead.MakeMultiline() ;
        }

        /// <summary>
        /// <see cref="System.Windows.Forms.Control.Click"/> event handler for btnRead
        /// </summary>
        /// <param name="sender"><see cref="btnRead" /></param>
        /// <param name="e">Event data</param>
        public void OnReadClick(object sender, EventArgs e)
        {
            // Read handlers are raised through the threaded call so slow IR work does not block
            // the UI thread; handlers must marshal back themselves.
            Events.CallThreadedEvent(readEventKey, sender, e);
        }

        /// <summary>
        /// Gets an event that fires if the user chooses to read
        /// </summary>
        public event EventHandler Read
        {
            add
            {
                Events.AddHandler(readEventKey, value);
            }

            remove
            {
                Events.RemoveHandler(readEventKey, value);
            }
        }

        /// <summary>
        /// Overrides base Add to give focus to the read button
        /// </summary>
        /// <param name="controls">Controls being added</param>
        public override void Add(System.Collections.IList controls)
        {
            base.Add(controls);
            // Focus is given only after the base has added the controls, since a control not yet
            // on a parent cannot take focus.
            btnRead.Focus();
        }

        /// <summary>
        /// Sets the enabled property of buttons on this page
        /// </summary>
        public bool ActionsEnabled
        {
            set
            {
                // May be set from a worker thread, so the change is marshalled to the UI thread.
                InvokeIfRequired(() => btnRead.Enabled = value);
            }
        }

        /// <summary>
        /// Sets the text of the read button on this page
        /// </summary>
        public string ButtonText
        {
            set
            {
                // Unlike the other setters this one is not marshalled, so it must be set from the
                // UI thread.
                btnRead.Text = value;
            }            
        }

        /// <summary>
        /// Focus the read button of this page
        /// </summary>
        public void FocusRead()
        {
            InvokeIfRequired(() => btnRead.Focus());
        }
    }
}
