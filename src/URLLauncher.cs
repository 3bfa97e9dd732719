/*
 * Passes a URL to XPromoPlugin.openURL when OpenLink is called.
 */
using UnityEngine;

public class URLLauncher : MonoBehaviour {

	public void OpenLink(string url){
		XPromoPlugin.openURL (url);
	}
}
