using System;
using UnityEngine;

/// <summary>
/// The game's message hub: scripts subscribe to the static lists, and each raiser calls the list of
/// its own name plus "List".
/// </summary>
public class MessageManagerScript : MonoBehaviour
{
	// Input and level events, heard by the player
	public static Action RestartGameEventList;
	public static Action<Vector3> RecenterPlayerEventList;
	public static Action<bool> JumpEventList;
	public static Action AttackEventList;
	public static Action<Vector3> DirectionChangeEventList;
	public static Action LevelSectionBoostEventList;
	public static Action SavePlayerEventList;

	// Player events, heard by the HUD and the rest of the game
	public static Action PimpDroidSpawnedEventList;
	public static Action<string, float> PlayerPrefFloatChangedEventList;
	public static Action<string, float> SetStatEventList;
	public static Action<string, float> IncStatEventList;
	public static Action PlayerDeathVolumeEventList;

	public static void RestartGameEvent() { if(RestartGameEventList != null) RestartGameEventList(); }
	public static void RecenterPlayerEvent(Vector3 recenterVec) { if(RecenterPlayerEventList != null) RecenterPlayerEventList(recenterVec); }
	public static void JumpEvent(bool jump) { if(JumpEventList != null) JumpEventList(jump); }
	public static void AttackEvent() { if(AttackEventList != null) AttackEventList(); }
	public static void DirectionChangeEvent(Vector3 dir) { if(DirectionChangeEventList != null) DirectionChangeEventList(dir); }
	public static void LevelSectionBoostEvent() { if(LevelSectionBoostEventList != null) LevelSectionBoostEventList(); }
	public static void SavePlayerEvent() { if(SavePlayerEventList != null) SavePlayerEventList(); }

	public static void PimpDroidSpawnedEvent() { if(PimpDroidSpawnedEventList != null) PimpDroidSpawnedEventList(); }
	public static void PlayerPrefFloatChangedEvent(string key, float value) { if(PlayerPrefFloatChangedEventList != null) PlayerPrefFloatChangedEventList(key, value); }
	public static void SetStatEvent(string stat, float value) { if(SetStatEventList != null) SetStatEventList(stat, value); }
	public static void IncStatEvent(string stat, float amount) { if(IncStatEventList != null) IncStatEventList(stat, amount); }
	public static void PlayerDeathVolumeEvent() { if(PlayerDeathVolumeEventList != null) PlayerDeathVolumeEventList(); }

	/// <summary>
	/// The round is over: every list is emptied.
	/// </summary>
	public static void RoundEndEvent()
	{
		RestartGameEventList = null;
		RecenterPlayerEventList = null;
		JumpEventList = null;
		AttackEventList = null;
		DirectionChangeEventList = null;
		LevelSectionBoostEventList = null;
		SavePlayerEventList = null;
		PimpDroidSpawnedEventList = null;
		PlayerPrefFloatChangedEventList = null;
		SetStatEventList = null;
		IncStatEventList = null;
		PlayerDeathVolumeEventList = null;
	}

	public static void SceneChangeEvent(string sceneName)
	{
		Application.LoadLevel(sceneName);
	}
}
