/*
 * Polls Unity's reachability once a second into a reactive flag; polling stops when the injected
 * root object is destroyed.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;

public class ConnectivityService
{
    [Inject(Id = "Root")] private GameObject root;

    /// <summary>
    /// Seeded at construction, so the flag holds a value before the first poll.
    /// </summary>
    public ReactiveProperty<bool> InternetConnectionAvailable = new ReactiveProperty<bool>(Reachable());

    [Inject]
    private void Init()
    {
        Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ => InternetConnectionAvailable.Value = Reachable()).AddTo(root);
    }

    private static bool Reachable()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
