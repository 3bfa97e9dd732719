using UnityEngine.UI;
using UnityEngine;
using UniRx;
using Zenject;


/// <summary>
/// Shows the game's date from the injected TimeService in the required Text, kept current every frame.
/// </summary>
[RequireComponent(typeof(Text))]
public class DebugDateText : MonoBehaviour {

	[Inject]
	private TimeService TimeServ;

	protected void Start () {
		Observable.EveryUpdate().Select(_ => TimeServ.NowUTC()).SubscribeToText(GetComponent<Text>()).AddTo(this);
	}

}
