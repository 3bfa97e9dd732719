/*
 * Zenject installer base with helpers that bind types as eager singletons under themselves and
 * their interfaces, and bind the inspector-assigned audio loader instance.
 */
using Zenject;

public abstract class AbstractDependencyInstaller : MonoInstaller {
    public DefaultAudioLoader Loader;

    protected void bindSingle<S>() where S : class
    {
        Container.BindAllInterfacesAndSelf<S>().To<S>().AsSingle().NonLazy();
    }

    protected void bindAudio()
    {
        Container.Bind<AudioLoader> ().FromInstance (Loader);
        bindSingle<AudioService>();
    }

    protected void bindEncryptor()
    {
        bindSingle<EncryptorImpl> ();
    }
}
