using System;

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
    public class SynchronizedBaseEntity : BaseEntity
    {
        private ISynchronizer synchronizer = NullSynchronizer.Instance;

        public ISynchronizer Synchronizer
        {
            get { return synchronizer; }
            set { synchronizer = value ?? NullSynchronizer.Instance; }
        }

        protected override void Announce(Action announce)
        {
            synchronizer.Invoke(announce);
        }
    }
}
