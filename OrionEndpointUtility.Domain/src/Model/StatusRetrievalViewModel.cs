/*
 * Carries a status indicator image name and its date/time description, and looks up a localized
 * title for the indicator.
 */
namespace CalvaVo.FieldSoftware.OrionEndpointUtility.Model
{
    using CalvaVo.FieldSoftware.OrionEndpointUtility.Properties;
    using System;

    public class StatusRetrievalViewModel
    {
        public StatusRetrievalViewModel(string indicatorName, string description)
        {
            // For indicator "Ok.png" the key becomes "StatusIndicator_Ok" and the title is read
            // from "StatusIndicator_Ok_Title" in the resource culture; a missing resource leaves
            // Title null.
            string resKey = "StatusIndicator_" + indicatorName.Replace(".png",string.Empty);
            this.Title = Resources.ResourceManager.GetString(resKey + "_Title", Resources.Culture);

            this.IndicatorName = indicatorName;
            this.DateTimeDescription = description;

        }

        public string IndicatorName { get; set; }

        public string DateTimeDescription { get; set; }

        public string Title { get; set; }

        public DateTime StopDateTime { get; set; }
    }
}
