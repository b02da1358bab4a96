// Stand-in for the Unity engine: objects and components, messages by name, Instantiate and Destroy,
// invokes and coroutines on scaled time, transforms, input, PlayerPrefs, Resources and Application.
// The host builds the scene and plays it through Engine.Step; it is not Unity, only what the game
// scripts call, done plainly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] internal readonly int id = ++count;
		static int count;
		static bool Alive(Object o) => o is not null && !o.destroyed;
		// a destroyed object equals null, as in Unity
		public static bool operator ==(Object a, Object b) => Alive(a) ? (object)a == b : !Alive(b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);
		public static Object Instantiate(Object original) => Engine.Clone(original, null, Quaternion.identity);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)(Object)Engine.Clone(original, position, rotation);
		public static void Destroy(Object obj) { if (obj) Engine.doomed.Add(obj); }
		public static void DontDestroyOnLoad(Object obj) {
			Transform t = obj is GameObject g ? g.transform : ((Component)obj).transform;
			while (t.parent != null) t = t.parent;
			t.gameObject.keep = true;
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool active = true, keep;
		public string tag = "Untagged";
		public int layer;
		public GameObject(string name = "GameObject") { this.name = name; AddComponent<Transform>(); Engine.objects.Add(this); }
		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Here this sets only a flag, and Awake waits for the next Step. Unity also runs OnEnable
		/// or OnDisable, and Awake on first activation, immediately.
		/// </summary>
		public void SetActive(bool value) { active = value; }
		/// <summary>
		/// The new component's Awake runs at the next Step here, while Unity runs it inside
		/// AddComponent when the object is active.
		/// </summary>
		public T AddComponent<T>() where T : Component, new() { T c = new T(); c.gameObject = this; components.Add(c); return c; }
		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			if (!includeInactive && !activeInHierarchy) return new T[0];
			return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
		}
		/// <summary>
		/// A tag that is not defined gives an empty result here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
		public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
	}

	public class Component : Object {
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken, started;
		public GameObject gameObject { get => go; internal set => go = value; }
		public Transform transform => go.transform;
		public string tag => go.tag;
		public T GetComponent<T>() => go.GetComponent<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
	}

	public class Behaviour : Component {
		/// <summary>
		/// A plain field here, while Unity's enabled setter also calls OnEnable and OnDisable.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1);
		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			Engine.invokes.Add(new Engine.Timer { owner = this, method = methodName, at = Engine.time + time, rate = repeatRate });
		public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => (object)i.owner == this && i.method == methodName);
		public Coroutine StartCoroutine(IEnumerator routine) {
			Engine.Timer r = new Engine.Timer { owner = this, routine = routine };
			if (Engine.Resume(r)) Engine.routines.Add(r);
			return new Coroutine();
		}
		public static void print(object message) => Console.WriteLine(message);
	}

	public class Coroutine { }
	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public enum Space { World, Self }

	public class Transform : Component {
		[NonSerialized] Transform parentT;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		internal void Attach(Transform p) {
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
		}
		// keeps the world position and rotation, as Unity's parent setter does
		public Transform parent {
			get => parentT;
			set { Vector3 p = position; Quaternion r = rotation; Attach(value); position = p; rotation = r; }
		}
		public Vector3 position {
			get => parentT == null ? localPosition : parentT.position + parentT.rotation * localPosition;
			set => localPosition = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * (value - parentT.position);
		}
		public Quaternion rotation {
			get => parentT == null ? localRotation : parentT.rotation * localRotation;
			set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
		public void Translate(float x, float y, float z, Space relativeTo = Space.Self) {
			Vector3 v = new Vector3(x, y, z);
			position += relativeTo == Space.Self ? rotation * v : v;
		}
		public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 worldPosition) {
			Vector3 d = worldPosition - position;
			if (d.magnitude > 1e-6f) rotation = Quaternion.LookRotation(d);
		}
	}

	public class Material : Object {
		public Color color = new Color(1, 1, 1);
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material material = new Material();
		// enabled, active, and in front of the main camera within 1000 units
		public bool isVisible {
			get {
				GameObject cam = GameObject.FindGameObjectWithTag("MainCamera");
				if (!enabled || !go.activeInHierarchy || cam == null) return false;
				Vector3 d = transform.position - cam.transform.position;
				return d.magnitude < 1000 && Vector3.Dot(d, cam.transform.forward) > 0;
			}
		}
	}

	public class Light : Behaviour {
		public Color color = new Color(1, 1, 1);
	}

	public class AudioSource : Behaviour {
		public float pitch = 1, volume = 1;
		public bool isPlaying;
		/// <summary>
		/// No sound plays, and isPlaying stays true once set. In Unity isPlaying turns false when
		/// the clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
	}

	public static class AudioListener {
		public static bool pause;
	}

	public static class Gizmos {
		public static Color color;
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1;
		public static float time => (float)Engine.time;
	}

	public enum KeyCode { None, Space, Escape }

	/// <summary>The host sets what the device reports: keys pressed this frame, tilt and axes.</summary>
	public static class Input {
		public static Vector3 acceleration;
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static HashSet<string> keysDown = new HashSet<string>();
		/// <summary>
		/// An unknown key name or an axis missing from the dictionary gives false or 0 here, while
		/// Unity throws ArgumentException for both.
		/// </summary>
		public static bool GetKeyDown(string name) => keysDown.Contains(name);
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key.ToString().ToLowerInvariant());
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
	}

	public static class Application {
		public static bool isEditor;
		public static int loadedLevel;
		/// <summary>The folder in the setting GAME_DATA_PATH, else ./data.</summary>
		public static string persistentDataPath {
			get { string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? "data"; Directory.CreateDirectory(p); return p; }
		}
		// a blank 1x1 PNG: there is no renderer to capture
		public static void CaptureScreenshot(string filename) => File.WriteAllBytes(Path.Combine(persistentDataPath, filename),
			Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
		/// <summary>
		/// Records the index and destroys every root that is not kept, but builds no new scene.
		/// Unity loads the level's objects.
		/// </summary>
		public static void LoadLevel(int index) {
			loadedLevel = index;
			foreach (GameObject g in Engine.objects) if (g.transform.parent == null && !g.keep) Object.Destroy(g);
		}
	}

	/// <summary>Kept as key=value lines in PlayerPrefs.txt in persistentDataPath.</summary>
	public static class PlayerPrefs {
		static string file => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
		static Dictionary<string, string> Read() => File.Exists(file)
			? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
		/// <summary>
		/// Each set reads and rewrites the whole file at once. Unity keeps changes in memory until
		/// Save or until the application quits.
		/// </summary>
		static void Set(string key, string value) {
			Dictionary<string, string> d = Read();
			d[key] = value;
			File.WriteAllLines(file, d.Select(p => p.Key + "=" + p.Value));
		}
		public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) =>
			Read().TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
		public static void SetInt(string key, int value) => Set(key, value.ToString());
		public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
	}

	public static class Resources {
		public static Dictionary<string, Object> registered = new Dictionary<string, Object>();
		public static Object Load(string path) => registered.TryGetValue(path, out Object o) ? o : null;
	}

	/// <summary>The frame loop. The host calls Step once a frame, Prefab to keep a built tree out of
	/// the scene, Quit at the end, and Reset before building a new world.</summary>
	public static class Engine {
		internal class Timer { public MonoBehaviour owner; public string method; public IEnumerator routine; public double at; public float rate; }
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> doomed = new List<Object>();
		internal static List<Timer> invokes = new List<Timer>(), routines = new List<Timer>();
		internal static double time;
		static double fixedClock;
		static Dictionary<(Type, string), (MethodInfo, bool)> methods = new Dictionary<(Type, string), (MethodInfo, bool)>();

		public static void Reset() {
			objects.Clear(); doomed.Clear(); invokes.Clear(); routines.Clear(); Resources.registered.Clear(); Input.keysDown.Clear();
			time = fixedClock = 0;
			Time.timeScale = 1;
			Physics.touching.Clear();
		}

		public static void Prefab(GameObject root) {
			objects.Remove(root);
			foreach (Transform t in root.transform.children) Prefab(t.gameObject);
		}

		public static void Step(float dt = 0.02f) {
			Time.deltaTime = dt * Time.timeScale;
			Prepare();
			fixedClock += Time.deltaTime;
			while (fixedClock >= Time.fixedDeltaTime - 1e-6) {
				fixedClock -= Time.fixedDeltaTime;
				float d = Time.deltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				Send("FixedUpdate");
				Physics.Simulate();
				Time.deltaTime = d;
			}
			time += Time.deltaTime;
			Prepare();
			Send("Update");
			foreach (Timer i in invokes.ToArray()) {
				if (i.owner.destroyed) invokes.Remove(i);
				else if (i.at <= time + 1e-6 && invokes.Contains(i)) {
					if (i.rate < 0) invokes.Remove(i); else i.at += i.rate;
					Call(i.owner, i.method);
				}
			}
			foreach (Timer r in routines.ToArray())
				if (r.owner.destroyed || (r.at <= time + 1e-6 && !Resume(r))) routines.Remove(r);
			Send("LateUpdate");
			while (doomed.Count > 0) {
				Object[] list = doomed.ToArray();
				doomed.Clear();
				foreach (Object o in list) Kill(o);
			}
			Input.keysDown.Clear();
		}

		public static void Quit() => Send("OnApplicationQuit");

		static void Prepare() {
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy) foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour && !c.awoken) { c.awoken = true; Call(c, "Awake"); }
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour b && b.awoken && !b.started && b.enabled) { b.started = true; Call(b, "Start"); }
		}

		static void Send(string message) {
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour b && b.started && b.enabled) Call(b, message);
		}

		internal static void SendTo(GameObject g, string message, object arg) {
			foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour && c.awoken && !c.destroyed) Call(c, message, arg);
		}

		internal static void Call(Component c, string name, object arg = null) {
			if (!methods.TryGetValue((c.GetType(), name), out (MethodInfo m, bool takesArg) found)) {
				found.m = c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				found.takesArg = found.m?.GetParameters().Length > 0;
				methods[(c.GetType(), name)] = found;
			}
			if (found.m == null) return;
			try {
				found.m.Invoke(c, found.takesArg ? new[] { arg } : null);
			} catch (TargetInvocationException e) {
				Console.Error.WriteLine(e.InnerException);
			}
		}

		// runs a coroutine to its next yield; false once it has ended
		internal static bool Resume(Timer r) {
			try {
				if (!r.routine.MoveNext()) return false;
			} catch (Exception e) {
				Console.Error.WriteLine(e);
				return false;
			}
			// Any yielded value other than WaitForSeconds, including a Coroutine from
			// StartCoroutine, resumes on the next frame. Unity waits for a yielded coroutine to
			// finish.
			r.at = time + (r.routine.Current is WaitForSeconds w ? w.seconds : 1e-5);
			return true;
		}

		static void Kill(Object o) {
			if (o.destroyed) return;
			if (o is GameObject g) {
				foreach (Transform t in g.transform.children.ToArray()) Kill(t.gameObject);
				foreach (Component c in g.components.ToArray()) Kill(c);
				g.destroyed = true;
				g.transform.Attach(null);
				objects.Remove(g);
			} else {
				Component c = (Component)o;
				if (c is MonoBehaviour && c.awoken) Call(c, "OnDestroy");
				c.destroyed = true;
				if (!(c is Transform)) c.go.components.Remove(c);
			}
		}

		// copies the tree; references that pointed inside the original point into the copy
		internal static GameObject Clone(Object original, Vector3? position, Quaternion rotation) {
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree((GameObject)original, null, map);
			copy.name = original.name + "(Clone)";
			// Every field not marked NonSerialized is copied here, private ones included, and
			// arrays and lists that do not hold Objects are shared with the original. Unity copies
			// only serialized fields and gives the copy its own arrays and lists.
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component)
					for (Type t = p.Key.GetType(); t != typeof(Object); t = t.BaseType)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (!f.IsNotSerialized) f.SetValue(p.Value, Remap(f.GetValue(p.Key), map));
			if (position != null) { copy.transform.localPosition = position.Value; copy.transform.localRotation = rotation; }
			foreach (Object o in map.Values.ToArray())
				if (o is MonoBehaviour b && b.go.activeInHierarchy) { b.awoken = true; Call(b, "Awake"); }
			return copy;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			GameObject g = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active };
			g.transform.Attach(parent);
			map[src] = g;
			map[src.transform] = g.transform;
			foreach (Component c in src.components.Skip(1)) {
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = g;
				g.components.Add(n);
				map[c] = n;
			}
			foreach (Transform t in src.transform.children) CopyTree(t.gameObject, g.transform, map);
			return g;
		}

		static object Remap(object v, Dictionary<Object, Object> map) {
			if (v is Material m) return new Material { color = m.color };
			if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			if (v is Object[] a) {
				Array r = (Array)a.Clone();
				for (int i = 0; i < a.Length; i++) r.SetValue(Remap(a[i], map), i);
				return r;
			}
			return v;
		}
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text;
	}
}
