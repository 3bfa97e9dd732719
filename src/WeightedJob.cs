/*
 * Combines jobs into one progress stream from 0 to 1, giving each job a share in proportion to its
 * weight. Jobs run one after another through Concat, and a plain action becomes a job that runs
 * one frame later and reports half done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;

internal class WeightedJob
{
    public IObservable<float> job;
    public float Weight = 1.0f;

    public WeightedJob(Action a)
    {
        job = ActionToObservable(a);
    }

    public WeightedJob(IObservable<float> j)
    {
        job = j;
    }

    public WeightedJob(float w, IObservable<float> j)
    {
        Weight = w;
        job = j;
    }

    static float stepSize = 10f;
    /// <summary>
    /// Each job emits 0, its weighted values, then its weight, each delayed 10 ms, so the bar
    /// visibly steps.
    /// </summary>
    public IObservable<float> weightedJob() =>
        Observable.Concat(
            Observable.Return(0f).Delay(TimeSpan.FromMilliseconds(stepSize)),
            job.Select(p => p * Weight).Delay(TimeSpan.FromMilliseconds(stepSize)),
            Observable.Return(Weight).Delay(TimeSpan.FromMilliseconds(stepSize)));

    public static IObservable<float> AsObservable(IEnumerable<WeightedJob> jobs)
    {
        // As soon as a job starts, the first 15% of its share is counted, and its own progress
        // fills the remaining 85%.
        float startStep = .15f;
        float itemScale = 1f - startStep;
        float max = jobs.Aggregate(0f, (accu, wj) => accu + wj.Weight);
        // With weights 1 and 1, max is 2: the stream emits 0 first, then the first job maps to
        // 0.075 through 0.5 and the second to 0.575 through 1.0.
        return jobs.Aggregate(
            new Tuple<float, IObservable<float>>(0f, Observable.Return(0f)),
            (agg, sj) => new Tuple<float, IObservable<float>>(
                agg.Item1 + sj.Weight,
                Observable.Concat(
                    agg.Item2,
                    sj.weightedJob().Select(p => itemScale *p + agg.Item1 + startStep * sj.Weight)))).Item2.Select(progress =>  progress / max);
    }

    public static IObservable<float> ActionToObservable(Action a)
    {
        return Observable.TimerFrame(1).Select(_ =>
        {
            a();
            // This value is multiplied by the job's weight, so a plain action stops at half of its
            // share until the final weight value arrives.
            return 0.5f;
        });
    }
}
