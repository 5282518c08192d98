/*
 * Base presenter for search result screens that lets the user cycle through every
 * ISearchResultsDisplay registered in the container, in registration order. An S function key or a
 * keypad key triggers the switch. The switch disposes this presenter and hands Results to the next
 * display, wrapping around to the first display after the last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.Collections;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Native;
using CalvaVo.FieldSoftware.Presenter;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class BaseSearchResultsPresenter : BasePresenter
    {
        private IContainer container;
        public BaseSearchResultsPresenter(IView view, IContainer container)
        {
            this.container = container;
            view.AddKeyHandler(KeyHandlerType.FunctionKey, GoToNextView, new char[] { 's', 'S' });

            // The keypad character depends on the device check: '<' when IsRanger3 returns true
            // and ',' otherwise.
            view.AddKeyHandler(KeyHandlerType.NumericKeyPad, GoToNextView, new char[] { SafeNativeMethods.IsRanger3() ? '<' : ',' });
        }

        protected IList<ServiceSearchResult> Results { get; set; }

        /// <summary>
        /// Used to find this display among the registration keys; derived presenters override it
        /// with their own key.
        /// </summary>
        protected virtual string ViewName { get { return "List"; } }

        private void GoToNextView()
        {
            var searchResultViews = container.Model.Get(typeof(ISearchResultsDisplay)).Keys.ToList();
            // With keys A, B, C and ViewName C, the index 2+1=3 wraps to 0. If ViewName is not a
            // key, IndexOf gives -1, so the first display is chosen.
            var nextIndex = searchResultViews.IndexOf(ViewName) + 1;
            if (nextIndex >= searchResultViews.Count) { nextIndex = 0; }
            // Results is a plain auto-property, so it can still be read after Dispose on the next
            // line.
            Dispose();
            container.GetInstance<ISearchResultsDisplay>(searchResultViews[nextIndex]).Display(Results);
        }
    }
}
