// Stand-in for the EncryptedPlayerPrefs helper (an outside script, not rebuilt here): values go
// through the PlayerPrefs stand-in as they are, with no cipher.
using UnityEngine;

public static class EncryptedPlayerPrefs
{
	public static string GetString(string key) { return PlayerPrefs.GetString(key); }
	public static float GetFloat(string key, float defaultValue) { return PlayerPrefs.GetFloat(key, defaultValue); }
	public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
}
