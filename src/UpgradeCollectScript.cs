using UnityEngine;

/// <summary>
/// An upgrade pickup ("Boost", "Magnet" or "Credit"), handed to the player on touch.
/// </summary>
public class UpgradeCollectScript : MonoBehaviour
{
	public string m_UpgradeName = "Boost";
	public int m_UpgradeLevel = 1;

	private bool m_Collected = false;

	public void GetCurrentUpgrade(out string upgradeName, out int upgradeLevel)
	{
		upgradeName = m_UpgradeName;
		upgradeLevel = m_UpgradeLevel;
	}

	void OnPlayerTouching(GameObject player)
	{
		if(m_Collected)
			return;
		m_Collected = true;
		player.SendMessage("OnUpgradeCollected", gameObject, SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
}
