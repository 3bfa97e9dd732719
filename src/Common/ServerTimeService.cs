using System;
using UniRx;
using Zenject;

namespace Common
{
    /// <summary>
    /// The TimeService seen by the debug menu and the no-server-time badge: one instance serves as both.
    /// </summary>
    public class ServerTimeService : TimeService
    {
        private long debugOffset;
        private readonly ReactiveProperty<bool> isSynced = new ReactiveProperty<bool>(false);

        /// <summary>True once a server offset is known (synced now or saved by an earlier sync).</summary>
        public IObservable<bool> IsSynced => isSynced;

        [Inject]
        private void InitSynced()
        {
            isSynced.Value = HasServerUtcOffset();
        }

        public override DateTime NowUTC()
        {
            return base.NowUTC().AddTicks(debugOffset);
        }

        public override long NowTicks()
        {
            return base.NowTicks() + debugOffset;
        }

        public void DebugSetTime(long ticks)
        {
            debugOffset += ticks - NowTicks();
        }
    }
}
