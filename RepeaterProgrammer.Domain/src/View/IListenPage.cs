using System;

namespace CalvaVo.FieldSoftware.RepeaterProgrammer.View
{
    public interface IListenPage : CalvaVo.FieldSoftware.View.IChildView
    {
        // property the presenter sets
        Object DataContext { set; }

        /// <summary>
        /// Index of the selected transmitter row, used to read model.Transmitters.
        /// </summary>
        int SelectedIndex { get;}

        // events for the presenter to create delegates for
        event EventHandler AddItem;
        event EventHandler Channel;
        event EventHandler Next;
        event EventHandler SelectedIndexChanged;


        // suspend and resume the list layout while it is being updated
        void SuspendListboxLayout();
        void ResumeListboxLayout();

        // allow the view to set focus after setup
        void SetFocus();
    }
}
