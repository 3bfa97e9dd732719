// The Initialize scene and the Main scene's root: SceneContext beside each scene's installer.
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public static partial class Scenes
{
    static partial void BuildInitialize(GameObject root)
    {
        root.AddComponent<SceneContext>();
        var installer = root.AddComponent<InitializeDependencyInstaller>();
        installer.Loader = root.AddComponent<DefaultAudioLoader>();
        var manager = Add<InitializationManager>(root, "InitializationManager");
        Set(manager, "ProgressSlider", Add<Slider>(manager.gameObject, "ProgressSlider"));
    }

    /// <summary>The badge shown while the game has no server time.</summary>
    static partial void BuildStartup(GameObject root)
    {
        Add<EnabledWhenNoServerTime>(root, "NoServerTimeBadge");
    }

    /// <summary>The Main scene's root with its context and installer; the areas' hooks add the rest.</summary>
    static void MainRoot(GameObject root)
    {
        root.AddComponent<SceneContext>();
        var installer = root.AddComponent<MainDependencyInstaller>();
        installer.Loader = root.AddComponent<DefaultAudioLoader>();
        installer.PlusTexts = Add<PoolManager>(root, "PlusTexts");
        var plusText = installer.PlusTexts.Prefab = Engine.Prefab(new GameObject("PlusText"));
        Set(plusText.AddComponent<FloatingText>(), "Text", plusText.AddComponent<Text>());
        installer.CharacterInfoNode = Add<RectTransform>(root, "CharacterInfoNode");
        installer.FullScreenLoading = Node(root, "FullScreenLoading", false).AddComponent<FullScreenLoadingManager>();
    }
}
