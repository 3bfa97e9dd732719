/*
 * A shared runner holds a property with no initial value; OnClose sets it true and notifies
 * subscribers every time, even on repeats.
 */
using UnityEngine;
using Zenject;
using UniRx;

public class NewUpdateRunner {
    public ReactiveProperty<bool> NewUpdateClosed = Observable.Never<bool>().ToReactiveProperty();
}

public class NewUpdateManager: MonoBehaviour {
    [Inject]
    private NewUpdateRunner NewUpdate;

    public void OnClose() {
        NewUpdate.NewUpdateClosed.SetValueAndForceNotify(true);
    }
}
