/*
 * Form contract for editing search criteria. The form raises events for adding, resetting, saving,
 * searching and choosing a saved search or view. Several events carry an int.
 */
using System;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.View
{
    public interface ISearchCriteriaForm : IView, IDisposable, ISynchronizer
    {
        void Close();

        void Display();

        /// <summary>
        /// AddCriteria places a view model at an index, and DeleteCriteria removes by index. The
        /// per-criterion events also carry an int.
        /// </summary>
        void AddCriteria(object viewModel, int index);

        void DeleteCriteria(int index);

        object DataContext { set; }

        event EventHandler Add;

        event EventHandler<EventArgs<int>> Delete;

        event EventHandler<EventArgs<int>> ExpandSearchBy;

        event EventHandler<EventArgs<int>> ExpandSelection;

        event EventHandler<EventArgs<int>> ValueTextChanged;

        event EventHandler Reset;

        event EventHandler Save;

        event EventHandler Search;

        event EventHandler SelectSearch;

        event EventHandler SelectView;
    }
}
