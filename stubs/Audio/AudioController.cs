// Stands in for the audio middleware's controller, event and action: queued events are recorded and logged, nothing sounds.
using System.Collections.Generic;

public enum AUDIOEVENTACTION
{
    Play,
    Stop
}

/// <summary>An action on a named sound (Play/Stop), or a level 0..1 for a named parameter (then action is null).</summary>
public class AudioEvent
{
    public readonly string name;
    public readonly AUDIOEVENTACTION? action;
    public readonly float value;

    public AudioEvent(string name, AUDIOEVENTACTION action)
    {
        this.name = name;
        this.action = action;
    }

    public AudioEvent(string name, float value)
    {
        this.name = name;
        this.value = value;
    }

    public override string ToString() => name + " " + (action?.ToString() ?? value.ToString(System.Globalization.CultureInfo.InvariantCulture));
}

public class AudioController
{
    public static AudioController Instance { get; } = new AudioController();
    public static readonly List<AudioEvent> Events = new List<AudioEvent>();

    public void QueueEvent(AudioEvent evt)
    {
        Events.Add(evt);
        UnityEngine.Debug.Log("Audio: " + evt);
    }
}
