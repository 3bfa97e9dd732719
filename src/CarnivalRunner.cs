using UniRx;

/// <summary>Whether the carnival (the timed bonus event) is on.</summary>
public class CarnivalRunner
{
    public ReactiveProperty<bool> CarnivalEventOn = new ReactiveProperty<bool>(false);
}
