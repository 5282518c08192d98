using System.Linq;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public partial class AccountPageViewModel
    {
        /// <summary>
        /// Shows the service: its reading (read-only once it has one), limits and previous read,
        /// the exception button for a tamper or encoder error, and the work item button when it
        /// has work items.
        /// </summary>
        public void UpdateFrom(Service service)
        {
            CurrentService = service;
            DisplayFields = service.DispayFields;
            Read = service.FormatReading(this.driveCircles, this.settings);
            IsReadingReadOnly = service.IsCompleted();
            ThresholdHigh = service.RawReadingHighLimit.HasValue ? service.RawReadingHighLimit.Value.ToString() : string.Empty;
            ThresholdLow = service.RawReadingLowLimit.HasValue ? service.RawReadingLowLimit.Value.ToString() : string.Empty;
            ThresholdPrevious = service.PreviousRead.HasValue ? service.PreviousRead.Value.ToString() : string.Empty;
            ViewExceptionText = Domain.Properties.Resources.ResourceManager.GetString("Exception", Domain.Properties.Resources.Culture);
            ViewExceptionVisable = service.HasTamperException() || service.HasEncoderErrorException();
            ViewWorkItemsVisible = service.WorkItems != null && service.WorkItems.Any();
        }
    }
}
