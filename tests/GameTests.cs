/*
 * Each test plays the game through the example's scenes and commands, then checks what is shown,
 * saved, played and posted. Launch puts back the statics a fresh process would have, loads a scene
 * and runs two frames. Load adds chosen PlayerPrefs, Quiet adds a round without traffic past its
 * intro, and Hit drives one collision through the stub's physics. Everything these tests touch,
 * from scene lists and scores to the stub's clock, is static, so parallel runs are switched off
 * and every test starts with Load or Quiet.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>The game played through the example's scenes as a person plays them.</summary>
public class GameTests
{
	static GooglePlayManager GooglePlay => GooglePlayManager.instance;
	static ControllerOfGame Game => Scenes.game;
	static GameObject Player => Scenes.player.gameObject;
	static List<GameObject> Pool => PoolManager.current.pooledObjects;
	/// <summary>
	/// Out holds the pooled vehicles that are active, that is, on the road.
	/// </summary>
	static IEnumerable<GameObject> Out => Pool.Where (o => o.activeSelf);

	/// <summary>A new launch: the statics of a new process, then the scene and its first frame.</summary>
	static void Launch (int scene)
	{
		// Statics outlive a test, so several are put back as a new process finds them: the
		// connection state, the Google Play manager, the private static dictionary of unlocked
		// achievements, the volume, the quit flag and the played-clip list. Seed 7 makes spawns
		// repeat from run to run.
		GooglePlayConnection.state = GPConnectionState.STATE_UNINITIALIZED;
		GooglePlayManager.instance = new GooglePlayManager ();
		((Dictionary<string, bool>)typeof (GooglePlayController).GetField ("mUnlockedAchievements", BindingFlags.NonPublic | BindingFlags.Static).GetValue (null)).Clear ();
		AudioListener.volume = 1;
		Application.quit = false;
		AudioSource.played.Clear ();
		UnityEngine.Random.InitState (7);
		Scenes.Register ();
		Application.LoadLevel (scene);
		// The first frame still runs whatever scene the last test left, and reaches the pending
		// load only at its end, which builds the scene and sends Awake and OnEnable. The second
		// frame sends Start and runs one full frame of the new scene.
		Application.RunFrame ();
		Application.RunFrame ();
	}

	/// <summary>Cleared PlayerPrefs but for the given key=value pairs, then a launch.</summary>
	static void Load (int scene, params string[] prefs)
	{
		PlayerPrefs.DeleteAll ();
		foreach (string pref in prefs)
			PlayerPrefs.SetString (pref.Split ('=') [0], pref.Split ('=') [1]);
		Launch (scene);
	}

	/// <summary>The game scene with no traffic spawning, up to the end of its intro.</summary>
	static void Quiet (params string[] prefs)
	{
		Load (1, prefs);
		// With the car controller off nothing spawns. 2.5 s, that is 125 frames, is the intro the
		// round plays before controls and road start.
		Game.carController.SetActive (false);
		Do ("wait 2.5");
	}

	/// <summary>A pooled car arrives on the chicken and is taken away after one frame.</summary>
	static void Hit ()
	{
		GameObject car = PoolManager.current.GetPooledObject ();
		// The car is placed on the chicken and activated, and the next frame's physics step finds
		// the new overlap and sends OnTriggerEnter2D. Deactivating it afterwards ends the pair
		// without an exit message, since the stub sends exits only for pairs whose colliders are
		// both still live, so the same car can hit again.
		car.transform.position = Player.transform.position;
		car.SetActive (true);
		Application.RunFrame ();
		car.SetActive (false);
	}

	static void Do (string command) => Scenes.Command (command);
	/// <summary>
	/// Shown needs the object and all its parents active. TextOf takes the first object of that
	/// name, shown or not.
	/// </summary>
	static bool Shown (string name) => Scenes.ui.Any (o => o.name == name && o.activeInHierarchy);
	static string TextOf (string name) => Scenes.ui.First (o => o.name == name).GetComponent<Text> ().text;

	[Fact]
	public void SoundSettingIsShownToggledAndSaved ()
	{
		Load (0);
		Do ("wait 0.1");
		Assert.True (Shown ("SoundOnSprite") && !Shown ("SoundOffSprite"));
		Do ("sound");
		Assert.True (Shown ("SoundOffSprite") && !Shown ("SoundOnSprite"));
		Assert.Equal (("OFF", 0f), (PlayerPrefs.GetString ("SOUND"), AudioListener.volume));
		Do ("soundon");
		Assert.Equal (("ON", 1f), (PlayerPrefs.GetString ("SOUND"), AudioListener.volume));
		Assert.True (Shown ("SoundOnSprite"));
	}

	[Fact]
	public void SoundOffOpensTheMenuMutedAndOnlyExactlyOffMutesTheGame ()
	{
		Load (0, "SOUND=OFF");
		Assert.Equal (0, AudioListener.volume);
		Assert.True (Shown ("SoundOffSprite") && !Shown ("SoundOnSprite"));
		Load (1, "SOUND=OFF");
		Assert.Equal (0, AudioListener.volume);
		Load (1, "SOUND=off");
		Assert.Equal (1, AudioListener.volume);
	}

	[Fact]
	public void UpgradeMenuTogglesAndEscapeClosesItBeforeQuitting ()
	{
		Load (0);
		Do ("upgrades");
		Assert.True (Shown ("upgradeMenu"));
		Do ("upgrades");
		Assert.False (Shown ("upgradeMenu"));
		Do ("upgrades");
		Do ("escape");
		Assert.False (Shown ("upgradeMenu") || Application.quit);
		Do ("escape");
		Assert.True (Application.quit);
	}

	[Fact]
	public void PlayLoadsTheGame ()
	{
		Load (0);
		Do ("play");
		Assert.Equal (1, Application.loadedLevel);
		Assert.NotNull (Scenes.player);
	}

	[Fact]
	public void StoreLinksOpenAndUnlockTheirAchievements ()
	{
		Load (0);
		Do ("wait 1");
		Do ("signin");
		Do ("link https://example.com");
		Assert.Equal ("https://example.com", Application.lastURL);
		Assert.Empty (GooglePlay.unlocked);
		Do ("link https://play.google.com/store/apps/details?id=com.examplestudio.ChickenCrossGame");
		Do ("link https://play.google.com/store/search?q=Example%20Studio&c=apps");
		Assert.Equal (new[] { "achievement_promoter", "achievement_2d_gamer" }, GooglePlay.unlocked);
		Assert.Equal ("https://play.google.com/store/search?q=Example%20Studio&c=apps", Application.lastURL);
	}

	[Fact]
	public void SignInIsSavedShownOnlyWhileDisconnectedAndRepeatedAtTheNextLaunch ()
	{
		Load (0);
		Do ("wait 1");
		Assert.True (Shown ("SignIn"));
		Do ("signin");
		Assert.Equal ("Connected", PlayerPrefs.GetString ("GP_S"));
		Do ("wait 1");
		Assert.False (Shown ("SignIn"));
		Launch (0);
		Assert.Equal (GPConnectionState.STATE_CONNECTED, GooglePlayConnection.state);
	}

	[Fact]
	public void NoSignInAtLaunchUnlessTheLastOneSucceeded ()
	{
		Load (0, "GP_S=Disconnected");
		Do ("wait 1");
		Assert.Equal (GPConnectionState.STATE_UNINITIALIZED, GooglePlayConnection.state);
		Assert.True (Shown ("SignIn"));
	}

	[Fact]
	public void LeaderboardsAndAchievementsShowAndSignIn ()
	{
		StringWriter output = new StringWriter ();
		Console.SetOut (output);
		Load (0);
		Do ("highscores");
		Assert.Equal (GPConnectionState.STATE_CONNECTED, GooglePlayConnection.state);
		Do ("achievements");
		Assert.Contains ("leaderboards", output.ToString ());
		Assert.Contains ("achievements", output.ToString ());
	}

	[Fact]
	public void FpsLabelIsSmoothed ()
	{
		Load (0);
		// Right after launch the label reads 2.0 ms. After 2 s of 0.02 s frames it has settled at
		// 20 ms, which is 1000 / 20 = 50 fps.
		Assert.Equal ("2.0 ms (500 fps)", GUI.labels.Single ());
		Do ("wait 2");
		Assert.Equal ("20.0 ms (50 fps)", GUI.labels.Single ());
	}

	[Fact]
	public void RoundIntroStartsCarsThenAnimationThenControlsAndRoad ()
	{
		Load (1);
		Assert.Equal ("preTheme", AudioSource.played.Single ());
		Assert.True (Game.carController.activeSelf && !Game.playerAnimationScript.enabled);
		Do ("wait 1.1");
		Assert.True (Game.playerAnimationScript.enabled && Game.playerAnimationScript.playerWalk.enabled);
		Assert.False (Shown ("controlUI") || Shown ("hudUI"));
		Do ("wait 1.4");
		Assert.True (Shown ("controlUI") && Shown ("hudUI") && Game.roadControllerScript.enabled);
		Assert.True (Game.GetComponent<AudioSource> ().isPlaying);
	}

	[Fact]
	public void TrafficSpawnsFromThePoolAboveTheChickenAndGoesBackAtTheBounds ()
	{
		Load (1, "Upgrade5Step=30");
		CarController cars = Game.carController.GetComponent<CarController> ();
		Do ("wait 2.4");
		Assert.Equal ((30, 2), (Pool.Count, Pool.Count (o => o.tag == "Truck")));
		Assert.Contains (Pool, o => o.name.StartsWith ("poolBike"));
		Assert.NotEqual (new[] { -4f, -1, 1, 4, -4, -1, 1, 4, -4, -1, 1, 4 }, cars.spawnPoints.Select (p => p.position.x));
		Assert.NotEmpty (Out);
		Assert.All (Out, car => Assert.True (car.transform.position.y >= -3 && car.transform.position.x > 0 == car.transform.rotation.z < 0));
		Do ("wait 0.2");
		Do ("special");
		Do ("wait 15");
		Assert.All (Out, car => Assert.True (car.transform.position.y > -7.6f));
		Assert.Contains (AudioSource.played, clip => clip.StartsWith ("horn"));
	}

	[Fact]
	public void TruckUpgradeLeavesNoTrucks ()
	{
		Load (1, "Upgrade3Step=20");
		Assert.DoesNotContain (Pool, o => o.tag == "Truck");
	}

	[Fact]
	public void StandingStillScrollsTheRoadScoresAndGrowsTheBonus ()
	{
		Quiet ("Upgrade2Step=2", "Upgrade4Step=20");
		float y = Game.roadControllerScript.mainRoad.transform.position.y;
		Do ("wait 1");
		// One second is 50 frames, in which the road has moved 4.5 units down, checked to one
		// decimal.
		Assert.Equal (y - 4.5f, Game.roadControllerScript.mainRoad.transform.position.y, 1);
		Assert.InRange (ControllerOfGame.Score, 9, 11);
		Assert.Equal (30, ControllerOfGame.BonusScore);
		Assert.Equal (ControllerOfGame.BonusScore.ToString (), TextOf ("hudBonusScore"));
		Do ("wait 10");
		// The road keeps moving down, yet after 10 s all three tiles are still between y -14 and
		// 11.8.
		Assert.All (new[] { Game.roadControllerScript.road1, Game.roadControllerScript.road2, Game.roadControllerScript.road3 },
			tile => Assert.InRange (tile.transform.position.y, -14f, 11.8f));
		// The shown score may lag the real one by one.
		Assert.InRange (int.Parse (TextOf ("hudScore")), ControllerOfGame.Score - 1, ControllerOfGame.Score);
	}

	[Fact]
	public void MovingBanksTheBonusAndStopsTheRoad ()
	{
		Quiet ("Upgrade2Step=2", "Upgrade4Step=20");
		Do ("wait 1");
		int banked = ControllerOfGame.Score + ControllerOfGame.BonusScore;
		Do ("left");
		Assert.Equal ((banked, 0), (ControllerOfGame.Score, ControllerOfGame.BonusScore));
		float y = Game.roadControllerScript.mainRoad.transform.position.y;
		Do ("wait 1");
		Assert.Equal (-5.25f * 1.02f, Player.transform.position.x, 2);
		Assert.Equal ((banked, y), (ControllerOfGame.Score, Game.roadControllerScript.mainRoad.transform.position.y));
		Do ("right");
		Do ("stop");
		Do ("wait 1");
		Assert.True (ControllerOfGame.Score > banked && ControllerOfGame.BonusScore > 0);
	}

	[Fact]
	public void SuperChickenIsBigYellowImmuneThenNormal ()
	{
		Quiet ("Upgrade5Step=2");
		Do ("special");
		Assert.Equal (("SuperPlayer", 4f, Color.yellow), (Player.tag, Player.transform.localScale.x, Player.GetComponent<SpriteRenderer> ().color));
		Assert.True (Shown ("rampageMode") && !Shown ("SpecialButton") && Scenes.player.superEffect.activeSelf);
		Hit ();
		Assert.False (ControllerOfGame.GameOver);
		Do ("wait 2.1");
		Assert.Equal ("2", TextOf ("rampageMode"));
		Do ("wait 2.1");
		Assert.Equal ((1.5f, Color.white), (Player.transform.localScale.x, Player.GetComponent<SpriteRenderer> ().color));
		Assert.False (Shown ("rampageMode") || Scenes.player.superEffect.activeSelf);
		Do ("wait 0.2");
		Assert.Equal ("Player", Player.tag);
	}

	[Fact]
	public void TrafficTakesTheLivesThenEndsTheRound ()
	{
		Load (1, "Upgrade1Step=1", "Upgrade1Cost=300");
		Assert.True (Shown ("life1"));
		// This allows up to 60 s of traffic and stops as soon as the round ends.
		for (int i = 0; i < 60 && !ControllerOfGame.GameOver; i++)
			Do ("wait 1");
		Assert.True (ControllerOfGame.GameOver);
		Assert.False (Shown ("life1"));
		Assert.Equal ("0", PlayerPrefs.GetString ("Upgrade1Step"));
		Assert.Equal ("", PlayerPrefs.GetString ("Upgrade1Cost"));
		Assert.True (Scenes.player.GetComponent<PlayerCollider> ().effect.activeSelf);
	}

	[Fact]
	public void AHitCostsALifeAndBlinksIgnoringHitsUntilNoLifeIsLeft ()
	{
		Quiet ("Upgrade1Step=2");
		Hit ();
		Assert.True (Shown ("life1") && !Shown ("life2"));
		Assert.False (Player.GetComponent<SpriteRenderer> ().enabled);
		Do ("wait 1");
		// A hit 1 s after the last one is ignored and life1 stays. One 2.1 s after the first
		// counts and takes life1, and one 2.1 s after that ends the round, as no life is left.
		Hit ();
		Assert.True (Shown ("life1"));
		Do ("wait 1.1");
		Hit ();
		Assert.False (Shown ("life1") || ControllerOfGame.GameOver);
		Do ("wait 2.1");
		Hit ();
		Assert.True (ControllerOfGame.GameOver);
		Assert.Equal (0, PlayerPrefs.GetFloat ("Upgrade1Step", -1));
	}

	[Fact]
	public void GameOverSavesShowsAndPostsTheRound ()
	{
		Quiet ("BEST=100000", "XP=9999", "Death_Count=49");
		SA_Singleton<GooglePlayConnection>.instance.connect ();
		Do ("wait 2");
		Hit ();
		int score = ControllerOfGame.Score;
		Do ("wait 0.2");
		Assert.Equal (0.35f, Time.timeScale);
		Do ("wait 1.5");
		Assert.Equal (1, Time.timeScale);
		Assert.True (Shown ("gameOverMenu") && !Shown ("hudUI"));
		// With round score s, total XP is 9999 + s / 10 in integer division, and deaths go from 49
		// to 50. BEST stays 100000 because the round did not beat it.
		Assert.Equal (new[] { score.ToString (), "100000", (9999 + score / 10).ToString (), (score / 10).ToString (), "50" },
			new[] { "gameOverScore", "gameOverBest", "gameOverTotalXP", "gameOverRoundXP", "gameOverDeaths" }.Select (TextOf));
		Assert.Equal ((100000, 9999f + score / 10, 50f), (PlayerPrefs.GetInt ("BEST"), PlayerPrefs.GetFloat ("XP"), PlayerPrefs.GetFloat ("Death_Count")));
		Assert.Equal (new long[] { score, 9999 + score / 10, 50 }, new[] { "leaderboard_highscore", "leaderboard_total_xp", "leaderboard_total_deaths" }.Select (id => GooglePlay.scores [id]));
		Assert.Equal (new[] { "achievement_experienced", "achievement_immortal" }, GooglePlay.unlocked.Where (id => !id.Contains ("meters")));
	}

	[Fact]
	public void BonusIsLostAtGameOverAndARoundOf200000PostsNothing ()
	{
		Quiet ("Upgrade2Step=2");
		SA_Singleton<GooglePlayConnection>.instance.connect ();
		// Moving restarts the road's scoring out of step with the round's check for game over.
		Do ("left");
		Do ("stop");
		Do ("wait 1.06");
		// The score is set just before the final hit, so the round ends at exactly 200000. XP then
		// gets 200000 / 10 and BEST becomes 200000, while no score reaches Google Play.
		ControllerOfGame.Score = 200000;
		Hit ();
		Do ("wait 2");
		Assert.Equal ((200000, 0), (ControllerOfGame.Score, ControllerOfGame.BonusScore));
		Assert.Equal ((200000 / 10f, "200000"), (PlayerPrefs.GetFloat ("XP"), PlayerPrefs.GetInt ("BEST").ToString ()));
		Assert.Empty (GooglePlay.scores);
	}

	[Fact]
	public void DistanceAchievementsUnlockWhilePlaying ()
	{
		Quiet ();
		SA_Singleton<GooglePlayConnection>.instance.connect ();
		Do ("wait 11");
		Assert.Equal ("achievement_100_meters", GooglePlay.unlocked.Single ());
	}

	[Fact]
	public void EachPassSendsOnlyItsTierAndEachIdOnce ()
	{
		Quiet ();
		SA_Singleton<GooglePlayConnection>.instance.connect ();
		// Scores are set directly. Each pass must unlock only the tier just reached, and a tier
		// already sent is not sent again.
		ControllerOfGame.Score = 2000;
		Do ("wait 3");
		ControllerOfGame.Score = 260;
		Do ("wait 1");
		ControllerOfGame.Score = 5000;
		Do ("wait 1");
		Assert.Equal (new[] { "achievement_2000_meters", "achievement_250_meters", "achievement_5000_meters" }, GooglePlay.unlocked);
	}

	[Fact]
	public void PauseFreezesTheRoundAndTheMusicUntilResume ()
	{
		Load (1, "Upgrade5Step=30");
		Do ("wait 2.5");
		Do ("special");
		Do ("pause");
		int score = ControllerOfGame.Score;
		Vector3[] cars = Out.Select (car => car.transform.position).ToArray ();
		Do ("wait 3");
		Assert.False (Game.GetComponent<AudioSource> ().isPlaying || Shown ("pauseButton"));
		Assert.Equal (score, ControllerOfGame.Score);
		Assert.Equal (cars, Out.Select (car => car.transform.position));
		Do ("resume");
		Do ("wait 1");
		Assert.True (Game.GetComponent<AudioSource> ().isPlaying && ControllerOfGame.Score > score && Shown ("pauseButton"));
	}

	[Fact]
	public void RestartAndMenuLeaveThePausedRound ()
	{
		Quiet ();
		Do ("pause");
		Do ("restart");
		Assert.Equal ((1, 1f, 0), (Application.loadedLevel, Time.timeScale, ControllerOfGame.Score));
		Assert.False (Shown ("pausedMenu"));
		Quiet ();
		Do ("pause");
		Do ("menu");
		Assert.Equal ((0, 1f), (Application.loadedLevel, Time.timeScale));
	}

	[Fact]
	public void TrackScrollsAndTheEffectDrawsOnTheEffectsLayer ()
	{
		Quiet ();
		Hit ();
		Do ("wait 0.1");
		// Track x follows Mathf.Repeat(time × -14, 10), checked to three decimals.
		Assert.Equal (Mathf.Repeat (Time.time * -14, 10), Scenes.track.transform.position.x, 3);
		Assert.Equal ("Effects", Scenes.player.GetComponent<PlayerCollider> ().effect.GetComponent<Renderer> ().sortingLayerName);
	}

	[Fact]
	public void IncrementAchievementAddsOneWhileConnected ()
	{
		Load (0);
		// Before connecting, the increment is not recorded.
		GooglePlayController.IncrementAchievement ("achievement_fan");
		Assert.Empty (GooglePlay.increments);
		SA_Singleton<GooglePlayConnection>.instance.connect ();
		GooglePlayController.IncrementAchievement ("achievement_fan");
		Assert.Equal (1, GooglePlay.increments ["achievement_fan"]);
	}
}
