/*
 * Holds the editable state of the message form for one service: the reader's extended comment, the
 * information and maintenance code lists with their text, and the index of the visible code in
 * each list. The constructor copies the service's comment into the editable property and also
 * records that comment and the service's codes as originals. Those originals stay available after
 * the editable values change. Every editable property is stored through the base class Set, which
 * is passed the property name.
 */
using CalvaVo.FieldSoftware;
using System.Collections.Generic;
using System.Linq;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public class EditMessageFormViewModel : SynchronizedBaseEntity
    {
        private string extendedCommentFromReader;
        private string informationCodesText;
        private string maintenanceCodesText;
        private IList<MessageCodeViewModel> informationCodes;
        private IList<MessageCodeViewModel> maintenanceCodes;
        private int visibleInformationCode;
        private int visibleMaintenanceCode;

        public EditMessageFormViewModel(Service service)
        {
            this.CurrentService = service;
            this.ExtendedCommentFromReader = service.ExtendedCommentFromReader;

            // ToList builds a new list, so later adds or removes on the service's code collection
            // do not change this snapshot, though its elements are the same items.
            this.OriginalCodes = service.Codes.ToList();
            this.OriginalExtendedCommentFromReader = service.ExtendedCommentFromReader;
        }

        public Service CurrentService { get; set; }

        public string ExtendedCommentFromReader { get { return this.extendedCommentFromReader; } set { Set(ref this.extendedCommentFromReader, value, "ExtendedCommentFromReader"); } }

        public IList<MessageCodeViewModel> InformationCodes { get { return this.informationCodes; } set { Set(ref this.informationCodes, value, "InformationCodes"); } }

        public string InformationCodesText { get { return this.informationCodesText; } set { Set(ref this.informationCodesText, value, "InformationCodesText"); } }

        public string MaintenanceCodesText { get { return this.maintenanceCodesText; } set { Set(ref this.maintenanceCodesText, value, "MaintenanceCodesText"); } }

        public IList<MessageCode> OriginalCodes { get; set; }

        public string OriginalExtendedCommentFromReader { get; set; }

        public IList<MessageCodeViewModel> MaintenanceCodes { get { return this.maintenanceCodes; } set { Set(ref this.maintenanceCodes, value, "MaintenanceCodes"); } }

        public int VisibleInformationCode { get { return this.visibleInformationCode; } set { Set(ref this.visibleInformationCode, value, "VisibleInformationCode"); } }

        public int VisibleMaintenanceCode { get { return this.visibleMaintenanceCode; } set { Set(ref this.visibleMaintenanceCode, value, "VisibleMaintenanceCode"); } }
    }
}
