using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>Shows the localised text of <see cref="key"/> in the Text beside it.</summary>
[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour
{
    public string key;

    [Inject]
    private LocalizationService localization;

    [Inject]
    private void Init()
    {
        SetText(key);
    }

    public void SetText(string key, params object[] args)
    {
        this.key = key;
        GetComponent<Text>().text = localization.Text(key, args);
    }
}
