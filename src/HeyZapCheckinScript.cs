/*
 * Checks the player in through HeyZap whenever OnActivate is called.
 */
using UnityEngine;

public class HeyZapCheckinScript : MonoBehaviour
{
	public bool m_ShowLastScoreString;
	void Start()
	{
	}

	void OnActivate()
	{
		HeyZap.CheckIn();
	}
}
