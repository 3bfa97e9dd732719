using System;
using UniRx;
using UnityEngine;

/// <summary>The link the game was launched with, then every link the OS opens it with while it runs.</summary>
public class DeeplinkWatcher
{
    private readonly ReactiveProperty<string> urls = Observable.Never<string>().ToReactiveProperty();

    public IObservable<string> LaunchUrls => urls;

    public DeeplinkWatcher()
    {
        if (Application.absoluteURL != "") urls.Value = Application.absoluteURL;
        Application.deepLinkActivated += urls.SetValueAndForceNotify;
    }
}
