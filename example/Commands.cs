// The host's part of the example: typed commands that do what a player's taps do, and `show`, which
// prints what the player sees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace SolneVo.Example
{
	public class Commands
	{
		readonly Scene scene;
		public bool quit;

		static readonly Stopwatch clock = Stopwatch.StartNew();
		static double nextFrame;

		public Commands(Scene scene)
		{
			this.scene = scene;
		}

		/// <summary>
		/// One engine frame, paced to about 60 frames a second of real time.
		/// </summary>
		public static void Frame()
		{
			try
			{
				Engine.Tick();
			}
			catch (Exception e)
			{
				Console.WriteLine("ERROR: " + Inner(e));
			}
			nextFrame = Math.Max(nextFrame + 1000.0 / 60, clock.Elapsed.TotalMilliseconds - 100);
			double wait = nextFrame - clock.Elapsed.TotalMilliseconds;
			if (wait > 0)
			{
				Thread.Sleep((int)wait);
			}
		}

		public void Run(string line)
		{
			Console.WriteLine("> " + line);
			try
			{
				Execute(line.Trim());
			}
			catch (Exception e)
			{
				Console.WriteLine("ERROR: " + Inner(e));
			}
		}

		static string Inner(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			if (e is ArgumentException || e is FormatException || e is InvalidOperationException)
			{
				return e.Message;
			}
			// Where it broke: the first frame of the stack.
			string where = (e.StackTrace ?? string.Empty).Trim().Split('\n')[0].Trim();
			return e.GetType().Name + ": " + e.Message + " " + where;
		}

		void Execute(string line)
		{
			string[] parts = line.Split(new[] { ' ' }, 2);
			string rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
			string[] args = rest.Split(new[] { ' ' }, 2);
			string arg = args.Length > 1 ? args[1] : string.Empty;
			switch (parts[0])
			{
				case "show": Console.Write(Show()); break;
				case "set": Set(args[0], arg); break;
				case "toggle": Tap(FindActive<Toggle>(rest)); break;
				case "call": Call(args[0], arg); break;
				case "press": Press(FindActive<Button>(rest)); break;
				case "click": Click(FindActive<Transform>(rest).gameObject); break;
				case "escape": Input.PressKey(KeyCode.Escape); Frame(); break;
				case "push": Pushwoosh.Instance.Deliver(rest); break;
				case "wait": Until(float.Parse(rest), null); break;
				case "waitfor": WaitFor(rest); break;
				case "sid": ((SolneVoSettings)Single(typeof(SolneVoSettings))).ReceiveSid(rest); break;
				case "game": Game(args[0], arg); break;
				case "speedhack": Time.clockRate = float.Parse(rest); break;
				case "quit": quit = true; break;
				default: throw new ArgumentException("unknown command " + parts[0]);
			}
		}

		static bool Until(float seconds, Func<bool> done)
		{
			double end = clock.Elapsed.TotalMilliseconds + seconds * 1000;
			while (clock.Elapsed.TotalMilliseconds < end)
			{
				if (done != null && done())
				{
					return true;
				}
				Frame();
			}
			return done != null && done();
		}

		void WaitFor(string rest)
		{
			// A last word that is a number is the timeout (15 s without).
			float timeout;
			int space = rest.LastIndexOf(' ');
			if (space < 0 || !float.TryParse(rest.Substring(space + 1), out timeout))
			{
				timeout = 15;
				space = rest.Length;
			}
			string text = rest.Substring(0, space);
			// The screen that matched (or the last one) is printed, then the outcome.
			bool found = Until(timeout, () => Show().Contains(text));
			Console.Write(Show());
			Console.WriteLine((found ? "FOUND " : "TIMEOUT waiting for ") + text);
		}

		void Game(string command, string arg)
		{
			GameScreen game = (GameScreen)Single(typeof(GameScreen));
			string[] a = arg.Split(new[] { ' ' }, 2);
			switch (command)
			{
				case "score": game.Score(int.Parse(arg)); break;
				case "finish": game.Finish(int.Parse(arg)); break;
				case "custom": game.Custom(a[0], a.Length > 1 ? a[1] : string.Empty); break;
				case "status": game.Status((MatchResultStatus)Enum.Parse(typeof(MatchResultStatus), arg)); break;
				case "surrender": game.Surrender(); break;
				case "back": game.Back(); break;
				default: throw new ArgumentException("unknown game command " + command);
			}
		}

		/// <summary>
		/// A tap on a toggle: it flips, unless it is on in a group that can't be switched off.
		/// </summary>
		static void Tap(Toggle toggle)
		{
			if (!(toggle.isOn && toggle.group != null && !toggle.group.allowSwitchOff))
			{
				toggle.isOn = !toggle.isOn;
			}
		}

		static void Press(Button button)
		{
			if (!button.interactable)
			{
				throw new ArgumentException(button.name + " is not interactable");
			}
			button.onClick.Invoke();
		}

		/// <summary>
		/// A tap on an object whose scripts take the click as the message "OnClick" (as SendMessage
		/// does: every script on the object with that method, private ones too).
		/// </summary>
		static void Click(GameObject go)
		{
			foreach (MonoBehaviour c in go.GetComponents<MonoBehaviour>())
			{
				MethodInfo m = c.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (m != null)
				{
					m.Invoke(c, null);
				}
			}
		}

		#region show
		public string Show()
		{
			StringBuilder sb = new StringBuilder();
			MenuManager menus = MenuManager.Instance;
			if (menus.background.activeInHierarchy)
			{
				Describe(menus.background, "background", sb);
			}
			if (menus.topBar.activeInHierarchy)
			{
				Describe(menus.topBar, "top bar", sb);
			}
			foreach (FieldInfo f in typeof(MenuManager).GetFields().Where(f => f.FieldType == typeof(Menu)))
			{
				Menu menu = (Menu)f.GetValue(menus);
				if (menu != null && menu.gameObject.activeInHierarchy)
				{
					Describe(menu.gameObject, "screen " + menu.name, sb);
				}
			}
			if (menus.bottomBar.activeInHierarchy)
			{
				Describe(menus.bottomBar, "bottom bar", sb);
			}
			foreach (Transform popup in Children(Single(typeof(Alerts)).transform))
			{
				if (popup.gameObject.activeInHierarchy)
				{
					Describe(popup.gameObject, "popup " + popup.name, sb);
				}
			}
			if (SDK_Manager.Instance != null && SDK_Manager.Instance.loading.activeInHierarchy)
			{
				Describe(SDK_Manager.Instance.loading, "loading page", sb);
			}
			Transform panel = ((PushNotificationManager)Single(typeof(PushNotificationManager))).notificationPanel;
			if (panel.gameObject.activeInHierarchy)
			{
				Describe(panel.gameObject, "push panel", sb);
			}
			return sb.ToString();
		}

		static IEnumerable<Transform> Children(Transform t)
		{
			for (int i = 0; i < t.childCount; i++)
			{
				yield return t.GetChild(i);
			}
		}

		/// <summary>
		/// A heading, then one line per visible object with a text, image, button, toggle, input
		/// field or slider: its path below the heading's object and what it shows.
		/// </summary>
		static void Describe(GameObject root, string heading, StringBuilder sb)
		{
			sb.AppendLine(heading + ":");
			Lines(root, string.Empty, sb);
		}

		static void Lines(GameObject go, string path, StringBuilder sb)
		{
			List<string> shown = new List<string>();
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c is Text && ((Text)c).enabled && !string.IsNullOrEmpty(((Text)c).text))
				{
					shown.Add("\"" + ((Text)c).text.Replace("\n", "\\n") + "\"");
				}
				else if (c is Image && ((Image)c).sprite != null)
				{
					shown.Add("[image " + ((Image)c).sprite.source + "]");
				}
				else if (c is Button)
				{
					shown.Add(((Button)c).interactable ? "[button]" : "[button, not interactable]");
				}
				else if (c is Toggle)
				{
					shown.Add(((Toggle)c).isOn ? "[toggle on]" : "[toggle off]");
				}
				else if (c is InputField)
				{
					shown.Add("[input \"" + ((InputField)c).text + "\"]");
				}
				else if (c is Slider)
				{
					shown.Add("[slider " + ((Slider)c).value.ToString("0.###") + "]");
				}
			}
			// A turned object (the loading page's spinning image) shows its angle.
			if (go.transform.localEulerAngles.z != 0)
			{
				shown.Add("[turned " + go.transform.localEulerAngles.z.ToString("0") + "]");
			}
			// An object with nothing to show and no children (a marker such as "you" or
			// "onlineStatus", an empty panel) is listed by its path alone.
			if (shown.Count > 0 || go.transform.childCount == 0 && path.Length > 0)
			{
				sb.AppendLine(("  " + (path.Length > 0 ? path : go.name) + " " + string.Join(" ", shown)).TrimEnd());
			}
			foreach (Transform child in Children(go.transform))
			{
				if (child.gameObject.activeSelf)
				{
					Lines(child.gameObject, (path.Length > 0 ? path + "/" : string.Empty) + child.name, sb);
				}
			}
		}
		#endregion

		#region finding things
		IEnumerable<GameObject> Objects()
		{
			return scene.All(typeof(Transform)).Select(t => t.gameObject);
		}

		/// <summary>
		/// Matches an object name, or a path ending in it ("friends[0]/challengeButton").
		/// </summary>
		static bool Named(GameObject go, string name)
		{
			string[] names = name.Split('/');
			Transform t = go.transform;
			for (int i = names.Length - 1; i >= 0; i--, t = t.parent)
			{
				if (t == null || t.name != names[i])
				{
					return false;
				}
			}
			return true;
		}

		T FindActive<T>(string name) where T : Component
		{
			List<T> found = Objects().Where(go => go.activeInHierarchy && Named(go, name))
				.Select(go => go.GetComponent<T>()).Where(c => c != null).ToList();
			if (found.Count != 1)
			{
				throw new ArgumentException(found.Count + " active " + typeof(T).Name + " objects named " + name);
			}
			return found[0];
		}

		/// <summary>
		/// An object by name: under the given component first, then active ones, then any.
		/// </summary>
		GameObject FindObject(string name, Component near)
		{
			List<GameObject> found = Objects().Where(go => Named(go, name)).ToList();
			if (near != null && found.Any(go => IsUnder(go, near.transform)))
			{
				found = found.Where(go => IsUnder(go, near.transform)).ToList();
			}
			if (found.Count > 1 && found.Any(go => go.activeInHierarchy))
			{
				found = found.Where(go => go.activeInHierarchy).ToList();
			}
			if (found.Count != 1)
			{
				throw new ArgumentException(found.Count + " objects named " + name);
			}
			return found[0];
		}

		static bool IsUnder(GameObject go, Transform parent)
		{
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				if (t == parent)
				{
					return true;
				}
			}
			return false;
		}

		static Type FindType(string name)
		{
			foreach (Assembly a in new[] { typeof(MenuManager).Assembly, typeof(Commands).Assembly, typeof(GameObject).Assembly })
			{
				Type t = a.GetTypes().FirstOrDefault(x => x.Name == name);
				if (t != null)
				{
					return t;
				}
			}
			throw new ArgumentException("no type " + name);
		}

		/// <summary>
		/// The scene's only component of this type (inactive ones too); null when there is none.
		/// </summary>
		Component Single(Type type)
		{
			List<Component> found = scene.All(type);
			if (found.Count > 1)
			{
				found = found.Where(c => c.GetType() == type).ToList();
			}
			if (found.Count > 1)
			{
				throw new ArgumentException(found.Count + " components " + type.Name + " in the scene; name one by its field");
			}
			return found.FirstOrDefault();
		}

		/// <summary>
		/// "Type.field[index].field…" → the object it names, and the path's last word.
		/// </summary>
		object Resolve(string path, out string last, out Type type)
		{
			string[] words = path.Split('.');
			if (words.Length < 2)
			{
				throw new ArgumentException("expected Type.member, got " + path);
			}
			type = FindType(words[0]);
			object target = Single(type);
			for (int i = 1; i < words.Length - 1; i++)
			{
				string name = words[i];
				int index = -1;
				int bracket = name.IndexOf('[');
				if (bracket >= 0)
				{
					index = int.Parse(name.Substring(bracket + 1, name.IndexOf(']') - bracket - 1));
					name = name.Substring(0, bracket);
				}
				target = Scene.Field(target.GetType(), name).GetValue(target);
				if (index >= 0)
				{
					target = ((IList)target)[index];
				}
				type = target.GetType();
			}
			last = words[words.Length - 1];
			return target;
		}
		#endregion

		#region set and call
		void Set(string path, string text)
		{
			// An input field that no component holds (the store's password box) is typed into by its name.
			if (!path.Contains("."))
			{
				FindActive<InputField>(path).text = text;
				return;
			}
			string name;
			Type type;
			object target = Resolve(path, out name, out type);
			FieldInfo f = Scene.Field(type, name);
			object value = f.GetValue(target);
			if (value is InputField)
			{
				((InputField)value).text = text;
			}
			else
			{
				f.SetValue(target, Parse(text, f.FieldType, target as Component));
			}
		}

		void Call(string path, string arg)
		{
			string name;
			Type type;
			object target = Resolve(path, out name, out type);
			BindingFlags flags = BindingFlags.Public | BindingFlags.Static | (target != null ? BindingFlags.Instance : 0);
			foreach (MethodInfo m in type.GetMethods(flags).Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length))
			{
				// Callbacks (a popup's on-close action) are not typed: they are passed as null.
				ParameterInfo[] ps = m.GetParameters();
				int typed = ps.Count(p => !typeof(Delegate).IsAssignableFrom(p.ParameterType));
				string[] words = arg.Length == 0 ? new string[0] : arg.Split(new[] { ' ' }, Math.Max(typed, 1));
				if (words.Length != typed)
				{
					continue;
				}
				object[] values = new object[ps.Length];
				for (int i = 0, w = 0; i < ps.Length; i++)
				{
					if (!typeof(Delegate).IsAssignableFrom(ps[i].ParameterType))
					{
						values[i] = Parse(words[w++], ps[i].ParameterType, target as Component);
					}
				}
				object result = m.Invoke(m.IsStatic ? null : target, values);
				if (m.ReturnType != typeof(void))
				{
					Console.WriteLine("= " + result);
				}
				return;
			}
			throw new ArgumentException(target == null && type.IsSubclassOf(typeof(Component))
				? "no " + type.Name + " in the scene" : "no public " + type.Name + "." + name + " taking \"" + arg + "\"");
		}

		/// <summary>
		/// An argument by its parameter's type; objects and components by object name.
		/// </summary>
		object Parse(string text, Type type, Component near)
		{
			if (type == typeof(string)) return text;
			if (type == typeof(int)) return int.Parse(text);
			if (type == typeof(float)) return float.Parse(text);
			if (type == typeof(bool)) return bool.Parse(text);
			if (type == typeof(Vector3)) { float[] v = text.Split(' ').Select(float.Parse).ToArray(); return new Vector3(v[0], v[1], v[2]); }
			if (type.IsEnum) return Enum.Parse(type, text, true);
			if (type == typeof(GameObject)) return FindObject(text, near);
			if (typeof(Component).IsAssignableFrom(type))
			{
				Component c = FindObject(text, near).GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType);
				if (c == null)
				{
					throw new ArgumentException(text + " has no " + type.Name);
				}
				return c;
			}
			throw new ArgumentException("can't pass a " + type.Name);
		}
		#endregion
	}
}
