/*
 * Carries the title, display text, icon name and status icons for one row of a service search
 * result list.
 */
using System.Collections.Generic;
using System.Linq;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public class ServiceSearchResultListViewModel
    {
        public ServiceSearchResultListViewModel()
        {
            // Strings and the icon sequence start empty rather than null so they can be bound or
            // enumerated at once; IconResourceName is left null.
            StatusIcons = Enumerable.Empty<string>();
            ServiceTitle = string.Empty;
            DisplayFields = string.Empty;
        }

        public string DisplayFields { get; set; }
        public string IconResourceName { get; set; }
        public string ServiceTitle { get; set; }
        public IEnumerable<string> StatusIcons { get; set; }
    }
}
