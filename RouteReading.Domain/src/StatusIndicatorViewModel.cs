/*
 * Pairs a status indicator's icon resource name with a localized title and description read from
 * the resource manager in the current resource culture.
 */
using System;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;

namespace CalvaVo.FieldSoftware.RouteReading
{

    public class StatusIndicatorViewModel
    {
        public StatusIndicatorViewModel(string indicatorName)
        {
            this.IconResourceName = indicatorName;
            // Example: "Leak.png" becomes "StatusIndicator_Leak", so the keys read are
            // "StatusIndicator_Leak_Title" and "StatusIndicator_Leak_Description". A missing key
            // leaves the property null.
            var localizationResourceName = "StatusIndicator_" + indicatorName.Replace(".png", string.Empty);

            this.Title = Resources.ResourceManager.GetString(localizationResourceName + "_Title", Resources.Culture);
            this.Description = Resources.ResourceManager.GetString(localizationResourceName + "_Description", Resources.Culture);
        }

        public string IconResourceName
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }
    }
}
