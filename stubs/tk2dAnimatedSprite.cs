// Stand-in for 2D Toolkit's animated sprite (an outside asset, not rebuilt here): clips are blank
// placeholder art, each a name, a length and whether it loops. When a clip that does not loop
// ends, animationCompleteDelegate is called.
using UnityEngine;

public class tk2dAnimatedSprite : MonoBehaviour
{
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);

	public class Clip
	{
		public string m_Name;
		public float m_Length;
		public bool m_Loop;
	}

	public Clip[] m_Clips = new Clip[0];
	public AnimationCompleteDelegate animationCompleteDelegate;

	int m_ClipId = -1;
	bool m_Playing;

	/// <summary>The clip last asked for, and how long it has played.</summary>
	public string CurrentClip { get; private set; }
	public float ClipTime { get; private set; }

	/// <summary>Starts the named clip from its beginning.</summary>
	public void Play(string name)
	{
		CurrentClip = name;
		ClipTime = 0f;
		m_ClipId = System.Array.FindIndex(m_Clips, clip => clip.m_Name == name);
		m_Playing = m_ClipId >= 0;
		if(m_Playing == false)
			System.Console.Error.WriteLine("tk2dAnimatedSprite: no clip named " + name);
	}

	void Update()
	{
		if(m_Playing == false)
			return;
		ClipTime += Time.deltaTime;
		Clip clip = m_Clips[m_ClipId];
		if(clip.m_Loop == false && ClipTime >= clip.m_Length) {
			m_Playing = false;
			if(animationCompleteDelegate != null)
				animationCompleteDelegate(this, m_ClipId);
		}
	}
}
