/*
 * Contract for the IR detection page: the presenter enables actions, sets the button text, focuses
 * Read and handles Read.
 */
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface IOrionIRDetectionPage : IChildView, IView, ISynchronizer, IDisposable
    {
        bool ActionsEnabled { set; }
        string ButtonText { set; }
        void FocusRead();
        event EventHandler Read;
    }
}
