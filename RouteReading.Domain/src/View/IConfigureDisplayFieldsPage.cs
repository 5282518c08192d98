/*
 * Child view contract for configuring display fields. The presenter sets a data context, reads or
 * sets SelectedIndex and calls Invlidate. The page raises add, up and down events.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface IConfigureDisplayFieldsPage : IChildView, IDisposable, IView, ISynchronizer
    {
        int SelectedIndex { get; set; }

        void Invlidate();

        object DataContext { set; }

        event EventHandler AddField;

        event EventHandler Down;

        /// <summary>
        /// Unlike Up and Down, Delete carries an int in its event args.
        /// </summary>
        event EventHandler<EventArgs<int>> Delete;

        event EventHandler Up;
    }
}
