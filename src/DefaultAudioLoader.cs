/*
 * A component implementing AudioLoader, with no members of its own.
 */
using UnityEngine;

public class DefaultAudioLoader : MonoBehaviour, AudioLoader
{
}
