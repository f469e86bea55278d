/*
 * Scrolls this object sideways in an endless loop.
 */
using UnityEngine;

public class Moving_Track : MonoBehaviour
{

	private float scrollSpeed;
	public float tileSizeY;

	private Vector2 startPosition;

	void Awake()
	{
		scrollSpeed = -14.0f;
	}

	void Start()
	{
		startPosition = transform.position;
	}

	void Update ()
	{
		// Repeat wraps into [0, tileSizeY): with tileSizeY 10 at Time.time 1, -14 becomes 6.
		float newPosition = Mathf.Repeat(Time.time * scrollSpeed, tileSizeY);
		transform.position = startPosition + Vector2.right * newPosition;
	}
}
