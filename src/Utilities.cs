using UnityEngine;

public static class Utilities
{
	/// <summary>
	/// Shuffles the array in place and returns it: each slot swaps with a random one at or after it,
	/// as PoolManager shuffles its list.
	/// </summary>
	public static T[] ShuffleArray<T> (T[] array)
	{
		for (int i = 0; i < array.Length; i++)
		{
			int j = Random.Range (i, array.Length);
			T tmp = array [i];
			array [i] = array [j];
			array [j] = tmp;
		}
		return array;
	}
}
