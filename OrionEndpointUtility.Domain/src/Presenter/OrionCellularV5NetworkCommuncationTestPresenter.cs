/*
 * Runs the cellular startup page as step two of the network communication test. It waits for the
 * user instead of starting on its own and shows the step-two title. On finish it publishes a
 * message clearing two back-history entries, then a page change to the network communication test
 * page.
 */
using CalvaVo.FieldSoftware.Orion;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Model;
using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
using CalvaVo.FieldSoftware.OrionEndpointUtility.View;
using CalvaVo.FieldSoftware.Shell.Messages;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Presenter
{
    public class OrionCellularV5NetworkCommuncationTestPresenter : OrionCellularStartupPagePresenter
    {
        public OrionCellularV5NetworkCommuncationTestPresenter(IOrionCellularStartupPage view, Func<IOrionCellularV5IRCommunications> comsFactory, IMediator mediator, OrionCellularStartupViewModel model, IRReadManager readManager, EndpointUtilitySettings settings)
            : base(view, comsFactory, mediator, model, readManager, settings)
        {
        }

        protected override bool AutoStart
        {
            get { return false; }
        }

        protected override string Title
        {
            get { return Resources.Network_Communication_Test_Step_2; }
        }

        protected override void OnFinish()
        {
            mediator.Publish(new ClearBackHistory(2));
            mediator.Publish<ChangePage>(new ChangePage("ORION Network Communication Test", false));
        }
    }
}
