// Stand-in for the Unity engine, a host program these machines lack: the members that the scripts,
// the example and the tests call, and no renderer or speakers. In their place it prints what a
// player would see and hear, one line each, behind the level time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool dead;
		internal static List<(Object obj, float at)> doomed = new();

		// A destroyed object, or a component of a destroyed object, tests false.
		public static implicit operator bool(Object o) => o is not null && !o.dead && !(o is Component c && c.gameObject.dead);

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Unity's Instantiate also copies components and other Objects, but this stub casts
			// the original to GameObject, so any other Object throws InvalidCastException.
			GameObject copy = ((GameObject)original).Copy(null);
			copy.transform.position = position;
			Debug.Log(copy.name + " made at " + position);
			return copy;
		}

		public static void Destroy(Object obj, float t = 0) => doomed.Add((obj, Time.timeSinceLevelLoad + t));
		/// <summary>
		/// Unity skips inactive objects here, but this stub searches every live GameObject, so a
		/// component on a hidden object can still be returned.
		/// </summary>
		public static T FindObjectOfType<T>() where T : Component => GameObject.all.Select(g => g.GetComponent<T>()).FirstOrDefault(c => c is not null);
		internal Object Clone() => (Object)MemberwiseClone();
		internal virtual void Kill() => dead = true;

		internal static void DestroyDue()
		{
			var due = doomed.Where(d => d.at <= Time.timeSinceLevelLoad).ToList();
			doomed.RemoveAll(due.Contains);
			foreach (var d in due) d.obj.Kill();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public Animation animation => gameObject.animation;
		public Renderer renderer => gameObject.renderer;
		internal override void Kill() { base.Kill(); gameObject.components.Remove(this); }
	}

	public class GameObject : Object
	{
		internal static List<GameObject> all = new();
		internal List<Component> components = new();
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
			transform = AddComponent<Transform>();
		}

		public Animation animation => GetComponent<Animation>();
		public Renderer renderer => GetComponent<Renderer>();
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public void SetActive(bool value) { Debug.Show(name, activeSelf, value); activeSelf = value; }
		public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.activeSelf && g.tag == tag).ToArray();

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public Component[] GetComponentsInChildren(Type type) => components.Where(type.IsInstanceOfType)
			.Concat(transform.children.SelectMany(t => t.gameObject.GetComponentsInChildren(type))).ToArray();

		// Copies the object with its components and children, under parent; behaviours start afresh.
		internal GameObject Copy(Transform parent)
		{
			var copy = (GameObject)Clone();
			if (parent is null) copy.name += "(Clone)";
			copy.components = components.Select(c => (Component)c.Clone()).ToList();
			foreach (var c in copy.components)
			{
				c.gameObject = copy;
				if (c is MonoBehaviour b) b.started = false;
			}
			copy.transform = copy.GetComponent<Transform>();
			copy.transform.children = new();
			copy.transform.up = parent;
			parent?.children.Add(copy.transform);
			all.Add(copy);
			foreach (var child in transform.children) child.gameObject.Copy(copy.transform);
			return copy;
		}

		internal override void Kill()
		{
			if (!this) return;
			Debug.Log(name + " destroyed");
			base.Kill();
			all.Remove(this);
			transform.up?.children.Remove(transform);
			foreach (var child in transform.children.ToList()) child.gameObject.Kill();
		}
	}

	// World positions follow the parent chain, with no rotation or scale.
	public class Transform : Component
	{
		internal List<Transform> children = new();
		internal Transform up;
		internal Vector3 localPosition;
		public Vector3 localScale;

		public Transform parent
		{
			get => up;
			set
			{
				Vector3 world = position;
				up?.children.Remove(this);
				up = value;
				value?.children.Add(this);
				position = world;
			}
		}

		public Vector3 position
		{
			get => up is null ? localPosition : up.position + localPosition;
			set => localPosition = up is null ? value : value - up.position;
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		// Runs the coroutine at once up to its first yield.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine { routine = routine, owner = this };
			Coroutine.all.Add(c);
			c.Step();
			return c;
		}

		public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)GetType().GetMethod(methodName).Invoke(this, null));

		internal void Send(string message, params object[] args)
		{
			if (GetType().GetMethod(message)?.Invoke(this, args) is IEnumerator routine) StartCoroutine(routine);
		}
	}

	public class Coroutine
	{
		internal static List<Coroutine> all = new();
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
		int frame;

		internal bool Ready => routine.Current switch
		{
			WaitForSeconds w => Time.timeSinceLevelLoad >= w.until,
			Coroutine c => c.done,
			_ => frame < Time.frameCount,
		};

		// A coroutine whose behaviour or object is destroyed stops.
		internal void Step()
		{
			frame = Time.frameCount;
			done = !owner || !routine.MoveNext();
		}
	}

	// Counts scaled time, so it stalls while Time.timeScale is 0.
	public class WaitForSeconds
	{
		internal float until;
		public WaitForSeconds(float seconds) => until = Time.timeSinceLevelLoad + seconds;
	}

	public static class Time
	{
		internal static int frameCount;
		internal static double level, real;
		public static float timeScale = 1;
		public static float timeSinceLevelLoad => (float)level;
		public static float realtimeSinceStartup => (float)real;
	}

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

	public static class Application
	{
		public static RuntimePlatform platform;
		public static bool isPlaying = true;
		public static OrderedDictionary<string, Action> levels = new();
		static string next;

		public static void LoadLevel(string name) => next = name;
		/// <summary>
		/// Unity's Quit leaves isPlaying unchanged and is ignored in the editor; this stub sets the
		/// writable isPlaying to false, which is what ends the example's command loop.
		/// </summary>
		public static void Quit() { Debug.Log("game quit"); isPlaying = false; }

		// One frame of dt seconds: starts, updates, coroutines, then destroys and a level load.
		public static void RunFrame(float dt)
		{
			Time.frameCount++;
			Time.level += dt * Time.timeScale;
			Time.real += dt;
			var live = Behaviours();
			foreach (var b in live.Where(b => !b.started))
			{
				if (!b) continue;
				b.started = true;
				b.Send("Start");
				b.Send("Main");
			}
			foreach (var b in live) if (b) b.Send("Update");
			foreach (var c in Coroutine.all.ToList()) if (!c.done && c.Ready) c.Step();
			Coroutine.all.RemoveAll(c => c.done);
			Object.DestroyDue();
			if (next != null) Load();
		}

		static List<MonoBehaviour> Behaviours() => GameObject.all.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

		static void Load()
		{
			foreach (var g in GameObject.all) g.dead = true;
			GameObject.all.Clear();
			Coroutine.all.Clear();
			Object.doomed.Clear();
			Time.level = 0;
			Debug.Log("level " + next + " loaded");
			levels[next]();
			int index = levels.IndexOf(next);
			next = null;
			foreach (var b in Behaviours()) b.Send("OnLevelWasLoaded", index);
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine($"{Time.timeSinceLevelLoad:0.00} {message}");
		internal static void Show(string name, bool was, bool now) { if (was != now) Log(name + (now ? " shown" : " hidden")); }
	}

	public static class Random
	{
		static System.Random random = new();
		public static int Range(int min, int max) => random.Next(min, max);
	}

	public static class Screen
	{
		public static int width, height;
	}

	public enum KeyCode { None, Home, Escape, Menu, Mouse0 }

	// The host sets what is held down for a frame.
	public static class Input
	{
		public static Vector3 mousePosition;
		public static KeyCode held;
		/// <summary>
		/// Unity reports a button only on the frame it goes down; this stub reports it on every
		/// frame it is held, so a click counts once only because the host holds it for one frame.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => held == KeyCode.Mouse0 + button;
		public static bool GetKey(KeyCode key) => held == key;
	}

	// Looks straight down at the table: the screen point (x, y) is the table point (x, 0, y).
	public class Camera : Component
	{
		public float orthographicSize;
		public static Camera main => FindObjectOfType<Camera>();
		/// <summary>
		/// Unity projects through the camera and ignores nothing; this stub ignores
		/// orthographicSize and the screen size and uses pixel coordinates directly as table units.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position) => new Ray { origin = new Vector3(position.x, 0, position.y) };
	}

	public struct Ray { public Vector3 origin; }
	public struct RaycastHit { public Transform transform; }
	public class Collider : Component { }

	public static class Physics
	{
		// Hits the nearest live, active collider within half a grid slot of the ray.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			// Unity honours maxDistance and the ray's direction; this stub ignores both and
			// compares only x and z offsets from the ray origin.
			hitInfo = new RaycastHit { transform = GameObject.all.Where(g => g.activeSelf && g.GetComponent<Collider>() is not null)
				.Select(g => (t: g.transform, d: g.transform.position - ray.origin)).Where(h => Math.Abs(h.d.x) < .5f && Math.Abs(h.d.z) < .55f)
				.OrderBy(h => h.d.x * h.d.x + h.d.z * h.d.z).Select(h => h.t).FirstOrDefault() };
			return hitInfo.transform is not null;
		}
	}

	public class Renderer : Component
	{
		bool shown = true;
		public bool enabled { get => shown; set { Debug.Show(gameObject.name, shown, value); shown = value; } }
	}

	public class AnimationClip { public float length; }
	public class AnimationState { public float length; }

	public class Animation : Component
	{
		Dictionary<string, AnimationClip> clips = new();
		public AnimationClip clip;
		public AnimationState this[string name] => new AnimationState { length = clips[name].length };
		public void AddClip(AnimationClip clip, string newName) { clips[newName] = clip; this.clip ??= clip; }
		/// <summary>
		/// Unity's Play starts the clip and returns whether it could; this one only logs, checks no
		/// clip name, and animates nothing.
		/// </summary>
		public void Play(string animation) => Debug.Log($"{gameObject.name} plays {animation} at {transform.position}");
	}

	public class AudioSource : Component
	{
		public float pitch = 1;
		/// <summary>
		/// Unity clears isPlaying when the clip ends; here it stays true until Stop.
		/// </summary>
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; Debug.Log(gameObject.name + " starts"); }
		public void Stop() { if (isPlaying) Debug.Log(gameObject.name + " stops"); isPlaying = false; }
	}

	public class GUIText : Component
	{
		string shown;
		public Vector2 pixelOffset;
		public Material material = new();
		public string text { get => shown; set { if (shown != value) Debug.Log($"{gameObject.name} reads {value}"); shown = value; } }
	}

	public class GUITexture : Component { public Rect pixelInset; }
	public class GUISkin { }
	public class Material { public Color color; }

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
	}

	public struct Vector2 { public float x, y; }
	public struct Rect { public float x, y; }
	public struct Quaternion { public static Quaternion identity; }

	public struct Color
	{
		public float r, g, b;
		public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; }
	}
}
