/*
 * Deactivates cars and trucks that leave this trigger, which returns them to the pool; bumpers are
 * ignored.
 */
using UnityEngine;

public class DestroyAtBounds : MonoBehaviour
{	
	void OnTriggerExit2D(Collider2D other) 
	{	
		if(other.tag == "CarBumper") return;

		if(other.tag == "Car" || other.tag == "Truck")
		{
			other.gameObject.SetActive(false);
		}
	}
}
