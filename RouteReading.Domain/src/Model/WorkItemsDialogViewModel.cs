/*
 * Holds the state a work-items dialog binds to: the service being worked on, its work item view
 * models, a title, and whether the process action is enabled and what it reads. CurrentService,
 * WorkItems, Title, ProcessEnable and ProcessText change through Set with their own names.
 * DailyDaysToGet and IntervalDaysToGet are plain auto-properties that Set does not handle.
 */
using System.Collections.Generic;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading;

namespace CalvaVo.FieldSoftware.RouteReading.Model
{
    public class WorkItemsDialogViewModel : SynchronizedBaseEntity
    {
        private Service currentService;
        private IList<WorkItemViewModel> workItems;
        private string title;
        private bool processEnable;
        private string processText;

        public WorkItemsDialogViewModel(Service service)
        {
            CurrentService = service;
            Title = Resources.Work_Items;
        }

        /// <summary>
        /// Converts the current service's serial number with ToUInt32 and returns its Value, so
        /// CurrentService must be set first.
        /// </summary>
        public uint ServiceAmrSerialNumber
        {
            get { return currentService.AmrSerialNumber.ToUInt32().Value; }
        }

        public Service CurrentService
        {
            get { return currentService; }
            set { Set(ref currentService, value, "CurrentService"); }
        }

        public ushort DailyDaysToGet { get; set; }

        public ushort IntervalDaysToGet { get; set; }

        public IList<WorkItemViewModel> WorkItems
        {
            get { return workItems; }
            set { Set(ref workItems, value, "WorkItems"); }
        }

        public string Title
        {
            get { return title; }
            set { Set(ref title, value, "Title"); }
        }

        public bool ProcessEnable
        {
            get { return processEnable; }
            set { Set(ref processEnable, value, "ProcessEnable"); }
        }

        public string ProcessText
        {
            get { return processText; }
            set { Set(ref processText, value, "ProcessText"); }
        }
    }
}
