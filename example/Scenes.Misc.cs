// Main scene: the audio object with the touch detector over the screen, the debug menu, the postcard renderer with its
// cameras, a vehicle and a mascot animated by skeletons, the sickle that follows the finger, and a link button.
using System.Linq;
using Spine.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Stands in for the scene's animation that drives the car along the street: round a diamond, 2 s a side, heading UR, UL, DL, DR in turn.</summary>
public class StreetPath : MonoBehaviour
{
    /// <summary>
    /// The diamond's four corners in order, starting at the origin.
    /// </summary>
    static readonly Vector3[] corners = { new Vector3(0, 0), new Vector3(1, 1), new Vector3(0, 2), new Vector3(-1, 1) };

    void Update()
    {
        // Each side takes 2 s, so time/2 counts sides; at Time.time 5, time/2 is 2.5, giving side
        // 2 and f 0.5, halfway from (0,2) to (-1,1), at (-0.5, 1.5).
        var side = (int)(Time.time / 2 % 4);
        var f = Time.time / 2 % 1;
        var (from, to) = (corners[side], corners[(side + 1) % 4]);
        // Position is overwritten every frame with z 0, so a position set elsewhere does not hold.
        transform.position = new Vector3(from.x + (to.x - from.x) * f, from.y + (to.y - from.y) * f);
    }
}

public static partial class Scenes
{
    static partial void BuildMisc(GameObject root)
    {
        Add<GameAudioEvents>(root, "Audio");
        Add<TouchDetectorManager>(root, "TouchDetector");

        var debug = Add<DebugManager>(root, "DebugMenu");
        var menu = debug.gameObject;
        menu.AddComponent<SetAsLastSibling>();
        var panel = Node(menu, "DebugPanel", false);
        // The debug button only opens the panel; its CloseButton hides it again.
        debug.DebugButton = AddButton(menu, "DebugButton", () => panel.SetActive(true)).gameObject;
        Add<Touchable>(panel, "Backdrop");
        AddButton(panel, "CloseButton", () => panel.SetActive(false));
        Add<DebugDateText>(panel, "DebugDate");
        debug.ProfilePic = Add<Image>(panel, "ProfilePic");
        debug.LanguageDropdown = Add<Dropdown>(panel, "LanguageDropdown");
        debug.LanguageDropdown.options = new[] { "English", "Default" }.Select(o => new Dropdown.OptionData(o)).ToList();
        debug.LanguageDropdown.captionText = AddText(debug.LanguageDropdown.gameObject, "Label");
        debug.UrlLocation = Add<InputField>(panel, "UrlLocation");
        debug.UrlLocation.text = "https://example.com/";
        debug.CharacterIdToUpgrade = Add<InputField>(panel, "CharacterIdToUpgrade");
        debug.CharacterIdToUpgrade.text = "1";
        debug.ResetAchisButton = AddButton(panel, "ResetAchisButton", debug.ResetAchievements).gameObject;
        // Each pair becomes a button named with Button added on the panel; most pass 1, and
        // AddHour passes 3600 seconds.
        foreach (var (name, act) in new (string, UnityEngine.Events.UnityAction)[]
        {
            ("AddMoney", () => debug.AddMoney(1)), ("AddLove", () => debug.AddLove(1)), ("AddGems", () => debug.AddGems(1)),
            ("AddKeys", () => debug.AddPrestigeMoney(1)), ("AddSuitcase", () => debug.AddSuitcase(1)),
            ("AddSilverSuitcase", () => debug.AddSilverSuitcase(1)), ("AddGoldenSuitcase", () => debug.AddGoldenSuitcase(1)),
            ("AddXp", () => debug.AddXp(1)), ("AddHour", () => debug.AddSeconds(3600)), ("AddGlobalMultiplier", debug.AddGlobalMultiplier),
            ("OpenAllPlots", debug.OpenAllPlots), ("ConstructAll", () => debug.ConstructAll(1)), ("PowerAll", () => debug.PowerAll(1)),
            ("BuildingLevelsAll", () => debug.BuildingLevelsAll(1)), ("SkipTutorial", debug.SkipTutorial),
            ("SkipOneTutorial", debug.SkipOneTutorial), ("UpgradeCharacter", () => debug.UpgradeCharacterLevel(1)),
            ("UpgradeCharacters", () => debug.UpgradeCharacterLevels(1)), ("OpenUrl", debug.OpenUrl), ("ResetSave", debug.ResetSave),
        })
            AddButton(panel, name + "Button", act);

        var postcard = Add<PostcardRenderer>(root, "Postcard");
        postcard.gameObject.SetActive(false);
        Set(postcard, "m_imageCamera", Add<Camera>(postcard.gameObject, "ImageCamera"));
        Set(postcard, "m_snapshotCamera", Add<Camera>(postcard.gameObject, "SnapshotCamera"));
        Set(postcard, "m_snapshot", Add<Image>(postcard.gameObject, "Snapshot"));
        Set(postcard, "m_objectsToHide", new[] { menu });

        Add<Camera>(root, "MainCamera");
        Add<SickleMove>(root, "Sickle");
        var link = Add<URLLauncher>(root, "CommunityButton");
        // The Button is added on the launcher's own object and opens the community link on click.
        link.gameObject.AddComponent<Button>().onClick.AddListener(() => link.OpenLink("https://example.com/community"));

        // The car's Appear lasts 1 s and the four headings loop; Entry goes from any state to
        // Appear, Complete moves Appear to DR, and each heading event switches to that heading
        // from any state.
        var car = Skeleton(root, "Car", "Appear:1 UR UL DR DL", "Entry:>Appear Complete:Appear>DR UR:>UR UL:>UL DR:>DR DL:>DL");
        // The rotator gets the same controller, while StreetPath below moves the object.
        car.gameObject.AddComponent<VehicleRotator>().animation = car;
        car.gameObject.AddComponent<StreetPath>();
        // Idle loops, Wave lasts 1 s and Cheer 2 s; Tap from Idle goes to Wave, the other Tap
        // trigger has an empty from, and Complete returns to Idle.
        Skeleton(root, "Mascot", "Idle Wave:1 Cheer:2", "Entry:>Idle Tap:Idle>Wave Tap:>Cheer Complete:>Idle");
    }

