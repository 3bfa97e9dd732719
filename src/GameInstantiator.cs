using UnityEngine;
using Zenject;

/// <summary>
/// Instantiates prefabs with injection: the copy is made from the prefab while it is inactive, injected
/// (nested MonoInstallers honoured), then activated, so Awake/OnEnable already see their dependencies.
/// </summary>
public class GameInstantiator
{
    [Inject]
    private DiContainer container;

    public GameObject Instantiate(string resourcePath)
    {
        return Instantiate(Resources.Load<GameObject>(resourcePath));
    }

    public GameObject Instantiate(GameObject prefab)
    {
        bool active = prefab.activeSelf;
        prefab.SetActive(false);
        GameObject instance = Object.Instantiate(prefab);
        prefab.SetActive(active);
        container.InjectGameObject(instance);
        instance.SetActive(active);
        return instance;
    }
}
