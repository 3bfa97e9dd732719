// Stand-in for UniRx's MainThreadDispatcher: the hooks that the engine stand-in's frame loop calls.
using System;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
    public static class EngineHooks
    {
        /// <summary>Main-thread scheduler of the time operators; its clock is Time.time (to the millisecond).</summary>
        internal static HistoricalScheduler MainThread;

        /// <summary>
        /// Scheduler of the frame operators, counting half frames: odd while frame n runs (2n-1), even (2n) once its
        /// frame observables ran, so a wait of k frames (2k) asked during frame n fires in frame n+k.
        /// </summary>
        internal static FrameScheduler Frames;

        internal static Subject<bool> Pause;

        static long frame;

        static EngineHooks() => Reset();

        /// <summary>Called by the engine each frame right after Time has advanced: runs the main-thread scheduler up to Time.time.</summary>
        public static void AdvanceScheduler()
        {
            frame++;
            Frames.Sleep(2 * frame - 1 - Frames.Clock);
            Run(MainThread, DateTimeOffset.UnixEpoch.AddMilliseconds(Math.Round(Time.time * 1000d)));
        }

        /// <summary>Called by the engine each frame after Update and coroutines: runs the frame observables (EveryUpdate, NextFrame, TimerFrame...).</summary>
        public static void RunFrame() => Run(Frames, 2 * frame);

        /// <summary>Called by Engine.Reset(): drops every pending scheduled item and frame subscription.</summary>
        public static void Reset()
        {
            MainThread = new HistoricalScheduler(DateTimeOffset.UnixEpoch);
            Frames = new FrameScheduler();
            Pause = new Subject<bool>();
            frame = 0;
        }

        /// <summary>The OS pausing (true) or resuming (false) the app, for Observable.EveryApplicationPause.</summary>
        public static void ApplicationPause(bool paused) => Pause.OnNext(paused);

        static void Run<TAbsolute, TRelative>(VirtualTimeSchedulerBase<TAbsolute, TRelative> scheduler, TAbsolute to)
            where TAbsolute : IComparable<TAbsolute>
        {
            try
            {
                scheduler.AdvanceTo(to);
            }
            catch
            {
                scheduler.Stop();
                throw;
            }
        }
    }

    sealed class FrameScheduler : VirtualTimeScheduler<long, long>
    {
        protected override long Add(long absolute, long relative) => absolute + relative;

        protected override DateTimeOffset ToDateTimeOffset(long absolute) => new DateTimeOffset(absolute, TimeSpan.Zero);

        protected override long ToRelative(TimeSpan timeSpan) => timeSpan.Ticks;
    }
}
