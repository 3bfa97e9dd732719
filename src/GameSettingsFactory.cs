/*
 * Builds game settings by applying the JSON cached under the "Settings" key over a fresh or
 * supplied default object.
 */
using System;
using Zenject;

public class GameSettingsFactory : IFactory<GameSettings> {
    [Inject]
    private StringCache cache;

    public GameSettings Create()
    {
        return customizedSettings(new GameSettings());
    }

    public GameSettings customizedSettings(GameSettings defaultSettings)
    {
        return Customized(defaultSettings, cache);
    }

    public static GameSettings Customized(GameSettings defaultSettings, StringCache cache)
    {
        try {
            var data = cache.Get("Settings");
            var settings = JSONObject.Create (data);
            return GameSettings.JSONToSettings (settings, defaultSettings);
        } catch (Exception) {}

        // Any exception from the cache lookup, the JSON parse or the conversion is swallowed, so
        // callers then get the defaults object back.
        return defaultSettings;
    }
}
