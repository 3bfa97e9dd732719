using System.Collections.Generic;
using UnityEngine;

/// <summary>Reuses inactive instances of Prefab kept under this object; pooled objects deactivate themselves when done.</summary>
public class PoolManager : MonoBehaviour
{
    public GameObject Prefab;

    private readonly List<GameObject> pooled = new List<GameObject>();

    public T GetPooledComponent<T>()
    {
        var go = pooled.Find(p => !p.activeSelf);
        if (go == null) {
            go = Instantiate(Prefab, transform);
            pooled.Add(go);
        }
        go.SetActive(true);
        return go.GetComponent<T>();
    }
}
