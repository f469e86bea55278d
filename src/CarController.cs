/*
 * Spawns pooled traffic at the spawn points and plays random horn sounds until the static GameOver
 * flag is set; spawning relies on PoolManager.current being assigned before Start runs.
 */
using UnityEngine;
using System.Collections;

public class CarController : MonoBehaviour
{
	public AudioClip[] sndHorn;
	public Transform[] spawnPoints;
	private GameObject player;

	void Start ()
	{
		// The first delay and the repeat interval are each drawn once here, so the horns repeat at
		// one fixed interval for the whole round.
		InvokeRepeating("randomHornSound", Random.Range(4f,8f), Random.Range(3f,8f));

		Utilities.ShuffleArray(spawnPoints);
		player = GameObject.FindGameObjectWithTag ("Player");

		StartCoroutine (SpawnCars ());
	}

	void randomHornSound()
	{
		if (ControllerOfGame.GameOver) {
			CancelInvoke();
			return;
		}

		GetComponent<AudioSource>().PlayOneShot(sndHorn[Random.Range(0, sndHorn.Length)]);
	}

	IEnumerator SpawnCars()
	{
		while (!ControllerOfGame.GameOver)
		{
			for (int i = 0; i < spawnPoints.Length; i++)
			{
				yield return new WaitForSeconds(Random.Range(0.1f,0.3f));

				// Spawn points below the player's height are skipped.
				if (player.transform.position.y <= spawnPoints[i].transform.position.y)
				{
					GameObject pooledObject = PoolManager.current.GetPooledObject ();
				
					if (pooledObject != null)
					{
						pooledObject.transform.position = spawnPoints[i].position;
						// Spawns with x > 0 turn -90 degrees about z and all others turn +90, so
						// the two sides face opposite ways.
						if (pooledObject.transform.position.x > 0.0f) pooledObject.transform.rotation = Quaternion.AngleAxis (-90.0f, Vector3.forward);
						else pooledObject.transform.rotation = Quaternion.AngleAxis (90.0f, Vector3.forward);

						pooledObject.SetActive(true);

						// A truck adds half a second before the next spawn point is tried.
						if (pooledObject.tag == "Truck")
							yield return new WaitForSeconds(0.5f);
					}
				}
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
}
