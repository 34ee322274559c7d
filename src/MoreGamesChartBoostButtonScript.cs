/*
 * Shows the ChartBoost more-apps page when OnActivate is called.
 */
using UnityEngine;

public class MoreGamesChartBoostButtonScript : MonoBehaviour
{
	void Start() {	
	}


	void OnActivate()
	{
		ShowMoreApps ();
	}
	void ShowMoreApps()
	{
		// Drops any pending scheduled calls first.
		CancelInvoke("ShowMoreApps");
		ChartBoost.ShowMoreApps();
	}
}
