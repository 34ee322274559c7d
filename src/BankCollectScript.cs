using UnityEngine;

/// <summary>
/// A bank point item: the player collects it on touch, and upgrades raise its value first.
/// </summary>
public class BankCollectScript : MonoBehaviour
{
	public float m_CurrentValue = 1f;

	private Transform m_MagnetTarget = null;
	private bool m_Collected = false;

	void OnPlayerTouching(GameObject player)
	{
		if(m_Collected)
			return;
		m_Collected = true;
		player.SendMessage("OnBankCollected", this, SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}

	void OnStartMagnetTracking()
	{
		GameObject player = GameObject.FindWithTag("Player");
		if(player)
			m_MagnetTarget = player.transform;
	}

	void OnUpgradeCredit()
	{
		m_CurrentValue += 1f;
	}

	void OnDoubleCredit()
	{
		m_CurrentValue *= 2f;
	}

	void Update()
	{
		// Under magnet the item moves to the player at 30 units a second until touched
		if(m_MagnetTarget) {
			Vector3 toPlayer = m_MagnetTarget.position - transform.position;
			transform.position += toPlayer.normalized * Mathf.Min(toPlayer.magnitude, 30f * Time.deltaTime);
		}
	}
}
