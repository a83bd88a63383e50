// Stand-in for the Unity engine's objects, scripts, coroutines, levels and frame loop, as the scripts
// use them. The host fills the level table, registers prefabs, taps and runs frames.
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
		internal bool destroyed;

		public virtual string name { get; set; }

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		public static void Destroy(Object obj)
		{
			// The object and its whole tree are marked destroyed at once, and passing a component
			// fails the cast to GameObject. Unity destroys later in the frame and can destroy a
			// single component.
			GameObject go = (GameObject)obj;
			if (go.activeInHierarchy) {
				go.Notify(false);
			}
			foreach (GameObject g in go.Tree(false)) {
				g.destroyed = true;
				g.components.ForEach(c => c.destroyed = true);
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			((GameObject)target).kept = true;
		}

		public static Object Instantiate(Object original)
		{
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.tag = source.tag;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.eulerAngles = source.transform.eulerAngles;
			// Children are not copied, and each component is a shallow copy that shares its
			// reference fields with the prefab. Unity copies the whole hierarchy and its
			// serialized data.
			foreach (Component c in source.components.Where(c => !(c is Transform))) {
				Component clone = (Component)c.MemberwiseClone();
				clone.gameObject = copy;
				copy.components.Add(clone);
			}
			copy.Notify(true);
			return copy;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return GameObject.scene.Where(g => g.activeInHierarchy && !g.destroyed)
				.SelectMany(g => g.components.OfType<T>()).ToArray();
		}
	}

	public class GameObject : Object
	{
		public static List<GameObject> scene = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool kept;
		public string tag = "Untagged";
		public Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			scene.Add(this);
		}

		public bool activeSelf { get; private set; } = true;

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public static GameObject Find(string name)
		{
			return scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy && !g.destroyed);
		}

		public void SetActive(bool value)
		{
			if (activeSelf == value) {
				return;
			}
			if (!value && activeInHierarchy) {
				Notify(false);
			}
			activeSelf = value;
			if (value && activeInHierarchy) {
				Notify(true);
			}
		}

		// Awake on first activation; on deactivation the coroutines stop and OnDisable is sent.
		internal void Notify(bool active)
		{
			// Only Awake is sent on activation, where Unity also sends OnEnable.
			foreach (MonoBehaviour m in Tree(true).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray()) {
				if (active) {
					m.Wake();
				}
				else {
					MonoBehaviour.routines.RemoveAll(r => ReferenceEquals(r.owner, m));
					m.Send("OnDisable");
				}
			}
		}

		internal IEnumerable<GameObject> Tree(bool activeOnly)
		{
			return new[] { this }.Concat(transform.children.Select(t => t.gameObject)
				.Where(g => g.activeSelf || !activeOnly).SelectMany(g => g.Tree(activeOnly)));
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return gameObject.Tree(true).SelectMany(g => g.components.OfType<T>()).ToArray();
		}
	}

	public class Transform : Component
	{
		Transform m_Parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 eulerAngles;

		public Transform parent
		{
			get { return m_Parent; }
			set {
				m_Parent?.children.Remove(this);
				m_Parent = value;
				value?.children.Add(this);
			}
		}

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		// Also finds inactive children; each part of the path names one child.
		public Transform FindChild(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/')) {
				t = t?.children.FirstOrDefault(c => c.name == part);
			}
			return t;
		}

		public void Rotate(Vector3 eulers)
		{
			eulerAngles += eulers;
		}

		public void LookAt(Vector3 target)
		{
			Vector3 d = target - position;
			float toDegrees = 180f / MathF.PI;
			eulerAngles = new Vector3(-MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * toDegrees,
				MathF.Atan2(d.x, d.z) * toDegrees, 0);
		}

		// Moves along the object's own axes: Unity turns by z, then x, then y.
		public void Translate(Vector3 translation)
		{
			float toRadians = MathF.PI / 180f;
			System.Numerics.Vector3 v = System.Numerics.Vector3.Transform(
				new System.Numerics.Vector3(translation.x, translation.y, translation.z),
				System.Numerics.Quaternion.CreateFromYawPitchRoll(eulerAngles.y * toRadians,
					eulerAngles.x * toRadians, eulerAngles.z * toRadians));
			position += new Vector3(v.X, v.Y, v.Z);
		}
	}

	public class MonoBehaviour : Component
	{
		internal static List<Routine> routines = new List<Routine>();
		internal bool awoken;
		internal bool started;

		internal bool Live
		{
			get { return awoken && !destroyed && gameObject.activeInHierarchy; }
		}

		internal void Wake()
		{
			if (!awoken && !destroyed) {
				awoken = true;
				Send("Awake");
			}
		}

		internal object Send(string message, params object[] args)
		{
			MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		public void StartCoroutine(IEnumerator routine)
		{
			Begin(routine, null);
		}

		public void StartCoroutine(string methodName)
		{
			Begin((IEnumerator)Send(methodName), methodName);
		}

		void Begin(IEnumerator routine, string methodName)
		{
			Routine r = new Routine { owner = this, name = methodName, body = routine };
			if (r.Step()) {
				routines.Add(r);
			}
		}

		public void StopCoroutine(string methodName)
		{
			routines.RemoveAll(r => ReferenceEquals(r.owner, this) && r.name == methodName);
		}
	}

	class Routine
	{
		public MonoBehaviour owner;
		public string name;
		public IEnumerator body;
		float until;
		int frame;

		public bool Due
		{
			get { return frame < Time.frameCount && Time.time >= until; }
		}

		// Runs to the next yield; false once the routine has ended.
		public bool Step()
		{
			if (!body.MoveNext()) {
				return false;
			}
			WaitForSeconds wait = body.Current as WaitForSeconds;
			until = wait == null ? 0 : Time.time + wait.seconds;
			frame = Time.frameCount;
			return true;
		}
	}

	public record WaitForSeconds(float seconds);

	public static class Application
	{
		public static int targetFrameRate;
		public static int loadedLevel;
		public static Action[] levels;
		static int pending = -1;

		public static void LoadLevel(int level)
		{
			pending = level;
		}

		public static void OpenURL(string url)
		{
			// Prints the address instead of opening it, as Unity does.
			Console.WriteLine("[open " + url + "]");
		}

		// Host side: every object not kept is destroyed, the level is built, then the active objects awake.
		public static void Load(int level)
		{
			pending = -1;
			foreach (GameObject g in GameObject.scene.Where(g => !g.kept && g.transform.parent == null).ToArray()) {
				Object.Destroy(g);
			}
			loadedLevel = level;
			levels[level]();
			Console.WriteLine("[level " + level + " loaded]");
			foreach (MonoBehaviour m in Object.FindObjectsOfType<MonoBehaviour>()) {
				m.Wake();
			}
		}

		// Host side: one frame, with a level load at its end when one is due.
		public static void Frame()
		{
			GameObject.scene.RemoveAll(g => g.destroyed);
			foreach (MonoBehaviour m in Object.FindObjectsOfType<MonoBehaviour>()) {
				if (m.Live && !m.started) {
					m.started = true;
					m.Send("Start");
				}
			}
			Physics.Step();
			Broadcast("Update");
			foreach (Routine r in MonoBehaviour.routines.ToArray()) {
				if (MonoBehaviour.routines.Contains(r) && r.Due && !r.Step()) {
					MonoBehaviour.routines.Remove(r);
				}
			}
			Broadcast("LateUpdate");
			Time.time += Time.deltaTime;
			Time.frameCount++;
			Input.down = false;
			if (pending >= 0) {
				Load(pending);
			}
		}

		// Sends a message to every live script that has started.
		public static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour m in Object.FindObjectsOfType<MonoBehaviour>()) {
				if (m.Live && m.started) {
					m.Send(message, args);
				}
			}
		}
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float time;
		public static int frameCount;

		public static float deltaTime
		{
			// A fixed 1/60 second scaled by timeScale, where Unity measures each frame.
			get { return timeScale / 60f; }
		}
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		internal static bool down;

		public static bool GetButtonDown(string buttonName)
		{
			// Returns true for any button name on a tapped frame, where Unity checks the named
			// input.
			return down;
		}

		// Host side: a tap at screen pixel x, y for the next frame.
		public static void Tap(float x, float y)
		{
			mousePosition = new Vector3(x, y, 0);
			down = true;
		}
	}

	public static class Screen
	{
		public const int width = 1280;
		public const int height = 720;
	}

	public static class QualitySettings
	{
		public static int vSyncCount;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		// Host side: a prefab lives outside the level, for Load and Instantiate.
		public static void Register(GameObject prefab)
		{
			GameObject.scene.Remove(prefab);
			prefabs[prefab.name] = prefab;
		}

		public static Object Load(string path)
		{
			if (prefabs.TryGetValue(path, out GameObject prefab)) {
				return prefab;
			}
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			return File.Exists(file) ? new TextAsset { text = File.ReadAllText(file) } : null;
		}
	}

	// Kept as one file a key in the working folder.
	public static class PlayerPrefs
	{
		static string File(string key)
		{
			return key + ".prefs";
		}

		public static bool HasKey(string key)
		{
			return System.IO.File.Exists(File(key));
		}

		public static string GetString(string key)
		{
			// A missing key throws here, where Unity returns an empty string.
			return System.IO.File.ReadAllText(File(key));
		}

		public static void SetString(string key, string value)
		{
			System.IO.File.WriteAllText(File(key), value);
		}
	}

	public class SerializeField : Attribute {}

	public class ExecuteInEditMode : Attribute {}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) {}
	}

	public class RequireComponent : Attribute
	{
		/// <summary>
		/// Adds nothing; in Unity the required component is added along with the script.
		/// </summary>
		public RequireComponent(Type requiredComponent) {}
	}
}
