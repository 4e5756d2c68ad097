// Stand-in for Unity's engine (UnityEngine): the frame loop with its host side (Engine), Time, Input, Application, scenes, coroutines, Debug, PlayerPrefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public static class Engine
	{
		public static float frameDeltaTime = 1f / 30f;
		public static bool quitRequested;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<MonoBehaviour> awakeQueue = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static HashSet<KeyCode> keysNext = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static bool building, inFixed;
		internal static double time, fixedTime, realTime;
		internal static float deltaTime;
		internal static int frameCount, nextId;
		internal static string levelName = "";
		static AsyncOperation loading;
		static string loadingName;
		static int loadingFrames;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// Immediate: destroys the current scene's objects, runs the builder, then the Awakes it queued.
		public static void LoadScene(string name)
		{
			// An unregistered name throws here, while Unity only logs an error for a scene missing
			// from the build settings.
			if (!scenes.ContainsKey(name)) throw new ArgumentException("No scene registered as '" + name + "'");
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && ReferenceEquals(g.transform.parentT, null) && !(g.prefab && !g.fromBuilder)) DestroyNow(g);
			Compact();
			levelName = name;
			building = true;
			try { scenes[name](); }
			finally { building = false; }
			MonoBehaviour[] queue = awakeQueue.ToArray();
			awakeQueue.Clear();
			foreach (MonoBehaviour b in queue) { b.awakeQueued = false; AwakeIfReady(b); }
		}

		public static void Step()
		{
			frameCount++;
			// Each frame adds the fixed frameDeltaTime to both game time and real time, whereas
			// Unity measures how long the previous frame actually took.
			realTime += frameDeltaTime;
			deltaTime = frameDeltaTime * Time.scale;
			time += deltaTime;
			keysDown = keysNext;
			keysNext = new HashSet<KeyCode>();
			RunStarts();
			inFixed = true;
			try
			{
				// This runs as many fixed steps as the elapsed time needs, without the per-frame
				// cap Unity applies through Time.maximumDeltaTime. With the defaults, 1/30 s
				// frames and 0.02 s steps give one or two steps per frame.
				while (fixedTime + Time.fixedStep <= time + 1e-6)
				{
					fixedTime += Time.fixedStep;
					Broadcast("FixedUpdate");
					Physics.Step(Time.fixedStep);
				}
			}
			finally { inFixed = false; }
			RunStarts();
			Broadcast("Update");
			ResumeCoroutines();
			Broadcast("LateUpdate");
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour b && b.started && Live(b) && b.go.GetComponent<Animator>() != null) Call(b, "OnAnimatorIK", new object[] { 0 });
			ProcessDestroys();
			UpdateLoading();
		}

		public static void Run(float seconds)
		{
			double end = realTime + seconds;
			while (realTime + 1e-6 < end && !quitRequested) Step();
		}

		public static void PressKey(KeyCode key) { keysNext.Add(key); }

		public static GameObject MakePrefab(GameObject go) { go.prefab = true; return go; }

		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && ReferenceEquals(g.transform.parentT, null)) DestroyNow(g);
			objects.Clear();
			components.Clear();
			toDestroy.Clear();
			awakeQueue.Clear();
			coroutines.Clear();
			keysNext.Clear();
			keysDown.Clear();
			Physics.Clear();
			time = fixedTime = realTime = 0;
			deltaTime = 0;
			frameCount = 0;
			Time.scale = 1f;
			Time.fixedStep = 0.02f;
			levelName = "";
			loading = null;
			building = inFixed = quitRequested = false;
			Random.Reset();
		}

		internal static void LoadAsync(AsyncOperation op, string name)
		{
			loading = op;
			loadingName = name;
			loadingFrames = 0;
		}

		static void UpdateLoading()
		{
			if (loading == null) return;
			if (++loadingFrames <= 10)
			{
				loading.progress = Math.Min(0.9f, loadingFrames * 0.09f);
				return;
			}
			AsyncOperation op = loading;
			loading = null;
			LoadScene(loadingName);
			op.progress = 1f;
			op.isDone = true;
		}

		internal static bool HasScene(string name) { return scenes.ContainsKey(name); }

		// Messages

		static bool Live(MonoBehaviour b) { return !b.destroyed && b.on && b.go.activeInHierarchy && !b.go.IsPrefab; }

		static void Broadcast(string message)
		{
			object[] none = new object[0];
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour b && b.started && Live(b)) Call(b, message, none);
		}

		// Finds the method by name in the class and its bases (any visibility), with args.Length parameters or none.
		internal static void Call(MonoBehaviour b, string name, object[] args)
		{
			(Type, string, int) key = (b.GetType(), name, args.Length);
			if (!methods.TryGetValue(key, out MethodInfo m))
			{
				MethodInfo none = null;
				for (Type t = key.Item1; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name)
						{
							int n = mi.GetParameters().Length;
							if (n == args.Length) { m = mi; break; }
							if (n == 0 && none == null) none = mi;
						}
				methods[key] = m = m ?? none;
			}
			if (m == null) return;
			try { m.Invoke(b, m.GetParameters().Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (ArgumentException e) { Debug.LogException(e); }
		}

		internal static void AwakeIfReady(Component c)
		{
			if (!(c is MonoBehaviour b) || b.awoken || b.destroyed || !b.go.activeInHierarchy || b.go.IsPrefab) return;
			if (building)
			{
				if (!b.awakeQueued) { b.awakeQueued = true; awakeQueue.Add(b); }
				return;
			}
			b.awoken = true;
			// No OnEnable follows here, unlike Unity, which sends OnEnable right after Awake to an
			// enabled behaviour.
			Call(b, "Awake", new object[0]);
		}

		internal static void AwakeTree(GameObject g)
		{
			if (!g.activeInHierarchy || g.IsPrefab) return;
			foreach (Component c in g.components.ToArray()) AwakeIfReady(c);
			foreach (Transform ch in g.transform.children.ToArray()) AwakeTree(ch.gameObject);
		}

		static void RunStarts()
		{
			for (bool again = true; again; )
			{
				again = false;
				foreach (Component c in components.ToArray())
					if (c is MonoBehaviour b && b.awoken && !b.started && Live(b))
					{
						b.started = again = true;
						Call(b, "Start", new object[0]);
					}
			}
		}

		// Objects

		internal static List<T> FindAll<T>() where T : Object
		{
			List<T> r = new List<T>();
			foreach (GameObject g in objects)
			{
				if (g.destroyed || g.IsPrefab || !g.activeInHierarchy) continue;
				if (g is T t) r.Add(t);
				foreach (Component c in g.components) if (c is T tc) r.Add(tc);
			}
			return r;
		}

		static void ProcessDestroys()
		{
			while (toDestroy.Count > 0)
			{
				Object[] list = toDestroy.ToArray();
				toDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
			Compact();
		}

		static void Compact()
		{
			objects.RemoveAll(g => g.destroyed);
			components.RemoveAll(c => c.destroyed);
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				foreach (Transform ch in g.transform.children.ToArray()) DestroyNow(ch.gameObject);
				foreach (Component c in g.components.ToArray())
					if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy", new object[0]);
				foreach (Component c in g.components) c.destroyed = true;
				g.destroyed = true;
				Transform p = g.transform.parentT;
				if (!ReferenceEquals(p, null)) p.children.Remove(g.transform);
			}
			else if (o is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy", new object[0]);
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			else o.destroyed = true;
		}

		// Deep copy of the GameObject tree; fields that point into the original tree point into the copy.
		internal static Object Clone(Object original, bool hasPose, Vector3 position, Quaternion rotation)
		{
			GameObject src = original is Component oc ? oc.gameObject : (GameObject)original;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(src, map);
			root.objName = src.objName + "(Clone)";
			root.transform.lp = hasPose ? position : src.transform.position;
			root.transform.lr = hasPose ? rotation : src.transform.rotation;
			root.transform.ls = src.transform.lossyScale;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component s && !(s is Transform)) CopyFields(s, (Component)pair.Value, map);
			foreach (Object o in map.Values) if (o is Component c) c.OnCloned();
			AwakeTree(root);
			return map[original];
		}

		static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(s.objName);
			g.layer = s.layer;
			g.act = s.act;
			map[s] = g;
			map[s.transform] = g.transform;
			g.transform.lp = s.transform.lp;
			g.transform.lr = s.transform.lr;
			g.transform.ls = s.transform.ls;
			foreach (Component c in s.components)
			{
				if (c is Transform) continue;
				Component d = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(d);
				map[c] = d;
			}
			foreach (Transform ch in s.transform.children)
			{
				GameObject cg = CloneTree(ch.gameObject, map);
				cg.transform.parentT = g.transform;
				g.transform.children.Add(cg.transform);
			}
			return g;
		}

		static void CopyFields(Component s, Component d, Dictionary<Object, Object> map)
		{
			if (s is Behaviour sb) ((Behaviour)d).on = sb.on;
			// Every instance field is copied, private and non-serialized ones included, whereas
			// Unity's Instantiate carries over only serialized fields.
			for (Type t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(d, Map(f.GetValue(s), map, 0));
		}

		// Objects of the tree are remapped, lists and arrays copied, [Serializable] own classes copied deeply; the rest is shared.
		static object Map(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object r) ? r : o;
			Type t = v.GetType();
			if (t.IsArray)
			{
				Array a = (Array)((Array)v).Clone();
				if (a.Rank == 1 && !t.GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) a.SetValue(Map(a.GetValue(i), map, depth + 1), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) l.Add(Map(e, map, depth + 1));
				return l;
			}
			if (t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && depth < 10 && !(v is Delegate) && !(t.Namespace ?? "").StartsWith("System"))
			{
				object c = memberwiseClone.Invoke(v, null);
				for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
					foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(c, Map(f.GetValue(v), map, depth + 1));
				return c;
			}
			return v;
		}

		// Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour b, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!b.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + b.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = b };
			c.routine = routine;
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopInactiveCoroutines()
		{
			foreach (Coroutine c in coroutines) if (!c.owner.go.activeInHierarchy) c.done = true;
		}

		static void ResumeCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
				if (c.frame == frameCount || time + 1e-6 < c.resumeAt) continue;
				Advance(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void Advance(Coroutine c)
		{
			c.frame = frameCount;
			c.resumeAt = 0;
			try { c.done = !c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); c.done = true; }
			// Any other yielded value, such as null, an AsyncOperation or another Coroutine,
			// resumes on the next frame, whereas Unity waits for the operation or coroutine to
			// finish.
			if (!c.done && c.routine.Current is WaitForSeconds w) c.resumeAt = time + w.seconds;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal int frame;
		internal double resumeAt;
	}

	public class AsyncOperation : YieldInstruction
	{
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
	}

	public static class Time
	{
		internal static float scale = 1f, fixedStep = 0.02f;
		public static float time { get { return (float)(Engine.inFixed ? Engine.fixedTime : Engine.time); } }
		public static float deltaTime { get { return Engine.inFixed ? fixedStep : Engine.deltaTime; } }
		public static float fixedDeltaTime { get { return fixedStep; } set { fixedStep = value; } }
		public static float timeScale { get { return scale; } set { scale = value; } }
		public static float realtimeSinceStartup { get { return (float)Engine.realTime; } }
		public static int frameCount { get { return Engine.frameCount; } }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
	}

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				// Without UNITY_PERSISTENT_DATA_PATH this stub uses, and creates, a fixed folder
				// under the local application data folder instead of Unity's per-platform
				// location.
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RoarRacing");
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static string loadedLevelName { get { return Engine.levelName; } }

		// Progress rises to 0.9 over ten frames, then the scene switches at the end of a frame.
		public static AsyncOperation LoadLevelAsync(string name)
		{
			if (!Engine.HasScene(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			Engine.LoadAsync(op, name);
			return op;
		}

		public static void Quit() { Console.WriteLine("Application.Quit"); Engine.quitRequested = true; }
		/// <summary>
		/// This stub only prints the URL, whereas Unity opens it with the system's default handler.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine("[Debug] " + message); }
		public static void LogWarning(object message) { Console.WriteLine("[Debug] Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("[Debug] Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("[Debug] Exception: " + exception); }
	}

	// Kept in memory, loaded once from persistentDataPath/playerprefs.txt, written by Save():
	// one "type<TAB>key<TAB>value" line per key, with \\, \t, \n, \r escaped.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> data;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, object> Data
		{
			get
			{
				if (data != null) return data;
				data = new Dictionary<string, object>();
				if (!File.Exists(FilePath)) return data;
				foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
				{
					string[] p = line.Split('\t');
					if (p.Length != 3) continue;
					string key = Unescape(p[1]), value = Unescape(p[2]);
					if (p[0] == "i" && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) data[key] = i;
					else if (p[0] == "f" && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) data[key] = f;
					else if (p[0] == "s") data[key] = value;
				}
				return data;
			}
		}

		public static string GetString(string key, string defaultValue = "") { return Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static int GetInt(string key, int defaultValue = 0) { return Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Data.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static void SetString(string key, string value) { Data[key] = value ?? ""; }
		public static void SetInt(string key, int value) { Data[key] = value; }
		public static void SetFloat(string key, float value) { Data[key] = value; }
		public static void DeleteAll() { Data.Clear(); }

		public static void Save()
		{
			List<string> keys = new List<string>(Data.Keys);
			keys.Sort(StringComparer.Ordinal);
			StringBuilder sb = new StringBuilder();
			foreach (string k in keys)
			{
				object v = data[k];
				string type = v is int ? "i" : v is float ? "f" : "s";
				string text = v is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(k)).Append('\t').Append(Escape(text)).Append('\n');
			}
			string tmp = FilePath + ".tmp";
			File.WriteAllText(tmp, sb.ToString(), new UTF8Encoding(false));
			File.Move(tmp, FilePath, true);
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}
}
