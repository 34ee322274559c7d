using UnityEngine;

public class FacebookLoginScript : MonoBehaviour {
	//
	// UNITY SCRIPT
	// 

	private bool m_Init;

	// Use this for initialization
	void Start () {
		Facebook.Init(OnInitComplete);
	}

	void OnInitComplete() {
		m_Init = true;
	}

	void OnActivate() {
		if(m_Init)
			Facebook.Login();
	}
}
