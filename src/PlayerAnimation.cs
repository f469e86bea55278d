/*
 * Enables both player animators once this component starts.
 */
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
	public Animator playerWalkToStart;
	public Animator playerWalk;

	void Start () 
	{
		playerWalkToStart.enabled = true;
		playerWalk.enabled = true;
	}

}
