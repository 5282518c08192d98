using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.RouteReading.Model;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public partial class AccountPagePresenter
    {
        /// <summary>
        /// Shows the service: the model, its display fields and icons, the entry direction of its
        /// service type; a manual entry can be taken back to what the service held before it.
        /// The alerts and the comment to the reader pop up once (ShowAlertCode, ShowToReaderMessage).
        /// </summary>
        private void UpdateViewModel(Service service)
        {
            if (model == null)
                model = new AccountPageViewModel(service, gasDriveCircles, settings);
            else
                model.UpdateFrom(service);

            var reading = service.Reading;
            var loggedBy = service.LoggedBy;
            var capturedOn = service.ReadingCapturedOn;
            var technology = service.CapturedReadTechnology;
            model.RevertManualEntryData = () =>
            {
                service.Reading = reading;
                service.LoggedBy = loggedBy;
                service.ReadingCapturedOn = capturedOn;
                service.CapturedReadTechnology = technology;
            };

            view.DisplayFieldDataSource = displayFieldTransformer.Transform(service).ToList();
            view.SetTextEntryDirection = settings.TextEntryDirections[service.ServiceTypeId.GetValueOrDefault()] ?? "Left To Right";
            UpdateReadIcons(service);

            if (!model.IsDisplayingPopup && service.HasProcessedPopUpMessage != true
                && ((settings.ShowAlertCode && service.Codes.Any(item => item.Type == MessageCodeType.Alert)) || (settings.ShowToReaderMessage && !String.IsNullOrEmpty(service.ExtendedCommentToReader))))
            {
                ShowAlerts(service);
            }
        }

        /// <summary>
        /// The icons of the service's reading status on the left; on the right its marks (bookmark,
        /// skipped, high or low, codes and comments). IsRead holds the reading once there is one
        /// saved (not while an out-of-range entry waits to be confirmed).
        /// </summary>
        private void UpdateReadIcons(Service service)
        {
            var left = service.ReadingStatus == null ? new List<string>() : new ReadingStatusModel(service.ReadingStatus).GetIconNames().ToList();
            var right = new List<string>();
            if (service.IsBookmarked == true)
                right.Add("Bookmark.png");
            if (service.IsSkipped == true)
                right.Add("Skipped.png");
            if (service.IsReadingHigh(settings.HighLowInclusive))
                right.Add("HighRead.png");
            if (service.IsReadingLow(settings.HighLowInclusive))
                right.Add("LowRead.png");
            if (service.Codes.Any(item => item.Type != MessageCodeType.Alert) || !String.IsNullOrEmpty(service.ExtendedCommentFromReader))
                right.Add("FromReaderMessage.png");
            if (!String.IsNullOrEmpty(service.ExtendedCommentToReader))
                right.Add("ToReaderMessage.png");
            view.SetIcons(left, right);
            if (!view.ProcessingManualException)
                view.IsRead = IsComplete(service) ? service.Reading : String.Empty;
        }

        private bool IsComplete(Service service)
        {
            return service.IsCompleted();
        }

        private void OnViewStatusIndicators(object sender, EventArgs e)
        {
            model.IsDisplayingPopup = true;
            var form = statusIndicatorList();
            try
            {
                var icons = model.CurrentService.ReadingStatus == null ? new List<string>() : new ReadingStatusModel(model.CurrentService.ReadingStatus).GetIconNames().ToList();
                form.Display(icons);
            }
            finally
            {
                form.SafeDispose();
                model.IsDisplayingPopup = false;
            }
        }

        /// <summary>
        /// A reading that arrived for the service on screen is shown, unless the reader is typing
        /// one or updates are held back.
        /// </summary>
        private void OnServiceManagerServiceUpdated(object sender, EventArgs<Service> e)
        {
            if (model == null || model.SuppressServiceUpdates || view.ProcessingManualException || e.Value == null || model.CurrentService == null || e.Value.Id != model.CurrentService.Id)
                return;
            UpdateViewModel(e.Value);
        }

        /// <summary>
        /// Lets the reader type over a reading the service already has.
        /// </summary>
        private void OnManualReadOverride()
        {
            model.IsReadingReadOnly = false;
            model.Read = String.Empty;
            view.FocusReadingEntry();
        }
    }
}
