// Stand-in for the Unity engine, with a frame loop the host steps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new();
		internal static List<(MonoBehaviour owner, IEnumerator routine, double until)> coroutines = new();
		internal static List<AsyncOperation> loads = new();
		static Queue<Action> posted = new();
		public static Dictionary<string, Action> scenes = new();
		static bool building;

		class Loop : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => posted.Enqueue(() => d(state));
		}

		// Awake waits until the builder has filled the fields.
		public static void Build(Action builder)
		{
			building = true;
			builder();
			building = false;
			Wake();
		}

		internal static IEnumerable<Component> Live => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.comps).ToList();

		internal static void Wake()
		{
			foreach (var b in Live.OfType<MonoBehaviour>())
				if (!building && !b.awoken)
				{
					b.awoken = true;
					Call(b, "Awake");
				}
		}

		internal static MemberInfo Member(Type type, string name) => type == null ? null
			: type.GetMember(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault() ?? Member(type.BaseType, name);

		internal static void Call(object target, string method, params object[] args)
		{
			if (Member(target.GetType(), method) is MethodInfo m)
				m.Invoke(target, m.GetParameters().Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray());
		}

		// A list or a struct is given in JSON, with single quotes.
		internal static object Convert(object value, Type type) => !(value is string s) || type == typeof(string) ? value
			: type.IsEnum ? Enum.Parse(type, s) : type.IsPrimitive ? System.Convert.ChangeType(s, type)
			: System.Text.Json.JsonSerializer.Deserialize(s.Replace('\'', '"'), type, new System.Text.Json.JsonSerializerOptions { IncludeFields = true });

		public static void Step(float dt)
		{
			SynchronizationContext.SetSynchronizationContext(new Loop());
			Time.unscaledDeltaTime = dt;
			Time.deltaTime = dt * Time.timeScale;
			Time.scaled += Time.deltaTime;
			Time.unscaled += dt;
			Time.frameCount++;
			// Each pending load gains 0.25 per step and completes on the fourth step, unlike
			// Unity, whose progress follows real loading.
			foreach (var op in loads.ToList().Where(op => (op.progress += 0.25f) >= 1))
			{
				loads.Remove(op);
				if (op.mode == LoadSceneMode.Single)
				{
					objects.Where(o => !o.transform.parent && o.scene != "DontDestroyOnLoad").ToList().ForEach(Object.Destroy);
					SceneManager.active = op.scene;
				}
				Build(scenes.GetValueOrDefault(op.scene, () => { }));
				op.isDone = true;
			}
			foreach (var b in Live.OfType<MonoBehaviour>())
				if (b && b.awoken)
				{
					if (!b.started) Call(b, "Start");
					b.started = true;
					Call(b, "Update");
				}
			foreach (var c in coroutines.ToList())
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
				else if (Time.scaled >= c.until) Resume(c.owner, c.routine);
			for (var n = posted.Count; n-- > 0;) posted.Dequeue()();
		}

		internal static void Resume(MonoBehaviour owner, IEnumerator routine)
		{
			coroutines.RemoveAll(c => c.routine == routine);
			if (routine.MoveNext())
				coroutines.Add((owner, routine, Time.scaled + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
		}
	}

	public class Object
	{
		internal bool destroyed, awoken, started;
		public string name;

		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || !a && !b;
		public static bool operator !=(Object a, Object b) => !(a == b);

		public static GameObject Instantiate(GameObject original, Transform parent = null, string suffix = "(Clone)")
		{
			var copy = new GameObject(original.name + suffix) { activeSelf = original.activeSelf };
			copy.transform.SetParent(parent);
			foreach (var c in original.comps.Skip(1))
			{
				// Components are shallow copies, so reference fields still point at the original's
				// objects; Unity remaps references inside the copied hierarchy.
				var n = (Component)c.MemberwiseClone();
				n.gameObject = copy;
				n.awoken = n.started = false;
				copy.comps.Add(n);
			}
			original.transform.children.ForEach(x => Instantiate(x.gameObject, copy.transform, ""));
			Engine.Wake();
			return copy;
		}

		/// <summary>
		/// Destruction is immediate here, with OnDestroy run inside the call; Unity defers it to
		/// the end of the frame.
		/// </summary>
		public static void Destroy(Object o)
		{
			if (!o) return;
			if (o is GameObject g)
			{
				g.transform.children.ToList().ForEach(x => Destroy(x.gameObject));
				Engine.objects.Remove(g);
				g.transform.SetParent(null);
				g.comps.ToList().ForEach(Destroy);
			}
			else if (o is MonoBehaviour b && b.awoken) Engine.Call(b, "OnDestroy");
			o.destroyed = true;
		}

		public static void DontDestroyOnLoad(Object o) => ((o as Component)?.gameObject ?? (GameObject)o).scene = "DontDestroyOnLoad";

		public static Object FindObjectOfType(Type type) => Engine.Live.FirstOrDefault(type.IsInstanceOfType);
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => Engine.Live.OfType<T>().ToArray();
	}

	public sealed class GameObject : Object
	{
		internal List<Component> comps = new();
		internal string scene = SceneManager.active;
		public bool activeSelf { get; internal set; } = true;
		public Transform transform => (Transform)comps[0];
		public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name)
		{
			this.name = name;
			comps.Add(new Transform { gameObject = this });
			Engine.objects.Add(this);
		}

		/// <summary>
		/// Activation wakes new behaviours, but OnEnable and OnDisable are never called, unlike
		/// Unity.
		/// </summary>
		public void SetActive(bool value) { activeSelf = value; Engine.Wake(); }

		public T AddComponent<T>() where T : Component
		{
			var c = Activator.CreateInstance<T>();
			c.gameObject = this;
			comps.Add(c);
			Engine.Wake();
			return c;
		}

		public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Transform : Component
	{
		internal List<Transform> children = new();
		public Transform parent { get; private set; }
		public int childCount => children.Count;

		/// <summary>
		/// worldPositionStays is ignored; transforms here hold no position.
		/// </summary>
		public void SetParent(Transform parent, bool worldPositionStays = true)
		{
			this.parent?.children.Remove(this);
			(this.parent = parent)?.children.Add(this);
		}
	}

	public class MonoBehaviour : Component
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Engine.Resume(this, routine);
			return new Coroutine();
		}
	}

	public class YieldInstruction { }
	public class Coroutine : YieldInstruction { }
	public class WaitForEndOfFrame : YieldInstruction { }
	public class WaitForFixedUpdate : YieldInstruction { }

	public class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }

	public class AsyncOperation : YieldInstruction
	{
		public float progress;
		public bool isDone;
		internal string scene;
		internal LoadSceneMode mode;
	}

	public class WWW { }
	public class DisallowMultipleComponent : Attribute { }
	public class SerializeField : Attribute { }

	public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }

	public class CanvasGroup : Component { public float alpha = 1; public bool blocksRaycasts = true; }

	public class Material : Object { }
	public class AudioClip : Object { }

	public class AudioSource : Component
	{
		public AudioClip clip;
		/// <summary>
		/// Playback only logs the clip name; no audio is played.
		/// </summary>
		public void Play() => Debug.Log("Play " + clip.name);
		public void PlayOneShot(AudioClip clip, float volume) => Debug.Log("Play " + clip.name);
		public void Stop() => Debug.Log("Stop " + clip?.name);
	}

	public struct Color { public float r, g, b, a; }

	public struct Color32 { public byte r, g, b, a; }
	public struct Vector2 { public float x, y; }
	public struct Vector3 { public float x, y, z; }
	public struct Vector4 { public float x, y, z, w; }
	public struct Quaternion { public float x, y, z, w; }
	public struct Rect { public float x, y, width, height; }
	public struct Bounds { public Vector3 center, extents; }
	public struct Vector2Int { public int x, y; }
	public struct Vector3Int { public int x, y, z; }
	public struct RangeInt { public int start, length; }
	public struct RectInt { public int x, y, width, height; }
	public struct BoundsInt { public Vector3Int position, size; }
	public class AnimationCurve { }

	public static class RenderSettings { public static Material skybox; public static Color ambientSkyColor, fogColor; }

	public enum RuntimePlatform { LinuxPlayer, Android }

	public static class Application
	{
		public static int targetFrameRate;
		public static RuntimePlatform platform;
		public static string persistentDataPath = System.IO.Path.GetTempPath();
		/// <summary>
		/// OpenURL only logs the URL.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
	}

	public static class Time
	{
		internal static double scaled, unscaled;
		public static float timeScale = 1, deltaTime, unscaledDeltaTime;
		public static int frameCount;
		public static float time => (float)scaled;
		public static float unscaledTime => (float)unscaled;
		/// <summary>
		/// fixedTime equals time here; Unity's advances in fixed-timestep increments.
		/// </summary>
		public static float fixedTime => time;
	}

	public static class Random { public static int Range(int min, int max) => System.Random.Shared.Next(min, max); }

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Log(message);
		public static void LogException(Exception e) => Log(e);
	}

	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject
	{
		readonly string name;
		public AndroidJavaObject(string name) => this.name = name;
		public void Call(string method, params object[] args) => CallStatic<object>(method, args);
		public void CallStatic(string method, params object[] args) => CallStatic<object>(method, args);
		public T GetStatic<T>(string field) => CallStatic<T>(field);

		public T CallStatic<T>(string member, params object[] args)
		{
			Debug.Log($"Java {name}.{member}({string.Join(", ", args)})");
			// runOnUiThread runs the runnable at once on the calling thread; Unity hands it to the
			// Android UI thread. Every call returns a new object named after the member.
			if (member == "runOnUiThread") ((AndroidJavaRunnable)args[0])();
			return (T)(object)new AndroidJavaObject(name + "." + member);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string name) : base(name) { } }
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = "";
		public Color color = new Color { r = 1, g = 1, b = 1, a = 1 };
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public class Scene
	{
		internal string name;
		public GameObject[] GetRootGameObjects() => Engine.objects.Where(o => o.scene == name && !o.transform.parent).ToArray();
	}

	public static class SceneManager
	{
		internal static string active;
		public static Scene GetActiveScene() => new Scene { name = active };
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = 0)
		{
			Engine.loads.Add(new AsyncOperation { scene = name, mode = mode });
			return Engine.loads[^1];
		}
	}
}
