using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CalvaVo.FieldSoftware
{
    /// <summary>
    /// Runs actions on the thread that owns a view.
    /// </summary>
    public interface ISynchronizer
    {
        void Invoke(Action action);
    }

    /// <summary>
    /// Runs actions straight away on the calling thread.
    /// </summary>
    public class NullSynchronizer : ISynchronizer
    {
        public static readonly NullSynchronizer Instance = new NullSynchronizer();

        public void Invoke(Action action)
        {
            action();
        }
    }

    /// <summary>
    /// A model whose property changes are announced through its Synchronizer (the view's thread).
    /// </summary>
    public class SynchronizedBaseEntity : INotifyPropertyChanged
    {
        private ISynchronizer synchronizer = NullSynchronizer.Instance;

        public event PropertyChangedEventHandler PropertyChanged;

        public ISynchronizer Synchronizer
        {
            get { return synchronizer; }
            set { synchronizer = value ?? NullSynchronizer.Instance; }
        }

        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                synchronizer.Invoke(() => handler(this, new PropertyChangedEventArgs(propertyName)));
        }
    }
}
