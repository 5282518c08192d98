using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public partial class ExceptionProcessingFormPresenter
    {
        /// <summary>
        /// Records the accepted reading as the service's, read by the reader now and processed as
        /// an exception, with the trouble code chosen (or none); saved, then the form closes.
        /// </summary>
        void OnOK(object sender, EventArgs e)
        {
            var service = model.CurrentService;
            service.Reading = model.Read;
            service.LoggedBy = identity.Name;
            service.ReadingCapturedOn = DateTime.UtcNow;
            service.CapturedReadTechnology = AmrTechnologyType.Manual;
            service.ExceptionProcessed = true;
            service.Codes.Remove(service.Codes.FirstOrDefault(item => item.Type == MessageCodeType.Maintenance));
            if (model.TroubleCode != null)
                service.Codes.Add(new MessageCode(model.TroubleCode.Id, MessageCodeType.Maintenance));
            dataService.ExecuteUpdate("Service", service.Id,
                new KeyValuePair<string, object>("Reading", service.Reading),
                new KeyValuePair<string, object>("LoggedBy", service.LoggedBy),
                new KeyValuePair<string, object>("ReadingCapturedOn", service.ReadingCapturedOn),
                new KeyValuePair<string, object>("CapturedReadTechnology", (int)service.CapturedReadTechnology),
                new KeyValuePair<string, object>("ExceptionProcessed", true),
                new KeyValuePair<string, object>("MaintenanceCodeId1", model.TroubleCode == null ? DBNull.Value : (object)model.TroubleCode.Id));
            view.Close();
        }

        /// <summary>
        /// Takes back the accepted previous reading: the reading is the one entered before.
        /// </summary>
        void OnClearReading()
        {
            if (model == null || !model.PreviousReadingAccepted)
                return;
            model.Read = previouslyEnteredReading ?? model.CurrentService.Reading;
            model.IsReadingReadOnly = false;
            model.PreviousReadingAccepted = false;
            view.OkEnabled = false;
        }
    }
}
