/*
 * Shows and edits the message codes of one service: the codes from the reader, an optional
 * extended comment and an alert text. Display builds the view model and then calls
 * UpdateServiceCodes, which turns the service's codes into a row list. Every handler that changes
 * codes calls it again, so the rows stay in step with the service. Delete and DeleteAll ask for
 * confirmation first, and editing is handed to a fresh EditMessageFormPresenter from the factory.
 * DisposeManaged detaches the four handlers that the constructor attaches.
 */
namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using CalvaVo.FieldSoftware.Presenter;
    using CalvaVo.FieldSoftware.RouteReading.Model;
    using CalvaVo.FieldSoftware.RouteReading.View;
    using CalvaVo.FieldSoftware.View;

    /// <summary>
    /// Presenter for <see cref="IMessagingForm"/>
    /// </summary>
    public class MessagingFormPresenter : BasePresenter
    {
        /// <summary>
        /// The view instance associated with this presenter
        /// </summary>
        private IMessagingForm view;

        /// <summary>
        /// Factory called once per edit; each presenter it returns is disposed after its dialog
        /// closes.
        /// </summary>
        private Func<EditMessageFormPresenter> editMessagePresenter;

        private ITextDialogDisplayer textDialogDisplayer;

        /// <summary>
        /// Replaced by the model's row list on each delete, so this initial empty list only matters
        /// before the first delete.
        /// </summary>
        private List<MessageCodeViewModel> codeList = new List<MessageCodeViewModel>();

        /// <summary>
        /// The data service bound to this presenter
        /// </summary>
        private IRouteReadingDataService dataService;
        /// <summary>
        /// The view model for this form
        /// </summary>
        private MessagingFormViewModel model;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessagingFormPresenter"/> class.
        /// </summary>
        /// <param name="view">The view instance associated with this presenter</param>
        /// <param name="dataService">The data service to bind to this presenter</param>
        public MessagingFormPresenter(IMessagingForm view, Func<EditMessageFormPresenter> editMessagePresenter, ITextDialogDisplayer textDialogDisplayer, IRouteReadingDataService dataService)
        {
            this.view = view;
            this.editMessagePresenter = editMessagePresenter;
            this.textDialogDisplayer = textDialogDisplayer;
            this.dataService = dataService;
            // The view takes on the resource culture before it is shown.
            this.view.ChangeCulture(Domain.Properties.Resources.Culture);

            this.view.DeleteAll += this.OnDeleteAll;
            this.view.Delete += this.OnDelete;
            this.view.Edit += this.OnEditClick;
            this.view.EditSpecific += this.OnEditSpecific;
        }

        /// <summary>
        /// Displays the view bound to this presenter
        /// </summary>
        /// <param name="service">The service to display</param>
        public void Display(Service service)
        {
            this.model = new MessagingFormViewModel(service);
            // Runs before binding, so the model already holds the rows and the alert text when the
            // view first reads it.
            this.UpdateServiceCodes();

            this.view.Title = Domain.Properties.Resources.Messaging;
            this.model.Synchronizer = this.view;
            this.view.DataContext = this.model;
            this.view.ResizePanel();
            this.view.Display();
        }

        void OnDelete(object sender, FieldSoftware.EventArgs<int> e)
        {
            this.codeList = this.model.FromReaderViewModels;
            // An index at or past the row count, such as 3 with three rows, is ignored.
            if (this.codeList.Count <= e.Value)
            {
                return;
            }

            if (this.textDialogDisplayer.ShowOn(view, string.Format(Domain.Properties.Resources.Are_you_sure_you_want_to_delete, this.codeList[e.Value].CodeType.GetText(dataService), this.codeList[e.Value].Value), Domain.Properties.Resources.Confirm_Deletetion, TextDialogButtons.YesNo) == TextDialogResult.Yes)
            {
                // The row at e.Value is taken directly, so rows with duplicate texts stay distinct.
                MessageCodeViewModel code = this.codeList[e.Value];
                this.codeList.RemoveAt(e.Value);
                // A row with no code type and Id -1 is the extended-comment row built by
                // UpdateServiceCodes. The comment is cleared only while the service's comment
                // still matches the row text.
                if (code.CodeType.HasValue == false && code.Id == -1)
                {
                    if (this.model.CurrentService.ExtendedCommentFromReader == code.Value)
                    {
                        this.model.CurrentService.ExtendedCommentFromReader = null;
                    }
                }
                else
                {
                    // Otherwise the first service code with the same type and id is removed.
                    MessageCode messagecode = this.model.CurrentService.Codes.Where(item => item.Type == code.CodeType).ToList().Where(item => item.Id == code.Id).FirstOrDefault();
                    this.model.CurrentService.Codes.Remove(messagecode);
                }

                // The rows are rebuilt from the service rather than from codeList, so the service
                // decides what the view shows next.
                this.UpdateServiceCodes();
                this.view.Invalidate();
            }
        }

        void OnDeleteAll(object sender, EventArgs e)
        {
            Service serviceModel = this.model.CurrentService;
            if (this.textDialogDisplayer.ShowOn(view, Domain.Properties.Resources.Clear_All_Codes_Confirmation_Message, Domain.Properties.Resources.Clear_All_Codes_Confirmation_Caption, TextDialogButtons.YesNo) == TextDialogResult.Yes)
            {
                // Alert codes are kept. ToList takes a copy, so codes can be removed from the
                // collection while looping.
                foreach (MessageCode code in serviceModel.Codes.Where(item => item.Type != MessageCodeType.Alert).ToList())
                {
                    serviceModel.Codes.Remove(code);
                }

                serviceModel.ExtendedCommentFromReader = null;
                // The stored Service row is cleared as well: three information code columns, one
                // maintenance code column and the extended comment are set to database null for
                // this service id.
                dataService.ExecuteUpdate("Service", serviceModel.Id, new KeyValuePair<string, object>("InformationCodeId1", DBNull.Value), new KeyValuePair<string, object>("InformationCodeId2", DBNull.Value), new KeyValuePair<string, object>("InformationCodeId3", DBNull.Value), new KeyValuePair<string, object>("MaintenanceCodeId1", DBNull.Value), new KeyValuePair<string, object>("ExtendedCommentFromReader", DBNull.Value));
                this.UpdateServiceCodes();
            }
        }

        /// <summary>
        /// Invokes the OnEdit action
        /// </summary>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The arguments for the event</param>
        private void OnEditClick(object sender, EventArgs e)
        {
            // The presenter is disposed when the block ends, whatever Display returns; the rows
            // are rebuilt only when it returns true.
            using (var presenter = this.editMessagePresenter())
            {
                if (presenter.Display(model.CurrentService))
                {
                    this.UpdateServiceCodes();
                }
            }
        }

        void OnEditSpecific(object sender, FieldSoftware.EventArgs<int> e)
        {
            // Uses the same bounds rule as OnDelete. For the comment row, the presenter gets a
            // null type and Id -1.
            if (model.FromReaderViewModels.Count > e.Value)
            {
                var item = model.FromReaderViewModels[e.Value];
                using (var presenter = this.editMessagePresenter())
                {
                    if (presenter.Display(model.CurrentService, item.CodeType, item.Id))
                    {
                        this.UpdateServiceCodes();
                    }
                }
            }
        }

        /// <summary>
        /// Updates the additional code labels on the service
        /// </summary>
        private void UpdateServiceCodes()
        {
            Service service = this.model.CurrentService;
            // Each lookup becomes a dictionary keyed by Id, with a second lambda that builds a
            // blank LookupItem from a key.
            IDictionary<int, LookupItem> alertCodes = this.dataService.GetLookup("AlertCode").ToLazyDictionary(item => item.Id, key => new LookupItem());
            IDictionary<int, LookupItem> informationCodes = this.dataService.GetLookup("InformationCode").ToLazyDictionary(item => item.Id, key => new LookupItem());
            IDictionary<int, LookupItem> maintenanceCodes = this.dataService.GetLookup("MaintenanceCode").ToLazyDictionary(item => item.Id, key => new LookupItem());

            var result = new List<MessageCodeViewModel>();
            // Codes are walked in descending Type order, which sets the order of the rows.
            foreach (var code in service.Codes.OrderByDescending(item => item.Type))
            {

                if (code.Type == MessageCodeType.Maintenance)
                {
                    result.Add(new MessageCodeViewModel(maintenanceCodes[code.Id], MessageCodeType.Maintenance, false));
                }
                else if (code.Type == MessageCodeType.Information)
                {
                    result.Add(new MessageCodeViewModel(informationCodes[code.Id], MessageCodeType.Information, false));
                }
                else if (code.Type == MessageCodeType.Alert && String.IsNullOrEmpty(this.model.AlertCodeText))
                {
                    // Only the first alert is shown, and only while AlertCodeText is empty; alerts
                    // never become rows. A code with no lookup text shows its id, so alert 7 with
                    // no text reads "7".
                    var item = alertCodes[code.Id];
                    this.model.AlertCodeText = String.IsNullOrEmpty(item.Value) ? code.Id.ToString() : item.Value;
                };
            }

            if (String.IsNullOrEmpty(service.ExtendedCommentFromReader) == false)
            {
                // The comment row goes last, with Id -1 and no type, which is the pair OnDelete
                // checks for.
                result.Add(new MessageCodeViewModel(new LookupItem(){ Id = -1, Value = service.ExtendedCommentFromReader }, null, false));
            }

            // Each of the two labels shows only when it has text.
            this.model.ToReaderCodeVisible = !String.IsNullOrEmpty(this.model.ToReaderText);
            this.model.ToAlertCodeVisible = !String.IsNullOrEmpty(this.model.AlertCodeText);

            // Delete all is enabled when at least one row exists; the alert text alone does not
            // count.
            this.model.DeleteAllEnabled = result.Count > 0;
            // The list is assigned whole, after every flag is set.
            this.model.FromReaderViewModels = result;
        }

        /// <summary>
        /// Handles disposing the managed objects
        /// </summary>
        protected override void DisposeManaged()
        {
            if (this.view != null)
            {
                // Handlers are detached before the view is disposed, and the field is nulled so a
                // second call does nothing.
                this.view.DeleteAll -= this.OnDeleteAll;
                this.view.Delete -= this.OnDelete;
                this.view.Edit -= this.OnEditClick;
                this.view.EditSpecific -= this.OnEditSpecific;
                this.view.SafeDispose();
                this.view = null;
            }
        }
    }
}
