/*
 * Tests each job of the player in a fresh level built through DemoScene, driving it with
 * EngineLoop frames and the static MessageManagerScript input events. Checks read the player's
 * position, velocity and gravity, the rider's and board's clips, and the stats the hud records.
 * Many bounds are tuned figures: run speed 10, attack speed 12.5, a slide cap of 10 and score
 * rates of 2 or 5 per unit. Tests share static engine state, so each starts with DemoScene.New and
 * never runs in parallel.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Each job of PlayerScript, from its start, in a level joined as the scene joins it.</summary>
public class PlayerScriptTests
{
	[Fact]
	public void SavedChoicesPickTheSpritesAndTheBoardPerk()
	{
		DemoScene.New();
		DemoScene.SaveChoices("Ride", "Leop", 0f);
		PlayerScript player = Play.OnFloor(100f);
		// One second is enough for the saved choices to be applied and the board perk to start.
		EngineLoop.Run(1f);

		Assert.StartsWith("Rider_Ride", Play.Rider(player).gameObject.name);
		Assert.StartsWith("Board_Leop", Play.Board(player).gameObject.name);
		// The Leop board starts the round boosting: the rider rides the visible board
		Assert.Equal("BoardRun", Play.Rider(player).CurrentClip);
		Assert.True(Play.Board(player).renderer.enabled);
	}

	[Fact]
	public void RunningAndSlidingCountDistanceScoreAndSlides()
	{
		Hud hud = DemoScene.New();
		PlayerScript player = Play.OnFloor(30f);
		DemoScene.AddSurface("Slide", DemoScene.SlideOn, new Vector3(30f, -.5f, 0f), new Vector3(100f, -.5f, 0f));
		EngineLoop.Run(1.5f);
		float distance = hud.Stat("Distance");
		Assert.InRange(distance, player.transform.position.x - .5f, player.transform.position.x);
		// While running, score grows at 2 points per unit of distance; for example, 12 units give
		// 24 points.
		Assert.Equal(2f * distance, hud.Stat("Score"), 1);

		// The slide surface starts at x = 30, so past x = 40 the player is on it, and the
		// baselines are taken mid-slide.
		Assert.True(Play.Until(() => player.transform.position.x > 40f, 2f));
		float slideFrom = hud.Stat("Distance"), scoreFrom = hud.Stat("Score"), slideDistanceFrom = hud.Stat("SlideDistance");
		EngineLoop.Run(1f);
		float slid = hud.Stat("Distance") - slideFrom;
		Assert.Equal(1f, hud.Stat("SlideCount"));
		// Sliding scores 5 per unit instead of 2, and one slide has been counted.
		Assert.Equal(5f * slid, hud.Stat("Score") - scoreFrom, 1);
		// Slide distance grows with the difficulty boost, past the distance moved
		Assert.True(hud.Stat("SlideDistance") - slideDistanceFrom > slid * 1.1f);
	}

	/// <summary>
	/// Holds jump for the given time, optionally presses again 0.1 s after releasing for a double
	/// jump, and then records the highest y until the player lands. Landing means zero vertical
	/// speed below y = 1.1, near the standing height of 1. The extra 0.6 s lets the next jump start
	/// from the ground.
	/// </summary>
	static float JumpApex(PlayerScript player, float hold, bool doubleJump)
	{
		float apex = 0f;
		MessageManagerScript.JumpEvent(true);
		EngineLoop.Run(hold);
		MessageManagerScript.JumpEvent(false);
		if(doubleJump) {
			EngineLoop.Run(.1f);
			MessageManagerScript.JumpEvent(true);
			EngineLoop.Run(.1f);
			MessageManagerScript.JumpEvent(false);
		}
		Play.Until(() => {
			apex = Mathf.Max(apex, player.transform.position.y);
			return player.rigidbody.velocity.y == 0f && player.transform.position.y < 1.1f;
		}, 5f);
		EngineLoop.Run(.6f);
		return apex;
	}

	[Fact]
	public void HoldingJumpGoesHigherAndADoubleJumpHigherStill()
	{
		DemoScene.New();
		PlayerScript player = Play.OnFloor(500f);
		EngineLoop.Run(.5f);

		float jump = JumpApex(player, .02f, false);
		float longJump = JumpApex(player, .4f, false);
		float doubleJump = JumpApex(player, .02f, true);
		// A tap reaches between 5 and 7; holding 0.4 s adds over 0.2, and a second press adds over
		// 2 more.
		Assert.InRange(jump, 5f, 7f);
		Assert.True(longJump > jump + .2f);
		Assert.True(doubleJump > longJump + 2f);
	}

	[Fact]
	public void BoostedFlipsScoreInSteps()
	{
		Hud hud = DemoScene.New();
		DemoScene.SaveChoices("Boy", "Leop", 0f);
		PlayerScript player = Play.OnFloor(10f);
		List<float> flipScores = new List<float>();
		// Each positive FlipCount report is collected; the values are the flip scores, and they
		// must add up to the score gain.
		MessageManagerScript.SetStatEventList += (stat, value) => { if(stat == "FlipCount" && value > 0f) flipScores.Add(value); };
		EngineLoop.Run(.5f);
		// The first short press only jumps off the floor; the loop's presses are the flips.
		MessageManagerScript.JumpEvent(true);
		EngineLoop.Run(.1f);
		MessageManagerScript.JumpEvent(false);
		float score = hud.Stat("Score");

		// Each press in the air flips once the last flip has ended
		for(int i = 0; i < 5; i++) {
			EngineLoop.Run(.1f);
			MessageManagerScript.JumpEvent(true);
			EngineLoop.Run(.8f);
			MessageManagerScript.JumpEvent(false);
		}
		Assert.Equal(new float[] { 50f, 100f, 250f, 1000f, 1250f }, flipScores);
		// The flip scores add to 50 + 100 + 250 + 1000 + 1250 = 2650.
		Assert.Equal(score + 2650f, hud.Stat("Score"), 1);
	}

	[Fact]
	public void AttackDashesForwardWithoutGravityForHalfASecond()
	{
		DemoScene.New();
		PlayerScript player = Play.OnFloor(100f);
		EngineLoop.Run(1f);
		MessageManagerScript.AttackEvent();
		// The attack sets forward speed and turns gravity off at once; after 0.3 s the clip is
		// still Attack, and gravity is back by 0.6 s.
		Assert.Equal(12.5f, player.rigidbody.velocity.x);
		Assert.False(player.rigidbody.useGravity);
		EngineLoop.Run(.3f);
		Assert.Equal("Attack", Play.Rider(player).CurrentClip);
		EngineLoop.Run(.3f);
		Assert.True(player.rigidbody.useGravity);
	}

	[Fact]
	public void DirectionChangeTurnsAirControl()
	{
		DemoScene.New();
		// No floor is added, so the player starts high in the air and stays airborne for the whole
		// check.
		PlayerScript player = DemoScene.AddPlayer(new Vector3(0f, 50f, 0f));
		EngineLoop.Step();
		MessageManagerScript.DirectionChangeEvent(Vector3.left);
		EngineLoop.Run(.5f);
		Assert.True(player.rigidbody.velocity.x < -1f);
	}

	[Theory]
	[InlineData(1)]
	[InlineData(3)]
	public void ARailCarriesThePlayerToItsEndWithSlidesCappedAtTheMaximum(int framesPerFixedStep)
	{
		Hud hud = DemoScene.New();
		PlayerScript player = Play.OnFloor(10f);
		// With 1 or 3 frames per fixed step, the results must not depend on how frames and physics
		// steps line up.
		EngineLoop.FramesPerFixedStep = framesPerFixedStep;
		DemoScene.AddRail(new Vector3(11f, -1f, 0f), new Vector3(411f, -1f, 0f));
		float maxSlideCount = 0f;
		// The rail takes the player over as a kinematic body; the floor ends at x = 10, just
		// before the rail starts at x = 11.
		Assert.True(Play.Until(() => player.rigidbody.isKinematic, 3f));
		float score = hud.Stat("Score");
		float distance = hud.Stat("Distance");
		Assert.True(Play.Until(() => {
			maxSlideCount = Mathf.Max(maxSlideCount, hud.Stat("SlideCount"));
			// On every frame of the ride the player stays above the rail's height of -1.
			Assert.True(player.transform.position.y > -1f);
			return player.rigidbody.isKinematic == false;
		}, 20f));

		// Leaving the rail happens at its end, x = 411, at a speed of 22.5.
		Assert.InRange(player.transform.position.x, 410f, 412f);
		Assert.Equal(22.5f, player.rigidbody.velocity.x, 1);
		Assert.Equal(10f, maxSlideCount);
		// A 400-unit rail at the slide rate of 5 per unit gives over 2000 points.
		Assert.True(hud.Stat("Score") - score > 5f * 400f);
		// Each frame counts only its own travel, however many frames a fixed step has
		Assert.InRange(hud.Stat("Distance") - distance, 385f, 400f);
	}

	[Fact]
	public void ADeathVolumeWithoutASaveEndsTheRoundAfterItsDelay()
	{
		Hud hud = DemoScene.New();
		PlayerScript player = Play.OnFloor(500f);
		// After 10.5 s the start's grace time has passed, and no saved board gives a free save.
		EngineLoop.Run(10.5f);
		player.SendMessage("OnDeathVolumeEnter", SendMessageOptions.RequireReceiver);
		// The death event is raised within 2.4 s, but the summary level loads only between 2.4 and
		// 2.6 s.
		EngineLoop.Run(2.4f);
		Assert.Contains("PlayerDeathVolume", hud.m_Events);
		Assert.Equal(string.Empty, Application.loadedLevelName);
		EngineLoop.Run(.2f);
		Assert.Equal("Scene_Summary", Application.loadedLevelName);
		Assert.False(player);
		// Once the round ends, the player is destroyed and the stat subscribers are cleared.
		Assert.Null(MessageManagerScript.SetStatEventList);
	}

	[Fact]
	public void AFreeSaveWhileBoostingLiftsThePlayerBackToAFloor()
	{
		Hud hud = DemoScene.New();
		DemoScene.SaveChoices("Boy", "Eye", 0f);
		PlayerScript player = Play.OnFloor(250f);
		// A gap from x = 250 to 270 makes the player fall; the boost pickup supplies the free
		// saves.
		DemoScene.AddSurface("Floor", DemoScene.RunOn, new Vector3(270f, 0f, 0f), new Vector3(600f, 0f, 0f));
		DemoScene.AddUpgrade(new Vector3(20f, 1f, 0f), "Boost", 8);
		Assert.True(Play.Until(() => player.transform.position.y < -3f, 20f));
		// The fall happens after 10 s, past the start's grace, so only a free save can rescue the
		// player.
		Assert.True(Time.time > 10f);
		player.SendMessage("OnDeathVolumeEnter", SendMessageOptions.RequireReceiver);

		// The rescue puts the player on the far floor, and it stays at standing height there
		// without a death event.
		Assert.True(Play.Until(() => player.transform.position.x > 275f && player.transform.position.y < 1.1f, 10f));
		EngineLoop.Run(3f);
		Assert.InRange(player.transform.position.y, .9f, 1.1f);
		Assert.DoesNotContain("PlayerDeathVolume", hud.m_Events);
		Assert.Equal(string.Empty, Application.loadedLevelName);
	}

	[Fact]
	public void TouchingABankItemCollectsItWithItsEffect()
	{
		DemoScene.New();
		PlayerScript player = Play.OnFloor(100f);
		BankCollectScript bank = DemoScene.AddBank(new Vector3(10f, 1f, 0f));
		bank.m_CurrentValue = 2f;
		// A collected item is destroyed, and Unity's destroyed-object check makes the reference
		// compare as false.
		Assert.True(Play.Until(() => bank == false, 2f));

		Transform effect = player.m_BankCollectEffectRefList[0];
		Assert.Equal(10f, effect.position.x);
		Assert.True(effect.particleSystem.isPlaying);
		// The effect plays where the item was, every particle system tinted yellow.
		Assert.All(effect.GetComponentsInChildren<ParticleSystem>(), system => Assert.Equal(Color.yellow, system.startColor));
	}

	[Fact]
	public void ABoostPickupBoostsForItsTime()
	{
		DemoScene.New();
		PlayerScript player = Play.OnFloor(300f);
		// A count of 1 gives one boost; one second after pickup both sprites play BoardRun at over
		// 13 speed.
		UpgradeCollectScript upgrade = DemoScene.AddUpgrade(new Vector3(10f, 1f, 0f), "Boost", 1);
		Assert.True(Play.Until(() => upgrade == false, 2f));
		EngineLoop.Run(1f);
		Assert.Equal("BoardRun", Play.Rider(player).CurrentClip);
		// The board plays along without restarting its clip
		Assert.Equal("BoardRun", Play.Board(player).CurrentClip);
		Assert.True(Play.Board(player).ClipTime > .5f);
		Assert.True(player.rigidbody.velocity.x > 13f);

		// By 5.2 s after pickup the boost has ended: the rider runs and the board is hidden.
		EngineLoop.Run(4.2f);
		Assert.Equal("Run", Play.Rider(player).CurrentClip);
		Assert.False(Play.Board(player).renderer.enabled);
	}

	[Fact]
	public void AnItemTriggerUnderMagnetCreditAndDoubleCreditRaisesAndPullsTheItem()
	{
		DemoScene.New();
		DemoScene.SaveChoices("PimpDroid", "Basic", 0f);
		PlayerScript player = Play.OnFloor(300f);
		UpgradeCollectScript magnet = DemoScene.AddUpgrade(new Vector3(5f, 1f, 0f), "Magnet", 2);
		UpgradeCollectScript credit = DemoScene.AddUpgrade(new Vector3(6f, 1f, 0f), "Credit", 2);
		BankCollectScript bank = DemoScene.AddBank(new Vector3(60f, 8f, 0f));
		// Both pickups at x = 5 and 6 must be collected before the item trigger is sent.
		Assert.True(Play.Until(() => magnet == false && credit == false, 2f));

		player.SendMessage("OnItemTrigger", bank.gameObject, SendMessageOptions.RequireReceiver);
		// With credit active, the triggered item's value reads 4.
		Assert.Equal(4f, bank.m_CurrentValue);
		Assert.True(Play.Until(() => bank == false, 2f));
		// The item, at x = 60 and y = 8, is collected while the player is still short of x = 50,
		// so it was pulled to the player.
		Assert.True(player.transform.position.x < 50f);
		Assert.Equal(Color.cyan, player.m_BankCollectEffectRefList[0].particleSystem.startColor);
	}

	[Fact]
	public void AWallPushesThePlayerBack()
	{
		DemoScene.New();
		PlayerScript player = Play.OnFloor(100f);
		// The wall is vertical at x = 20 from y = 0 to 20; jumping into it must turn the forward
		// speed negative.
		DemoScene.AddSurface("Wall", DemoScene.RunOn, new Vector3(20f, 0f, 0f), new Vector3(20f, 20f, 0f));
		Assert.True(Play.Until(() => player.transform.position.x > 15f, 3f));
		MessageManagerScript.JumpEvent(true);
		Assert.True(Play.Until(() => player.rigidbody.velocity.x < 0f, 1f));
		EngineLoop.Run(.5f);
		Assert.True(player.transform.position.x < 19f);
	}

	[Fact]
	public void BrakeDropsToRunSpeed()
	{
		DemoScene.New();
		DemoScene.SaveChoices("Boy", "Leop", 0f);
		PlayerScript player = Play.OnFloor(100f);
		EngineLoop.Run(1f);
		// The Leop board's start boost is above run speed; brake sets it straight back to 10.
		Assert.True(player.rigidbody.velocity.x > 12f);
		player.SendMessage("OnBrakePlayer", SendMessageOptions.RequireReceiver);
		Assert.Equal(10f, player.rigidbody.velocity.x);
	}

	[Fact]
	public void RecenteringTheWorldKeepsTheDistance()
	{
		Hud hud = DemoScene.New();
		PlayerScript player = Play.OnFloor(100f);
		EngineLoop.Run(1f);
		float distance = hud.Stat("Distance");
		Vector3 shift = new Vector3(-50f, 0f, 0f);
		foreach(string tag in new string[] { "Floor", "Player" })
			GameObject.FindWithTag(tag).transform.position += shift;
		MessageManagerScript.RecenterPlayerEvent(shift);
		EngineLoop.Step();
		// The shift of -50 is not counted as travel: distance grows by at most 1 in that frame.
		Assert.InRange(hud.Stat("Distance") - distance, 0f, 1f);
	}

	[Fact]
	public void RestartRemovesThePlayerAndItsSubscriptions()
	{
		DemoScene.New();
		PlayerScript player = Play.OnFloor(100f);
		EngineLoop.Step();
		MessageManagerScript.RestartGameEvent();
		EngineLoop.Step();
		// After the restart the player is destroyed and its subscriptions are removed.
		Assert.False(player);
		Assert.Null(MessageManagerScript.JumpEventList);
		Assert.Null(MessageManagerScript.RestartGameEventList);
	}

	[Fact]
	public void TheRiderPlaysTheClipOfWhatItDoes()
	{
		DemoScene.New();
		PlayerScript player = Play.OnFloor(20f);
		// The track drops half a unit from the floor onto a slide, goes down a slope to -5.5, runs
		// flat, rises back to -0.5 and ends above a floor at -10.
		Vector3[] track = { new Vector3(20f, -.5f, 0f), new Vector3(40f, -.5f, 0f), new Vector3(50f, -5.5f, 0f),
			new Vector3(70f, -5.5f, 0f), new Vector3(80f, -.5f, 0f) };
		for(int i = 1; i < track.Length; i++)
			DemoScene.AddSurface("Slide", DemoScene.SlideOn, track[i - 1], track[i]);
		DemoScene.AddSurface("Floor", DemoScene.RunOn, new Vector3(80f, -10f, 0f), new Vector3(300f, -10f, 0f));
		List<string> clips = new List<string>();
		EngineLoop.Step();
		Play.Until(() => {
			string clip = Play.Rider(player).CurrentClip;
			if(clips.Count == 0 || clips[clips.Count - 1] != clip)
				clips.Add(clip);
			return player.transform.position.x > 100f;
		}, 10f);
		// Only changes of clip are recorded; the drop onto the slide plays Jump before Slide.
		Assert.Equal(new string[] { "Run", "Jump", "Slide", "SlideDown", "Slide", "SlideUp" }, clips.GetRange(0, 6));

		// A flip without boost plays its clip once, then the jump again while still in the air
		MessageManagerScript.JumpEvent(true);
		EngineLoop.Run(.1f);
		MessageManagerScript.JumpEvent(false);
		EngineLoop.Run(.1f);
		MessageManagerScript.JumpEvent(true);
		Assert.True(Play.Until(() => Play.Rider(player).CurrentClip == "Flip", .5f));
		Assert.True(Play.Until(() => Play.Rider(player).CurrentClip == "Jump", 1f));
		// The flip and the return to Jump happen before landing on the floor at -10.
		Assert.True(player.transform.position.y > -5f);
		MessageManagerScript.JumpEvent(false);

		Play.Until(() => Play.Rider(player).CurrentClip == "Run", 5f);
		MessageManagerScript.AttackEvent();
		EngineLoop.Run(.3f);
		Assert.Equal("Attack", Play.Rider(player).CurrentClip);
	}
}
