/*
 * Form contract for editing message codes. Display takes an optional MessageCodeType and returns a
 * bool. After that the chosen information and maintenance codes are read as integer lists, and
 * Close takes a cancel flag.
 */
using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface IEditMessageForm : IView, IDisposable, ISynchronizer
    {
        IList<int> SelectedInformationCodes { get; }

        IList<int> SelectedMaintenanceCodes { get; }

        void Close(bool cancel);

        bool Display(MessageCodeType? type);

        object DataContext { set; }

        event EventHandler Cancel;

        event EventHandler Save;
    }
}
