/*
 * Collects registrations as one PluginFamily per requested type. For<T>() finds or creates the
 * family, and FamilyExpression adds Instance entries to it. InstanceExpression and CtorExpression
 * then set the name, lifecycle, creation actions and constructor arguments of the entry just
 * added. Include and Registry<T> fold another expression's families into this one, so registries
 * can be combined before the container reads Families. Instance holds the build step itself: it
 * calls either its factory or the container's constructor injection, then runs its creation
 * actions in order.
 */
using System;
using System.Collections.Generic;
using CalvaVo.FieldSoftware.Collections;

namespace CalvaVo.FieldSoftware.IocContainer
{
    /// <summary>
    /// The registrations of a program: subclasses call For&lt;T&gt;() in their constructor.
    /// </summary>
    public class ConfigurationExpression
    {
        /// <summary>
        /// Keyed by the exact requested type, so a registration for an interface is not found when
        /// its concrete class is asked for, or the other way round.
        /// </summary>
        internal readonly Dictionary<Type, PluginFamily> Families = new Dictionary<Type, PluginFamily>();

        public IFamilyExpression<T> For<T>()
        {
            // Each call wraps the same shared family, so calling For<IFoo>() twice adds to one
            // family rather than starting a new one.
            return new FamilyExpression<T>(Family(typeof(T)));
        }

        public void Registry<T>() where T : ConfigurationExpression, new()
        {
            // T's constructor registers into its own Families, which are merged into this one
            // here; the new T itself is not kept.
            Include(new T());
        }

        public void Include(ConfigurationExpression other)
        {
            // The merged families hold the very same Instance objects as other, not copies, so a
            // singleton built through either one shares a single SingletonValue.
            foreach (var family in other.Families.Values)
                Family(family.PluginType).MergeFrom(family);
        }

        internal PluginFamily Family(Type type)
        {
            PluginFamily family;
            // Get-or-create: the first request for a type adds an empty family, so For<T>()
            // without any Use or Add still leaves an entry in Families.
            if (!Families.TryGetValue(type, out family))
                Families[type] = family = new PluginFamily(type);
            return family;
        }
    }

    public interface IFamilyExpression<T>
    {
        /// <summary>
        /// The Use overloads make the entry the family's default, replacing any earlier default,
        /// and also append it to All; the Add overloads only append.
        /// </summary>
        IInstanceExpression<TConcrete> Use<TConcrete>() where TConcrete : T;
        IInstanceExpression<TConcrete> Use<TConcrete>(Func<IContext, TConcrete> factory) where TConcrete : T;
        IInstanceExpression<T> Use(Func<T> factory);
        IInstanceExpression<T> Use(Func<IContext, T> factory);
        IInstanceExpression<TConcrete> Add<TConcrete>() where TConcrete : T;
        IInstanceExpression<T> Add(Func<IContext, T> factory);
    }

    public interface IInstanceExpression<T>
    {
        IInstanceExpression<T> Named(string name);
        IInstanceExpression<T> Singleton();
        IInstanceExpression<T> OnCreation(Action<T> action);
        IInstanceExpression<T> OnCreation(Func<T, T> action);
        IInstanceExpression<T> OnCreation(Action<IContext, T> action);
        IInstanceExpression<T> OnCreation(Func<IContext, T, T> action);
        ICtorExpression<T, TArgument> Ctor<TArgument>(string name);
    }

    /// <summary>
    /// Sets one constructor argument: a string argument takes the text, any other argument the
    /// container's instance of that name.
    /// </summary>
    public interface ICtorExpression<T, TArgument>
    {
        IInstanceExpression<T> Use(string value);
    }

    internal class PluginFamily
    {
        public readonly Type PluginType;
        public Instance Default;
        /// <summary>
        /// A later registration under the same name replaces the earlier one; a named entry also
        /// keeps its place in All.
        /// </summary>
        public readonly LazyDictionary<string, IInstanceBuilder> Named = new LazyDictionary<string, IInstanceBuilder>();
        /// <summary>
        /// Every entry in registration order, defaults included; IEnumerable&lt;T&gt; resolution
        /// and Container.Dispose walk this list.
        /// </summary>
        public readonly List<Instance> All = new List<Instance>();

        public PluginFamily(Type pluginType)
        {
            PluginType = pluginType;
        }

        public void MergeFrom(PluginFamily other)
        {
            // A merged family overrides the default only when it brings one, and it replaces named
            // entries key by key. All is appended, so including the same registry twice lists its
            // entries twice.
            if (other.Default != null)
                Default = other.Default;
            foreach (var pair in other.Named)
                Named[pair.Key] = pair.Value;
            All.AddRange(other.All);
        }
    }

    /// <summary>
    /// One registered way to build a plugin type: a concrete type or a factory, its lifecycle,
    /// constructor arguments and creation actions.
    /// </summary>
    internal class Instance : IInstanceBuilder
    {
        public Type ConcreteType;
        public Func<IContext, object> Factory;
        public bool IsSingleton;
        /// <summary>
        /// Null means not built yet: Build fills it once, and Container.Dispose clears it again.
        /// </summary>
        public object SingletonValue;
        public readonly Dictionary<string, object> CtorArguments = new Dictionary<string, object>();
        public readonly List<Func<IContext, object, object>> CreationActions = new List<Func<IContext, object, object>>();

