// Stand-in for Zenject's factories: Create(args) instantiates TValue through the container, handing
// the arguments to its constructor and [Inject] members by type.
namespace Zenject
{
    public interface IFactory<TValue>
    {
        TValue Create();
    }

    public class Factory<TParam1, TValue>
    {
        [Inject] DiContainer container;

        public TValue Create(TParam1 param1)
        {
            return container.Instantiate<TValue>(param1);
        }
    }

    public class Factory<TParam1, TParam2, TValue>
    {
        [Inject] DiContainer container;

        public TValue Create(TParam1 param1, TParam2 param2)
        {
            return container.Instantiate<TValue>(param1, param2);
        }
    }
}
