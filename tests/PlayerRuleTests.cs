using UnityEngine;
using Xunit;

/// <summary>The rules the player's jobs rest on, where a fault could hide.</summary>
public class PlayerRuleTests
{
	[Theory]
	[InlineData(-1f, 0f, 10f)]
	[InlineData(5f, 123456f, 13f)]
	[InlineData(12f, 500000f, 12f)]
	public void TheSlideCapBelowTenIsRebuiltFromTheHighScoreAndSaved(float stored, float highScore, float cap)
	{
		Hud hud = DemoScene.New();
		if(stored >= 0f)
			PlayerPrefs.SetFloat("Ride_MaxSlide", stored);
		PlayerPrefs.SetFloat("Ride_HighScore", highScore);
		Play.OnFloor(10f);
		EngineLoop.Step();
		Assert.Contains("Ride_MaxSlide=" + cap, hud.m_Events);
		Assert.Equal(cap, PlayerPrefs.GetFloat("Ride_MaxSlide", -1f));
	}

	[Fact]
	public void RescuesComeInTheGraceTimeAndFromFreeSavesUntilTheyRunOut()
	{
		Hud hud = DemoScene.New();
		DemoScene.SaveChoices("Boy", "Eye", 0f);
		PlayerScript player = Play.OnFloor(800f);
		DemoScene.AddUpgrade(new Vector3(10f, 1f, 0f), "Boost", 8);

		// The start's grace, three saves, the grace after a rescue with none left, then death
		float[] waits = { 1f, 9.5f, 3f, 3f, 1f, 3f };
		for(int i = 0; i < waits.Length; i++) {
			EngineLoop.Run(waits[i]);
			player.SendMessage("OnDeathVolumeEnter", SendMessageOptions.RequireReceiver);
			Assert.Equal(i == waits.Length - 1, hud.m_Events.Contains("PlayerDeathVolume"));
		}
	}
}
