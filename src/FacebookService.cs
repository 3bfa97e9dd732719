using Facebook.Unity;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>Facebook login state, following the SDK's; the logged-in user's id goes to the save.</summary>
public class FacebookService
{
    /// <summary>Set after a cloud download replaced the local save.</summary>
    public static bool ResourcesUnsynced;

    public ReactiveProperty<bool> IsLoggedToFacebook = new ReactiveProperty<bool>(FB.IsLoggedIn);

    [Inject] private BaseData data;
    [Inject(Id = "Root")] private GameObject root;

    [Inject]
    private void Init()
    {
        Observable.EveryUpdate().Subscribe(_ => {
            IsLoggedToFacebook.Value = FB.IsLoggedIn;
            if (FB.IsLoggedIn) data.FBId.Value = AccessToken.CurrentAccessToken.UserId;
        }).AddTo(root);
    }

    public void Logout()
    {
        FB.LogOut();
        IsLoggedToFacebook.Value = false;
    }
}
