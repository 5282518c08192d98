/*
 * Presents a form for editing a service's information and maintenance message codes and the
 * reader's extended comment. The constructor wires the view's Cancel and Save events. Cancelling
 * compares the view's selections with the model's original codes and asks before discarding
 * changes. Saving rewrites the service's codes and sends the changed columns to the data service
 * as one update on the Service table. Both handlers read the model field, so it must be set before
 * the view raises either event, and disposal unhooks them before disposing the view.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CalvaVo.FieldSoftware.Presenter;
using View = CalvaVo.FieldSoftware.RouteReading.View;
using Domain = CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.RouteReading.Model;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
  public partial class EditMessageFormPresenter : BasePresenter
  {
    View::IEditMessageForm view;
    ITextDialogDisplayer textDialogDisplayer;
    IRouteReadingDataService dataService;
    public EditMessageFormPresenter(
      View::IEditMessageForm view,
      ITextDialogDisplayer textDialogDisplayer,
      IRouteReadingDataService dataService
    )
    {
      this.view = view;
      this.textDialogDisplayer = textDialogDisplayer;
      this.dataService = dataService;
      this.view.ChangeCulture(Domain::Resources.Culture);
      this.view.Cancel += OnCancel;
      this.view.Save += OnSave;
    }

    /// <summary>
    /// Defaults to information codes; both overloads pass through to the three-argument Display.
    /// </summary>
    public bool Display(Service service) { return this.Display(service, MessageCodeType.Information); }
    public bool Display(Service service, MessageCodeType? type) { return this.Display(service, type, 0); }

    private EditMessageFormViewModel model;
    private void OnCancel(object sender, EventArgs e)
    {
      // Selections are view indexes mapped to ids, and both sides are sorted, so order is ignored:
      // original ids {5,2} and selections mapping to {2,5} count as unchanged.
      bool infoDataMatch = model.OriginalCodes.Where(item => item.Type == MessageCodeType.Information).Select(item => item.Id).OrderBy(item => item)
        .SequenceEqual(view.SelectedInformationCodes.Select(item => model.InformationCodes[item].Id).OrderBy(item => item));
      bool maintenanceDataMatch = model.OriginalCodes.Where(item => item.Type == MessageCodeType.Maintenance).Select(item => item.Id).OrderBy(item => item)
        .SequenceEqual(view.SelectedMaintenanceCodes.Select(item => model.MaintenanceCodes[item].Id).OrderBy(item => item));
      // If codes and comment are unchanged the form closes at once; otherwise it closes only on
      // Yes in the discard dialog, and No leaves it open.
      if (infoDataMatch && maintenanceDataMatch
        && string.Equals(model.OriginalExtendedCommentFromReader, model.ExtendedCommentFromReader))
      {
        view.Close(true);
      }
      else
      {
        if (textDialogDisplayer.ShowOn(view, Domain::Resources.Discard_Changes_Dialog_Text
          , Domain::Resources.Discard_Changes_Dialog_Caption, TextDialogButtons.YesNo) == TextDialogResult.Yes)
        {
          view.Close(true);
        }
      }
    }

    private void OnSave(object sender, EventArgs e)
    {
      Service service = model.CurrentService;
      List<KeyValuePair<string, object>> fields = new List<KeyValuePair<string, object>>();
      // Removes every code whose type is not None, so the selections below replace the old ones
      // rather than add to them; ToList copies the matches before removal.
      foreach (MessageCode item in service.Codes.Where(item => item.Type != MessageCodeType.None).ToList())
      {
        service.Codes.Remove(item);
      }
      int fieldIndex = 0;
      // At most three information codes are stored: with two selected, InformationCodeId1 and
      // InformationCodeId2 get ids and the loop below sets InformationCodeId3 to DBNull.
      for (int i = 0; i < view.SelectedInformationCodes.Count && fieldIndex < 3; i++)
      {
        int id = model.InformationCodes[view.SelectedInformationCodes[i]].Id;
        fields.Add(new KeyValuePair<string, object>("InformationCodeId" + (fieldIndex += 1), id));
        service.Codes.Add(new MessageCode(id, MessageCodeType.Information));
      }

      while (fieldIndex < 3)
      {
        fields.Add(new KeyValuePair<string, object>("InformationCodeId" + (fieldIndex += 1), DBNull.Value));
      }

      // Maintenance selections are matched on each entry's Index, and only the first match is kept
      // as MaintenanceCodeId1.
      MessageCode maintenanceCode = view.SelectedMaintenanceCodes.Join(model.MaintenanceCodes,
        inner => inner, outer => outer.Index, (index, viewModel) => new MessageCode(viewModel.Id, MessageCodeType.Maintenance))
        .FirstOrDefault();
      if (maintenanceCode == null)
      {
        fields.Add(new KeyValuePair<string, object>("MaintenanceCodeId1", DBNull.Value));
      }
      else
      {
        fields.Add(new KeyValuePair<string, object>("MaintenanceCodeId1", maintenanceCode.Id));
        service.Codes.Add(maintenanceCode);
      }

      service.ExtendedCommentFromReader = model.ExtendedCommentFromReader;
      fields.Add(new KeyValuePair<string, object>("ExtendedCommentFromReader",
        string.IsNullOrEmpty(service.ExtendedCommentFromReader) ? DBNull.Value : (object)service.ExtendedCommentFromReader));
      // The timestamp column is written only when the comment is non-empty; clearing the comment
      // leaves the stored time untouched.
      if (!string.IsNullOrEmpty(service.ExtendedCommentFromReader))
      {
        service.ExtendedCommentFromReaderDateTime = DateTime.UtcNow;
        fields.Add(new KeyValuePair<string, object>("ExtendedCommentFromReaderDateTime", service.ExtendedCommentFromReaderDateTime));
      }

      dataService.ExecuteUpdate("Service", service.Id, fields.ToArray());
      view.Close(false);

    }

    protected override void DisposeManaged()
    {
      if (view != null)
      {
        view.Cancel -= OnCancel;
        view.Save -= OnSave;
        view.SafeDispose();
        // Setting the view to null makes a repeated dispose skip this block.
        view = null;
      }

    }
  }
}
