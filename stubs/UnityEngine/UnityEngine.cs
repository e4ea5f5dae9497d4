// Stand-in for the Unity engine: objects, frame loop, coroutines, 2D physics, audio and microphone, input; only what the scripts and the example use.
using System.Collections;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static readonly Dictionary<string, Action> scenes = new();
		public static readonly List<GameObject> objects = new();
		public static string scene, next;

		public static List<T> Live<T>() => objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>()).ToList();

		// One frame of 1/60 s; a pending scene load is applied at its end, and the new scene's scripts get Awake and Start.
		public static void Step()
		{
			// Every frame advances a fixed 1/60 s scaled by timeScale, and targetFrameRate is
			// ignored, unlike Unity, whose frame time is measured.
			float dt = Time.timeScale / 60;
			Time.now += dt;
			Microphone.Record(735);
			foreach(var body in Live<Rigidbody2D>()) body.Step(dt);
			foreach(var b in Live<MonoBehaviour>()) b.Call("Update");
			foreach(var b in Live<MonoBehaviour>()) b.ResumeCoroutines();
			Input.key = null;
			Input.mouseUp = false;
			if(next != null)
			{
				scene = next; next = null; objects.Clear(); scenes[scene]();
				foreach(var b in Live<MonoBehaviour>()) { b.Call("Awake"); b.Call("Start"); }
			}
		}
	}

	public class GameObject {
		public string name, tag = "Untagged";
		public bool activeSelf = true;
		public readonly List<Component> components = new();
		public readonly Transform transform;
		public GameObject(string name) { this.name = name; transform = AddComponent<Transform>(); Engine.objects.Add(this); }
		public void SetActive(bool value) => activeSelf = value;
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T AddComponent<T>() where T : Component, new() { var c = new T { gameObject = this }; components.Add(c); return c; }
		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.activeSelf && o.name == name);
	}

	public class Component {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Transform : Component {
		public Vector3 localPosition;
		Transform parent;
		readonly List<Transform> children = new();
		public void SetParent(Transform p) { parent = p; p.children.Add(this); }
		public int GetSiblingIndex() => parent.children.IndexOf(this);
	}

	public class MonoBehaviour : Component {
		readonly List<IEnumerator> routines = new();
		public void StartCoroutine(IEnumerator routine) { if(routine.MoveNext()) routines.Add(routine); }
		internal void ResumeCoroutines()
		{
			foreach(var r in routines.ToList())
				if(!(r.Current is WaitForSeconds w && Time.now < w.end - 1e-6) && !r.MoveNext()) routines.Remove(r);
		}
		public object Call(string method, params object[] args) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
		public static void print(object message) => Console.WriteLine(message);
	}

	public class WaitForSeconds {
		public readonly double end;
		public WaitForSeconds(float seconds) { end = Time.now + seconds; }
	}

	public static class Time {
		public static double now;
		public static float timeScale = 1;
		public static float time => (float)now;
	}

	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	/// <summary>
	/// This stub's Vector3 has no z, unlike Unity's.
	/// </summary>
	public struct Vector3 {
		public float x, y;
		public Vector3(float x, float y) { this.x = x; this.y = y; }
	}

	public class BoxCollider2D : Component { public Vector2 size; }
	public class Collision2D { public GameObject gameObject; }

	// A point body under gravity that lands on the top of any box it is over.
	public class Rigidbody2D : Component {
		public Vector2 velocity;
		GameObject ground;
		public void Step(float dt)
		{
			velocity.y -= 9.81f * dt;
			var p = transform.localPosition;
			float y = p.y + velocity.y * dt;
			var was = ground;
			ground = null;
			foreach(var box in Engine.Live<BoxCollider2D>())
			{
				var b = box.transform.localPosition;
				float top = b.y + box.size.y / 2;
				// A box blocks a body only when it falls onto the box's top, and positions are
				// compared as local ones, ignoring parents, unlike Unity's world-space physics.
				if(Mathf.Abs(p.x - b.x) <= box.size.x / 2 && p.y >= top && y < top) { y = top; velocity.y = 0; ground = box.gameObject; }
			}
			transform.localPosition = new Vector3(p.x + velocity.x * dt, y);
			if(ground != null && ground != was)
				foreach(var s in gameObject.components.OfType<MonoBehaviour>()) s.Call("OnCollisionEnter2D", new Collision2D { gameObject = ground });
		}
	}

	public class Sprite { public string name; }
	public class SpriteRenderer : Component { public Sprite sprite; }
	public class CanvasGroup : Component { public float alpha; }

	public class AudioClip {
		public string name;
		public float[] samples;
		public int position;
	}

	// Play and PlayOneShot write the clip's name: the console stands in for the speaker.
	public class AudioSource : Component {
		public AudioClip clip;
		bool playing;
		public void Play() { playing = clip != null; if(playing) Console.WriteLine("sound: " + clip.name); }
		public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
		/// <summary>
		/// The channel is ignored, and the samples returned are the clip's last ones before its
		/// position, unlike Unity, which gives what the source is playing.
		/// </summary>
		public void GetOutputData(float[] samples, int channel)
		{
			for(int i = 0; i < samples.Length; i++)
			{
				int j = playing ? clip.position - samples.Length + i : -1;
				samples[i] = j >= 0 ? clip.samples[j % clip.samples.Length] : 0;
			}
		}
	}

	// Records from input (44.1 kHz samples) into the latest started clip, going on where it left off;
	// with no input there is no microphone and Start gives no clip.
	public static class Microphone {
		public static float[] input;
		static int read;
		static AudioClip clip;
		public static AudioClip Start(string device, bool loop, int seconds, int frequency)
		{
			if(input == null) return null;
			clip = new AudioClip { name = "microphone", samples = new float[seconds * frequency] };
			Record(1);
			return clip;
		}
		public static int GetPosition(string device) => clip.position % clip.samples.Length;
		public static void Record(int count)
		{
			for(int i = 0; clip != null && i < count; i++) clip.samples[clip.position++ % clip.samples.Length] = read < input.Length ? input[read++] : 0;
		}
	}

	public static class Application {
		public static int targetFrameRate;
		public static bool quit;
		public static void OpenURL(string url) => Console.WriteLine("open: " + url);
		public static void Quit() => quit = true;
	}

	public static class Input {
		public static string key;
		public static bool mouseUp;
		public static bool GetKey(string name) => key == name;
		public static bool GetMouseButtonUp(int button) => mouseUp && button == 0;
	}

	public static class PlayerPrefs {
		/// <summary>
		/// Values live only in memory for this process, unlike Unity, which saves them between
		/// runs.
		/// </summary>
		static readonly Dictionary<string, int> values = new();
		public static int GetInt(string key, int defaultValue) => values.GetValueOrDefault(key, defaultValue);
		public static void SetInt(string key, int value) => values[key] = value;
	}

	public static class Mathf {
		public static float Abs(float f) => Math.Abs(f);
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
	}
}

namespace UnityEngine.UI {
	public class Text : Component { public string text; }
	public class Slider : Component { public float value; }
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static void LoadScene(string sceneName) => Engine.next = sceneName;
	}
}
