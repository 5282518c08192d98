using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace CalvaVo.FieldSoftware.View
{
    /// <summary>
    /// Key handlers of a view: an action per key character, or per function key.
    /// </summary>
    internal class KeyHandlers
    {
        private readonly List<KeyValuePair<char[], Func<bool>>> keyDownHandlers = new List<KeyValuePair<char[], Func<bool>>>();

        /// <summary>
        /// A handler of pressed keys, given by key code ((char)Keys.Up); it returns whether it used the key.
        /// </summary>
        public void Add(Func<bool> handler, char[] keys)
        {
            keyDownHandlers.Add(new KeyValuePair<char[], Func<bool>>(keys, handler));
        }

        public bool HandleKeyDown(Keys key)
        {
            return keyDownHandlers.Where(item => item.Key.Contains((char)key)).ToArray().Any(item => item.Value());
        }

        /// <summary>
        /// A handler of typed characters: Control ones with the Ctrl key held, the others without;
        /// it runs at the tapCount-th press of the same key in a row, each within a second. Digit
        /// handlers are given by key code, as the pressed-key handlers are.
        /// </summary>
        public void Add(KeyHandlerType type, Action action, int tapCount, char[] keys)
        {
            if (type == KeyHandlerType.Digit)
                Add(() => { action(); return true; }, keys);
            else
                handlers.Add(new KeyHandler { Type = type, Action = action, TapCount = Math.Max(1, tapCount), Keys = keys });
        }

        private class KeyHandler
        {
            public KeyHandlerType Type;
            public Action Action;
            public int TapCount;
            public char[] Keys;
        }

        private readonly List<KeyHandler> handlers = new List<KeyHandler>();
        private char lastKey;
        private int taps;
        private DateTime lastTap;

        /// <summary>
        /// Whether a handler takes the key (its press is then not typed), running the one whose
        /// tap count the presses reach.
        /// </summary>
        public bool Handle(char key, bool control)
        {
            // Ctrl+letter comes as the control character 1-26.
            if (control && key >= 1 && key <= 26)
                key = (char)('a' + key - 1);
            var matching = handlers.Where(item => (item.Type == KeyHandlerType.Control) == control && (item.Keys.Contains(char.ToLowerInvariant(key)) || item.Keys.Contains(char.ToUpperInvariant(key)))).ToList();
            if (matching.Count == 0)
                return false;
            var now = DateTime.UtcNow;
            taps = char.ToLowerInvariant(key) == lastKey && now - lastTap < TimeSpan.FromSeconds(1) ? taps + 1 : 1;
            lastKey = char.ToLowerInvariant(key);
            lastTap = now;
            var handler = matching.FirstOrDefault(item => item.TapCount == taps);
            if (taps >= matching.Max(item => item.TapCount))
                taps = 0;
            if (handler != null)
                handler.Action();
            return true;
        }
    }

    /// <summary>
    /// The thread a view was made on: actions from other threads are sent to it, and dropped
    /// once the view is disposed.
    /// </summary>
    internal class UiThread
    {
        [ThreadStatic]
        private static SynchronizationContext threadContext;
        private readonly Thread thread = Thread.CurrentThread;
        private readonly SynchronizationContext context = threadContext ?? (threadContext = new WindowsFormsSynchronizationContext());

        public void Run(Action action, Func<bool> disposed)
        {
            if (Thread.CurrentThread == thread)
                action();
            else if (!disposed())
                context.Send(state =>
                {
                    if (!disposed())
                        action();
                }, null);
        }
    }

    /// <summary>
    /// The base of every page: a UserControl that the shell places in its content area.
    /// </summary>
    public partial class BaseUserControl : UserControl, IChildView
    {
        private readonly KeyHandlers keyHandlers = new KeyHandlers();
        private readonly UiThread uiThread;
        private readonly List<Action> bindingFollowers = new List<Action>();
        private readonly List<Func<Action>> memberFollowers = new List<Func<Action>>();

        public BaseUserControl()
        {
            uiThread = new UiThread();
            // Pages are built on the UI thread; with a handle from the start, their Invoke knows
            // that thread even before the page is placed.
            CreateHandle();
        }

        /// <summary>
        /// Mono's simple bindings do not follow INotifyPropertyChanged: while the page is placed,
        /// each BindingSource field hands a changed property on to the bindings that show it.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            foreach (var unfollow in bindingFollowers)
                unfollow();
            bindingFollowers.Clear();
            if (Parent == null)
                return;
            bindingFollowers.AddRange(memberFollowers.Select(follow => follow()));
            bindingFollowers.AddRange(BindingFollower.Follow(this, typeof(BaseUserControl), InvokeIfRequired));
        }

        /// <summary>
        /// While the page is placed, source shows the object that parent's model holds under
        /// member, as a BindingSource with that DataMember would: Mono's drops a DataMember that
        /// names one object (not a list).
        /// </summary>
        protected void FollowMember(BindingSource source, BindingSource parent, string member)
        {
            memberFollowers.Add(() => BindingFollower.FollowMember(source, parent, member, InvokeIfRequired));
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
            keyHandlers.Add(type, action, 1, keys);
        }

        public void AddKeyHandler(KeyHandlerType type, Action action, int tapCount, params char[] keys)
        {
            keyHandlers.Add(type, action, tapCount, keys);
        }

        public void AddKeyHandler(KeyHandlerType type, Func<bool> handler, params char[] keys)
        {
            keyHandlers.Add(handler, keys);
        }

        /// <summary>
        /// Typed characters reach the page's key handlers before the focused box takes them.
        /// </summary>
        protected override bool ProcessKeyPreview(ref Message m)
        {
            if (m.Msg == 0x102 && keyHandlers.Handle((char)m.WParam.ToInt32(), (ModifierKeys & Keys.Control) == Keys.Control))
                return true;
            return base.ProcessKeyPreview(ref m);
        }

        protected override bool ProcessDialogChar(char charCode)
        {
            return keyHandlers.Handle(charCode, (ModifierKeys & Keys.Control) == Keys.Control) || base.ProcessDialogChar(charCode);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return keyHandlers.HandleKeyDown(keyData & Keys.KeyCode) || base.ProcessCmdKey(ref msg, keyData);
        }

        public void Invoke(Action action)
        {
            InvokeIfRequired(action);
        }

        public void InvokeIfRequired(Action action)
        {
            uiThread.Run(action, () => IsDisposed);
        }
    }

    /// <summary>
    /// Mono's simple bindings do not follow INotifyPropertyChanged: each BindingSource field of a
    /// view hands a changed property on to the bindings that show it.
    /// </summary>
    internal static class BindingFollower
    {
        /// <summary>
        /// Follows the BindingSource fields the view's own classes (below baseType) declare; each
        /// action returned stops one.
        /// </summary>
        public static IEnumerable<Action> Follow(Control view, Type baseType, Action<Action> invoke)
        {
            var followers = new List<Action>();
            for (var type = view.GetType(); type != baseType; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var source = field.GetValue(view) as BindingSource;
                    if (source != null)
                        followers.Add(Follow(view, source, invoke));
                }
            }
            return followers;
        }

        private static Action Follow(Control view, BindingSource source, Action<Action> invoke)
        {
            INotifyPropertyChanged current = null;
            PropertyChangedEventHandler changed = (sender, e) => invoke(() => ReadValues(view, source, e.PropertyName));
            EventHandler attach = (sender, e) =>
            {
                if (current != null)
                    current.PropertyChanged -= changed;
                current = source.DataSource as INotifyPropertyChanged;
                if (current != null)
                    current.PropertyChanged += changed;
            };
            source.DataSourceChanged += attach;
            attach(source, EventArgs.Empty);
            ReadValues(view, source, null);
            return () =>
            {
                source.DataSourceChanged -= attach;
                if (current != null)
                    current.PropertyChanged -= changed;
            };
        }

        /// <summary>
        /// The source is given the object that the parent's model holds under member, again
        /// whenever the model changes it; the action returned stops it.
        /// </summary>
        public static Action FollowMember(BindingSource source, BindingSource parent, string member, Action<Action> invoke)
        {
            INotifyPropertyChanged current = null;
            Action take = () =>
            {
                var property = parent.DataSource == null ? null : TypeDescriptor.GetProperties(parent.DataSource)[member];
                var value = property == null ? null : property.GetValue(parent.DataSource);
                if (value != null && value != source.DataSource)
                    source.DataSource = value;
            };
            PropertyChangedEventHandler changed = (sender, e) =>
            {
                if (e.PropertyName == member)
                    invoke(take);
            };
            EventHandler attach = (sender, e) =>
            {
                if (current != null)
                    current.PropertyChanged -= changed;
                current = parent.DataSource as INotifyPropertyChanged;
                if (current != null)
                    current.PropertyChanged += changed;
                take();
            };
            parent.DataSourceChanged += attach;
            attach(parent, EventArgs.Empty);
            return () =>
            {
                parent.DataSourceChanged -= attach;
                if (current != null)
                    current.PropertyChanged -= changed;
            };
        }

        private static void ReadValues(Control control, BindingSource source, string propertyName)
        {
            foreach (Binding binding in control.DataBindings)
            {
                // A modal dialog disables the window, and with it what every control reports as
                // Enabled: that is not the model's to keep, so an Enabled binding is only read.
                if (binding.PropertyName == "Enabled")
                    binding.DataSourceUpdateMode = DataSourceUpdateMode.Never;
                // Mono's binding ignores the formattingEnabled the views give: with it, a value the
                // model cannot take is left out (not thrown), and an emptied control hands a
                // nullable property null, not DBNull.
                binding.FormattingEnabled = true;
                binding.DataSourceNullValue = null;
                // A value the control already gives is not read back into it: a box typed into
                // keeps what was typed when its model takes it.
                if (binding.DataSource == source && (string.IsNullOrEmpty(propertyName) || binding.BindingMemberInfo.BindingField == propertyName) && !Gives(binding))
                    binding.ReadValue();
            }
            foreach (Control child in control.Controls)
                ReadValues(child, source, propertyName);
        }

        /// <summary>
        /// Whether the control's value, taken as the model's type, is the model's value.
        /// </summary>
        private static bool Gives(Binding binding)
        {
            try
            {
                var model = binding.BindingManagerBase == null ? null : binding.BindingManagerBase.Current;
                var member = model == null ? null : TypeDescriptor.GetProperties(model)[binding.BindingMemberInfo.BindingField];
                var shown = TypeDescriptor.GetProperties(binding.Control)[binding.PropertyName].GetValue(binding.Control);
                return member != null && (Equals(member.GetValue(model), shown) || shown is string && Equals(member.GetValue(model), member.Converter.ConvertFrom(shown)));
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The base of the programs' dialogs.
    /// </summary>
    public partial class BaseForm : Form, IView
    {
        private readonly KeyHandlers keyHandlers = new KeyHandlers();
        private readonly UiThread uiThread;
        private readonly List<Action> bindingFollowers = new List<Action>();

        public BaseForm()
        {
            KeyPreview = true;
            uiThread = new UiThread();
        }

        /// <summary>
        /// While the dialog shows, its bindings follow their view models (see BindingFollower).
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            bindingFollowers.AddRange(BindingFollower.Follow(this, typeof(BaseForm), InvokeIfRequired));
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            foreach (var unfollow in bindingFollowers)
                unfollow();
            bindingFollowers.Clear();
            base.OnFormClosed(e);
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
            keyHandlers.Add(type, action, 1, keys);
        }

        public void AddKeyHandler(KeyHandlerType type, Action action, int tapCount, params char[] keys)
        {
            keyHandlers.Add(type, action, tapCount, keys);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            e.Handled = keyHandlers.Handle(e.KeyChar, (ModifierKeys & Keys.Control) == Keys.Control);
            base.OnKeyPress(e);
        }

        public void Invoke(Action action)
        {
            InvokeIfRequired(action);
        }

        public void InvokeIfRequired(Action action)
        {
            uiThread.Run(action, () => IsDisposed);
        }
    }
}
