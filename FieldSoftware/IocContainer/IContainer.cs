using System;
using CalvaVo.FieldSoftware.Collections;

namespace CalvaVo.FieldSoftware.IocContainer
{
    /// <summary>
    /// What a factory or an OnCreation action sees of the container while it builds.
    /// </summary>
    public interface IContext
    {
        T GetInstance<T>();
        T GetInstance<T>(string name);
    }

    /// <summary>
    /// Builds one registered instance.
    /// </summary>
    public interface IInstanceBuilder
    {
        object Build(Container container);
    }

    /// <summary>
    /// What the container knows of its registrations.
    /// </summary>
    public interface IContainerModel
    {
        bool ContainsEntry(Type type);

        /// <summary>
        /// The named instances of the type, a LazyDictionary&lt;string, IInstanceBuilder&gt;.
        /// </summary>
        LazyDictionary<string, IInstanceBuilder> Get(Type type);
    }

    public interface IContainer : IContext, IDisposable
    {
        object GetInstance(Type type);
        object GetInstance(Type type, string name);
        void Inject<T>(T instance);
        IContainerModel Model { get; }
    }
}
