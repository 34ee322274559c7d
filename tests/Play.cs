using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The tests' share of the host: a level built by DemoScene, frames run until something happens.</summary>
static class Play
{
	public static tk2dAnimatedSprite Rider(PlayerScript player) { return player.GetComponentsInChildren<tk2dAnimatedSprite>()[0]; }
	public static tk2dAnimatedSprite Board(PlayerScript player) { return player.GetComponentsInChildren<tk2dAnimatedSprite>()[1]; }

	/// <summary>A run floor at height 0 from x = -5 to the end, and the player on it at x = 0.</summary>
	public static PlayerScript OnFloor(float end)
	{
		DemoScene.AddSurface("Floor", DemoScene.RunOn, new Vector3(-5f, 0f, 0f), new Vector3(end, 0f, 0f));
		return DemoScene.AddPlayer(new Vector3(0f, 1f, 0f));
	}

	/// <summary>Runs frames until the condition holds; false if it does not within the time.</summary>
	public static bool Until(Func<bool> condition, float seconds)
	{
		float end = Time.time + seconds;
		while(condition() == false) {
			if(Time.time > end)
				return false;
			EngineLoop.Step();
		}
		return true;
	}
}
