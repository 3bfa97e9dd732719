// Stand-in for Zenject's injection attributes, IInitializable and its error type.
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class InjectAttribute : Attribute
    {
        public InjectAttribute()
        {
        }

        public InjectAttribute(string id)
        {
            Id = id;
        }

        public object Id { get; set; }
    }

    /// <summary>Zenject 3's name for an [Inject] method; treated the same.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class PostInjectAttribute : Attribute
    {
    }

    /// <summary>Initialize() is called once its container's scene or object has been injected.</summary>
    public interface IInitializable
    {
        void Initialize();
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }
}
