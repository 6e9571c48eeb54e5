// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): the members the game's scripts
// call, under their Unity names, with the behaviour the scripts rely on. Not Unity: nothing is drawn, and
// scenes are built by the start, not read from scene files. Engine, at the end, is its own small frame driver.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine.Events;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type type;

		public RequireComponent(Type requiredComponent)
		{
			type = requiredComponent;
		}
	}

	public record struct Vector3(float x, float y, float z)
	{
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
	}

	public record struct Color(float r, float g, float b, float a)
	{
		public static Color white => new Color(1, 1, 1, 1);
	}

	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);
		public override bool Equals(object other) => base.Equals(other);
		public override int GetHashCode() => base.GetHashCode();

		/// <summary>
		/// Only a GameObject is cloned here: any other original passes null to Clone, which throws,
		/// whereas Unity also clones a component with its object and returns the copied component.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent = null) where T : Object
		{
			return (T)(Object)Engine.Clone(original as GameObject, parent);
		}

		/// <summary>
		/// Destruction is immediate here, with flags, OnDestroy calls and removal from the
		/// hierarchy during the call, where Unity waits until after the current Update loop; a
		/// destroyed component is only flagged, gets no OnDestroy and stays in its object's list.
		/// </summary>
		public static void Destroy(Object obj)
		{
			obj.destroyed = true;
			if (obj is GameObject go)
			{
				go.components.ForEach(c => { c.destroyed = true; Engine.Call(c, "OnDestroy"); });
				foreach (var child in go.transform.children.ToArray())
					Destroy(child.gameObject);
				(go.transform.parent?.children ?? Engine.roots).Remove(go.transform);
			}
		}

		/// <summary>
		/// A Component argument fails the cast here; Unity accepts a component and keeps its
		/// object.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
			((GameObject)target).kept = true;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		/// <summary>
		/// A name that no component has is ignored in silence here, where Unity logs an error by
		/// default.
		/// </summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (var c in gameObject.components.ToArray())
				Engine.Call(c, methodName, value == null ? new object[0] : new[] { value });
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get; private set; }
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}

		/// <summary>
		/// The local position is kept, so the world position changes; Unity's SetParent keeps the
		/// world position by default.
		/// </summary>
		public void SetParent(Transform p)
		{
			(parent?.children ?? Engine.roots).Remove(this);
			parent = p;
			(p?.children ?? Engine.roots).Add(this);
			Engine.Wake(gameObject);
		}

		public void SetAsLastSibling()
		{
			var siblings = parent?.children ?? Engine.roots;
			siblings.Remove(this);
			siblings.Add(this);
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool kept;

		public Transform transform { get; }
		public bool activeSelf { get; internal set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			Engine.roots.Add(transform);
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
			Engine.Wake(this);
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (!components.Any(required.type.IsInstanceOfType))
					AddComponent(required.type);
			var component = Engine.Create(componentType, this);
			Engine.Wake(this);
			return component;
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine { owner = this, routine = routine };
			Engine.Step(coroutine);
			return coroutine;
		}

		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add((this, methodName, Engine.time + time));
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal Func<bool> ready;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class WWW : IDisposable
	{
		readonly Task<string> download;

		public WWW(string url)
		{
			// Game time is simulated, so the download takes none: it is done before the coroutine yields.
			download = Task.Run(async () => url.StartsWith("file:") ? File.ReadAllText(new Uri(url).LocalPath) : await new HttpClient().GetStringAsync(url));
			((IAsyncResult)download).AsyncWaitHandle.WaitOne();
		}

		public string text => download.IsCompletedSuccessfully ? download.Result : "";
		public string error => download.IsFaulted ? download.Exception.InnerException.Message : null;
		public void Dispose() => download.Dispose();
	}

	public class Sprite : Object
	{
	}

	public enum RuntimePlatform
	{
		OSXEditor,
		IPhonePlayer,
		Android
	}

	public enum KeyCode
	{
		None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.OSXEditor;
		/// <summary>
		/// A fixed folder here; Unity derives the path from the company and product names.
		/// </summary>
		public static string persistentDataPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Tiles");

		/// <summary>
		/// Only prints the address; Unity opens it.
		/// </summary>
		public static void OpenURL(string url)
		{
			Console.WriteLine("[OpenURL] " + url);
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();

		public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
	}

	public static class Time
	{
		/// <summary>
		/// Every frame lasts exactly 0.02 s here; Unity's value follows the real frame time.
		/// </summary>
		public static float deltaTime => Engine.deltaTime;
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) => Engine.key == key;
	}

	/// <summary>
	/// Kept as text in one file under persistentDataPath, written at every change.
	/// </summary>
	public static class PlayerPrefs
	{
		static string file;
		static Dictionary<string, string> prefs;

		static Dictionary<string, string> Prefs
		{
			get
			{
				var path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (path != file)
				{
					file = path;
					prefs = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				}
				return prefs;
			}
		}

		static string Get(string key, object defaultValue) => Prefs.TryGetValue(key, out var value) ? value : Convert.ToString(defaultValue, CultureInfo.InvariantCulture);

		static void Set(string key, object value)
		{
			if (value == null)
				Prefs.Remove(key);
			else
				Prefs[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(file, JsonSerializer.Serialize(prefs));
		}

		public static string GetString(string key) => Get(key, "");
		public static int GetInt(string key, int defaultValue) => int.Parse(Get(key, defaultValue), CultureInfo.InvariantCulture);
		public static float GetFloat(string key) => float.Parse(Get(key, 0f), CultureInfo.InvariantCulture);
		public static void SetString(string key, string value) => Set(key, value);
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void DeleteKey(string key) => Set(key, null);
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		/// <summary>
		/// System.Text.Json writes public fields and public properties and skips private
		/// SerializeField fields; Unity's JsonUtility writes public and SerializeField fields and
		/// no properties.
		/// </summary>
		public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
		public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
	}

	/// <summary>
	/// Immediate-mode GUI: each call adds a line to Engine.gui; a typed text and a pressed label wait in
	/// Engine.typed and Engine.pressed for the next field and button.
	/// </summary>
	public static class GUILayout
	{
		public static void Label(string text)
		{
			Engine.gui.Add(text);
		}

		public static string TextField(string text)
		{
			text = Engine.typed ?? text;
			Engine.typed = null;
			Engine.gui.Add("[" + text + "]");
			return text;
		}

		public static bool Button(string text)
		{
			Engine.gui.Add("<" + text + ">");
			if (Engine.pressed != text)
				return false;
			Engine.pressed = null;
			return true;
		}

		public static void Space(float pixels)
		{
		}
	}

	/// <summary>
	/// The frame driver: objects, lifecycle calls, coroutines and invokes on simulated game time.
	/// </summary>
	public static class Engine
	{
		public const float deltaTime = 0.02f;
		public static readonly List<Transform> roots = new List<Transform>();
		public static readonly List<string> gui = new List<string>();
		public static Action<string> build;
		public static string typed, pressed;
		internal static double time;
		internal static KeyCode key;
		internal static readonly List<(MonoBehaviour owner, string method, double time)> invokes = new List<(MonoBehaviour, string, double)>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static int frame;

		/// <summary>
		/// Calls the method of that name and argument count, private ones and base classes' included.
		/// </summary>
		internal static object Call(object target, string name, params object[] args)
		{
			var key = (target.GetType(), name, args.Length);
			if (!methods.TryGetValue(key, out var method))
			{
				for (var t = key.Item1; method == null && t != null; t = t.BaseType)
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
				methods[key] = method;
			}
			return method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		/// <summary>
		/// The behaviours of active objects, in hierarchy order.
		/// </summary>
		public static List<MonoBehaviour> Live()
		{
			var live = new List<MonoBehaviour>();
			void Add(Transform t)
			{
				if (!t.gameObject.activeSelf)
					return;
				live.AddRange(t.gameObject.components.OfType<MonoBehaviour>());
				t.children.ForEach(Add);
			}
			roots.ForEach(Add);
			return live;
		}

		public static void Frame()
		{
			frame++;
			time += deltaTime;
			var live = Live();
			foreach (var b in live)
				if (b && !b.started)
				{
					b.started = true;
					if (Call(b, "Start") is IEnumerator routine)
						b.StartCoroutine(routine);
				}
			foreach (var b in live)
				if (b && b.gameObject.activeInHierarchy)
					Call(b, "Update");
			foreach (var r in routines.ToArray())
				if (!r.owner || !r.owner.gameObject.activeInHierarchy)
					routines.Remove(r);
				else if (r.ready())
				{
					routines.Remove(r);
					Step(r);
				}
			foreach (var i in invokes.ToArray())
				if (i.time <= time + 1e-4)
				{
					invokes.Remove(i);
					if (i.owner)
						Call(i.owner, i.method);
				}
			key = KeyCode.None;
			gui.Clear();
			foreach (var b in Live())
				Call(b, "OnGUI");
		}

		public static void Wait(float seconds)
		{
			for (var end = time + seconds - 1e-4; time < end;)
				Frame();
		}

		public static void Press(KeyCode pressedKey)
		{
			key = pressedKey;
		}

		/// <summary>
		/// The app leaves for the background and comes back.
		/// </summary>
		public static void Resume()
		{
			foreach (var paused in new[] { true, false })
				foreach (var b in Live())
					Call(b, "OnApplicationPause", paused);
		}

		internal static void Step(Coroutine r)
		{
			if (!r.routine.MoveNext())
				return;
			var since = frame;
			// Any yield other than WaitForSeconds waits one frame, a nested IEnumerator or
			// Coroutine included, which Unity would wait on until it finishes.
			var until = time + ((r.routine.Current as WaitForSeconds)?.seconds ?? 0) - 1e-4;
			r.ready = () => frame > since && time >= until;
			routines.Add(r);
		}

		internal static void Wake(GameObject go)
		{
			if (!go.activeInHierarchy)
				return;
			foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
				if (b && !b.awoken)
				{
					b.awoken = true;
					Call(b, "Awake");
				}
			foreach (var child in go.transform.children.ToArray())
				Wake(child.gameObject);
		}

		static IEnumerable<FieldInfo> Serialized(Type type)
		{
			for (var t = type; t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
						yield return f;
		}

		/// <summary>
		/// As Unity's serializer does, null serialized fields of serializable classes (lists, events,
		/// [Serializable] classes) get a new instance.
		/// </summary>
		internal static Component Create(Type type, GameObject go)
		{
			var component = (Component)Activator.CreateInstance(type);
			component.gameObject = go;
			foreach (var f in Serialized(type))
				if (f.GetValue(component) == null && f.FieldType.IsClass && f.FieldType.IsSerializable && f.FieldType != typeof(string) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
					f.SetValue(component, Activator.CreateInstance(f.FieldType));
			go.components.Add(component);
			return component;
		}

		/// <summary>
		/// Copies the hierarchy and its components' serialized fields; references into the hierarchy point
		/// at the copies, lists are copied and events are new.
		/// </summary>
		internal static GameObject Clone(GameObject original, Transform parent)
		{
			var map = new Dictionary<object, object>();
			var copy = Copy(original, parent, map);
			copy.name = original.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is MonoBehaviour from)
					foreach (var f in Serialized(from.GetType()))
						f.SetValue(pair.Value, Remap(f.GetValue(from), map));
			Wake(copy);
			return copy;
		}

		static GameObject Copy(GameObject original, Transform parent, Dictionary<object, object> map)
		{
			var copy = new GameObject(original.name) { activeSelf = original.activeSelf };
			copy.transform.SetParent(parent);
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localScale = original.transform.localScale;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (var c in original.components)
				map[c] = Create(c.GetType(), copy);
			foreach (var child in original.transform.children)
				Copy(child.gameObject, copy.transform, map);
			return copy;
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value is UnityEventBase)
				return Activator.CreateInstance(value.GetType());
			if (value is IList list)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in list)
					copy.Add(Remap(item, map));
				return copy;
			}
			return value != null && map.TryGetValue(value, out var to) ? to : value;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>
		/// Destroys what DontDestroyOnLoad does not keep, then the start builds the scene.
		/// </summary>
		public static void LoadScene(string sceneName)
		{
			// Loading is immediate here: old objects go and the new scene is built within the
			// call, while Unity finishes a LoadScene in the next frame.
			foreach (var root in Engine.roots.ToArray())
				if (!root.gameObject.kept)
					Object.Destroy(root.gameObject);
			Engine.build(sceneName);
		}
	}
}
