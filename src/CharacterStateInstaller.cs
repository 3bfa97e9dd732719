/*
 * Gives each context its own character-state property, bound for injection, plus one non-lazy
 * CharacterUpdateRunner that reads it. The property publishes nothing until some code sets Value.
 */
using UniRx;
using UnityEngine;
using Zenject;

public class CharacterStateInstaller : MonoInstaller
{
    public ReactiveProperty<CharacterState> CharacterStates = Observable.Never<CharacterState>().ToReactiveProperty();

    public override void InstallBindings()
    {
        Container.Bind<ReactiveProperty<CharacterState>>().FromInstance(CharacterStates);

        Container.BindAllInterfacesAndSelf<CharacterUpdateRunner>().To<CharacterUpdateRunner>().AsSingle().NonLazy();
    }

}
