// The city's economy in the Main scene: each lot's unlock, power and shortage objects, the power warning badge
// and the Power menu's insta-fix button.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void BuildEconomy(GameObject root)
    {
        // One lot per row of the lots table; row[0] is its spot, and a non-integer there makes
        // int.Parse throw FormatException.
        foreach (var row in Economies.Table("lots"))
        {
            var spot = int.Parse(row[0]);
            var lot = Node(root, "Lot" + spot);
            var unlock = LotPart<UnlockManager>(lot, "UnlockButton", spot);
            unlock.UnlockPrice = AddText(unlock.gameObject, "Price");
            var powerUnlock = LotPart<PowerUnlockManager>(lot, "PowerUnlockButton", spot);
            powerUnlock.UnlockPrice = AddText(powerUnlock.gameObject, "Price");
            var power = LotPart<PowerManager>(lot, "PlantPower", spot);
            power.PriceText = AddText(power.gameObject, "Price");
            power.LevelText = AddText(power.gameObject, "Level");
            power.MilestoneSlider = Add<Slider>(power.gameObject, "MilestoneSlider");
            power.ShortageSlider = Add<Slider>(power.gameObject, "ShortageSlider");
            // The shortage notice is a plain child of the lot rather than a LotPart button, so its
            // spot is set here by hand.
            var notice = Add<PowerShortageNotificationManager>(lot, "ShortageNotice");
            notice.BlockSpot = spot;
            notice.ShortageAnimator = notice.gameObject.AddComponent<Animator>();
        }
        // Made once after the loop and shared by all lots.
        Add<PowerWarningManager>(root, "PowerWarning");
        var fix = Add<InstaShortageManager>(root, "InstaFix");
        fix.FixButton = AddButton(fix.gameObject, "FixButton");
        fix.GemAmount = AddText(fix.FixButton.gameObject, "GemAmount");
        // The Free text's object is kept, not its Text.
        fix.PriceIsFree = AddText(fix.FixButton.gameObject, "Free").gameObject;
    }

    /// <summary>A button of the lot at spot, run by T.</summary>
    static T LotPart<T>(GameObject lot, string name, int spot) where T : LotSpecificManager
    {
        // The component goes on the button's own object, so its BlockSpot ties that button to one
        // lot; every price text above sits under that object too.
        var button = AddButton(lot, name);
        var part = button.gameObject.AddComponent<T>();
        part.BlockSpot = spot;
        return part;
    }
}
