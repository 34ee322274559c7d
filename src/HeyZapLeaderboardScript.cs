/*
 * Opens the HeyZap leaderboard whenever OnActivate is called.
 */
using UnityEngine;

public class HeyZapLeaderboardScript : MonoBehaviour {
	
	void Start ()
	{
	}

	void OnActivate()
	{
		HeyZap.ShowLeaderboard();
	}
}
