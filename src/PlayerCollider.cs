/*
 * Handles the player being hit. A hit either spends an extra life with two seconds of blinking, or
 * ends the game when no lives are left.
 */
using UnityEngine;
using System.Collections;

public class PlayerCollider : MonoBehaviour
{
	public GameObject effect;
	public RoadController roadController;


	public GameObject[] Lifes;

	private float extraLifeUpgrade;
	private bool beingHit;

	void Awake()
	{
		// The upgrade step is the extra-life count, with one Lifes icon per life, so Lifes needs
		// at least that many entries.
		extraLifeUpgrade = PlayerPrefs.GetFloat ("Upgrade1Step");

			for(int i = 0; i < extraLifeUpgrade; i++)
			{
				Lifes [i].SetActive (true);
			}
	}

	IEnumerator BeenHit()
	{
		beingHit = true;
		GetComponent<AudioSource> ().Play ();

		extraLifeUpgrade--;

		// After the decrement the count equals the index of the last shown icon: with 2 lives,
		// icon 1 is hidden.
		Lifes [(int)extraLifeUpgrade].SetActive (false);

		// Ten 0.2-second blink cycles keep beingHit set for two seconds.
		for (int i = 0; i < 10; i++) 
		{
			gameObject.GetComponent<SpriteRenderer> ().enabled = false;
			yield return new WaitForSeconds (0.1f);

			gameObject.GetComponent<SpriteRenderer> ().enabled = true;
			yield return new WaitForSeconds (0.1f);
		}

		beingHit = false;

	}

	void OnTriggerEnter2D(Collider2D other) 
	{	
		if (other.tag == "CarBumper")
			return;

		// && binds tighter, so a Car always counts here, while a Truck counts only while this
		// object is active.
		if (other.tag == "Car" || other.tag == "Truck" && gameObject.activeInHierarchy)
		{

			if (gameObject.tag == "SuperPlayer")
			{
				return;
			}

			if (extraLifeUpgrade > 0.0f) 
			{
				if (!beingHit) StartCoroutine (BeenHit ());
			}

			else if (!beingHit) 
			{
				
				ControllerOfGame.GameOver = true;
				Instantiate(effect, transform.position, Quaternion.identity);
				gameObject.GetComponent<SpriteRenderer>().enabled = false;
				gameObject.GetComponent<Collider2D>().enabled = false;
				roadController.enabled = false;
				roadController.StopAllCoroutines();
				effect.SetActive(true);
				// The remaining lives are saved back, so used lives stay spent in later rounds.
				PlayerPrefs.SetFloat ("Upgrade1Step", extraLifeUpgrade);
				PlayerPrefs.DeleteKey ("Upgrade1Cost");
				PlayerPrefs.Save ();
			}
		}
	}
}
