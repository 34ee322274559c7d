/*
 * Drives a scripted run through the demo level and prints what happens. The level is built after
 * DemoScene.New, because New's reset would wipe the saved choices. The gap in the floor between x
 * = 250 and x = 270 is where the player can fall. Each frame steps the engine, prints newly heard
 * HUD events, fires at most one cue and, every 50 frames, prints a status line. The menu part then
 * resets the scene, starts four button scripts, answers the Facebook init and sends OnActivate to
 * all of them.
 */
using System;
using UnityEngine;

/// <summary>
/// Plays the host's part: sets the shop's saved choices, builds a small level, runs frames, sends
/// the input and the level's messages, and prints what a HUD hears once a game second. Then it
/// activates each menu button once.
/// </summary>
public static class Program
{
	class Cue
	{
		public Func<bool> m_When;
		public string m_Say;
		public Action m_Do;
	}

	static Cue At(Func<bool> when, string say, Action action)
	{
		Cue cue = new Cue();
		cue.m_When = when;
		cue.m_Say = say;
		cue.m_Do = action;
		return cue;
	}

	public static void Main()
	{
		Hud hud = DemoScene.New();
		DemoScene.SaveChoices("PimpDroid", "Basic", 123456f);
		DemoScene.AddSurface("Floor", DemoScene.RunOn, new Vector3(-5f, 0f, 0f), new Vector3(60f, 0f, 0f));
		DemoScene.AddSurface("Slide", DemoScene.SlideOn, new Vector3(60f, -.5f, 0f), new Vector3(110f, -.5f, 0f));
		DemoScene.AddSurface("Floor", DemoScene.RunOn, new Vector3(110f, -1f, 0f), new Vector3(250f, -1f, 0f));
		DemoScene.AddSurface("Floor", DemoScene.RunOn, new Vector3(270f, -1f, 0f), new Vector3(400f, -1f, 0f));
		PlayerScript player = DemoScene.AddPlayer(new Vector3(0f, 1f, 0f));
		BankCollectScript bank = DemoScene.AddBank(new Vector3(20f, 1f, 0f));
		DemoScene.AddUpgrade(new Vector3(150f, 0f, 0f), "Boost", 1);
		Transform body = player.transform;

		// Cues are checked strictly in order. Only the next cue is tested, so each one waits for
		// the cue before it, even when its own condition already holds.
		Cue[] cues = {
			At(() => body.position.x > 10f, "the bank item's trigger sends OnItemTrigger", () => player.SendMessage("OnItemTrigger", bank.gameObject, SendMessageOptions.DontRequireReceiver)),
			At(() => bank == false, "bank item collected", () => Console.WriteLine("  effect colour {0}", player.m_BankCollectEffectRefList[0].particleSystem.startColor)),
			At(() => body.position.x > 40f, "jump held (long jump)", () => MessageManagerScript.JumpEvent(true)),
			At(() => body.position.x > 48f, "jump released", () => MessageManagerScript.JumpEvent(false)),
			At(() => body.position.x > 170f, "jump pressed under boost", () => MessageManagerScript.JumpEvent(true)),
			At(() => body.position.x > 173f, "jump released", () => MessageManagerScript.JumpEvent(false)),
			At(() => body.position.x > 176f, "jump pressed again: double jump and flip", () => MessageManagerScript.JumpEvent(true)),
			At(() => body.position.x > 180f, "jump released", () => MessageManagerScript.JumpEvent(false)),
			At(() => body.position.y < -6f, "the player falls into the death volume", () => player.SendMessage("OnDeathVolumeEnter", SendMessageOptions.DontRequireReceiver)),
		};

		int nextCue = 0, heard = 0, frame = 0;
		// At the default 0.02-second step and a time scale of 1, the 40-second cap is 2000 frames.
		while(Application.loadedLevelName != "Scene_Summary" && Time.time < 40f) {
			EngineLoop.Step();
			frame++;
			for(; heard < hud.m_Events.Count; heard++)
				Console.WriteLine("{0,5:F2}s  HUD hears {1}", Time.time, hud.m_Events[heard]);
			if(nextCue < cues.Length && cues[nextCue].m_When()) {
				Console.WriteLine("{0,5:F2}s  {1}", Time.time, cues[nextCue].m_Say);
				cues[nextCue++].m_Do();
			}
			// Fifty frames are one game second at that step. The player check skips the status
			// line once the scene change has destroyed the player.
			if(frame % 50 == 0 && player) {
				Console.WriteLine("{0,5:F2}s  at {1}  Distance {2,6:F1}  Score {3,7:F1}  SlideCount {4}  FlipCount {5}  clip {6}",
					Time.time, body.position, hud.Stat("Distance"), hud.Stat("Score"), hud.Stat("SlideCount"), hud.Stat("FlipCount"),
					player.GetComponentsInChildren<tk2dAnimatedSprite>()[0].CurrentClip);
			}
		}
		Console.WriteLine("{0,5:F2}s  scene loaded: {1}", Time.time, Application.loadedLevelName);

		// The menu: the UI sends OnActivate to each button
		EngineLoop.Reset();
		GameObject menu = new GameObject("Menu");
		menu.AddComponent<FacebookLoginScript>();
		menu.AddComponent<HeyZapCheckinScript>();
		menu.AddComponent<HeyZapLeaderboardScript>();
		menu.AddComponent<MoreGamesChartBoostButtonScript>();
		EngineLoop.Step();
		Facebook.AnswerInit();
		// With RequireReceiver, the stub prints an error if no button script has an OnActivate
		// method.
		menu.SendMessage("OnActivate", SendMessageOptions.RequireReceiver);
		Console.WriteLine("menu buttons activated: Facebook logins {0}, HeyZap check-ins {1}, HeyZap leaderboards {2}, ChartBoost more apps {3}",
			Facebook.LoginRequests, HeyZap.CheckIns, HeyZap.LeaderboardShows, ChartBoost.MoreAppsShows);
	}
}
