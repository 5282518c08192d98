/*
 * A user control whose single button raises a Read event through the base class's keyed Events
 * store, under the same key that the Read accessors register handlers with. The enabled state and
 * focus are set inside InvokeIfRequired, while ButtonText writes the button text directly.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware;
namespace CalvaVo.FieldSoftware.ESeriesProgrammer.View
{
    public partial class OrionIRDetectionPage : BaseUserControl, IESeriesOrionIRDetectionPage
    {
        private const string readEventKey = "OrionIRDetectionPage.Read";
        public OrionIRDetectionPage() 
        {
            InitializeComponent();
            // This runs after InitializeComponent because btnRead must exist first; it sets the
            // multiline style so that long button text can wrap.
            btnRead.MakeMultiline();
        }

        #region Control Event Handlers

        public void OnReadClick(object sender, EventArgs e)
        {
            Events.CallThreadedEvent(readEventKey, sender, e);
        }
        #endregion

        /// <summary>
        /// The new modifier hides the base member, so a call through a base-class reference does
        /// not reach this write-only setter.
        /// </summary>
        public new bool ActionsEnabled
        {
            set
            {
                InvokeIfRequired(()=>
                {
                    btnRead.Enabled = value;
                });
            }
        }

        public event EventHandler Read
        {
            add { Events.AddHandler(readEventKey, value); }
            remove { Events.RemoveHandler(readEventKey, value); }
        }

        public string ButtonText
        {
            set { btnRead.Text = value; }
        }

        public override void Add(System.Collections.IList controls)
        {
            base.Add(controls);

            btnRead.Focus();
        }

        public void FocusRead()
        {
            InvokeIfRequired(() =>
            {
                btnRead.Focus();
            });
        }
    }
}
