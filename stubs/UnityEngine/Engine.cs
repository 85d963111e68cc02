// Plain stand-in for the Unity engine: the frame loop, script calls, Invoke timers, destroys and
// level loads, with Time, Application, Screen, Debug, PlayerPrefs, Input and LayerMask.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace UnityEngine
{
	static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Collider> colliders = new List<Collider>();
		internal static List<Rigidbody> bodies = new List<Rigidbody>();
		internal static List<Camera> cameras = new List<Camera>();
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<MonoBehaviour> toStart = new List<MonoBehaviour>();
		static List<Component> toAwake = new List<Component>();
		internal static int building;
		internal static bool templateMode;
		internal static int pendingLevel = -1;
		internal static bool quitRequested, running;

		class Invocation { public MonoBehaviour target; public string method; public float due, repeat; }
		static List<Invocation> invokes = new List<Invocation>();
		class PendingDestroy { public Object obj; public float due; }
		static List<PendingDestroy> destroys = new List<PendingDestroy>();
		static bool anyDestroyed;

		// ---- objects and lifecycle ----
		internal static void Register(GameObject go)
		{
			if (templateMode) go.template = true;
			else objects.Add(go);
		}

		internal static void Track(Component c)
		{
			if (c.go.template) return;
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			else if (c is Collider col) colliders.Add(col);
			else if (c is Rigidbody rb) bodies.Add(rb);
			else if (c is Camera cam) cameras.Add(cam);
		}

		internal static void Awaken(Component c)
		{
			if (c.go.template || c.awoken) return;
			if (building > 0) toAwake.Add(c);
			else if (c.go.activeInHierarchy) AwakeComponent(c);
		}

		internal static void Awaken(GameObject root)
		{
			foreach (var c in root.components) Awaken(c);
			foreach (Transform child in root.transform) Awaken(child.go);
		}

		static void AwakeComponent(Component c)
		{
			c.awoken = true;
			if (!(c is MonoBehaviour mb)) return;
			Call(mb, "Awake");
			if (mb.enabled && !mb.destroyed) Call(mb, "OnEnable");
			toStart.Add(mb);
		}

		internal static void MakeTemplate(GameObject go)
		{
			go.template = true;
			objects.Remove(go);
			foreach (var c in go.components)
			{
				if (c is MonoBehaviour mb) { behaviours.Remove(mb); toStart.Remove(mb); }
				colliders.Remove(c as Collider); bodies.Remove(c as Rigidbody); cameras.Remove(c as Camera);
				toAwake.Remove(c);
			}
			foreach (Transform child in go.transform) MakeTemplate(child.go);
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			foreach (var c in go.components.ToArray())
			{
				if (nowActive && !c.awoken) Awaken(c);
				else if (c.awoken && c is MonoBehaviour mb && mb.enabled) Call(mb, nowActive ? "OnEnable" : "OnDisable");
			}
			foreach (Transform child in go.transform)
				if (child.go.activeSelf) ActivationChanged(child.go, nowActive);
		}

		// ---- script calls by name ----
		class Hooks { public Action<MonoBehaviour> awake, start, update, lateUpdate, onGUI; }
		static Dictionary<Type, Hooks> hooks = new Dictionary<Type, Hooks>();
		static Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] FindMethods(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found)) return found;
			MethodInfo none = null, one = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethod) continue;
					int n = m.GetParameters().Length;
					if (n == 0 && none == null) none = m;
					if (n == 1 && one == null) one = m;
				}
			found = new[] { none, one };
			methods[(type, name)] = found;
			return found;
		}

		static Action<MonoBehaviour> Compile(Type type, string name)
		{
			MethodInfo m = FindMethods(type, name)[0];
			if (m == null) return null;
			var p = Expression.Parameter(typeof(MonoBehaviour));
			return Expression.Lambda<Action<MonoBehaviour>>(Expression.Call(Expression.Convert(p, m.DeclaringType), m), p).Compile();
		}

		static Hooks HooksOf(Type type)
		{
			if (!hooks.TryGetValue(type, out var h))
			{
				h = new Hooks
				{
					awake = Compile(type, "Awake"), start = Compile(type, "Start"), update = Compile(type, "Update"),
					lateUpdate = Compile(type, "LateUpdate"), onGUI = Compile(type, "OnGUI")
				};
				hooks[type] = h;
			}
			return h;
		}

		static void Run(Action<MonoBehaviour> hook, MonoBehaviour mb)
		{
			if (hook == null) return;
			try { hook(mb); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static void Call(MonoBehaviour mb, string name)
		{
			Hooks h = HooksOf(mb.GetType());
			switch (name)
			{
				case "Awake": Run(h.awake, mb); break;
				case "Start": Run(h.start, mb); break;
				default: CallMethod(mb, name, null); break;
			}
		}

		/// Calls the method NAME of one script with one argument or none; false when it has none.
		internal static bool CallMethod(MonoBehaviour mb, string name, object value)
		{
			var found = FindMethods(mb.GetType(), name);
			MethodInfo m = found[1] != null && (found[0] == null || value != null) ? found[1] : found[0];
			if (m == null) return false;
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				Type pt = m.GetParameters()[0].ParameterType;
				object arg = value;
				if (arg != null && !pt.IsInstanceOfType(arg) && arg is IConvertible && typeof(IConvertible).IsAssignableFrom(pt))
					arg = Convert.ChangeType(arg, pt);
				else if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
				args = new[] { arg };
			}
			try { m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return true;
		}

		internal static bool Send(GameObject go, string name, object value)
		{
			bool any = false;
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) any |= CallMethod(mb, name, value);
			return any;
		}

		// ---- Invoke timers (scaled time) ----
		internal static void AddInvoke(MonoBehaviour mb, string name, float time, float repeat)
		{
			invokes.Add(new Invocation { target = mb, method = name, due = Time.time + Mathf.Max(0f, time), repeat = repeat });
		}
		internal static void CancelInvokes(MonoBehaviour mb, string name)
		{
			invokes.RemoveAll(i => ReferenceEquals(i.target, mb) && (name == null || i.method == name));
		}
		internal static bool IsInvoking(MonoBehaviour mb, string name)
		{
			return invokes.Exists(i => ReferenceEquals(i.target, mb) && i.method == name);
		}
		static void RunInvokes()
		{
			var due = invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).ToList();
			foreach (var i in due)
			{
				if (!invokes.Contains(i)) continue;
				if (i.target.destroyed) { invokes.Remove(i); continue; }
				if (i.repeat > 0) { i.due += i.repeat; if (i.due <= Time.time) i.due = Time.time + i.repeat; }
				else invokes.Remove(i);
				CallMethod(i.target, i.method, null);
			}
		}

		// ---- destroys ----
		internal static void ScheduleDestroy(Object obj, float t)
		{
			destroys.Add(new PendingDestroy { obj = obj, due = t > 0 ? Time.time + t : float.NegativeInfinity });
		}

		static void RunDestroys()
		{
			var due = destroys.Where(d => d.due <= Time.time).ToList();
			destroys.RemoveAll(d => d.due <= Time.time);
			foreach (var d in due) DestroyNow(d.obj);
			if (anyDestroyed)
			{
				anyDestroyed = false;
				objects.RemoveAll(o => o.destroyed);
				behaviours.RemoveAll(b => b.destroyed);
				colliders.RemoveAll(c => c.destroyed);
				bodies.RemoveAll(b => b.destroyed);
				cameras.RemoveAll(c => c.destroyed);
				invokes.RemoveAll(i => i.target.destroyed);
				destroys.RemoveAll(d => d.obj.destroyed);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				var all = new List<GameObject>();
				Collect(go, all);
				foreach (var g in all)
					foreach (var c in g.components)
						if (c.awoken && c is MonoBehaviour mb && mb.enabled && g.activeInHierarchy) CallMethod(mb, "OnDisable", null);
				foreach (var g in all)
					foreach (var c in g.components.ToArray())
						if (c.awoken && c is MonoBehaviour mb) CallMethod(mb, "OnDestroy", null);
				foreach (var g in all)
				{
					foreach (var c in g.components) c.destroyed = true;
					g.destroyed = true;
				}
				go.transform.parentTransform?.children.Remove(go.transform);
			}
			else if (obj is Component c)
			{
				if (c is Transform) return;
				if (c.awoken && c is MonoBehaviour mb)
				{
					if (mb.enabled && c.go.activeInHierarchy) CallMethod(mb, "OnDisable", null);
					CallMethod(mb, "OnDestroy", null);
				}
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			else obj.destroyed = true;
			anyDestroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (var child in go.transform.children) Collect(child.go, all);
		}

		// ---- frames, levels and quitting ----
		internal static void Frame()
		{
			// Each frame advances a fixed sixtieth of a second, unlike Unity, which measures how
			// long the frame took. realtimeSinceStartup also moves by 1/60, and deltaTime is
			// scaled, so timeScale 0.5 gives 0.5 / 60 ≈ 0.00833.
			Time.realtimeSinceStartup += 1f / 60f;
			Time.deltaTime = Time.timeScale / 60f;
			Time.time += Time.deltaTime;
			Input.NewFrame();

			var waiting = new List<MonoBehaviour>();
			while (toStart.Count > 0)
			{
				var batch = toStart.ToArray();
				toStart.Clear();
				foreach (var mb in batch)
				{
					if (mb.destroyed || mb.started) continue;
					if (!mb.isActiveAndEnabled) { waiting.Add(mb); continue; }
					mb.started = true;
					Run(HooksOf(mb.GetType()).start, mb);
				}
			}
			toStart.AddRange(waiting);

			Physics.Step(Time.deltaTime);
			foreach (var mb in behaviours.ToArray())
				if (mb.started && mb.isActiveAndEnabled) Run(HooksOf(mb.GetType()).update, mb);
			RunInvokes();
			foreach (var mb in behaviours.ToArray())
				if (mb.started && mb.isActiveAndEnabled) Run(HooksOf(mb.GetType()).lateUpdate, mb);
			StandInScreen.BeginPass();
			foreach (var mb in behaviours.ToArray())
				if (mb.started && mb.isActiveAndEnabled) { StandInScreen.BeginScript(); Run(HooksOf(mb.GetType()).onGUI, mb); }
			StandInScreen.EndPass();
			RunDestroys();
			if (pendingLevel >= 0) { int level = pendingLevel; pendingLevel = -1; LoadNow(level); }
			if (quitRequested) Quit();
		}

		internal static void LoadNow(int level)
		{
			foreach (var go in objects.ToArray())
				if (!go.destroyed && !go.persistent && go.transform.parentTransform == null) DestroyNow(go);
			RunDestroys();
			Application.loadedLevel = level;
			Application.loadedLevelName = Host.scenes[level].Key;
			Host.Print("scene " + Application.loadedLevelName);
			building++;
			try { Host.scenes[level].Value(); }
			catch (Exception e) { Debug.LogException(e); }
			building--;
			var awake = toAwake.ToArray();
			toAwake.Clear();
			foreach (var c in awake)
				if (!c.destroyed && !c.go.template && !c.awoken && c.go.activeInHierarchy) AwakeComponent(c);
		}

		internal static void Quit()
		{
			quitRequested = false;
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.transform.parentTransform == null) DestroyNow(go);
			RunDestroys();
			running = false;
		}

	}

	public static class Time
	{
		static float scale = 1f;
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeScale { get { return scale; } set { scale = Mathf.Max(0f, value); } }
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
		public static void LoadLevel(string name)
		{
			int index = Host.scenes.FindIndex(s => s.Key == name);
			if (index < 0) Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
			else Engine.pendingLevel = index;
		}
		/// <summary>
		/// Quit only sets a flag. At the end of the frame every root object is destroyed with
		/// OnDisable and OnDestroy. No OnApplicationQuit message is sent here, unlike Unity.
		/// </summary>
		public static void Quit() { Engine.quitRequested = true; }
		/// <summary>
		/// Unlike Unity, which gives the folder of the built game's data, this path comes from
		/// Host.DataFolder, else the GAME_DATA environment variable, else a GameData folder under
		/// the working directory. The folder is created on every read.
		/// </summary>
		public static string dataPath
		{
			get
			{
				string path = Path.GetFullPath(Host.DataFolder ?? Environment.GetEnvironmentVariable("GAME_DATA") ?? "GameData");
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 1024 by 768, unlike Unity, which returns the size of the game
		/// window.
		/// </summary>
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		/// <summary>
		/// Both cursor flags are only stored here; nothing locks or hides a pointer, unlike Unity.
		/// </summary>
		public static bool lockCursor { get; set; }
		public static bool showCursor { get; set; } = true;
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Print(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Host.Print("Warning: " + message); }
		public static void LogError(object message) { Host.Print("Error: " + message); }
		public static void LogException(Exception e)
		{
			string at = e.StackTrace == null ? "" : string.Join(" <", e.StackTrace.Split('\n').Take(2).Select(l => l.Trim()));
			Host.Print("Exception: " + e.GetType().Name + ": " + e.Message + " " + at);
		}
		/// <summary>
		/// Draws nothing, whereas Unity draws the line in the editor's Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Prefs live in a text file, one percent-escaped key and value per line separated by a
		/// tab. The file is read once on first use and rewritten in full on every Set, unlike
		/// Unity, which keeps prefs in a platform store and writes them on Save or quit.
		/// </summary>
		static Dictionary<string, string> values;
		static string File { get { return Path.Combine(Application.dataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					if (System.IO.File.Exists(File))
						foreach (var line in System.IO.File.ReadAllLines(File))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
						}
				}
				return values;
			}
		}
		static void Set(string key, string value)
		{
			Values[key] = value;
			System.IO.File.WriteAllLines(File, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void SetInt(string key, int value) { Set(key, value.ToString()); }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : defaultValue; }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
		public static void DeleteAll() { Values.Clear(); System.IO.File.Delete(File); }
	}

	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter,
		UpArrow, DownArrow, RightArrow, LeftArrow,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0, Mouse1, Mouse2
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static List<KeyValuePair<KeyCode, bool>> pending = new List<KeyValuePair<KeyCode, bool>>();
		internal static Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>();
		internal static Dictionary<string, KeyCode[]> axes = new Dictionary<string, KeyCode[]>();
		static Vector3 mouse = new Vector3(512, 384, 0), delta, pendingDelta;

		internal static void Press(KeyCode key) { pending.Add(new KeyValuePair<KeyCode, bool>(key, true)); }
		internal static void Release(KeyCode key) { pending.Add(new KeyValuePair<KeyCode, bool>(key, false)); }
		internal static void Move(Vector3 d) { pendingDelta += d; }
		internal static void MoveTo(float x, float y) { mouse = new Vector3(x, y, 0); }

		internal static void NewFrame()
		{
			down.Clear();
			up.Clear();
			var later = new List<KeyValuePair<KeyCode, bool>>();
			foreach (var p in pending)
			{
				if (down.Contains(p.Key) || up.Contains(p.Key)) later.Add(p);
				else if (p.Value && held.Add(p.Key)) down.Add(p.Key);
				else if (!p.Value && held.Remove(p.Key)) up.Add(p.Key);
			}
			pending = later;
			delta = pendingDelta;
			pendingDelta = Vector3.zero;
			mouse += new Vector3(delta.x, delta.y, 0);
		}

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		static KeyCode[] Button(string name)
		{
			if (!buttons.TryGetValue(name, out var keys)) throw new ArgumentException("Input Button " + name + " is not setup.");
			return keys;
		}
		public static bool GetButtonDown(string name) { return Button(name).Any(down.Contains); }
		public static bool GetButtonUp(string name) { return Button(name).Any(up.Contains); }

		/// <summary>
		/// Key axes here jump straight to -1, 0 or 1 from the held keys, without the smoothing
		/// Unity applies. The second key gives +1 and the first -1, so holding both gives 0.
		/// </summary>
		public static float GetAxis(string name)
		{
			switch (name)
			{
				case "Mouse X": return delta.x * 0.1f;
				case "Mouse Y": return delta.y * 0.1f;
				case "Mouse ScrollWheel": return delta.z * 0.1f;
			}
			if (!axes.TryGetValue(name, out var keys)) throw new ArgumentException("Input Axis " + name + " is not setup.");
			if (keys.Length < 2) return 0f;
			return (held.Contains(keys[1]) ? 1f : 0f) - (held.Contains(keys[0]) ? 1f : 0f);
		}
	}

	public struct LayerMask
	{
		internal static string[] names = new string[32];
		static LayerMask() { names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; }
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}
}
