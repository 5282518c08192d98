/*
 * Resolves objects from the families collected in a ConfigurationExpression. A request looks up
 * the family for the exact type and builds its default or its only entry. Failing that, it falls
 * back to Func and list wrappers, or builds a concrete class by reflection. Construct feeds each
 * constructor parameter back through GetInstance, so resolution recurses down the dependency
 * graph. Reads of the family table go through FindFamily under one lock, which Inject and Dispose
 * take as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CalvaVo.FieldSoftware.Collections;

namespace CalvaVo.FieldSoftware.IocContainer
{
    /// <summary>
    /// Builds the registered instances: the default instance of a type, or a named one, by
    /// constructor injection (greediest public constructor), with Func&lt;T&gt; and
    /// Func&lt;string, T&gt; factories and IEnumerable&lt;T&gt; of every registered instance.
    /// Unregistered concrete classes are built as they are asked for.
    /// </summary>
    public class Container : IContainer, IContainerModel
    {
        public static IContainer Instance { get; set; }

        private readonly ConfigurationExpression configuration = new ConfigurationExpression();
        private readonly object locker = new object();

        public Container(Action<ConfigurationExpression> configure)
        {
            // Registering itself before configure runs lets classes take IContainer as a
            // constructor argument. The value is preset, so Build returns this container without
            // creating anything.
            configuration.Family(typeof(IContainer)).Default = new Instance { IsSingleton = true, SingletonValue = this };
            configure(configuration);
        }

        public IContainerModel Model
        {
            get { return this; }
        }

        public T GetInstance<T>()
        {
            return (T)GetInstance(typeof(T));
        }

        public T GetInstance<T>(string name)
        {
            return (T)GetInstance(typeof(T), name);
        }

        public object GetInstance(Type type)
        {
            var family = FindFamily(type);
            if (family != null)
            {
                // With no default, a family that holds exactly one entry still resolves. With two
                // Add entries and no Use, this gives null, and the request falls through to the
                // rules below.
                var instance = family.Default ?? (family.All.Count == 1 ? family.All[0] : null);
                if (instance != null)
                    return instance.Build(this);
            }

            // These wrappers apply only when the generic type itself has no usable registration,
            // because the family lookup above runs first.
            if (type.IsGenericType)
            {
                var definition = type.GetGenericTypeDefinition();
                var arguments = type.GetGenericArguments();
                if (definition == typeof(Func<>))
                    return MakeFactory(arguments[0], false);
                if (definition == typeof(Func<,>) && arguments[0] == typeof(string))
                    return MakeFactory(arguments[1], true);
                if (definition == typeof(IEnumerable<>) || definition == typeof(IList<>))
                    return GetAllInstances(arguments[0]);
            }

            // Only a concrete class can be built without a registration; these types have nothing
            // to construct.
            if (type.IsInterface || type.IsAbstract || type.IsPrimitive || type == typeof(string))
                throw new InvalidOperationException("No default instance is registered for " + type.FullName);

            return Construct(type, null);
        }

        public object GetInstance(Type type, string name)
        {
            var family = FindFamily(type);
            IInstanceBuilder builder;
            if (family == null || !family.Named.TryGetValue(name, out builder))
                throw new InvalidOperationException("No instance named '" + name + "' is registered for " + type.FullName);
            return builder.Build(this);
        }

        public void Inject<T>(T instance)
        {
            lock (locker)
            {
                var family = configuration.Family(typeof(T));
                // Replaces the default with a prebuilt singleton. It is not added to All, so
                // IEnumerable<T> resolution and Dispose do not see it.
                family.Default = new Instance { IsSingleton = true, SingletonValue = instance };
            }
        }

        public bool ContainsEntry(Type type)
        {
            var family = FindFamily(type);
            return family != null && (family.Default != null || family.All.Count > 0);
        }

        public LazyDictionary<string, IInstanceBuilder> Get(Type type)
        {
            var family = FindFamily(type);
            // Returns the family's own Named dictionary, not a copy; an unknown type gets a fresh,
            // empty one.
            return family != null ? family.Named : new LazyDictionary<string, IInstanceBuilder>();
        }

        public void Dispose()
        {
            lock (locker)
            {
                // Only singletons listed in All are released. Each value is cleared first, so a
                // later request builds a new one.
                foreach (var instance in configuration.Families.Values.SelectMany(family => family.All).Where(item => item.IsSingleton))
                {
                    var value = instance.SingletonValue;
                    instance.SingletonValue = null;
                    // Skips an entry whose value is this container, so Dispose does not dispose
                    // its owner.
                    if (!ReferenceEquals(value, this))
                        value.SafeDispose();
                }
            }
        }

        private PluginFamily FindFamily(Type type)
        {
            lock (locker)
            {
                PluginFamily family;
                configuration.Families.TryGetValue(type, out family);
                return family;
            }
        }

        private object GetAllInstances(Type type)
        {
            var family = FindFamily(type);
            // A real List<T> is built by reflection so that the result can be cast to
            // IEnumerable<T> or IList<T>; with no family, it stays empty.
            var list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
            if (family != null)
                foreach (var instance in family.All.ToArray())
                    list.Add(instance.Build(this));
            return list;
        }

        private object MakeFactory(Type type, bool named)
        {
            // The helpers are found by their names as strings, so renaming MakeNamedFactory or
            // MakeDefaultFactory breaks Func resolution at run time.
            var method = typeof(Container).GetMethod(named ? "MakeNamedFactory" : "MakeDefaultFactory", BindingFlags.NonPublic | BindingFlags.Instance);
            return method.MakeGenericMethod(type).Invoke(this, null);
        }

        private Func<T> MakeDefaultFactory<T>()
        {
            return () => GetInstance<T>();
        }

        private Func<string, T> MakeNamedFactory<T>()
        {
            return name => GetInstance<T>(name);
        }

        internal object Construct(Type type, IDictionary<string, object> arguments)
        {
            // The public constructor with the most parameters wins; among equal counts, the one
            // GetConstructors lists first is used.
            var constructor = type.GetConstructors()
                .OrderByDescending(item => item.GetParameters().Length)
                .FirstOrDefault();
            if (constructor == null)
                throw new InvalidOperationException(type.FullName + " has no public constructor");

            var values = constructor.GetParameters().Select(parameter =>
            {
                object argument;
                // Registered arguments are matched by parameter name. If a constructor parameter
                // is renamed, its registered value is not used, and the parameter is resolved by
                // type instead.
                if (arguments != null && arguments.TryGetValue(parameter.Name, out argument))
                {
                    var reference = argument as NamedReference;
                    return reference != null ? GetInstance(reference.Type, reference.Name) : argument;
                }
                return GetInstance(parameter.ParameterType);
            }).ToArray();

            try
            {
                return constructor.Invoke(values);
            }
            catch (TargetInvocationException ex)
            {
                // Callers see the constructor's own exception instead of the reflection wrapper.
                throw ex.InnerException;
            }
        }
    }
}
