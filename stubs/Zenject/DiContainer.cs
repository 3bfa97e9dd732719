// Stand-in for Zenject's DiContainer: bindings, resolving, instantiating and member injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Lookups fall back to the parent. An unbound type is an error, except DiContainer, which every
    /// container binds to itself.
    /// </summary>
    public class DiContainer
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Components already injected by a scene or InjectGameObject, so none is injected twice.
        static readonly ConditionalWeakTable<object, object> injected = new ConditionalWeakTable<object, object>();

        readonly DiContainer parent;
        readonly List<Binding> bindings = new List<Binding>();

        public DiContainer(DiContainer parent = null)
        {
            this.parent = parent;
            Bind<DiContainer>().FromInstance(this);
        }

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
        {
            return new ConcreteIdBinderGeneric<TContract>(add(typeof(TContract)));
        }

        /// <summary>One binding for T and all its interfaces, so they share one single instance.</summary>
        public ConcreteIdBinderNonGeneric BindAllInterfacesAndSelf<T>()
        {
            return new ConcreteIdBinderNonGeneric(add(typeof(T).GetInterfaces().Append(typeof(T)).ToArray()));
        }

        Binding add(params Type[] contracts)
        {
            var b = new Binding { Owner = this, Contracts = contracts, Concrete = contracts[contracts.Length - 1] };
            bindings.Add(b);
            return b;
        }

        public T Resolve<T>()
        {
            return (T)resolve(typeof(T), null, null);
        }

        Binding find(Type type, object id)
        {
            return bindings.FirstOrDefault(b => Equals(b.Id, id) && b.Contracts.Contains(type)) ?? parent?.find(type, id);
        }

        object resolve(Type type, object id, object target)
        {
            var b = find(type, id);
            if (b == null)
            {
                throw new ZenjectException("Unable to resolve " + type + (id == null ? "" : " with id '" + id + "'")
                    + (target == null ? "" : " while injecting " + target));
            }
            return b.Get();
        }

        public T Instantiate<T>(params object[] extraArgs)
        {
            return (T)Instantiate(typeof(T), extraArgs, null);
        }

        /// <summary>
        /// Uses the public constructor with the most parameters; a single is stored before its members
        /// are injected, so singles may inject each other.
        /// </summary>
        internal object Instantiate(Type type, object[] extraArgs, Binding single)
        {
            var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null)
            {
                throw new ZenjectException("No public constructor on " + type);
            }
            var obj = ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, arguments(ctor, extraArgs, type), null);
            if (single != null && single.Single)
            {
                single.Instance = obj;
                single.Made = true;
            }
            inject(obj, extraArgs);
            return obj;
        }

        object[] arguments(MethodBase method, object[] extraArgs, object target)
        {
            var unused = extraArgs.ToList();
            return method.GetParameters().Select(p =>
            {
                var arg = unused.FirstOrDefault(a => p.ParameterType.IsInstanceOfType(a));
                if (arg != null)
                {
                    unused.Remove(arg);
                    return arg;
                }
                return resolve(p.ParameterType, null, target);
            }).ToArray();
        }

        public void Inject(object injectable)
        {
            inject(injectable, new object[0]);
        }

        /// <summary>
        /// Fills [Inject] fields and properties (extra args matched by type first, then the container),
        /// then calls [Inject]/[PostInject] methods, base class first.
        /// </summary>
        void inject(object obj, object[] extraArgs)
        {
            var types = new List<Type>();
            for (var t = obj.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                types.Insert(0, t);
            }
            object value(Type type, InjectAttribute a)
            {
                return (a.Id == null ? extraArgs.FirstOrDefault(type.IsInstanceOfType) : null) ?? resolve(type, a.Id, obj);
            }
            foreach (var t in types)
            {
                foreach (var f in t.GetFields(Members))
                {
                    var a = f.GetCustomAttribute<InjectAttribute>();
                    if (a != null)
                    {
                        f.SetValue(obj, value(f.FieldType, a));
                    }
                }
                foreach (var p in t.GetProperties(Members))
                {
                    var a = p.GetCustomAttribute<InjectAttribute>();
                    if (a != null)
                    {
                        p.SetValue(obj, value(p.PropertyType, a));
                    }
                }
            }
            var called = new HashSet<MethodInfo>();
            foreach (var m in types.SelectMany(t => t.GetMethods(Members)))
            {
                if ((m.IsDefined(typeof(InjectAttribute)) || m.IsDefined(typeof(PostInjectAttribute))) && called.Add(m.GetBaseDefinition()))
                {
                    m.Invoke(obj, BindingFlags.DoNotWrapExceptions, null, arguments(m, extraArgs, obj), null);
                }
            }
        }

        /// <summary>
        /// Injects go's hierarchy (inactive parts too) and, for each GameObject in it carrying a
        /// MonoInstaller, a child container of its own; then their NonLazy singles and IInitializables.
        /// </summary>
        public void InjectGameObject(GameObject gameObject)
        {
            var opened = new List<DiContainer>();
            injectTree(gameObject, opened);
            opened.ForEach(c => c.resolveRoots());
        }

        internal void injectTree(GameObject go, List<DiContainer> opened)
        {
            var container = this;
            var installers = go.GetComponents<MonoInstaller>().Where(i => !injected.TryGetValue(i, out _)).ToArray();
            if (installers.Length > 0)
            {
                container = new DiContainer(this);
                container.install(installers, this);
                opened.Add(container);
            }
            foreach (var behaviour in go.GetComponents<MonoBehaviour>())
            {
                container.injectOnce(behaviour);
            }
            foreach (Transform child in go.transform)
            {
                container.injectTree(child.gameObject, opened);
            }
        }

        /// <summary>The installers are injected from <paramref name="from"/> and bind into this container.</summary>
        internal void install(IEnumerable<MonoInstaller> installers, DiContainer from)
        {
            foreach (var installer in installers)
            {
                installer.Container = this;
                from.injectOnce(installer);
            }
            foreach (var installer in installers)
            {
                installer.InstallBindings();
            }
        }

        void injectOnce(object obj)
        {
            if (!injected.TryGetValue(obj, out _))
            {
                injected.Add(obj, null);
                Inject(obj);
            }
        }

        /// <summary>Makes the NonLazy singles, then initialises every single whose type is IInitializable.</summary>
        internal void resolveRoots()
        {
            bindings.Where(b => b.NonLazy).ToList().ForEach(b => b.Get());
            foreach (var b in bindings.Where(b => b.Single && typeof(IInitializable).IsAssignableFrom(b.Concrete)).ToList())
            {
                ((IInitializable)b.Get()).Initialize();
            }
        }
    }
}
