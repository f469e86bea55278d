/*
 * Builds a shuffled pool of inactive vehicles under the road and hands out inactive ones. current
 * is set in Awake so that spawners can reach the pool from their Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour
{
	public int amount = 30;

	public static PoolManager current;

	public GameObject poolCar, poolBike, poolLorry;
	public GameObject road;
	public List <GameObject> pooledObjects;

	private float reduceTruckUpgrade;

	void Awake ()
	{
		reduceTruckUpgrade = PlayerPrefs.GetFloat ("Upgrade3Step");
		reduceTruckUpgrade = reduceTruckUpgrade / 10;
		current = this;
	}

	void Start () 
	{
		pooledObjects = new List<GameObject> ();
		for (int i = 0; i < amount; i++)
		{
			// Indices below 28 plus a tenth of the upgrade step become cars or bikes and the rest
			// become lorries: with 30 objects, step 0 gives 2 lorries and step 10 gives 1.
			if (i < 28 + reduceTruckUpgrade) 
			{
				// The integer Random.Range excludes its upper bound, so 1 comes up one time in six
				// and makes a bike.
				if (Random.Range (1, 7) != 1) 
				{
					GameObject obj = (GameObject)Instantiate (poolCar);
					obj.transform.parent = road.transform;
					obj.SetActive (false);
					pooledObjects.Add (obj);
				} 
				else 
				{
					GameObject obj = (GameObject)Instantiate (poolBike);
					obj.transform.parent = road.transform;
					obj.SetActive (false);
					pooledObjects.Add (obj);
				}
			} 
			else 
			{
				GameObject obj = (GameObject)Instantiate (poolLorry);
				obj.transform.parent = road.transform;
				obj.SetActive (false);
				pooledObjects.Add (obj);
			}
		}

		// Fisher–Yates shuffle; it matters because GetPooledObject takes the first inactive entry.
		for (int j = 0; j < pooledObjects.Count; j++)
		{
			var tmp = pooledObjects [j];
			int j2 = Random.Range(j, pooledObjects.Count);
			pooledObjects[j] = pooledObjects[j2];
			pooledObjects[j2] = tmp;
		}
	}

	public GameObject GetPooledObject()
	{
		for (int i = 0; i < pooledObjects.Count; i++)
		{
			if(!pooledObjects[i].activeInHierarchy)
			{
				return pooledObjects [i];
			}
		}
		// Null means every pooled object is active, and the caller skips that spawn.
		return null;
	}
}
