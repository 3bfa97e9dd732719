// Stand-in for Zenject's fluent binding chain (Bind/WithId/To/FromInstance/FromFactory/AsSingle/NonLazy).
using System;

namespace Zenject
{
    internal class Binding
    {
        public DiContainer Owner;
        public Type[] Contracts;
        public object Id;
        public Type Concrete;
        public Func<object> Make;
        public bool Single;
        public bool NonLazy;
        public object Instance;
        public bool Made;

        public object Get()
        {
            if (Made)
            {
                return Instance;
            }
            if (Make != null)
            {
                var made = Make();
                if (Single)
                {
                    Instance = made;
                    Made = true;
                }
                return made;
            }
            return Owner.Instantiate(Concrete, new object[0], this);
        }
    }

    public class NonLazyBinder
    {
        internal readonly Binding binding;

        internal NonLazyBinder(Binding binding)
        {
            this.binding = binding;
        }

        public void NonLazy()
        {
            binding.NonLazy = true;
        }
    }

    public class ScopeBinder : NonLazyBinder
    {
        internal ScopeBinder(Binding binding) : base(binding)
        {
        }

        public NonLazyBinder AsSingle()
        {
            binding.Single = true;
            return this;
        }
    }

    public class FromBinderNonGeneric : ScopeBinder
    {
        internal FromBinderNonGeneric(Binding binding) : base(binding)
        {
        }
    }

    public class FromBinderGeneric<TContract> : ScopeBinder
    {
        internal FromBinderGeneric(Binding binding) : base(binding)
        {
        }

        public ScopeBinder FromInstance(TContract instance)
        {
            binding.Instance = instance;
            binding.Single = binding.Made = true;
            return this;
        }

        /// <summary>TFactory is instantiated with injection for each value made (once under AsSingle).</summary>
        public ScopeBinder FromFactory<TFactory>() where TFactory : IFactory<TContract>
        {
            binding.Make = () => binding.Owner.Instantiate<TFactory>().Create();
            return this;
        }
    }

    public class ConcreteIdBinderGeneric<TContract> : FromBinderGeneric<TContract>
    {
        internal ConcreteIdBinderGeneric(Binding binding) : base(binding)
        {
        }

        /// <summary>
        /// The returned binder has no To, so an id binding can only use its contract type,
        /// FromInstance or FromFactory; the binder returned by Zenject's WithId also offers To.
        /// </summary>
        public FromBinderGeneric<TContract> WithId(object identifier)
        {
            binding.Id = identifier;
            return this;
        }
    }

    public class ConcreteIdBinderNonGeneric
    {
        readonly Binding binding;

        internal ConcreteIdBinderNonGeneric(Binding binding)
        {
            this.binding = binding;
        }

        public FromBinderNonGeneric To<TConcrete>()
        {
            binding.Concrete = typeof(TConcrete);
            return new FromBinderNonGeneric(binding);
        }
    }
}
