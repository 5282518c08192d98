/*
 * Routes messages by their static type: Subscribe adds a handler to the list for T, and Publish<T>
 * calls each handler on that list in subscription order. The handler table is shared and locked,
 * but handlers run outside the lock, on a copy of the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalvaVo.FieldSoftware
{
    /// <summary>
    /// Messages between the parts of a program: every subscriber of a message's type receives it.
    /// </summary>
    public interface IMediator
    {
        void Publish<T>(T message);
        void Subscribe<T>(Action<T> handler);
        void Unsubscribe<T>(Action<T> handler);
    }

    public class Mediator : IMediator
    {
        private readonly Dictionary<Type, List<Delegate>> handlers = new Dictionary<Type, List<Delegate>>();

        public void Publish<T>(T message)
        {
            Action<T>[] current;
            lock (handlers)
            {
                List<Delegate> list;
                // Keyed by typeof(T), so a message published as a derived type does not reach
                // handlers subscribed for its base type.
                if (!handlers.TryGetValue(typeof(T), out list))
                    return;
                // The copy is taken under the lock, so a handler that subscribes or unsubscribes
                // affects only later publishes.
                current = list.Cast<Action<T>>().ToArray();
            }
            foreach (var handler in current)
                handler(message);
        }

        public void Subscribe<T>(Action<T> handler)
        {
            lock (handlers)
            {
                List<Delegate> list;
                if (!handlers.TryGetValue(typeof(T), out list))
                    handlers[typeof(T)] = list = new List<Delegate>();
                // Subscribing the same handler twice makes it run twice for each message.
                list.Add(handler);
            }
        }

        public void Unsubscribe<T>(Action<T> handler)
        {
            lock (handlers)
            {
                List<Delegate> list;
                if (handlers.TryGetValue(typeof(T), out list))
                    list.Remove(handler);
            }
        }
    }
}
