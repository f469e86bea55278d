/*
 * Moves the player sideways from button input and runs the timed super mode. Moving left or right
 * deactivates the road object, which pauses scoring and banks the bonus. Standing still
 * reactivates the road.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{	
	public GameObject roadController;
	public GameObject SpecialButton, rampageMode;
	public GameObject superEffect;
	public Text rampageModeText;

	private float getUpgrade4Step, getUpgrade5Step, superLength;

	private SpriteRenderer myChickin;

	bool moveRightDown, moveLeftDown, specialDown;

	void Start()
	{
		// The speed upgrade adds a twentieth of its step: step 10 raises the speed from 4.25 to
		// 4.75.
		getUpgrade4Step = PlayerPrefs.GetFloat ("Upgrade4Step") / 20;
		getUpgrade5Step = PlayerPrefs.GetFloat ("Upgrade5Step");

		superLength = getUpgrade5Step;

		myChickin = gameObject.GetComponent<SpriteRenderer> ();

		rampageModeText = rampageMode.GetComponent<Text>();
	}

	public void SuperChicken()
	{
		// The SuperPlayer tag makes vehicle hits harmless in PlayerCollider and makes the road
		// controller bank the bonus instead of growing it.
		transform.tag = "SuperPlayer";
		transform.localScale = new Vector3 (4, 4, transform.localScale.z);

		myChickin.sortingLayerName = "Tank";

		rampageMode.SetActive (true);
		SpecialButton.SetActive (false);

		superEffect.SetActive (true);

		myChickin.color = Color.yellow;

		StartCoroutine (SuperChickenTimer ());
	}

	IEnumerator SuperChickenTimer()
	{		
		yield return new WaitForSeconds (2);

		// After a two-second lead-in, the countdown runs for the upgrade step truncated to whole
		// seconds; a step of 0 skips it.
		for (int i = (int)superLength; i > 0; i--)
		{
			rampageModeText.text = i.ToString();
			yield return new WaitForSeconds(1);
			print (i.ToString ());
		}

		rampageModeText.text = string.Empty;
		rampageMode.SetActive (false);

		transform.localScale = new Vector3 (1.5f, 1.5f, transform.localScale.z);

		myChickin.color = Color.white;
		myChickin.sortingLayerName = "Default";

		superEffect.SetActive (false);

		// The tag reverts 0.2 seconds after the visuals do, so the player stays protected briefly
		// after shrinking.
		yield return new WaitForSeconds(0.2F);

		transform.tag = "Player";
	}

	public void MoveRight(bool down)
	{
		if (down)
			moveRightDown = true;
		else
			moveRightDown = false;
	}

	public void MoveLeft(bool down)
	{
		if (down)
			moveLeftDown = true;
		else
			moveLeftDown = false;
	}

	void FixedUpdate()
	{
		// Left wins when both buttons are held.
		if (moveLeftDown)
		{
			GetComponent<Rigidbody2D> ().velocity = Vector2.right * (-4.25f - getUpgrade4Step);

			GetComponent<Rigidbody2D> ().MoveRotation (90.0f);

			roadController.SetActive(false);
		}

		else if (moveRightDown)
		{
			GetComponent<Rigidbody2D> ().velocity = Vector2.right * (4.25f + getUpgrade4Step);

			GetComponent<Rigidbody2D> ().MoveRotation (-90.0f);

			roadController.SetActive(false);
		}

		else
		{
			GetComponent<Rigidbody2D>().angularVelocity = 0;
			GetComponent<Rigidbody2D>().velocity = Vector2.zero;

			GetComponent<Rigidbody2D> ().MoveRotation (0.0f);

			roadController.SetActive(true);
		}
	}
}
