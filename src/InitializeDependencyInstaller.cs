/*
 * Registers the loading scene's services with the Zenject container, mostly as single shared
 * instances. GameSettings and BaseData come from their factories, the installer's own GameObject
 * is bound under the id "Root", and encryption and audio are bound by helper methods.
 */
using UnityEngine;
using Zenject;

public class InitializeDependencyInstaller : AbstractDependencyInstaller
{
    public override void InstallBindings()
    {
        Container.Bind<GameObject>().WithId("Root").FromInstance(gameObject);
        Container.Bind<GameInstantiator>().AsSingle();
        bindEncryptor();
        Container.Bind<GameSettings>().FromFactory<GameSettingsFactory>().AsSingle();
        this.bindSingle<TimeService>();
        this.bindSingle<LocalizationService>();
        this.bindSingle<CloudInit>();
        this.bindSingle<BaseDataConverterImpl>();
        this.bindSingle<SaveLoad>();
        this.bindSingle<StringCache>();
        this.bindSingle<ConfigLoader>();
        Container.Bind<BaseData>().FromFactory<BaseDataFactory>().AsSingle();
        this.bindSingle<OmniataChannels>();
        bindAudio();
        this.bindSingle<GameInitializer>();
        this.bindSingle<CloudSaveManager>();
    }
}
