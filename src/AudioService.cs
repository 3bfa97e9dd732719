/// <summary>Loads the audio middleware's sound banks; the scene's DefaultAudioLoader is the one used.</summary>
public interface AudioLoader
{
}

/// <summary>Audio middleware entry bound at start-up; the game queues its events on AudioController.</summary>
public class AudioService
{
}
