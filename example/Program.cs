// Stands in for the Unity player on a phone. It registers the two scenes, loads the main
// menu, then carries out one command a line from standard input and prints the screen after each.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static void Main ()
	{
		Scenes.Register ();
		Application.LoadLevel (0);
		Application.RunFrame ();
		Show ();
		string line;
		while (!Application.quit && (line = Console.ReadLine ()) != null)
		{
			if (line.Trim () == "")
				continue;
			Scenes.Command (line);
			Show ();
		}
		// As the engine does when the application quits.
		PlayerPrefs.Save ();
	}

	static void Show ()
	{
		Console.WriteLine ("-- scene {0}, {1:0.00} s, volume {2}{3}", Application.loadedLevel, Time.time, AudioListener.volume, Application.quit ? ", quit" : "");
		if (AudioSource.played.Count > 0)
			Console.WriteLine ("sounds: " + string.Join (", ", AudioSource.played));
		AudioSource.played.Clear ();
		Console.WriteLine ("UI: " + string.Join (", ", Scenes.ui.Where (o => o.activeInHierarchy)
			.Select (o => o.GetComponent<Text> () is Text label ? o.name + " \"" + label.text + "\"" : o.name)));
		Console.WriteLine ("FPS: " + string.Join (" ", GUI.labels));
		if (Application.loadedLevel == 1)
		{
			GameObject chicken = Scenes.player.gameObject;
			var pool = PoolManager.current.pooledObjects ?? new System.Collections.Generic.List<GameObject> ();
			int cars = pool.Count (o => o.activeSelf && o.tag == "Car");
			int trucks = pool.Count (o => o.activeSelf && o.tag == "Truck");
			Console.WriteLine ("player {0} {1}, cars {2}, trucks {3}, track x {4:0.00}", chicken.transform.position, chicken.tag, cars, trucks, Scenes.track.transform.position.x);
		}
	}
}
