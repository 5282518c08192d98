using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CalvaVo.FieldSoftware
{
    /// <summary>
    /// A model that announces its property changes on the thread that changes them.
    /// </summary>
    public class BaseEntity : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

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
                Announce(() => handler(this, new PropertyChangedEventArgs(propertyName)));
        }

        /// <summary>
        /// Runs the announcement of a change: here at once, on the calling thread.
        /// </summary>
        protected virtual void Announce(Action announce)
        {
            announce();
        }
    }

    /// <summary>
    /// Actions by type: Apply runs, on an object, each action added for a type that the object is
    /// (its own type, a base type or an interface), in the order they were added.
    /// </summary>
    public class ActionTypeWalker
    {
        private readonly List<KeyValuePair<Type, Action<object>>> actions = new List<KeyValuePair<Type, Action<object>>>();

        public void Add<T>(Action<T> action)
        {
            actions.Add(new KeyValuePair<Type, Action<object>>(typeof(T), value => action((T)value)));
        }

        public void Apply(object value)
        {
            if (value == null)
                return;
            foreach (var pair in actions)
            {
                if (pair.Key.IsInstanceOfType(value))
                    pair.Value(value);
            }
        }
    }
}
