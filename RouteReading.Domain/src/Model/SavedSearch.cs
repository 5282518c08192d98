/*
 * A named search with a view name and a list of service search criteria; the list starts empty,
 * and ToString returns the name.
 */
using System.Collections.Generic;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public class SavedSearch
    {
        public SavedSearch()
        {
            Criteria = new List<ServiceSearchCriteria>();
        }

        public List<ServiceSearchCriteria> Criteria { get; set; }
        public string Name { get; set; }
        public string View { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
