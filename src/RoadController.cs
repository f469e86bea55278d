/*
 * Scrolls the road and loops its three tiles. While its object is active, it adds score and grows
 * a bonus. The coroutines start in OnEnable and stop when the object deactivates. Each player move
 * therefore pauses scoring, and OnDisable banks the bonus into Score unless the game is over.
 */
using UnityEngine;
using System.Collections;

public class RoadController : MonoBehaviour
{
	public static float RoadSpeed;

	public GameObject mainRoad;
	public GameObject road1, road2, road3;

	public GameObject BonusScore;
	public GameObject player;

	private float pos;
	private float getY;
	private float ScoreMultiplierUpgrade, FasterChickenUpgrade; 


	void Awake()
	{
		ScoreMultiplierUpgrade = PlayerPrefs.GetFloat ("Upgrade2Step");
		FasterChickenUpgrade = PlayerPrefs.GetFloat ("Upgrade4Step") / 20;

		// Base speed; Update subtracts the speed upgrade, so step 10 gives -4.0.
		RoadSpeed = -3.5f;
	}

	void OnEnable()
	{
		StartCoroutine (ScoreUpdater ());
		StartCoroutine (BonusChecker ());
	}

	void OnDisable()
	{
		if (!ControllerOfGame.GameOver) ControllerOfGame.Score += ControllerOfGame.BonusScore;

		ControllerOfGame.BonusScore = 0;

		if (BonusScore != null) BonusScore.SetActive (false);
	}

	IEnumerator ScoreUpdater()
	{
		while (true) 
		{
			// Adds 1 every 0.1 seconds, about 10 points per second.
			if (gameObject.activeInHierarchy)
				ControllerOfGame.Score += 1;
			
				yield return new WaitForSeconds(0.1f);
		}

	}

	IEnumerator BonusChecker()
	{
		yield return new WaitForSeconds (0.5f);

		if (player.tag == "SuperPlayer")
			yield return null;
		
		while (gameObject.activeInHierarchy)
		{
			if (player.tag == "SuperPlayer")
			{
				ControllerOfGame.Score += ControllerOfGame.BonusScore;

				ControllerOfGame.BonusScore = 0;
				BonusScore.SetActive(false);
			}

			if (player.tag == "Player")
			{
				// Grows by 5 times the truncated multiplier step every 0.2 seconds; a step of 0
				// adds nothing.
				ControllerOfGame.BonusScore += 5 * (int)ScoreMultiplierUpgrade;

				BonusScore.SetActive(true);
			}

			yield return new WaitForSeconds(0.2f);
		}
	}

	void Update ()
	{
		mainRoad.transform.Translate (0, Time.smoothDeltaTime * (RoadSpeed - FasterChickenUpgrade), 0);

		// A tile that reaches -13.975 jumps 25.7 units up to 11.725.
		if (road1.transform.position.y <= -13.975f)
			road1.transform.position = new Vector2 (0, 11.725f);

		if (road2.transform.position.y <= -13.975f)
			road2.transform.position = new Vector2 (0, 11.725f);

		if (road3.transform.position.y <= -13.975f)
			road3.transform.position = new Vector2 (0, 11.725f);
	}
}
