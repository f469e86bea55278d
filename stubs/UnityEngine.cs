// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI), which cannot run here. It has only
// the members that src/ and the example call, and does plainly what the engine does with them, so the
// game's own scripts really run on it: objects, the script lifecycle, coroutines, frames of 0.02 s,
// box triggers, scenes, PlayerPrefs in a text file. Audio, GUI and rendering only keep their state.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero => new Vector2 (0, 0);
		public static Vector2 right => new Vector2 (1, 0);
		public static Vector2 operator + (Vector2 a, Vector2 b) => new Vector2 (a.x + b.x, a.y + b.y);
		public static Vector2 operator * (Vector2 a, float d) => new Vector2 (a.x * d, a.y * d);
		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y, 0);
		public static implicit operator Vector2 (Vector3 v) => new Vector2 (v.x, v.y);
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 forward => new Vector3 (0, 0, 1);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		/// <summary>
		/// Only x and y are printed, while Unity's Vector3.ToString also prints z.
		/// </summary>
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", x, y);
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public static Quaternion identity => new Quaternion { w = 1 };

		public static Quaternion AngleAxis (float angle, Vector3 axis)
		{
			double half = angle * System.Math.PI / 360;
			float s = (float)System.Math.Sin (half);
			return new Quaternion { x = axis.x * s, y = axis.y * s, z = axis.z * s, w = (float)System.Math.Cos (half) };
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white => new Color (1, 1, 1, 1);
		public static Color yellow => new Color (1, 0.92f, 0.016f, 1);
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public enum KeyCode { Escape }

	public enum TextAnchor { UpperLeft }

	public static class Mathf
	{
		public static float Repeat (float t, float length) => t - (float)System.Math.Floor (t / length) * length;
	}

	public static class Random
	{
		static System.Random random = new System.Random ();

		public static void InitState (int seed) => random = new System.Random (seed);

		public static float Range (float min, float max) => min + (float)random.NextDouble () * (max - min);
		public static int Range (int min, int max) => random.Next (min, max);
	}

	public static class Screen
	{
		/// <summary>
		/// The size is a fixed 1920 by 1080 here, unlike Unity, which reports the real screen size.
		/// </summary>
		public static int width => 1920;
		public static int height => 1080;
	}

	/// <summary>Game time advances 0.02 s times timeScale a frame; nothing waits on the clock.</summary>
	public static class Time
	{
		public static float timeScale = 1;
		internal static double now;
		internal static int frame;

		public static float time => (float)now;
		/// <summary>
		/// Every frame counts as 0.02 s. Unity measures deltaTime from the real frame and smooths
		/// smoothDeltaTime, while here it is the same value.
		/// </summary>
		public static float deltaTime => 0.02f * timeScale;
		public static float smoothDeltaTime => deltaTime;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode> ();

		public static bool GetKeyDown (KeyCode key) => pressed.Contains (key);

		/// <summary>The example presses a key: GetKeyDown is true for the next frame.</summary>
		public static void PressKey (KeyCode key) => pressed.Add (key);

		internal static void EndFrame () => pressed.Clear ();
	}

	/// <summary>Key=value lines in a text file of the working folder, read at the first use.</summary>
	public static class PlayerPrefs
	{
		public static string file = "PlayerPrefs.txt";
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string> ();
					if (File.Exists (file))
						foreach (string line in File.ReadAllLines (file))
						{
							int equals = line.IndexOf ('=');
							if (equals > 0)
								values [line.Substring (0, equals).Trim ()] = line.Substring (equals + 1).Trim ();
						}
				}
				return values;
			}
		}

		public static string GetString (string key, string defaultValue = "") => Values.TryGetValue (key, out string value) ? value : defaultValue;
		/// <summary>
		/// A value stored as a string is parsed here, so SetString followed by GetInt works. Unity
		/// keeps each key's type and gives the default instead.
		/// </summary>
		public static int GetInt (string key, int defaultValue = 0) => int.TryParse (GetString (key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
		public static float GetFloat (string key, float defaultValue = 0) => float.TryParse (GetString (key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : defaultValue;
		public static void SetString (string key, string value) => Values [key] = value;
		public static void SetInt (string key, int value) => Values [key] = value.ToString (CultureInfo.InvariantCulture);
		public static void SetFloat (string key, float value) => Values [key] = value.ToString (CultureInfo.InvariantCulture);
		public static void DeleteKey (string key) => Values.Remove (key);
		public static void DeleteAll () => values = new Dictionary<string, string> ();
		public static void Save () => File.WriteAllLines (file, Values.Select (pair => pair.Key + "=" + pair.Value));
	}

	/// <summary>
	/// The engine's player: scenes registered by the example, loaded at the end of a frame, and the
	/// frame loop (Start, FixedUpdate and physics, Update, coroutines, OnGUI).
	/// </summary>
	public static class Application
	{
		public static readonly List<System.Action> levels = new List<System.Action> ();
		public static int loadedLevel = -1;
		public static bool quit;
		public static string lastURL;
		internal static bool building;
		static int pending = -1;

		public static void LoadLevel (int index) => pending = index;
		public static void Quit () => quit = true;

		public static void OpenURL (string url)
		{
			// The URL is printed and kept rather than opened, as Unity would open it.
			lastURL = url;
			System.Console.WriteLine ("[open] " + url);
		}

		/// <summary>Runs the frames of that many seconds at 0.02 s a frame, or until Quit.</summary>
		public static void Run (float seconds)
		{
			for (int i = 0; i < System.Math.Round (seconds / 0.02f) && !quit; i++)
				RunFrame ();
		}

		public static void RunFrame ()
		{
			Time.frame++;
			Time.now += Time.deltaTime;
			foreach (MonoBehaviour script in Live ())
				if (script.live && !script.started)
				{
					script.started = true;
					script.Send ("Start");
				}
			// Exactly one FixedUpdate and physics step runs per frame whenever timeScale is above
			// zero. Unity runs as many as the scaled time calls for.
			if (Time.timeScale > 0)
			{
				Broadcast ("FixedUpdate");
				Physics2D.Step ();
			}
			Broadcast ("Update");
			Routine.StepAll ();
			GUI.labels.Clear ();
			Broadcast ("OnGUI");
			Input.EndFrame ();
			if (pending >= 0)
				Load ();
		}

		static List<MonoBehaviour> Live () => GameObject.all.SelectMany (o => o.components.OfType<MonoBehaviour> ()).Where (s => s.live).ToList ();

		/// <summary>Sends the message to each script that is still active and enabled when its turn comes.</summary>
		static void Broadcast (string method)
		{
			foreach (MonoBehaviour script in Live ())
				if (script.live)
					script.Send (method);
		}

		static void Load ()
		{
			List<GameObject> old = GameObject.all;
			GameObject.all = new List<GameObject> ();
			foreach (GameObject o in old)
			{
				o.destroyed = true;
				foreach (MonoBehaviour script in o.components.OfType<MonoBehaviour> ())
				{
					script.Refresh (false);
					if (script.awoken)
						script.Send ("OnDestroy");
				}
			}
			Routine.all.Clear ();
			Physics2D.touching.Clear ();
			loadedLevel = pending;
			pending = -1;
			building = true;
			levels [loadedLevel] ();
			building = false;
			foreach (GameObject o in GameObject.all.ToList ())
				if (o.transform.parent == null)
					o.Refresh ();
		}
	}

	public class Object
	{
		public string name;

		/// <summary>
		/// Only a GameObject can be copied, since the cast throws for a component; Unity's
		/// Instantiate also accepts a component.
		/// </summary>
		public static Object Instantiate (Object original) => Instantiate (original, ((GameObject)original).transform.position, ((GameObject)original).transform.rotation);

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = ((GameObject)original).Copy (null);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			copy.Refresh ();
			return copy;
		}

		internal Object Clone () => (Object)MemberwiseClone ();
		public override string ToString () => name;
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject> ();
		internal readonly List<Component> components = new List<Component> ();
		internal bool destroyed;
		bool active = true;
		public string tag = "Untagged";
		public readonly Transform transform;

		public GameObject (string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add (transform);
			all.Add (this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive (bool value)
		{
			if (active == value)
				return;
			active = value;
			Refresh ();
		}

		public T GetComponent<T> () where T : Component => components.OfType<T> ().FirstOrDefault ();

		public T AddComponent<T> () where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add (component);
			Refresh ();
			return component;
		}

		public static GameObject FindGameObjectWithTag (string tag) => all.FirstOrDefault (o => o.tag == tag && o.activeInHierarchy);

		/// <summary>Calls Awake, OnEnable and OnDisable on this object and its children as their state asks.</summary>
		internal void Refresh ()
		{
			if (Application.building || destroyed)
				return;
			bool on = activeInHierarchy;
			foreach (MonoBehaviour script in components.OfType<MonoBehaviour> ().ToList ())
				script.Refresh (on);
			foreach (Transform child in transform.children.ToList ())
				child.gameObject.Refresh ();
		}

		internal GameObject Copy (Transform parent)
		{
			GameObject copy = new GameObject (name + "(Clone)") { tag = tag, active = active };
			copy.transform.parent = parent;
			copy.transform.localPosition = transform.localPosition;
			copy.transform.rotation = transform.rotation;
			copy.transform.localScale = transform.localScale;
			foreach (Component component in components.Skip (1))
			{
				// MemberwiseClone copies fields as they are, so a script field pointing into the
				// copied object still points at the original's. Unity points it at the clone's.
				Component clone = (Component)component.Clone ();
				clone.gameObject = copy;
				if (clone is MonoBehaviour script)
					script.awoken = script.started = script.live = false;
				copy.components.Add (clone);
			}
			foreach (Transform child in transform.children)
				child.gameObject.Copy (copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform => gameObject.transform;

		public string tag
		{
			get => gameObject.tag;
			set => gameObject.tag = value;
		}

		public T GetComponent<T> () where T : Component => gameObject.GetComponent<T> ();
	}

	/// <summary>A child's world position is its parent's plus its local one; rotation and scale are its own.</summary>
	public class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3 (1, 1, 1);

		public Vector3 position
		{
			// Unity also applies the parent's rotation and scale to a child's position.
			get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform == null ? value : value - parentTransform.position;
		}

		public Transform parent
		{
			get => parentTransform;
			set
			{
				Vector3 world = position;
				parentTransform?.children.Remove (this);
				parentTransform = value;
				value?.children.Add (this);
				position = world;
				gameObject.Refresh ();
			}
		}

		/// <summary>
		/// The move ignores rotation, whereas Unity's Translate moves along the object's own axes
		/// by default.
		/// </summary>
		public void Translate (float x, float y, float z) => localPosition = localPosition + new Vector3 (x, y, z);
		public Transform FindChild (string name) => children.FirstOrDefault (c => c.gameObject.name == name);
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get => isEnabled;
			set
			{
				isEnabled = value;
				gameObject.Refresh ();
			}
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds) => this.seconds = seconds;
	}

	/// <summary>A running coroutine: it goes on in the first frame after its wait, in scaled game time.</summary>
	class Routine
	{
		internal static readonly List<Routine> all = new List<Routine> ();
		internal MonoBehaviour owner;
		internal IEnumerator body;
		internal bool invoke;
		double wake;
		int frame;

		internal void Step ()
		{
			bool more;
			try
			{
				more = body.MoveNext ();
			}
			catch (System.Exception e)
			{
				System.Console.Error.WriteLine (e);
				more = false;
			}
			if (!more)
				all.Remove (this);
			// Any other yielded value, an IEnumerator included, waits one frame here. Unity runs a
			// yielded IEnumerator as a nested coroutine.
			wake = body.Current is WaitForSeconds wait ? Time.now + wait.seconds : 0;
			frame = Time.frame;
		}

		internal static void StepAll ()
		{
			foreach (Routine routine in all.ToList ())
				if (all.Contains (routine) && Time.frame > routine.frame && Time.now >= routine.wake - 0.0001)
					routine.Step ();
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, live;

		public void StartCoroutine (IEnumerator routine) => Begin (routine, false);
		public void InvokeRepeating (string methodName, float time, float repeatRate) => Begin (Repeat (methodName, time, repeatRate), true);
		public void CancelInvoke () => Routine.all.RemoveAll (r => r.owner == this && r.invoke);
		public void StopAllCoroutines () => Routine.all.RemoveAll (r => r.owner == this && !r.invoke);
		public static void print (object message) => System.Console.WriteLine (message);

		void Begin (IEnumerator body, bool invoke)
		{
			Routine routine = new Routine { owner = this, body = body, invoke = invoke };
			Routine.all.Add (routine);
			routine.Step ();
		}

		IEnumerator Repeat (string methodName, float time, float repeatRate)
		{
			yield return new WaitForSeconds (time);
			while (true)
			{
				Send (methodName);
				yield return new WaitForSeconds (repeatRate);
			}
		}

		/// <summary>Calls the script's own method of that name, public or private, as the engine does.</summary>
		internal void Send (string method, params object[] args)
		{
			try
			{
				GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (this, args);
			}
			catch (TargetInvocationException e)
			{
				System.Console.Error.WriteLine (e.InnerException);
			}
		}

		/// <summary>Awake once when first active; OnEnable or OnDisable when active-and-enabled changes; coroutines stop when inactive.</summary>
		internal void Refresh (bool active)
		{
			if (active && !awoken)
			{
				awoken = true;
				Send ("Awake");
			}
			if (live != (active && enabled))
			{
				live = !live;
				Send (live ? "OnEnable" : "OnDisable");
			}
			if (!active)
				StopAllCoroutines ();
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;

		public void MoveRotation (float angle) => transform.rotation = Quaternion.AngleAxis (angle, Vector3.forward);
	}

	/// <summary>An axis-aligned box of size times localScale, centred on its object.</summary>
	public class Collider2D : Behaviour
	{
		public Vector2 size = new Vector2 (1, 1);

		internal bool Live => enabled && gameObject.activeInHierarchy;

		internal bool Overlaps (Collider2D other)
		{
			Vector3 a = transform.position, b = other.transform.position, sa = transform.localScale, sb = other.transform.localScale;
			return System.Math.Abs (a.x - b.x) * 2 < size.x * System.Math.Abs (sa.x) + other.size.x * System.Math.Abs (sb.x)
				&& System.Math.Abs (a.y - b.y) * 2 < size.y * System.Math.Abs (sa.y) + other.size.y * System.Math.Abs (sb.y);
		}
	}

	/// <summary>One physics step: bodies move by their velocity, then trigger messages go out for pairs that start or stop overlapping.</summary>
	static class Physics2D
	{
		internal static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)> ();

		internal static void Step ()
		{
			// No gravity is applied, while a Unity body with default settings falls.
			foreach (Rigidbody2D body in GameObject.all.Where (o => o.activeInHierarchy).SelectMany (o => o.components.OfType<Rigidbody2D> ()).ToList ())
				body.transform.position = body.transform.position + (Vector3)(body.velocity * Time.deltaTime);
			List<Collider2D> colliders = GameObject.all.SelectMany (o => o.components.OfType<Collider2D> ()).Where (c => c.Live).ToList ();
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)> ();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
					if (colliders [i].Overlaps (colliders [j]))
						now.Add ((colliders [i], colliders [j]));
			HashSet<(Collider2D, Collider2D)> before = touching;
			touching = now;
			// Any two live colliders raise trigger messages here. Unity sends them only when a
			// Rigidbody2D and a trigger collider are involved.
			foreach ((Collider2D a, Collider2D b) in now.Where (pair => !before.Contains (pair)).ToList ())
				Message ("OnTriggerEnter2D", a, b);
			foreach ((Collider2D a, Collider2D b) in before.Where (pair => !now.Contains (pair) && pair.Item1.Live && pair.Item2.Live).ToList ())
				Message ("OnTriggerExit2D", a, b);
		}

		static void Message (string method, Collider2D a, Collider2D b)
		{
			foreach (MonoBehaviour script in a.gameObject.components.OfType<MonoBehaviour> ().ToList ())
				script.Send (method, b);
			foreach (MonoBehaviour script in b.gameObject.components.OfType<MonoBehaviour> ().ToList ())
				script.Send (method, a);
		}
	}

	public class ParticleSystem : Component
	{
	}

	public class Renderer : Behaviour
	{
		public string sortingLayerName = "Default";
	}

	public class SpriteRenderer : Renderer
	{
		public Color color = Color.white;
	}

	public class Animator : Behaviour
	{
	}

	public class AudioClip : Object
	{
	}

	/// <summary>No sound device: it keeps its state and records the names of the clips it plays.</summary>
	public class AudioSource : Behaviour
	{
		public static readonly List<string> played = new List<string> ();
		public AudioClip clip;
		public bool isPlaying;

		public void Play ()
		{
			// isPlaying stays true until Stop or Pause, since no clip ever ends here; Unity clears
			// it when the clip finishes.
			isPlaying = clip != null;
			if (isPlaying)
				played.Add (clip.name);
		}

		public void Stop () => isPlaying = false;
		public void Pause () => isPlaying = false;
		public void PlayOneShot (AudioClip clip) => played.Add (clip.name);
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState ();
	}

	/// <summary>Keeps the labels of the last frame's OnGUI for the example to show.</summary>
	public static class GUI
	{
		public static readonly List<string> labels = new List<string> ();

		public static void Label (Rect position, string text, GUIStyle style) => labels.Add (text);
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}
}
