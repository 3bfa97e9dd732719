/*
 * Registers the Main scene's objects under string ids and binds the game's services as singletons
 * in the Zenject container. Most bindings only declare how a type is built, so their order is
 * free. The last two lines differ: they resolve instances while bindings are still being
 * installed, so ServerTimeService and BaseData must stay bound above them.
 */
using Common;
using UnityEngine;
using Zenject;

/// <summary>
/// The Main scene's bindings, as InitializeDependencyInstaller is for Initialize. The scene objects
/// that other components inject by id are set on this installer in the scene.
/// </summary>
public class MainDependencyInstaller : AbstractDependencyInstaller
{
    public PoolManager PlusTexts;
    public RectTransform CharacterInfoNode;
    public FullScreenLoadingManager FullScreenLoading;

    public override void InstallBindings()
    {
        // The installer's own GameObject is bound as "Root". NewsEventRunner injects it by that id
        // and ties its subscriptions to it with AddTo, so they end when this object is destroyed.
        Container.Bind<GameObject>().WithId("Root").FromInstance(gameObject);
        // These ids must match the Id in each [Inject] attribute that asks for them. The
        // serialized fields must be set in the scene, because FromInstance binds whatever value
        // they hold.
        Container.Bind<PoolManager>().WithId("PlusTexts").FromInstance(PlusTexts);
        Container.Bind<RectTransform>().WithId("CharacterInfoNode").FromInstance(CharacterInfoNode);
        Container.Bind<FullScreenLoadingManager>().WithId("FullScreenLoading").FromInstance(FullScreenLoading);
        Container.Bind<GameInstantiator>().AsSingle();
        bindEncryptor();
        // GameSettings and BaseData are each built once by their factory, then shared by every
        // consumer.
        Container.Bind<GameSettings>().FromFactory<GameSettingsFactory>().AsSingle();
        Container.Bind<BaseData>().FromFactory<BaseDataFactory>().AsSingle();
        this.bindSingle<StringCache>();
        this.bindSingle<BaseDataConverterImpl>();
        this.bindSingle<SaveLoad>();
        this.bindSingle<Economies>();
        this.bindSingle<LocalizationService>();
        this.bindSingle<BuildingStateLoader>();
        bindAudio();
        Container.Bind<LotEconomyRunner.Factory>().AsSingle();
        Container.Bind<StructureSelectInfo.Factory>().AsSingle();
        Container.Bind<PlayerGoalItemFactory>().AsSingle();
        this.bindSingle<UIState>();
        this.bindSingle<TouchDetector>();
        this.bindSingle<PlayerUpgrades>();
        this.bindSingle<BlueprintLevels>();
        this.bindSingle<GameService>();
        this.bindSingle<CarnivalRunner>();
        this.bindSingle<CharacterRunner>();
        this.bindSingle<NotEnoughGemsRunner>();
        this.bindSingle<LotStructureSelectInfos>();
        this.bindSingle<PrestigeRunner>();
        this.bindSingle<CharacterIndicatorRunner>();
        this.bindSingle<NewBuildingFoundRunner>();
        this.bindSingle<NewUpdateRunner>();
        this.bindSingle<RewardService>();
        this.bindSingle<VisualRewardRunner>();
        this.bindSingle<SuitcaseRunner>();
        this.bindSingle<GemBoosterService>();
        this.bindSingle<PlayerXpRunner>();
        this.bindSingle<PlayerGoalsRunner>();
        this.bindSingle<TutorialRunner>();
        this.bindSingle<FacebookService>();
        this.bindSingle<CloudSaveManager>();
        this.bindSingle<IAPService>();
        this.bindSingle<IAPBundleRunner>();
        this.bindSingle<FrequencyCaps>();
        this.bindSingle<AdService>();
        this.bindSingle<NewsEventRunner>();
        this.bindSingle<DailyRewardsRunner>();
        this.bindSingle<GiftingService>();
        this.bindSingle<ConnectivityService>();
        this.bindSingle<AchievementService>();
        this.bindSingle<ReviewAppService>();
        this.bindSingle<SessionService>();
        this.bindSingle<DeeplinkWatcher>();
        this.bindSingle<ZaltatiaRunner>();
        this.bindSingle<GlobalAnalyticsParameters>();
        this.bindSingle<TuneService>();
        this.bindSingle<SessionStartPopups>();
        this.bindSingle<ServerTimeService>();
        // Resolving here creates the ServerTimeService single now. Binding it as TimeService means
        // NewsEventRunner and SaveLoad read the same clock instance.
        Container.Bind<TimeService>().FromInstance(Container.Resolve<ServerTimeService>());
        // PlayerData and BaseData are one object, so services that edit PlayerData change the data
        // SaveLoad writes. The cast throws if BaseDataFactory builds anything else.
        Container.Bind<PlayerData>().FromInstance((PlayerData)Container.Resolve<BaseData>());
    }
}
