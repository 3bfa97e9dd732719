/*
 * Caches one injected portrait instance per character id, loading it from Resources by a path
 * built from the id, and makes it again when the cached one is gone.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

/// <summary>Keeps one portrait per character for the indicator, made again once destroyed.</summary>
public class CharacterIndicatorRunner
{
    [Inject] private GameInstantiator instantiator;

    private readonly Dictionary<int, GameObject> images = new Dictionary<int, GameObject>();

    public GameObject GetOrCreateCharaterImage(int id)
    {
        GameObject image;
        // Unity's == reports a destroyed GameObject as null, so a stale cached entry is recreated
        // and overwritten.
        if (!images.TryGetValue(id, out image) || image == null)
        {
            images[id] = image = instantiator.Instantiate("CharacterUI/CharacterProfilePictures/CharacterProfile" + id);
        }
        return image;
    }
}
