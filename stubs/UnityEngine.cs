// Stand-in for the Unity engine (UnityEngine): plain objects, the frame loop of the Unity player,
// taps through an orthographic camera and box colliders, PlayerPrefs in memory.
// Nothing is rendered and no physics is simulated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }
		/// <summary>
		/// Only null tests false here; in Unity a destroyed object also tests false.
		/// </summary>
		public static implicit operator bool(Object o) => o is not null;

		/// <summary>
		/// Removal is immediate here, while Unity destroys at the end of the frame.
		/// </summary>
		public static void Destroy(Object o)
		{
			if (o is GameObject g) Player.objects.Remove(g);
			if (o is Component c) c.gameObject.components.Remove(c);
		}

		public static GameObject Instantiate(GameObject original)
		{
			var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
			copy.SetActive(original.activeSelf);
			foreach (var c in original.components) copy.components.Add(c.CopyTo(copy));
			return copy;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		internal List<Component> components = new List<Component>();
		bool active = true;

		public GameObject(string name) { this.name = name; Player.objects.Add(this); }
		public bool activeSelf => active;
		public void SetActive(bool value) => active = value;
		/// <summary>
		/// A Transform is added on first use here; in Unity every GameObject always has one.
		/// </summary>
		public Transform transform => GetComponent<Transform>() ?? AddComponent<Transform>();
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		/// <summary>
		/// Only this object is searched, unlike Unity, which also searches its children.
		/// </summary>
		public T GetComponentInChildren<T>() => GetComponent<T>();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public static GameObject Find(string name) => Player.objects.FirstOrDefault(o => o.active && o.name == name);
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() => gameObject.GetComponent<T>();

		internal Component CopyTo(GameObject owner)
		{
			var c = (Component)MemberwiseClone();
			c.gameObject = owner;
			return c;
		}
	}

	public class Behaviour : Component { public bool enabled = true; }

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		public void StartCoroutine(IEnumerator routine) => Player.Resume(routine);
	}

	public class Transform : Component
	{
		public Vector3 position, eulerAngles, localScale = new Vector3(1, 1, 1);
		public Quaternion rotation { get => new Quaternion { euler = eulerAngles }; set => eulerAngles = value.euler; }
		public void Rotate(float x, float y, float z) => eulerAngles += new Vector3(x, y, z);

		// A move in the object's own axes: turned by z, then x, then y, as Unity turns.
		public void Translate(float x, float y, float z)
		{
			Vector3 e = eulerAngles * (MathF.PI / 180);
			(x, y) = (x * MathF.Cos(e.z) - y * MathF.Sin(e.z), x * MathF.Sin(e.z) + y * MathF.Cos(e.z));
			(y, z) = (y * MathF.Cos(e.x) - z * MathF.Sin(e.x), y * MathF.Sin(e.x) + z * MathF.Cos(e.x));
			(x, z) = (x * MathF.Cos(e.y) + z * MathF.Sin(e.y), z * MathF.Cos(e.y) - x * MathF.Sin(e.y));
			position += new Vector3(x, y, z);
		}
	}

	public class RectTransform : Transform { }

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
	}

	public struct Quaternion { public Vector3 euler; }

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	// The Unity player's part that the host drives: scenes, frames, taps, pause.
	public static class Player
	{
		public static List<Action> scenes = new List<Action>();
		public static List<GameObject> objects = new List<GameObject>();
		static List<(IEnumerator routine, int frame, float at)> waiting = new List<(IEnumerator, int, float)>();
		internal static int frame, levelToLoad = -1;

		public static void Load(int level)
		{
			objects.Clear();
			waiting.Clear();
			scenes[level]();
			Send("Awake");
		}

		public static void Frame()
		{
			if (levelToLoad >= 0) Load(levelToLoad);
			levelToLoad = -1;
			frame++;
			Time.time += Time.deltaTime;
			if (Input.down && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
				foreach (var b in hit.transform.gameObject.GetComponents<MonoBehaviour>()) Send(b, "OnMouseDown");
			foreach (var b in Scripts().Where(b => !b.started)) { b.started = true; Send(b, "Start"); }
			Send("Update");
			foreach (var w in waiting.ToList().Where(w => w.frame < frame && w.at <= Time.time))
			{
				waiting.Remove(w);
				Resume(w.routine);
			}
			Input.down = false;
		}

		public static void Tap(Vector3 screenPoint)
		{
			Input.mousePosition = screenPoint;
			Input.down = true;
			Frame();
		}

		public static void Pause(bool paused) => Send("OnApplicationPause", paused);

		public static void Send(string message, params object[] args)
		{
			foreach (var b in Scripts()) Send(b, message, args);
		}

		// As in Unity, an exception in a message is logged and the frame goes on.
		public static void Send(Component c, string message, params object[] args)
		{
			var m = c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try { m?.Invoke(c, args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
		}

		internal static void Resume(IEnumerator routine)
		{
			try
			{
				if (!routine.MoveNext()) return;
			}
			catch (Exception e) { Debug.LogError(e); return; }
			var wait = routine.Current as WaitForSeconds;
			waiting.Add((routine, frame, Time.time + (wait == null ? 0 : wait.seconds)));
		}

		static List<MonoBehaviour> Scripts() =>
			objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
	}

	public class WaitForSeconds
	{
		public float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame { }

	public static class Time
	{
		public static float deltaTime = 1f / 60;
		public static float time;
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		internal static bool down;
		public static bool GetMouseButtonDown(int button) => down && button == 0;
	}

	public class Camera : Behaviour
	{
		public static Camera main => Player.objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
		/// <summary>
		/// The screen point is used directly as world x and y, with no projection through the
		/// camera as Unity does.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 point) => new Ray { origin = point };
	}

	public struct Ray { public Vector3 origin; }

	public struct RaycastHit { public Transform transform; }

	public static class Physics
	{
		// The nearest box collider, sized by its transform, under the ray's x and y.
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			var o = Player.objects.Where(g => g.activeSelf && g.GetComponent<BoxCollider>() != null)
				.Where(g => Math.Abs(g.transform.position.x - ray.origin.x) <= g.transform.localScale.x / 2
					&& Math.Abs(g.transform.position.y - ray.origin.y) <= g.transform.localScale.y / 2)
				.OrderBy(g => g.transform.position.z).FirstOrDefault();
			hit = new RaycastHit { transform = o?.transform };
			return o != null;
		}
	}

	public class BoxCollider : Component { }

	public class Rigidbody : Component
	{
		/// <summary>
		/// These forces are ignored, since no physics runs.
		/// </summary>
		public void AddForce(float x, float y, float z) { }
		public void AddTorque(float x, float y, float z) { }
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public void Play() => Console.WriteLine("sound " + name);
	}

	public static class AudioListener { public static float volume = 1; }

	public class Animator : Behaviour
	{
		public void SetTrigger(string trigger) => Console.WriteLine("trigger " + name + ": " + trigger);
	}

	public class Sprite : Object { }

	public class Texture2D : Object
	{
		int width, height;
		byte[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 4];
		}

		// There is no renderer: the screen read is blank, opaque black.
		public void ReadPixels(Rect source, int x, int y)
		{
			for (int i = 3; i < pixels.Length; i += 4) pixels[i] = 255;
		}

		public void Apply() { }

		public byte[] EncodeToPNG()
		{
			var png = new MemoryStream();
			new StbImageWriteSharp.ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
			return png.ToArray();
		}
	}

	public static class Application
	{
		public static int targetFrameRate;
		/// <summary>
		/// This is always false here, even where Unity would report the editor.
		/// </summary>
		public static bool isEditor => false;
		public static void LoadLevel(int level) => Player.levelToLoad = level;
		public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key, int defaultValue) => ints.TryGetValue(key, out int v) ? v : defaultValue;
		public static void SetInt(string key, int value) => ints[key] = value;
		/// <summary>
		/// Only ints are kept, in memory, and they are lost when the process ends, unlike Unity's
		/// PlayerPrefs.
		/// </summary>
		public static void DeleteAll() => ints.Clear();
	}

	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity;
		public static int RoundToInt(float f) => (int)Math.Round(f);
		/// <summary>
		/// A negative t gives a different result here than in Unity: t -1 with length 2 gives -1
		/// here and 1 in Unity.
		/// </summary>
		public static float PingPong(float t, float length) => length - Math.Abs(t % (2 * length) - length);

		// A critically damped spring toward the target over about smoothTime seconds.
		public static float SmoothDamp(float current, float target, ref float velocity, float smoothTime)
		{
			float omega = 2 / Math.Max(0.0001f, smoothTime), x = omega * Time.deltaTime;
			float decay = 1 / (1 + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target, temp = (velocity + omega * change) * Time.deltaTime;
			velocity = (velocity - omega * temp) * decay;
			float output = target + (change + temp) * decay;
			if (target - current > 0 == output > target)
			{
				output = target;
				velocity = 0;
			}
			return output;
		}
	}

	public static class Random
	{
		static System.Random rnd = new System.Random();
		public static int Range(int min, int max) => rnd.Next(min, max);
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed here, while Unity reports the real screen.
		/// </summary>
		public static int width = 480, height = 800, sleepTimeout;
	}

	public static class SleepTimeout { public const int NeverSleep = -1; }

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}
}
