/*
 * Runs one round of play. It resets the shared static score state, stages the intro, then polls
 * the static GameOver flag, which player collision sets. On game over it saves the best score, XP
 * and death count, posts leaderboards and achievements, and shows the menu. Score and BonusScore
 * are also written by the road controller's coroutines, and the menu buttons call Menu, Restart,
 * Paused and Resume.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ControllerOfGame : MonoBehaviour
{
	public static bool GameOver;
	public static int Score;
	public static int BonusScore;

	public GameObject hudUI;
	public GameObject controlUI;
	public GameObject carController;
	public GameObject roadController;
	public RoadController roadControllerScript;

	public GameObject player;
	public PlayerAnimation playerAnimationScript;
	public AudioClip preTheme;

	public GameObject gameOverMenu;
	public GameObject pausedMenu;
	public GameObject pauseButton;
	public Text gameOverScore;
	public Text gameOverBest;
	public Text gameOverTotalXP;
	public Text gameOverRoundXP;
	public Text gameOverDeaths;

	public Text hudBonusScore;
	public Text hudScore;

	void Awake()
	{
		// Time.timeScale is global and survives scene loads, so it is reset here in case the last
		// scene was left while Paused had set it to 0.
		Time.timeScale = 1;

		Score = 0;
		BonusScore = 0;

		if (PlayerPrefs.GetString ("SOUND") == "OFF") AudioListener.volume = 0.0f;
		PlayerPrefs.GetFloat ("Death_Count", 0);
	}

	void Start () 
	{
		StartCoroutine(RunGame());
	}

	/// <summary>
	/// The waits stage the intro: cars start first, the player animation follows one second later,
	/// and controls, music, HUD and road come 1.5 seconds after that.
	/// </summary>
	IEnumerator RunGame()
	{
		GameOver = false;

		GetComponent<AudioSource>().PlayOneShot(preTheme);
		carController.SetActive(true);
		yield return new WaitForSeconds(1.0f);
		playerAnimationScript.enabled = true;
		yield return new WaitForSeconds(1.5f);

		StartCoroutine(updateScoreUI());
		controlUI.SetActive (true);
		GetComponent<AudioSource>().Play ();
		hudUI.SetActive (true);

		roadControllerScript.enabled = true;
		roadController.SetActive (true);
		StartCoroutine (AchievementChecker ());

		while (true)
		{
			if (GameOver)
			{
				GetComponent<AudioSource>().Stop();

				roadController.SetActive (false);
				hudUI.SetActive (false);
				controlUI.SetActive (false);

				if (Score >= PlayerPrefs.GetInt ("BEST")) PlayerPrefs.SetInt ("BEST", Score);

				// Score/10 is integer division, so a score of 1234 adds 123 XP, the same figure
				// shown as round XP below.
				PlayerPrefs.SetFloat ("XP", PlayerPrefs.GetFloat ("XP") + Score/10);
				PlayerPrefs.SetFloat ("Death_Count",PlayerPrefs.GetFloat ("Death_Count") + 1);

				gameOverBest.text = PlayerPrefs.GetInt ("BEST").ToString();
				gameOverScore.text = Score.ToString ();

				gameOverDeaths.text = PlayerPrefs.GetFloat ("Death_Count").ToString ();

				gameOverRoundXP.text = (Score/10).ToString();

				UpdateTotalXP ();
					
				// Leaderboard posts are skipped for scores of 200000 or more; the posting helper
				// itself does nothing unless connected.
				if (Score < 200000) 
				{
					GooglePlayController.PostToLeaderboard(Score, "leaderboard_highscore");
					GooglePlayController.PostToLeaderboard ((int)PlayerPrefs.GetFloat ("XP"), "leaderboard_total_xp");
					GooglePlayController.PostToLeaderboard ((int)PlayerPrefs.GetFloat ("Death_Count"), "leaderboard_total_deaths");
				}

				if (PlayerPrefs.GetFloat ("XP") >= 10000) 
				{
					GooglePlayController.UnlockAchievement ("achievement_experienced");
				}

				if (PlayerPrefs.GetFloat ("Death_Count") >= 50) 
				{
					GooglePlayController.UnlockAchievement ("achievement_immortal");
				}

				PlayerPrefs.Save ();

				// WaitForSeconds uses scaled time, so at 0.35 speed this 0.5-second wait gives
				// about 1.43 real seconds of slow motion before the menu appears.
				Time.timeScale = 0.35f;
				yield return new WaitForSeconds(0.5f);
				Time.timeScale = 1;
				gameOverMenu.SetActive (true);

				break;
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	public void UpdateTotalXP()
	{
		gameOverTotalXP.text = PlayerPrefs.GetFloat ("XP").ToString ();	
	}

	/// <summary>
	/// Once a second, unlocks the achievement for the band the score is in. Only one band fires per
	/// tick, so a score of 600 unlocks only the 500 achievement on that tick. Repeats are filtered
	/// by UnlockAchievement.
	/// </summary>
	IEnumerator AchievementChecker() 
	{
		while(!GameOver)
		{
			if (Score >= 100 && Score < 250)
			{
				GooglePlayController.UnlockAchievement ("achievement_100_meters");
			}

			else if (Score >= 250 && Score < 500)
			{
				GooglePlayController.UnlockAchievement ("achievement_250_meters");
			}

			else if (Score >= 500 && Score < 1000)
			{
				GooglePlayController.UnlockAchievement ("achievement_500_meters");
			}

			else if (Score >= 1000 && Score < 2000) 
			{
				GooglePlayController.UnlockAchievement ("achievement_1000_meters");
			}

			else if (Score >= 2000 && Score < 5000) 
			{
				GooglePlayController.UnlockAchievement ("achievement_2000_meters");
			}

			else if (Score >= 5000) 
			{
				GooglePlayController.UnlockAchievement ("achievement_5000_meters");
			}

			yield return new WaitForSeconds (1.0f);
		}
	}

	/// <summary>
	/// Keeps running after game over; from then on it only zeroes the bonus text, and the score
	/// label keeps its last value.
	/// </summary>
	IEnumerator updateScoreUI()
	{
		while (true) 
		{	
			if (!GameOver)
			{
				hudScore.text = string.Empty + Score;
				hudBonusScore.text = string.Empty + BonusScore;
			}

			else hudBonusScore.text = "0";

			yield return new WaitForSeconds (0.1f);
		}
	}

	public void Menu()
	{
		Application.LoadLevel(0);	
	}

	public void Restart()
	{
		Application.LoadLevel(1);
	}

	public void Resume()
	{
		GetComponent<AudioSource> ().Play ();
		pausedMenu.SetActive (false);
		pauseButton.SetActive (true);
		Time.timeScale = 1;
	}

	public void Paused()
	{
		GetComponent<AudioSource> ().Pause ();
		pausedMenu.SetActive (true);
		pauseButton.SetActive (false);
		// A time scale of 0 also stalls every WaitForSeconds coroutine, such as scoring and
		// spawning, until Resume sets it back to 1.
		Time.timeScale = 0;
	}

}
