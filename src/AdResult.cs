/*
 * Pairs an ad's show outcome with the network that served it.
 */
using UnityEngine;

public class AdResult
{
	public AdService.V2PShowResult result;
	public AdNetwork network;
}
