/*
 * Contract for the MERF advanced dialog. The presenter binds state through DataContext and calls
 * Display. It handles requests for date-time, status, firmware version and location, and events to
 * start, fetch and save a flow rate study.
 */
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface IOrionMERFAdvancedDialog: IView, ISynchronizer, IDisposable
    {
        object DataContext { set; }
        void Display();
        event EventHandler GetDateTime;
        event EventHandler GetExtendedStatus;
        event EventHandler GetFirmwareVersion;
        event EventHandler GetFlowRateStudyResults;
        event EventHandler GetLocation;
        event EventHandler SaveFlowRateStudyResults;
        event EventHandler StartFlowRateStudy;
        event EventHandler ViewExtendedStatus;
    }
}
