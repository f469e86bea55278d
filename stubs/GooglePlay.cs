// Stand-in for the Google Play Games plug-in, a sign-in service that cannot be had here: only the
// members that GooglePlayController calls. connect() signs in at once; the manager keeps what it is
// given (achievements, increments, each leaderboard's best score) and prints a line for each call.
using System;
using System.Collections.Generic;
using System.Linq;

public enum GPConnectionState { STATE_UNINITIALIZED, STATE_CONNECTING, STATE_CONNECTED, STATE_DISCONNECTED }

public class GooglePlayConnectionResult
{
	public bool IsSuccess;
}

public class SA_Singleton<T> where T : new()
{
	public static T instance = new T ();
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static GPConnectionState state = GPConnectionState.STATE_UNINITIALIZED;
#pragma warning disable 67 // raised by the real service when the player signs out, which never happens here
	public static event Action ActionPlayerDisconnected;
#pragma warning restore 67
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	public void connect ()
	{
		state = GPConnectionState.STATE_CONNECTED;
		Console.WriteLine ("[Google Play] signed in");
		ActionConnectionResultReceived?.Invoke (new GooglePlayConnectionResult { IsSuccess = true });
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	/// <summary>Every unlock call, in order.</summary>
	public readonly List<string> unlocked = new List<string> ();
	public readonly Dictionary<string, int> increments = new Dictionary<string, int> ();
	public readonly Dictionary<string, long> scores = new Dictionary<string, long> ();

	public void UnlockAchievement (string achievementId)
	{
		unlocked.Add (achievementId);
		Console.WriteLine ("[Google Play] achievement unlocked: " + achievementId);
	}

	public void IncrementAchievement (string achievementId, int numSteps)
	{
		increments [achievementId] = increments.GetValueOrDefault (achievementId) + numSteps;
		Console.WriteLine ("[Google Play] achievement " + achievementId + " now " + increments [achievementId]);
	}

	public void SubmitScore (string leaderboardId, long score)
	{
		scores [leaderboardId] = Math.Max (score, scores.GetValueOrDefault (leaderboardId, long.MinValue));
		Console.WriteLine ("[Google Play] score " + score + " submitted to " + leaderboardId);
	}

	public void ShowLeaderBoardsUI () => Console.WriteLine ("[Google Play] leaderboards: " + string.Join (", ", scores.Select (s => s.Key + " " + s.Value)));
	public void ShowAchievementsUI () => Console.WriteLine ("[Google Play] achievements: " + string.Join (", ", unlocked.Distinct ().Concat (increments.Select (i => i.Key + " x" + i.Value))));
}
