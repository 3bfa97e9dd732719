/*
 * Sets the condition that decides whether a provider's binding applies to an injection request.
 * Each method replaces the provider's Condition, so only the last call counts.
 */
using System;
using System.Linq;
using ModestTree;

namespace Zenject
{
    [System.Diagnostics.DebuggerStepThrough]
    public class BindingConditionSetter
    {
        private readonly ProviderBase _provider;

        public BindingConditionSetter(ProviderBase provider)
        {
            _provider = provider;
        }

        public void When(BindingCondition condition)
        {
            _provider.Condition = condition;
        }

        public void WhenInjectedIntoInstance(object instance)
        {
            // Matching is by reference, so an equal but distinct instance does not match.
            _provider.Condition = r => ReferenceEquals(r.ObjectInstance, instance);
        }

        public void WhenInjectedInto(params Type[] targets)
        {
            // An empty target list never matches.
            _provider.Condition = r => targets
                         .Where(x => r.ObjectType != null && r.ObjectType.DerivesFromOrEqual(x))
                         .Any();
        }

        public void WhenInjectedInto<T>()
        {
            // A request with no ObjectType fails here but passes WhenNotInjectedInto.
            _provider.Condition = r => r.ObjectType != null && r.ObjectType.DerivesFromOrEqual(typeof(T));
        }

        public void WhenNotInjectedInto<T>()
        {
            _provider.Condition = r => r.ObjectType == null || !r.ObjectType.DerivesFromOrEqual(typeof(T));
        }
    }
}
