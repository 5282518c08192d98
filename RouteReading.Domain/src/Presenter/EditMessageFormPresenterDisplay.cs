using System.Linq;
using CalvaVo.FieldSoftware.RouteReading.Model;
using Domain = CalvaVo.FieldSoftware.RouteReading.Domain.Properties;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
  public partial class EditMessageFormPresenter
  {
    /// <summary>
    /// Shows the service's codes and comment on the list of the type, the code of the id (0 for
    /// none) in view; the lists hold the route's information and maintenance codes with the
    /// service's own codes selected. True when the user saved.
    /// </summary>
    public bool Display(Service service, MessageCodeType? type, int id)
    {
      model = new EditMessageFormViewModel(service);
      model.InformationCodes = dataService.GetLookup("InformationCode").Select((item, index) => new MessageCodeViewModel(item, MessageCodeType.Information, index, true)).ToList();
      model.MaintenanceCodes = dataService.GetLookup("MaintenanceCode").Select((item, index) => new MessageCodeViewModel(item, MessageCodeType.Maintenance, index, true)).ToList();
      model.InformationCodesText = Domain::Resources.Select_Reader_Codes;
      model.MaintenanceCodesText = Domain::Resources.Select_Trouble_Codes;
      view.DataContext = model;

      foreach (var code in service.Codes)
      {
        var information = model.InformationCodes.FirstOrDefault(item => code.Type == MessageCodeType.Information && item.Id == code.Id);
        if (information != null)
          view.SelectedInformationCodes.Add(information.Index);
        var maintenance = model.MaintenanceCodes.FirstOrDefault(item => code.Type == MessageCodeType.Maintenance && item.Id == code.Id);
        if (maintenance != null)
          view.SelectedMaintenanceCodes.Add(maintenance.Index);
      }
      model.VisibleInformationCode = System.Math.Max(0, model.InformationCodes.Where(item => type == MessageCodeType.Information && item.Id == id).Select(item => item.Index).FirstOrDefault());
      model.VisibleMaintenanceCode = System.Math.Max(0, model.MaintenanceCodes.Where(item => type == MessageCodeType.Maintenance && item.Id == id).Select(item => item.Index).FirstOrDefault());
      return view.Display(type);
    }
  }
}