        public object Build(Container container)
        {
            if (IsSingleton)
            {
                // Locking on this entry makes concurrent first requests build just one value;
                // other entries use their own locks.
                lock (this)
                {
                    if (SingletonValue == null)
                        SingletonValue = Create(container);
                    return SingletonValue;
                }
            }
            return Create(container);
        }

        private object Create(Container container)
        {
            // A factory wins over ConcreteType when both are set; CtorArguments apply only on the
            // constructor path.
            var instance = Factory != null ? Factory(container) : container.Construct(ConcreteType, CtorArguments);
            foreach (var action in CreationActions)
                instance = action(container, instance) ?? instance;
            return instance;
        }
    }

    internal class FamilyExpression<T> : IFamilyExpression<T>
    {
        private readonly PluginFamily family;

        public FamilyExpression(PluginFamily family)
        {
            this.family = family;
        }

        public IInstanceExpression<TConcrete> Use<TConcrete>() where TConcrete : T
        {
            return Register<TConcrete>(new Instance { ConcreteType = typeof(TConcrete) }, true);
        }

        public IInstanceExpression<TConcrete> Use<TConcrete>(Func<IContext, TConcrete> factory) where TConcrete : T
        {
            // The typed factory is wrapped so that it fits Instance.Factory, which returns object.
            return Register<TConcrete>(new Instance { Factory = context => factory(context) }, true);
        }

        public IInstanceExpression<T> Use(Func<T> factory)
        {
            return Register<T>(new Instance { Factory = context => factory() }, true);
        }

        public IInstanceExpression<T> Use(Func<IContext, T> factory)
        {
            return Register<T>(new Instance { Factory = context => factory(context) }, true);
        }

        public IInstanceExpression<TConcrete> Add<TConcrete>() where TConcrete : T
        {
            return Register<TConcrete>(new Instance { ConcreteType = typeof(TConcrete) }, false);
        }

        public IInstanceExpression<T> Add(Func<IContext, T> factory)
        {
            return Register<T>(new Instance { Factory = context => factory(context) }, false);
        }

        /// <summary>
        /// TConcrete only types the returned expression, so OnCreation actions added after
        /// Use&lt;Foo&gt;() receive a Foo rather than a T.
        /// </summary>
        private IInstanceExpression<TConcrete> Register<TConcrete>(Instance instance, bool isDefault)
        {
            if (isDefault)
                family.Default = instance;
            family.All.Add(instance);
            return new InstanceExpression<TConcrete>(family, instance);
        }
    }

    internal class InstanceExpression<T> : IInstanceExpression<T>
    {
        private readonly PluginFamily family;
        private readonly Instance instance;

        public InstanceExpression(PluginFamily family, Instance instance)
        {
            this.family = family;
            this.instance = instance;
        }

        public IInstanceExpression<T> Named(string name)
        {
            // The entry is stored under the name in addition to its place in All and, when it came
            // from Use, its place as default.
            family.Named[name] = instance;
            return this;
        }

        public IInstanceExpression<T> Singleton()
        {
            instance.IsSingleton = true;
            return this;
        }

        public IInstanceExpression<T> OnCreation(Action<T> action)
        {
            // Action overloads are adapted to the Action<IContext, T> form, which passes the value
            // on unchanged.
            return OnCreation((context, value) => action(value));
        }

        public IInstanceExpression<T> OnCreation(Func<T, T> action)
        {
            return OnCreation((context, value) => action(value));
        }

        public IInstanceExpression<T> OnCreation(Action<IContext, T> action)
        {
            instance.CreationActions.Add((context, value) =>
            {
                action(context, (T)value);
                return value;
            });
            return this;
        }

        public IInstanceExpression<T> OnCreation(Func<IContext, T, T> action)
        {
            // If this action returns null, the object stays as it was, because Create falls back
            // with ??.
            instance.CreationActions.Add((context, value) => action(context, (T)value));
            return this;
        }

        public ICtorExpression<T, TArgument> Ctor<TArgument>(string name)
        {
            return new CtorExpression<T, TArgument>(this, instance, name);
        }
    }

    internal class CtorExpression<T, TArgument> : ICtorExpression<T, TArgument>
    {
        private readonly IInstanceExpression<T> parent;
        private readonly Instance instance;
        private readonly string name;

        public CtorExpression(IInstanceExpression<T> parent, Instance instance, string name)
        {
            this.parent = parent;
            this.instance = instance;
            this.name = name;
        }

        public IInstanceExpression<T> Use(string value)
        {
            // TArgument picks the kind of value. For example, Ctor<string>("path").Use("data.csv")
            // stores the text itself, while Ctor<IFoo>("foo").Use("main") stores a reference that
            // Container.Construct resolves as GetInstance(typeof(IFoo), "main").
            if (typeof(TArgument) == typeof(string))
                instance.CtorArguments[name] = value;
            else
                instance.CtorArguments[name] = new NamedReference(typeof(TArgument), value);
            // Returns the owning instance expression, so the fluent chain continues on the same
            // entry.
            return parent;
        }
    }

    internal class NamedReference
    {
        public readonly Type Type;
        public readonly string Name;

        public NamedReference(Type type, string name)
        {
            Type = type;
            Name = name;
        }
    }
}
