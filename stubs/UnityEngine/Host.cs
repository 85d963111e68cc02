// Plain stand-in for the Unity player: the build settings a game registers (scenes, layers, input
// buttons and axes), the data folder, the output, and the player's commands (README.md) that run
// frames and press keys, GUI controls and the mouse.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Drives a simulated game session: build-setting calls fill static tables that Engine,
	/// LayerMask and Input read, Load marks the engine as running and loads a level, and Run feeds
	/// each text line to Command until the input ends or the engine stops, then quits. Command
	/// drops anything after '#', splits the rest into a verb and space-separated arguments, presses
	/// input or GUI controls, and usually advances one or more frames. A format, index, argument or
	/// overflow error prints "bad command" instead of throwing. Aim turns the mouse each frame for
	/// up to 1200 frames until the centre ray hits the named object or one of its children.
	/// </summary>
	public static class Host
	{
		internal static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		/// Folder for everything the game writes; null means GAME_DATA, else ./GameData.
		public static string DataFolder;
		public static TextWriter Out = Console.Out;
		public static bool Running { get { return Engine.running; } }

		public static void Print(string line) { Out.WriteLine(line); }

		public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }
		public static void SetLayer(int index, string name) { LayerMask.names[index] = name; }
		public static void AddButton(string name, params KeyCode[] keys) { Input.buttons[name] = keys; }
		/// An axis from two keys (negative, positive), or an axis that stays 0 without keys.
		public static void AddAxis(string name, params KeyCode[] negativePositive) { Input.axes[name] = negativePositive; }

		/// Makes an object a prefab: a template that never runs and outlives level loads.
		public static T Template<T>(T obj) where T : Object
		{
			GameObject go = obj as GameObject ?? (obj as Component).gameObject;
			Engine.MakeTemplate(go);
			return obj;
		}

		public static void Load(int level)
		{
			Engine.running = true;
			Engine.LoadNow(level);
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count && Engine.running; i++) Engine.Frame();
		}

		public static void Run(TextReader commands)
		{
			string line;
			while (Engine.running && (line = commands.ReadLine()) != null) Command(line);
			if (Engine.running) Engine.Quit();
		}

		static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
		static KeyCode Key(string s) { return (KeyCode)Enum.Parse(typeof(KeyCode), s, true); }

		public static void Command(string line)
		{
			int hash = line.IndexOf('#');
			if (hash >= 0) line = line.Substring(0, hash);
			line = line.Trim();
			if (line.Length == 0) return;
			int space = line.IndexOf(' ');
			string verb = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			string[] args = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (verb)
				{
					case "wait": Frames(Mathf.RoundToInt(Number(args[0]) * 60f)); break;
					case "frames": Frames(int.Parse(args[0])); break;
					case "key": Input.Press(Key(args[0])); Frames(1); Input.Release(Key(args[0])); Frames(1); break;
					case "hold": Input.Press(Key(args[0])); Frames(1); break;
					case "release": Input.Release(Key(args[0])); Frames(1); break;
					case "click": StandInScreen.Click(rest); Frames(1); break;
					case "hover": StandInScreen.Hover(rest); Frames(1); break;
					case "type": StandInScreen.Type(int.Parse(args[0]), rest.Substring(args[0].Length).Trim()); Frames(1); break;
					case "slide": StandInScreen.Slide(int.Parse(args[0]), Number(args[1])); Frames(1); break;
					case "mouse": Input.MoveTo(Number(args[0]), Number(args[1])); break;
					case "look": Input.Move(new Vector3(Number(args[0]), Number(args[1]), args.Length > 2 ? Number(args[2]) : 0f)); Frames(1); break;
					case "aim": Aim(rest); break;
					case "screen": Print(StandInScreen.Describe()); break;
					case "objects": Objects(rest); break;
					case "quit": Engine.Quit(); break;
					default: Print("unknown command: " + line); break;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
			{
				Print("bad command: " + line);
			}
		}

		static void Objects(string prefix)
		{
			var found = Engine.objects.Where(o => !o.destroyed && o.name.StartsWith(prefix, StringComparison.Ordinal)).ToList();
			Print(found.Count + " objects" + (prefix.Length > 0 ? " named " + prefix + "…" : ""));
			foreach (var o in found)
			{
				Vector3 p = o.transform.position;
				string parent = o.transform.parent != null ? o.transform.parent.name : "-";
				Print(string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.0}, {2:0.0}, {3:0.0}) in {4}", o.name, p.x, p.y, p.z, parent));
			}
		}

		/// Turns the view with the mouse, frame by frame, until the centre ray rests on the nearest
		/// live object named NAME (or 20 s have passed), then prints what it rests on.
		static void Aim(string name)
		{
			for (int frame = 0; frame < 1200 && Engine.running; frame++)
			{
				Camera cam = Camera.main;
				if (cam == null) { Print("aim: no main camera"); return; }
				GameObject target = Engine.objects.Where(o => !o.destroyed && o.activeInHierarchy && o.name == name)
					.OrderBy(o => (o.transform.position - cam.transform.position).sqrMagnitude).FirstOrDefault();
				if (target == null) { Print("aim: no object named " + name); return; }
				GameObject resting = RestingOn(cam);
				if (resting != null && Within(resting.transform, target.transform))
				{
					Print("aim: resting on " + resting.name);
					return;
				}
				Collider col = target.GetComponent<Collider>();
				Vector3 aimAt = col != null ? col.worldCenter : target.transform.position;
				Vector3 local = Quaternion.Inverse(cam.transform.rotation) * (aimAt - cam.transform.position);
				float yaw = Mathf.Atan2(local.x, local.z) * Mathf.Rad2Deg;
				float pitch = Mathf.Atan2(local.y, Mathf.Sqrt(local.x * local.x + local.z * local.z)) * Mathf.Rad2Deg;
				Input.Move(new Vector3(Mathf.Clamp(yaw * 5f, -300f, 300f), Mathf.Clamp(pitch * 5f, -300f, 300f), 0f));
				Engine.Frame();
			}
			GameObject last = Camera.main != null ? RestingOn(Camera.main) : null;
			Print("aim: resting on " + (last != null ? last.name : "nothing") + " (not " + name + ")");
		}

		static bool Within(Transform t, Transform target)
		{
			for (; t != null; t = t.parent) if (t == target) return true;
			return false;
		}

		static GameObject RestingOn(Camera cam)
		{
			RaycastHit hit;
			Ray ray = cam.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0));
			return Physics.Raycast(ray, out hit, 1000f, Physics.DefaultRaycastLayers) ? hit.collider.gameObject : null;
		}
	}
}
