/*
 * Runs the main menu. It applies the saved sound setting, loads the game scene, toggles the
 * upgrade menu and the sound, opens links and handles the back key. The SOUND preference written
 * here is also read by the game scene's controller.
 */
using UnityEngine;


public class MainMenuController : MonoBehaviour
{
	public GameObject SoundOffSprite;
	public GameObject SoundOnSprite;
	public GameObject upgradeMenu;

	bool imWaitingForGoogle;

	void Awake()
	{
		Time.timeScale = 1;
	}

	void Start ()
	{
		checkSound ();
	}

	void checkSound()
	{
		// A missing preference defaults to "ON", so sound starts enabled.
		if (PlayerPrefs.GetString ("SOUND","ON") == "ON")
		{
			AudioListener.volume = 1.0f;
			SoundOffSprite.SetActive (false);
			SoundOnSprite.SetActive (true);
		}

		else
		{
			AudioListener.volume = 0.0f;
			SoundOffSprite.SetActive (true);
			SoundOnSprite.SetActive (false);
		}
	}

	public void LoadGame()
	{
		Application.LoadLevel(1);
	}

	public void ToggleUpgradeMenu()
	{
		if (upgradeMenu.activeInHierarchy)
			upgradeMenu.SetActive (false);

		else
			upgradeMenu.SetActive (true);
	}

	public void ToggleSound()
	{
		// The visible sprite decides the current state, so the sprites must match the preference,
		// which checkSound sets up at start.
		if (SoundOnSprite.activeInHierarchy) 
		{
			SoundOffSprite.SetActive (true);
			SoundOnSprite.SetActive (false);

			AudioListener.volume = 0.0f;
			PlayerPrefs.SetString ("SOUND", "OFF");
		} 

		else 
		{
			SoundOffSprite.SetActive (false);
			SoundOnSprite.SetActive (true);

			AudioListener.volume = 1.0f;
			PlayerPrefs.SetString ("SOUND", "ON");
		}

		PlayerPrefs.Save ();
	}

	public void SoundOn()
	{
		SoundOffSprite.SetActive (false);
		SoundOnSprite.SetActive (true);
		AudioListener.volume = 1.0f;
		PlayerPrefs.SetString ("SOUND", "ON");
		PlayerPrefs.Save ();
	}

	public void LoadWeb (string link)
	{
		// Two specific store links also unlock an achievement before the link opens.
		if (link == "https://play.google.com/store/apps/details?id=com.examplestudio.ChickenCrossGame")
		{
			GooglePlayController.UnlockAchievement ("achievement_promoter");
		}

		if (link == "https://play.google.com/store/search?q=Example%20Studio&c=apps")
		{
			GooglePlayController.UnlockAchievement ("achievement_2d_gamer");
		}

		Application.OpenURL (link);
	}

	void Update () 
	{
		// Escape closes the upgrade menu if it is open and otherwise quits.
		if (Input.GetKeyDown (KeyCode.Escape)) 
		{
			if (!upgradeMenu.activeInHierarchy) {
				Application.Quit ();
			} else {
				upgradeMenu.SetActive (false);
			}
		}
	}
}
