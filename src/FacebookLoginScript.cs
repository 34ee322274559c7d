using UnityEngine;

public class FacebookLoginScript : MonoBehaviour {
	//
	// UNITY SCRIPT
	// 

	private bool m_Init;

	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Empty body, so activating this button has no effect.
	/// </summary>
	void OnActivate() {
	}
}
