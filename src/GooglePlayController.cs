/*
 * Wraps the Google Play connection. It stores in preferences whether the last session was
 * connected and reconnects on start if so. It shows the sign-in button while disconnected and
 * offers static helpers that unlock achievements and post scores only when connected. Its event
 * handlers are added in Start and removed in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GooglePlayController : MonoBehaviour
{
	private GameObject GoogleSignIn;

	/// <summary>
	/// Static, so it survives scene loads; an id is recorded only after a connected unlock, so each
	/// achievement is sent at most once per run.
	/// </summary>
	static Dictionary<string, bool> mUnlockedAchievements = new Dictionary<string, bool>();

	private void Awake ()
	{
		// Needs a child named SignIn; without one, FindChild gives null and this line throws.
		GoogleSignIn = transform.FindChild ("SignIn").gameObject;
	}

	void Start () 
	{
		GooglePlayConnection.ActionPlayerDisconnected += ActionPlayerDisconnected;
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;

		StartCoroutine (GPConnectionStatus());

		// GP_S is written by the two handlers below; the default means a first launch stays
		// disconnected until the player signs in.
		if (PlayerPrefs.GetString ("GP_S", "Disconnected") == "Connected") {
			GooglePlaySignIn ();	
				}
	}

	private void ActionPlayerDisconnected() {
		PlayerPrefs.SetString ("GP_S", "Disconnected");
	}

	private void ActionConnectionResultReceived(GooglePlayConnectionResult result) {
		if (result.IsSuccess) {
			PlayerPrefs.SetString ("GP_S", "Connected");
		} else {
			PlayerPrefs.SetString ("GP_S", "Disconnected");
		}
		
		PlayerPrefs.Save ();
	}

	public void GooglePlaySignIn()
	{
		SA_Singleton<GooglePlayConnection>.instance.connect();
	}

	public void LoadHighscore()
	{
		SA_Singleton<GooglePlayManager>.instance.ShowLeaderBoardsUI ();

		if (GooglePlayConnection.state == GPConnectionState.STATE_DISCONNECTED || GooglePlayConnection.state == GPConnectionState.STATE_UNINITIALIZED) {
			GooglePlaySignIn ();
		}
	}

	public void LoadAchievements()
	{
		SA_Singleton<GooglePlayManager>.instance.ShowAchievementsUI ();

				if (GooglePlayConnection.state == GPConnectionState.STATE_DISCONNECTED || GooglePlayConnection.state == GPConnectionState.STATE_UNINITIALIZED) {
			GooglePlaySignIn ();
		}
	}

	IEnumerator GPConnectionStatus()
	{
		while (true) 
		{
			// Polls once a second; a state outside the four checked leaves the button as it is.
			yield return new WaitForSeconds (1.0f);

			if (GooglePlayConnection.state == GPConnectionState.STATE_DISCONNECTED || GooglePlayConnection.state == GPConnectionState.STATE_UNINITIALIZED) 
			{
				GoogleSignIn.SetActive (true);
			}

			else if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED || GooglePlayConnection.state == GPConnectionState.STATE_CONNECTING) 
			{
				GoogleSignIn.SetActive (false);
			}
		}
	}

	public static void UnlockAchievement(string achId)
	{
		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED && mUnlockedAchievements.ContainsKey(achId) == false) {
			SA_Singleton<GooglePlayManager>.instance.UnlockAchievement(achId);
			mUnlockedAchievements[achId] = true;
		}
	}

	public static void IncrementAchievement(string achID)
	{		
		// Unlike UnlockAchievement, increments are not deduplicated.
		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
			SA_Singleton<GooglePlayManager>.instance.IncrementAchievement(achID, 1);
	}

	public static void PostToLeaderboard(int score, string id)
	{
		if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) SA_Singleton<GooglePlayManager>.instance.SubmitScore(id, score);
	}

	void OnDestroy()
	{
		GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
		GooglePlayConnection.ActionPlayerDisconnected -= ActionPlayerDisconnected;
	}
}
