/*
 * Contract for the MEIR advanced dialog. The presenter binds state through DataContext and calls
 * Display. It then handles the battery, flow rate study, ADE/ELCD, date-time and GPS location
 * events.
 */
using CalvaVo.FieldSoftware.View;
using System;

namespace CalvaVo.FieldSoftware.OrionEndpointUtility.View
{
    public interface IOrionMEIRAdvancedDialog : IView, ISynchronizer, IDisposable
    {
        object DataContext { set; }
        void Display();
        event EventHandler GetBatteryStatus;
        event EventHandler GetFlowRateStudy;
        event EventHandler MakeADE;
        event EventHandler MakeELCD;
        event EventHandler SaveFlowRateStudy;
        event EventHandler SetDateTime;
        event EventHandler SetGpsLocation;
        event EventHandler StartFlowRateStudy;
    }
}
