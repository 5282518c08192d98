/*
 * Holds the state behind a progress form: the routes on offer and the chosen one, a bindable list
 * of information entries, an expanded flag and a title.
 */
using Collections = System.Collections.Generic;
using ApplicationModel = CalvaVo.FieldSoftware.RouteReading;
using ComponentModel = System.ComponentModel;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
  public class ProgressFormViewModel : SynchronizedBaseEntity
  {
    private string title;

    public ProgressFormViewModel()
    {
      Fields = new ComponentModel.BindingList<InformationMenuListEntry>();
    }

    public System.Collections.Generic.IEnumerable<ApplicationModel::Route> AllRoutes { get; set; }
    public ComponentModel.BindingList<InformationMenuListEntry> Fields { get; set; }
    public bool IsExpanded { get; set; }
    public ApplicationModel::Route SelectedRoute { get; set; }
    public string Title
    {
      get { return title; }
      // Only Title goes through the base class Set helper, under the name "Title"; the other
      // properties are plain auto-properties.
      set { Set(ref title, value, "Title"); }
    }

  }
}
