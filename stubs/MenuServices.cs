// Stand-ins for the outside sign-in and ad services that the menu buttons call (Facebook, HeyZap,
// ChartBoost; not rebuilt here). Each keeps what it was asked, so the host can show it.
using System;

public static class Facebook
{
	static Action s_OnInitComplete;

	public static int LoginRequests { get; private set; }

	/// <summary>Asks the service to get ready; onInitComplete is called once it answers.</summary>
	public static void Init(Action onInitComplete) { s_OnInitComplete = onInitComplete; }

	/// <summary>The host's part: the service answers that it is ready.</summary>
	public static void AnswerInit()
	{
		if(s_OnInitComplete != null)
			s_OnInitComplete();
	}

	public static void Login() { LoginRequests++; }
}

public static class HeyZap
{
	public static int CheckIns { get; private set; }
	public static int LeaderboardShows { get; private set; }

	public static void CheckIn() { CheckIns++; }
	public static void ShowLeaderboard() { LeaderboardShows++; }
}

public static class ChartBoost
{
	public static int MoreAppsShows { get; private set; }

	public static void ShowMoreApps() { MoreAppsShows++; }
}