    /// <summary>
    /// A skeleton with its data: states "State[:seconds]" (one-shot clips last that long, the others loop), triggers
    /// "event:from>to" (empty from is any state); it starts in state "", as an unset serialized string.
    /// </summary>
    static SkeletonAnimationController Skeleton(GameObject root, string name, string states, string triggers)
    {
        var go = Node(root, name);
        var controller = go.AddComponent<SkeletonAnimationController>();
        var asset = go.GetComponent<SkeletonAnimation>().skeletonDataAsset = new SkeletonDataAsset();
        // Specs are split on ':', so "Appear:1" gives ["Appear", "1"] and "UR" gives ["UR"].
        var specs = states.Split(' ').Select(s => s.Split(':')).ToArray();
        // Each clip is named by the lower-cased state and lasts the given seconds, or 1 when none
        // is given.
        foreach (var s in specs)
            asset.GetSkeletonData(true).Animations.Add(new Spine.Animation(s[0].ToLower(), s.Length > 1 ? int.Parse(s[1]) : 1));
        // Only states without seconds loop, and each clip name matches the lower-cased name added
        // above.
        controller.animations = specs.Select(s => new Animations { state = s[0], clip = s[0].ToLower(), loop = s.Length == 1 }).ToArray();
        // Splitting on both ':' and '>' without dropping empties keeps an empty from:
        // "Entry:>Appear" gives ["Entry", "", "Appear"]; a trigger missing either sign gives under
        // three parts and the index throws.
        controller.triggers = triggers.Split(' ').Select(t => t.Split(':', '>'))
            .Select(t => new AnimationTrigger { eventName = t[0], fromState = t[1], toState = t[2] }).ToArray();
        controller.state = new StringReactiveProperty("");
        controller.debug = true;
        return controller;
    }
}
