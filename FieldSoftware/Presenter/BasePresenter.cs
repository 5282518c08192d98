/*
 * Presenters get a Dispose that runs DisposeManaged at most once. CultureHelper keeps text setup
 * per key, runs each action when it is added, and runs every stored action again on each
 * CultureChanged message until it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CalvaVo.FieldSoftware.Messages;
using CalvaVo.FieldSoftware.View;

namespace CalvaVo.FieldSoftware.Presenter
{
    public abstract class BasePresenter : IDisposable
    {
        public bool Disposed { get; private set; }

        public void Dispose()
        {
            // A second Dispose returns here, so DisposeManaged overrides run at most once.
            if (Disposed)
                return;
            Disposed = true;
            DisposeManaged();
            GC.SuppressFinalize(this);
        }

        protected virtual void DisposeManaged()
        {
        }
    }

    /// <summary>
    /// Re-applies texts when the culture changes: views are told the new culture, actions run
    /// again. Each is applied once when added.
    /// </summary>
    public class CultureHelper : IDisposable
    {
        private readonly IMediator mediator;
        private readonly Dictionary<string, Action> actions = new Dictionary<string, Action>();

        public CultureHelper(IMediator mediator)
        {
            this.mediator = mediator;
            mediator.Subscribe<CultureChanged>(OnCultureChanged);
        }

        public void Add(string key, IView view)
        {
            Add(key, () => view.ChangeCulture(GlobalResources.Culture));
        }

        public void Add(string key, Action action)
        {
            // The same key replaces the earlier action, so adding a view again does not make it
            // run twice per culture change.
            actions[key] = action;
            action();
        }

        private void OnCultureChanged(CultureChanged message)
        {
            // Runs over a copy, so an action that calls Add during the change does not alter the
            // dictionary being enumerated.
            foreach (var action in new List<Action>(actions.Values))
                action();
        }

        public void Dispose()
        {
            mediator.Unsubscribe<CultureChanged>(OnCultureChanged);
            actions.Clear();
        }
    }
}
