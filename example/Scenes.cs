// The example does the part of the engine that scene files and touch input do in Unity: it builds the
// two scenes in code from the real scripts, as their scene files would, and turns commands into the
// button clicks that call the scripts' public methods. There is no art: clips are named placeholders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>The current scene's UI objects, in the order they are shown.</summary>
	public static readonly List<GameObject> ui = new List<GameObject> ();
	/// <summary>
	/// BuildMenu or BuildGame sets these fields to the scripts of the scene built last. A field the
	/// new scene does not set keeps pointing at an object of the scene that was destroyed.
	/// </summary>
	public static MainMenuController menu;
	public static GooglePlayController googlePlay;
	public static ControllerOfGame game;
	public static PlayerController player;
	public static GameObject track;

	/// <summary>Command: the button that must be on the screen, and what its click calls.</summary>
	static readonly Dictionary<string, (string button, Action<string> click)> buttons = new Dictionary<string, (string, Action<string>)>
	{
		// Each click reads menu, googlePlay, game or player when it runs, not when the table is
		// built, so it reaches the current scene's script. The argument is the rest of the command
		// line, and only link uses it. The first value is the object that must be shown, which
		// need not share the command's name: soundon needs SoundOffSprite.
		["play"] = ("play", link => menu.LoadGame ()),
		["sound"] = ("sound", link => menu.ToggleSound ()),
		["soundon"] = ("SoundOffSprite", link => menu.SoundOn ()),
		["upgrades"] = ("upgrades", link => menu.ToggleUpgradeMenu ()),
		["link"] = ("links", link => menu.LoadWeb (link)),
		["signin"] = ("SignIn", link => googlePlay.GooglePlaySignIn ()),
		["highscores"] = ("highscores", link => googlePlay.LoadHighscore ()),
		["achievements"] = ("achievements", link => googlePlay.LoadAchievements ()),
		["left"] = ("left", link => player.MoveLeft (true)),
		["right"] = ("right", link => player.MoveRight (true)),
		["stop"] = ("controlUI", link =>
		{
			// Both directions are released at once. The command has no button of its own and is
			// accepted whenever the controlUI panel is shown.
			player.MoveLeft (false);
			player.MoveRight (false);
		}),
		["special"] = ("SpecialButton", link => player.SuperChicken ()),
		["pause"] = ("pauseButton", link => game.Paused ()),
		["resume"] = ("resume", link => game.Resume ()),
		["restart"] = ("restart", link => game.Restart ()),
		["menu"] = ("menu", link => game.Menu ()),
	};

	public static void Register ()
	{
		// Clearing first stops repeated Register calls, one per launch, from adding the scenes
		// again. Index 0 is the menu and 1 the game, the numbers LoadLevel takes.
		Application.levels.Clear ();
		Application.levels.Add (BuildMenu);
		Application.levels.Add (BuildGame);
	}

	/// <summary>Carries out one command line, then runs one frame (wait runs its seconds).</summary>
	public static void Command (string line)
	{
		// Splitting into at most two parts keeps everything after the first space as one argument,
		// so a link command gets its URL whole. A wait whose number does not parse falls through
		// to the table and is reported as unknown. For example, wait 0.1 runs Round(0.1 / 0.02) =
		// 5 frames.
		string[] words = line.Trim ().Split (' ', 2);
		string argument = words.Length > 1 ? words [1].Trim () : "";
		if (words [0] == "wait" && float.TryParse (argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
			Application.Run (seconds);
		else if (words [0] == "escape")
		{
			// The key counts as down only in the frame run next, because RunFrame clears pressed
			// keys at its end.
			Input.PressKey (KeyCode.Escape);
			Application.RunFrame ();
		}
		else if (!buttons.TryGetValue (words [0], out var button))
			Console.WriteLine ("unknown command: " + line);
		else if (!ui.Any (o => o.name == button.button && o.activeInHierarchy))
			Console.WriteLine (words [0] + ": not on the screen");
		else
		{
			// This is reached only when an object of that name is shown with all its parents.
			// restart and menu exist under both gameOverMenu and pausedMenu, and either shown copy
			// lets the click through.
			button.click (argument);
			Application.RunFrame ();
		}
	}

	/// <summary>
	/// The parent is set before localPosition, so x and y are relative to the parent. While a scene
	/// is being built the stub's Refresh returns at once, so neither SetActive nor AddComponent
	/// wakes scripts here. Load refreshes every root object after the build, once all fields are
	/// assigned.
	/// </summary>
	static GameObject New (string name, GameObject parent = null, bool active = true, float x = 0, float y = 0)
	{
		GameObject o = new GameObject (name);
		o.transform.parent = parent?.transform;
		o.transform.localPosition = new Vector3 (x, y, 0);
		o.SetActive (active);
		return o;
	}

	/// <summary>
	/// Every UI object is listed in ui, which Command and the tests search by name. Names may
	/// repeat.
	/// </summary>
	static GameObject UI (string name, GameObject parent = null, bool active = true)
	{
		GameObject o = New (name, parent, active);
		ui.Add (o);
		return o;
	}

	static Text Label (string name, GameObject parent, bool active = true) => UI (name, parent, active).AddComponent<Text> ();

	/// <summary>
	/// A clip carries only a name, which AudioSource records when it plays it.
	/// </summary>
	static AudioClip Clip (string name) => new AudioClip { name = name };

	/// <summary>
	/// Vehicles are inactive templates for PoolManager, tagged Car or Truck, with a box of width by
	/// 1. At scale 1, a car of width 2 overlaps the chicken's 0.5 box scaled by 1.5 when abs(dx)
	/// &lt; (0.75 + 2) / 2 = 1.375 and abs(dy) &lt; (0.75 + 1) / 2 = 0.875.
	/// </summary>
	static GameObject Vehicle (string name, string tag, float width)
	{
		GameObject o = New (name, null, false);
		o.tag = tag;
		o.AddComponent<Collider2D> ().size = new Vector2 (width, 1);
		return o;
	}

	static void BuildMenu ()
	{
		// ui is static and outlives a load, so each build starts by clearing it.
		ui.Clear ();
		foreach (string button in new[] { "play", "sound", "upgrades", "links", "highscores", "achievements" })
			UI (button);
		menu = New ("MainMenu").AddComponent<MainMenuController> ();
		menu.SoundOnSprite = UI ("SoundOnSprite");
		menu.SoundOffSprite = UI ("SoundOffSprite");
		menu.upgradeMenu = UI ("upgradeMenu", null, false);
		googlePlay = New ("GooglePlay").AddComponent<GooglePlayController> ();
		// SignIn starts hidden, as a child of the GooglePlay object.
		UI ("SignIn", googlePlay.gameObject, false);
		New ("HUDFPS").AddComponent<HUDFPS> ();
	}

	/// <summary>
	/// The chicken stands at (0, -3); the road's three tiles, 25.7 / 3 apart, carry spawn points in
	/// four lanes, the two inner ones crossing the chicken's column; the bounds box is the view.
	/// </summary>
	static void BuildGame ()
	{
		ui.Clear ();
		GameObject mainRoad = New ("mainRoad");
		GameObject[] tiles = new GameObject[3];
		List<Transform> spawnPoints = new List<Transform> ();
		for (int i = 0; i < 3; i++)
		{
			// Tile i sits at y = 11.725 - i × 25.7 / 3, giving 11.725, about 3.158 and about
			// -5.408. Each tile gets four spawn points at local (lane, lane), so lane -4 lies 4
			// left of and 4 below its tile, which makes twelve points in all.
			tiles [i] = New ("road" + (i + 1), mainRoad, true, 0, 11.725f - i * 25.7f / 3);
			foreach (float lane in new[] { -4f, -1f, 1f, 4f })
				spawnPoints.Add (New ("spawnPoint", tiles [i], true, lane, lane).transform);
		}
		PoolManager pool = New ("PoolManager").AddComponent<PoolManager> ();
		pool.poolCar = Vehicle ("poolCar", "Car", 2);
		pool.poolBike = Vehicle ("poolBike", "Car", 1);
		pool.poolLorry = Vehicle ("poolLorry", "Truck", 3);
		pool.road = mainRoad;

		// Traffic starts off: carController is built inactive, and the road and animation scripts
		// below start disabled.
		GameObject carController = New ("carController", null, false);
		carController.AddComponent<AudioSource> ();
		CarController cars = carController.AddComponent<CarController> ();
		cars.sndHorn = new[] { Clip ("horn1"), Clip ("horn2") };
		cars.spawnPoints = spawnPoints.ToArray ();

		GameObject playerObject = New ("player", null, true, 0, -3);
		playerObject.tag = "Player";
		playerObject.transform.localScale = new Vector3 (1.5f, 1.5f, 1);
		playerObject.AddComponent<SpriteRenderer> ();
		playerObject.AddComponent<Rigidbody2D> ();
		playerObject.AddComponent<Collider2D> ().size = new Vector2 (0.5f, 0.5f);
		playerObject.AddComponent<AudioSource> ().clip = Clip ("hit");
		player = playerObject.AddComponent<PlayerController> ();
		PlayerCollider playerCollider = playerObject.AddComponent<PlayerCollider> ();
		PlayerAnimation playerAnimation = playerObject.AddComponent<PlayerAnimation> ();
		// Both Animators sit on the player object, where GetComponent<Animator> would give only
		// the first, so the script is handed each one directly.
		playerAnimation.enabled = false;
		playerAnimation.playerWalkToStart = playerObject.AddComponent<Animator> ();
		playerAnimation.playerWalk = playerObject.AddComponent<Animator> ();
		playerAnimation.playerWalkToStart.enabled = playerAnimation.playerWalk.enabled = false;

		GameObject roadController = New ("roadController");
		RoadController road = roadController.AddComponent<RoadController> ();
		road.enabled = false;
		road.mainRoad = mainRoad;
		road.road1 = tiles [0];
		road.road2 = tiles [1];
		road.road3 = tiles [2];
		road.BonusScore = UI ("BonusScore", null, false);
		road.player = playerObject;

		game = New ("ControllerOfGame").AddComponent<ControllerOfGame> ();
		game.gameObject.AddComponent<AudioSource> ().clip = Clip ("theme");
		game.preTheme = Clip ("preTheme");
		game.hudUI = UI ("hudUI", null, false);
		// The score labels, the pause button, left, right and SpecialButton are children of hidden
		// panels, so they count as shown only once their panel is activated.
		game.hudScore = Label ("hudScore", game.hudUI);
		game.hudBonusScore = Label ("hudBonusScore", game.hudUI);
		game.pauseButton = UI ("pauseButton", game.hudUI);
		game.controlUI = UI ("controlUI", null, false);
		UI ("left", game.controlUI);
		UI ("right", game.controlUI);
		player.SpecialButton = UI ("SpecialButton", game.controlUI);
		game.carController = carController;
		game.roadController = roadController;
		game.roadControllerScript = road;
		game.player = playerObject;
		game.playerAnimationScript = playerAnimation;
		game.gameOverMenu = UI ("gameOverMenu", null, false);
		game.gameOverScore = Label ("gameOverScore", game.gameOverMenu);
		game.gameOverBest = Label ("gameOverBest", game.gameOverMenu);
		game.gameOverTotalXP = Label ("gameOverTotalXP", game.gameOverMenu);
		game.gameOverRoundXP = Label ("gameOverRoundXP", game.gameOverMenu);
		game.gameOverDeaths = Label ("gameOverDeaths", game.gameOverMenu);
		UI ("restart", game.gameOverMenu);
		UI ("menu", game.gameOverMenu);
		game.pausedMenu = UI ("pausedMenu", null, false);
		foreach (string button in new[] { "resume", "restart", "menu" })
			UI (button, game.pausedMenu);

		player.roadController = roadController;
		// rampageMode and the three lives are root UI objects that start hidden.
		player.rampageMode = Label ("rampageMode", null, false).gameObject;
		player.superEffect = New ("superEffect", playerObject, false);
		playerCollider.effect = New ("effect", playerObject, false);
		playerCollider.effect.AddComponent<ParticleSystem> ();
		playerCollider.effect.AddComponent<Renderer> ();
		playerCollider.effect.AddComponent<SortingLayer> ();
		playerCollider.roadController = road;
		playerCollider.Lifes = new[] { UI ("life1", null, false), UI ("life2", null, false), UI ("life3", null, false) };

		GameObject bounds = New ("bounds");
		// The bounds box is 12 by 14 around the origin, so it covers x from -6 to 6 and y from -7
		// to 7, widened by half of the other collider's size.
		bounds.AddComponent<Collider2D> ().size = new Vector2 (12, 14);
		bounds.AddComponent<DestroyAtBounds> ();
		track = New ("track");
		track.AddComponent<Moving_Track> ().tileSizeY = 10;
		// Each scene builds its own HUDFPS, since a load destroys every object.
		New ("HUDFPS").AddComponent<HUDFPS> ();
	}
}
