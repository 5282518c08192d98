/*
 * Holds the messaging form's state for one service: the alert code text, the text to the reader, a
 * list of from-reader message code view models, and visibility and enabled flags. Each property
 * writes its field through the base class Set. The constructor copies the reader text from the
 * service once, so later changes to that service, or a new CurrentService, do not update
 * ToReaderText.
 */
namespace CalvaVo.FieldSoftware.RouteReading.Model {
    using System.Collections.Generic;
    using CalvaVo.FieldSoftware;
    using CalvaVo.FieldSoftware.Model;
    using CalvaVo.FieldSoftware.RouteReading;
    using CalvaVo.FieldSoftware.View;

    public class MessagingFormViewModel : SynchronizedBaseEntity {
        private string alertCodeText;
        private CalvaVo.FieldSoftware.RouteReading.Service currentService;
        private List<MessageCodeViewModel> fromReaderViewModels;
        private string toReaderText;
        private bool toReaderCodeVisible;
        private bool toAlertCodeVisible;
        private bool deleteAllEnabled;

        public MessagingFormViewModel(CalvaVo.FieldSoftware.RouteReading.Service service) {
            this.currentService = service;
            // Starts as an empty list, so FromReaderViewModels is not null unless a caller assigns
            // null.
            this.fromReaderViewModels = new List<MessageCodeViewModel>();
            // Reads from service right away, so a null service throws NullReferenceException here.
            this.toReaderText = service.ExtendedCommentToReader;
        }

        public bool ToAlertCodeVisible {
            get { return this.toAlertCodeVisible; }
            set { Set(ref this.toAlertCodeVisible, value); }
        }

        public string AlertCodeText {
            get {
                return this.alertCodeText;
            }
            set {
                Set(ref this.alertCodeText, value);
            }
        }

        public CalvaVo.FieldSoftware.RouteReading.Service CurrentService {
            get {
                return this.currentService;
            }
            set {
                Set(ref this.currentService, value);
            }
        }

        public bool DeleteAllEnabled {
            get {
                return this.deleteAllEnabled;
            }
            set {
                Set(ref this.deleteAllEnabled, value);
            }
        }

        /// <summary>
        /// Adding to or removing from the returned list changes it in place and does not go through
        /// the setter.
        /// </summary>
        public List<MessageCodeViewModel> FromReaderViewModels {
            get {
                return this.fromReaderViewModels;
            }
            set {
                Set(ref this.fromReaderViewModels, value);
            }
        }

        public string ToReaderText {
            get {
                return this.toReaderText;
            }
            set {
                Set(ref this.toReaderText, value);
            }
        }

        public bool ToReaderCodeVisible {
            get {
                return this.toReaderCodeVisible;
            }
            set {
                Set(ref this.toReaderCodeVisible, value);
            }
        }
    }
}
