using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Zenject;

/// <summary>
/// Texts by key from the table Resources/Localization/&lt;Language&gt;.txt (key TAB text per line) of the
/// player's language, English when none is set; keys the language lacks come from English, unknown
/// keys come back as the key itself.
/// </summary>
public class LocalizationService
{
    private const string DefaultLanguage = "English";

    [Inject]
    private BaseData data;

    private string language;
    private Dictionary<string, string> texts;

    public string Text(string key, params object[] args)
    {
        string lang = string.IsNullOrEmpty(data.Language) ? DefaultLanguage : data.Language;
        if (lang != language)
        {
            language = lang;
            texts = new Dictionary<string, string>();
            load(DefaultLanguage);
            if (lang != DefaultLanguage)
                load(lang);
        }
        string text;
        if (!texts.TryGetValue(key, out text))
            return key;
        return args.Length == 0 ? text : string.Format(CultureInfo.InvariantCulture, text, args);
    }

    private void load(string lang)
    {
        string table = Resources.Load<TextAsset>("Localization/" + lang).text ?? "";
        foreach (string line in table.Split('\n'))
        {
            int tab = line.IndexOf('\t');
            if (tab > 0)
                texts[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
        }
    }
}
