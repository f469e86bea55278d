/*
 * Puts this particle system's renderer on the Effects sorting layer.
 */
using UnityEngine;

public class SortingLayer : MonoBehaviour {
	
	void Start ()
	{
		GetComponent<ParticleSystem>().GetComponent<Renderer>().sortingLayerName = "Effects";
	}
	
	
}
