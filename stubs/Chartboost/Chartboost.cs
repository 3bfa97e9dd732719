// Stands in for the Chartboost ads SDK: an interstitial is cached a frame after it is asked for, shows, and closes a frame later.
using System;
using System.Collections.Generic;
using UniRx;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        readonly string name;

        CBLocation(string name)
        {
            this.name = name;
        }

        public override string ToString() => name;
    }

    public static class Chartboost
    {
        static readonly HashSet<CBLocation> cached = new HashSet<CBLocation>();
        static bool autoCache = true;

        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;

        /// <summary>With auto-caching on, a closed ad is followed by caching the next one.</summary>
        public static void setAutoCacheAds(bool autoCacheAds)
        {
            autoCache = autoCacheAds;
        }

        public static bool hasInterstitial(CBLocation location) => cached.Contains(location);

        public static void cacheInterstitial(CBLocation location)
        {
            Observable.NextFrame().Subscribe(_ =>
            {
                if (cached.Add(location))
                {
                    didCacheInterstitial?.Invoke(location);
                }
            });
        }

        /// <summary>Shows a cached ad; it closes on the next frame. Without a cached ad nothing shows.</summary>
        public static void showInterstitial(CBLocation location)
        {
            if (!cached.Remove(location))
            {
                return;
            }
            Observable.NextFrame().Subscribe(_ =>
            {
                didCloseInterstitial?.Invoke(location);
                if (autoCache)
                {
                    cacheInterstitial(location);
                }
            });
        }
    }
}
