/*
 * Presents six display-field font type ids and writes the chosen one to RouteReadingSettings. The
 * constructor builds the list, preselects the entry matching the stored setting, and hooks the
 * view's ChangeFont event and the mediator's LeftSoftKeyPressed message. The Enter key is routed
 * to that same message handler. Both paths end in OnChangeFont, which maps a list index to an id
 * and saves it. Attach places the view in a menu host, and DisposeManaged detaches the handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalvaVo.FieldSoftware.RouteReading.Domain.Properties;
using CalvaVo.FieldSoftware.RouteReading.Model;
using CalvaVo.FieldSoftware.RouteReading.View;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Presenter;
using CalvaVo.FieldSoftware.View;
using CalvaVo.FieldSoftware.Shell.View;
using CalvaVo.FieldSoftware.Presenter;

namespace CalvaVo.FieldSoftware.RouteReading.Presenter
{
    public class DisplayFieldFontSizeSelectionPagePresenter : BasePresenter, IPagePresenter, IDisposable
    {
        private IDisplayFieldFontSizeSelectionPage view;
        private RouteReadingSettings routeReadingSettings;
        private FieldSoftware.IMediator mediator;
        private IMenuHost host;

        //Available font size list
        private List<DisplayFieldFontSizeSelectionPageModel> fontSizeList;

        /// <summary>
        /// All three arguments are stored without null checks, and view and mediator are used at
        /// once to register handlers.
        /// </summary>
        public DisplayFieldFontSizeSelectionPagePresenter(IDisplayFieldFontSizeSelectionPage view, FieldSoftware.IMediator mediator, RouteReadingSettings routeReadingSettings)
        {
            this.view = view;
            this.mediator = mediator;
            this.routeReadingSettings = routeReadingSettings;

            //Add key handlers
            view.AddKeyHandler(KeyHandlerType.OnKeyUp, OnEnterButtonPressed, '\r');

            // The list order fixes the mapping from view index to id: index 0 is id 7 and index 5
            // is id 12. OnChangeFont relies on the view indexing this same list.
            view.DataContext = fontSizeList = new List<DisplayFieldFontSizeSelectionPageModel>()
            {
                new DisplayFieldFontSizeSelectionPageModel()
                {
                    FontTypeId = 7
                },
                new DisplayFieldFontSizeSelectionPageModel()
                {
                    FontTypeId = 8
                },
                new DisplayFieldFontSizeSelectionPageModel()
                {
                    FontTypeId = 9
                },
                new DisplayFieldFontSizeSelectionPageModel()
                {
                    FontTypeId = 10
                },
                new DisplayFieldFontSizeSelectionPageModel()
                {
                    FontTypeId = 11
                },
                new DisplayFieldFontSizeSelectionPageModel()
                {
                    FontTypeId = 12
                }
            };

            // Looks up the stored id; for a stored value of 9 this finds the third entry, so
            // SelectedIndex becomes 2.
            var configuredFont = fontSizeList.FirstOrDefault(item => item.FontTypeId == routeReadingSettings.DisplayFieldFontSize);

            // A stored value outside 7 to 12 matches nothing, so SelectedIndex keeps whatever the
            // view starts with.
            if (configuredFont != null)
            {
                //Find the currently configured item
                view.SelectedIndex = fontSizeList.IndexOf(configuredFont);
            }

            //Set datacontext
            view.DataContext = fontSizeList;

            // The subscription is removed again in DisposeManaged.
            this.mediator.Subscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);
            this.view.ChangeFont += OnChangeFont;
        }

        /// <summary>
        /// Enter is handled exactly like the left soft key, using a freshly created message.
        /// </summary>
        private void OnEnterButtonPressed()
        {
            OnLeftSoftKeyPressed(new LeftSoftKeyPressed());
        }

        /// <summary>
        /// e.Value is an index into fontSizeList, not an id. An index outside 0 to 5, including -1,
        /// makes the list indexer throw ArgumentOutOfRangeException before anything is saved. The
        /// setting is saved on every call, even when the id is unchanged.
        /// </summary>
        private void OnChangeFont(object sender, EventArgs<int> e)
        {
            routeReadingSettings.DisplayFieldFontSize = fontSizeList[e.Value].FontTypeId;
            routeReadingSettings.Save();
        }

        /// <summary>
        /// Saves the view's current selection, sets Cancel on the message, and only then publishes
        /// BackPage, so the setting is persisted before the page is left.
        /// </summary>
        private void OnLeftSoftKeyPressed(LeftSoftKeyPressed msg)
        {
            OnChangeFont(this, new EventArgs<int>(view.SelectedIndex));

            msg.Cancel = true;

            mediator.Publish(new BackPage());
        }

        /// <summary>
        /// Soft key captions and the title are set on the host before the view is attached to it.
        /// </summary>
        public void Attach(IMenuHost host)
        {
            this.host = host;

            host.LeftEnabled = true;
            host.LeftText = Resources.Select;
            host.RightEnabled = true;
            host.RightText = Resources.Back;
            host.Title = Resources.Customize_Display_Field_Font;

            host.Attach(view);
        }

        /// <summary>
        /// Unhooks the view event and the mediator subscription before dropping the references. The
        /// null checks make a repeated call skip the view and mediator steps.
        /// </summary>
        protected override void DisposeManaged()
        {
            if (view != null)
            {
                view.ChangeFont -= OnChangeFont;

                view.SafeDispose();
                view = null;
            }

            if (mediator != null)
            {
                mediator.Unsubscribe<LeftSoftKeyPressed>(OnLeftSoftKeyPressed);

                mediator = null;
            }

            host = null;
        }
    }
}
