using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.View
{
    /// <summary>
    /// Key handlers of a view: an action per key character, or per function key.
    /// </summary>
    internal class KeyHandlers
    {
        private readonly List<KeyValuePair<char[], Action>> handlers = new List<KeyValuePair<char[], Action>>();

        public void Add(Action action, char[] keys)
        {
            handlers.Add(new KeyValuePair<char[], Action>(keys, action));
        }

        public bool Handle(char key)
        {
            var handler = handlers.FirstOrDefault(item => item.Key.Contains(char.ToLowerInvariant(key)) || item.Key.Contains(char.ToUpperInvariant(key)));
            if (handler.Value == null)
                return false;
            handler.Value();
            return true;
        }
    }

    /// <summary>
    /// The base of every page: a UserControl that the shell places in its content area.
    /// </summary>
    public class BaseUserControl : UserControl, IChildView
    {
        private readonly KeyHandlers keyHandlers = new KeyHandlers();

        public BaseUserControl()
        {
            Dock = DockStyle.Fill;
        }

        public bool ActionsEnabled
        {
            get { return Enabled; }
            set { InvokeIfRequired(() => Enabled = value); }
        }

        /// <summary>
        /// Called by the shell with its content controls: the page puts itself there.
        /// </summary>
        public virtual void Add(IList controls)
        {
            controls.Add(this);
        }

        public void Remove()
        {
            InvokeIfRequired(() =>
            {
                if (Parent != null)
                    Parent.Controls.Remove(this);
            });
        }

        public void ChangeCulture(CultureInfo culture)
        {
            InvokeIfRequired(() => ChangeComponentsCulture(new ComponentResourceManager(GetType()), culture));
        }

        protected virtual void ChangeComponentsCulture(ComponentResourceManager resources, CultureInfo culture)
        {
        }

        public void AddKeyHandler(KeyHandlerType type, Action action, params char[] keys)
        {
            keyHandlers.Add(action, keys);
        }

        public void AddKeyHandler(KeyHandlerType type, Action action, int tapCount, params char[] keys)
        {
            keyHandlers.Add(action, keys);
        }

        protected override bool ProcessDialogChar(char charCode)
        {
            return keyHandlers.Handle(charCode) || base.ProcessDialogChar(charCode);
        }

        public void Invoke(Action action)
        {
            InvokeIfRequired(action);
        }

        public void InvokeIfRequired(Action action)
        {
            if (InvokeRequired && IsHandleCreated)
                base.Invoke(action);
            else
                action();
        }
    }

    /// <summary>
    /// The base of the programs' dialogs.
    /// </summary>
    public class BaseForm : Form, IView
    {
        private readonly KeyHandlers keyHandlers = new KeyHandlers();

        public BaseForm()
        {
            KeyPreview = true;
        }

        public void Remove()
        {
            InvokeIfRequired(Close);
        }

        public void ChangeCulture(CultureInfo culture)
        {
            InvokeIfRequired(() => ChangeComponentsCulture(new ComponentResourceManager(GetType()), culture));
        }

        protected virtual void ChangeComponentsCulture(ComponentResourceManager resources, CultureInfo culture)
        {
        }

        public void AddKeyHandler(KeyHandlerType type, Action action, params char[] keys)
        {
            keyHandlers.Add(action, keys);
        }

        public void AddKeyHandler(KeyHandlerType type, Action action, int tapCount, params char[] keys)
        {
            keyHandlers.Add(action, keys);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            e.Handled = keyHandlers.Handle(e.KeyChar);
            base.OnKeyPress(e);
        }

        public void Invoke(Action action)
        {
            InvokeIfRequired(action);
        }

        public void InvokeIfRequired(Action action)
        {
            if (InvokeRequired && IsHandleCreated)
                base.Invoke(action);
            else
                action();
        }
    }
}
