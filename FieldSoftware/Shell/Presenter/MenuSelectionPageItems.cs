using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.IocContainer;
using CalvaVo.FieldSoftware.Shell.Messages;
using CalvaVo.FieldSoftware.Shell.Model;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.Shell.Presenter
{
    /// <summary>
    /// The entries a page adds as it builds itself: its own items, entries that may be disabled,
    /// a page behind a password, and True/False settings with a callback.
    /// </summary>
    public partial class MenuSelectionPagePresenter
    {
        public MenuSelectionPagePresenter AddItem(DetailedMenuModel item)
        {
            items.Add(item);
            return this;
        }

        public MenuSelectionPagePresenter AddMenu(string name, string description, bool enabled)
        {
            return AddMenu(name, description, enabled, () => mediator.Publish(new ChangePage(name)));
        }

        public MenuSelectionPagePresenter AddMenu(string title, string description, bool enabled, Action action)
        {
            items.Add(new DetailedMenuModel(action, title, description, enabled));
            return this;
        }

        /// <summary>
        /// An entry that opens the page of its name once the user has typed the password kept in
        /// the settings ("Password").
        /// </summary>
        public MenuSelectionPagePresenter AddMenuPasswordRequired(string name, string description)
        {
            return AddMenu(name, description, true, () =>
            {
                var entered = Container.Instance.GetInstance<ITextEntryDialogDisplayer>().ShowOn(view, dialog =>
                {
                    dialog.PasswordMaskEnabled = true;
                    dialog.Text = "Password";
                    dialog.Title = name;
                    dialog.Value = string.Empty;
                });
                if (entered == null)
                    return;
                if (entered == (settings["Password"] ?? string.Empty))
                    mediator.Publish(new ChangePage(name));
                else
                    textDialogDisplayer.ShowOn(view, "Invalid password", name);
            });
        }

        /// <summary>
        /// A True/False setting with its value shown; each choice is stored under the key, saved,
        /// and handed to the callback.
        /// </summary>
        public MenuSelectionPagePresenter AddBooleanSetting(string key, string title, string description, bool value, Action<EventArgs<bool>> changed)
        {
            DetailedMenuModel item = null;
            item = new DetailedMenuModel(() =>
            {
                var options = new List<string> { bool.TrueString, bool.FalseString };
                var selected = selectionDialogDisplayer.Select(view, title, options, item.Description);
                if (selected == null)
                    return;
                item.Description = selected;
                if (key != null)
                {
                    settings[key] = selected;
                    settings.Save();
                }
                changed(new EventArgs<bool>(selected == bool.TrueString));
                view.Invalidate();
            }, title, value.ToString());
            items.Add(item);
            return this;
        }

        /// <summary>
        /// A True/False entry that is no setting of its own: the callback keeps the value.
        /// </summary>
        public MenuSelectionPagePresenter AddBooleanSetting(string title, string description, bool value, Action<EventArgs<bool>> changed)
        {
            return AddBooleanSetting(null, title, description, value, changed);
        }
    }
}
