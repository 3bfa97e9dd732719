using UnityEngine.UI;
using UnityEngine;
using Zenject;


/// <summary>
/// Requires a Text component; Start does nothing with it or the injected TimeService.
/// </summary>
[RequireComponent(typeof(Text))]
public class DebugDateText : MonoBehaviour {

	[Inject]
	private TimeService TimeServ;

	protected void Start () {


	}

}
