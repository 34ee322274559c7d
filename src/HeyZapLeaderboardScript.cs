using UnityEngine;

public class HeyZapLeaderboardScript : MonoBehaviour {
	
	void Start ()
	{
	}

	/// <summary>
	/// Empty body, so activating this leaderboard button has no effect.
	/// </summary>
	void OnActivate()
	{
	}
}
