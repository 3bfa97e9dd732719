/*
 * Shows lifetime prestiges plus the serialized offset m_add in the sibling Text; with 4 prestiges
 * and m_add set to 1 it shows 5.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

[RequireComponent(typeof(Text))]
public class CitiesBuiltTextUI : MonoBehaviour
{
    [SerializeField] private int m_add;

    [Inject]
    private PlayerData playerData;

    protected void Start()
    {
        playerData.LifetimePrestiges
            .Select(cities => cities + m_add)
            .SubscribeToText(GetComponent<Text>()).AddTo(this);
    }
}
