using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GameObjectExt
{
    public static IEnumerable<GameObject> Children(this GameObject go)
    {
        return Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).gameObject).ToList();
    }

    /// <summary>Names from the root down, joined by '/'.</summary>
    public static string path(this GameObject go)
    {
        Transform parent = go.transform.parent;
        return parent == null ? go.name : parent.gameObject.path() + "/" + go.name;
    }

    /// <summary>
    /// Destroys the GameObject and takes it out of its parent at once, so the parent's children and
    /// layout no longer count it in this frame (Destroy itself only happens at the end of the frame).
    /// </summary>
    public static void DestroyAndNotify(this GameObject go)
    {
        go.transform.SetParent(null, false);
        Object.Destroy(go);
    }

    public static void DestroyAndNotifyChildren(this GameObject go)
    {
        go.Children().ToList().ForEach(DestroyAndNotify);
    }
}
