/*
 * Checks that each menu button reaches its outside service. Every test builds the button on a
 * freshly reset engine, sends it "OnActivate" with RequireReceiver, so a missing handler fails the
 * test, and compares a static service counter with its value read just before. Reading that
 * baseline first keeps the check independent of counts left over from earlier tests.
 */
using UnityEngine;
using Xunit;

/// <summary>Each menu button as the UI activates it, asking its outside service.</summary>
public class MenuButtonTests
{
	/// <summary>
	/// Resets the engine, adds the button component to a new object, and runs one frame before the
	/// caller activates it.
	/// </summary>
	static GameObject Button<T>() where T : Component, new()
	{
		EngineLoop.Reset();
		GameObject button = new GameObject(typeof(T).Name);
		button.AddComponent<T>();
		EngineLoop.Step();
		return button;
	}

	[Fact]
	public void FacebookLogsInOnceTheServiceIsReady()
	{
		GameObject button = Button<FacebookLoginScript>();
		int logins = Facebook.LoginRequests;
		// Before the service has answered its start-up, activating must not request a login.
		button.SendMessage("OnActivate", SendMessageOptions.RequireReceiver);
		Assert.Equal(logins, Facebook.LoginRequests);

		Facebook.AnswerInit();
		button.SendMessage("OnActivate", SendMessageOptions.RequireReceiver);
		Assert.Equal(logins + 1, Facebook.LoginRequests);
	}

	[Fact]
	public void HeyZapChecksIn()
	{
		int checkIns = HeyZap.CheckIns;
		Button<HeyZapCheckinScript>().SendMessage("OnActivate", SendMessageOptions.RequireReceiver);
		Assert.Equal(checkIns + 1, HeyZap.CheckIns);
	}

	[Fact]
	public void HeyZapShowsTheLeaderboard()
	{
		int shows = HeyZap.LeaderboardShows;
		Button<HeyZapLeaderboardScript>().SendMessage("OnActivate", SendMessageOptions.RequireReceiver);
		Assert.Equal(shows + 1, HeyZap.LeaderboardShows);
	}

	[Fact]
	public void ChartBoostShowsMoreApps()
	{
		int shows = ChartBoost.MoreAppsShows;
		Button<MoreGamesChartBoostButtonScript>().SendMessage("OnActivate", SendMessageOptions.RequireReceiver);
		Assert.Equal(shows + 1, ChartBoost.MoreAppsShows);
	}
}
