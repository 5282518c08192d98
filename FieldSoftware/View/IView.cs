using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;

namespace CalvaVo.FieldSoftware.View
{
    public enum KeyHandlerType
    {
        Alpha,
        Character,
        Digit,
        Control,
        Down,
        KeyDown,
        Up,
        OnKeyUp,
        KeyUpOnly,
        Enter,
        Clear,
        FunctionKey,
        NumericKeyPad,
        Navigation,
        SilentBackspace,
        Deleting
    }

    /// <summary>
    /// A view: it runs actions on its own thread, takes key handlers and a new culture, and can be
    /// taken off the screen.
    /// </summary>
    public interface IView : ISynchronizer
    {
        void AddKeyHandler(KeyHandlerType type, Action action, params char[] keys);
        void AddKeyHandler(KeyHandlerType type, Action action, int tapCount, params char[] keys);
        void ChangeCulture(CultureInfo culture);
        void Remove();
    }

    /// <summary>
    /// A page's view, shown inside the shell.
    /// </summary>
    public interface IChildView : IView, IDisposable
    {
    }

    public static class EventHandlerListExtensions
    {
        public static void CallEvent<T>(this EventHandlerList events, object key, object sender, T e) where T : EventArgs
        {
            var handler = events[key];
            if (handler != null)
                handler.DynamicInvoke(sender, e);
        }

        /// <summary>
        /// Raises the event on a pool thread, so its handlers may take their time.
        /// </summary>
        public static void CallThreadedEvent<T>(this EventHandlerList events, object key, object sender, T e) where T : EventArgs
        {
            var handler = events[key];
            if (handler != null)
                ThreadPool.QueueUserWorkItem(state => handler.DynamicInvoke(sender, e));
        }
    }
}

namespace CalvaVo.FieldSoftware
{
    public enum ProgressStyle
    {
        Marquee,
        Indeterminate = Marquee,
        MarqueeWithPercentage,
        MarqueeWithProgress = MarqueeWithPercentage,
        Continuous,
        Block = Continuous,
        Progress = Continuous,
        Normal = Continuous,
        Default = Continuous
    }

    /// <summary>
    /// Where a long job reports its progress; Canceled is set when the user stops it.
    /// </summary>
    public interface IProgressReporter
    {
        string ProgressText { get; set; }
        ProgressStyle Style { get; set; }
        int MaxProgress { get; set; }
        int Progress { get; set; }
        bool Canceled { get; set; }
    }
}
