/*
 * Shows the initial IR detection page, where the user starts the first IR read of an endpoint. The
 * Read button disables the view's actions and both host buttons, then passes the view and a
 * re-enable delegate to the read manager. Attach must run first, because OnClick uses host.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
    using System;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
    using CalvaVo.FieldSoftware.Presenter;
    using CalvaVo.FieldSoftware.Shell.Presenter;
    using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;

    public class OrionIRDetectionPagePresenter : BasePresenter, IPagePresenter
    {
        private IMenuHost host;

        private IOrionIRDetectionPage view;

        private IRReadManager readManager;
   
        public OrionIRDetectionPagePresenter(IOrionIRDetectionPage view, IRReadManager readManager)
            : base()
        {
            this.view = view;
            this.readManager = readManager;
            this.view.ChangeCulture(Resources.Culture);
            // Unhooked again in DisposeManaged with an equivalent delegate.
            this.view.Read += new EventHandler(OnClick);
        }

        /// <summary>
        /// The controls are turned back on only inside the delegate given to Read, so they come
        /// back only when the read manager invokes it.
        /// </summary>
        public void OnClick(object sender, EventArgs e)
        {
            view.ActionsEnabled = false;
            host.LeftEnabled = false;
            host.RightEnabled = false;
            readManager.Read(view, delegate
                                       {
                                           view.ActionsEnabled = true;
                                           view.FocusRead();
                                           host.LeftEnabled = true;
                                           host.RightEnabled = true;
                                       });
        }

        public void Attach(IMenuHost host)
        {
            this.host = host;
            host.LeftText = Resources.Menu;
            host.RightText = Resources.Back;
            host.Title = Resources.ORION_IR_Programming;
            host.AddMenu("ORION Quick Read-All").AddMenu("ORION Quick Read-Single").AddMenu("ORION Profile Extraction").AddMenu("ORION Network Communication Test").AddMenu("Settings").AddMenuSeperator().AddMenu("Exit");
            // The read button gets its label here, during Attach, not in the constructor.
            view.ButtonText = Resources.Initial_IR_Read_Button_Text;
            host.Attach(view);
        }

        /// <summary>
        /// Clean up managed resources.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (host != null)
            {
                // Menus are cleared before host is dropped, so the next page starts with an empty
                // menu.
                host.ClearMenus();
                host = null;
            }

            if (view != null)
            {
                view.Read -= new EventHandler(OnClick);
                view.Remove();
                view.SafeDispose();
                view = null;
            }
        }
    }
}
