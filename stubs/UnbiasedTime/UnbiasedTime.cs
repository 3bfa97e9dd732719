// Stands in for the "Unbiased Time" plugin: the device clock is trusted, so it is offset by nothing.
public class UnbiasedTime
{
    public static UnbiasedTime Instance { get; } = new UnbiasedTime();
    public long timeOffset;
}
