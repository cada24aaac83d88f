using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's typed commands, one line each. The host and the tests drive the game through Execute:
/// the command runs as frame-thread work, then one frame runs, then the new engine errors are told.
/// </summary>
public static class HostCommands
{
	public const string Usage = "commands: Type.Method args... | click <path> | type <path> <text> | drag <gem path> <target path> | wait <seconds> | show | key back | help | quit";

	const BindingFlags AnyMember = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
	// The engine stand-in has no public list of an object's components (the game never asks for one).
	static readonly HashSet<string> s_Told = new HashSet<string>();
	static int s_ErrorsSeen;

	/// <summary>True after a `quit` command (the app was sent to the background; the host then exits).</summary>
	public static bool Quit { get; private set; }

	/// <summary>`wait` and the frames of Frame() keep pace with the clock (the host sets it; tests do not).</summary>
	public static bool RealTime { get; set; }

	public static string Execute(string line)
	{
		List<string> args = Regex.Matches(line ?? "", "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
		if (args.Count == 0)
		{
			return "";
		}
		s_Told.Clear();
		Quit = false;
		string output = "";
		try
		{
			Engine.Run(() => output = Run(args));
		}
		catch (Exception e)
		{
			output = ErrorLine(e);
		}
		return Quit ? output : Join(output, Frame());
	}

	/// <summary>One frame; returns the engine errors logged since the last look, one `error: ` line each
	/// (first line only; each error once between two commands, as an Update may throw each frame).</summary>
	public static string Frame()
	{
		Engine.Tick();
		string output = "";
		for (s_ErrorsSeen = Math.Min(s_ErrorsSeen, Engine.Errors.Count); s_ErrorsSeen < Engine.Errors.Count; s_ErrorsSeen++)
		{
			string line = "error: " + FirstLine(Engine.Errors[s_ErrorsSeen]);
			output = s_Told.Add(line) ? Join(output, line) : output;
		}
		return output;
	}

	public static string ErrorLine(Exception e)
	{
		return "error: " + FirstLine((e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).ToString());
	}

	static string Run(List<string> a)
	{
		switch (a[0])
		{
			case "help":
				return "Type.Method args   call a handler of the scene's active component of that type, e.g. GameplayScene.ShowInventory true\n"
					+ "click <path>       press the Button or Toggle at that object path, or path end, e.g. click GameplayScene/uiRoot/newsButton\n"
					+ "type <path> <text> enter text in that InputField | wait <seconds> | show: the screen's texts | key back | quit";
			case "click":
				if (a.Count != 2) break;
				Selectable target = Find<Selectable>(a[1], s => s is Button || s is Toggle);
				if (target == null) return "no active button or toggle at " + a[1];
				return (target is Button ? ((Button)target).Press() : ((Toggle)target).Press()) ? "" : "not clickable";
			case "type":
				if (a.Count < 3) break;
				InputField field = Find<InputField>(a[1], f => true);
				if (field == null) return "no active input field at " + a[1];
				return field.Enter(string.Join(" ", a.Skip(2))) ? "" : "not editable";
			case "drag":
				if (a.Count != 3) break;
				GemCell cell = Find<GemCell>(a[1], c => true);
				Transform dropOn = Find<Transform>(a[2], c => true);
				if (cell == null || dropOn == null) return "no gem cell at " + a[1] + " or no target at " + a[2];
				UnityEngine.EventSystems.PointerEventData touch = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = cell.transform.position };
				cell.OnBeginDrag(touch);
				touch.position = dropOn.position;
				cell.OnDrag(touch);
				cell.OnEndDrag(touch);
				return "";
			case "wait":
				if (a.Count != 2) break;
				Wait(float.Parse(a[1], CultureInfo.InvariantCulture));
				return "";
			case "show":
				if (a.Count != 1) break;
				if (GameplayScene.Instance == null || GameplayScene.Instance.uiRoot == null) return "no UI root";
				StringBuilder sb = new StringBuilder();
				foreach (Transform child in Children(GameplayScene.Instance.uiRoot.gameObject))
				{
					Show(child.gameObject, 0, sb);
				}
				return sb.Length == 0 ? "(no text shown)" : sb.ToString().TrimEnd('\n');
			case "key":
				if (a.Count != 2) break;
				Engine.PressKey(a[1] == "back" ? KeyCode.Escape : (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true));
				return "";
			case "quit":
				Engine.Pause(true);
				Quit = true;
				return "";
			default:
				int dot = a[0].LastIndexOf('.');
				if (dot > 0) return Call(a[0].Substring(0, dot), a[0].Substring(dot + 1), a.Skip(1).ToList());
				break;
		}
		return "? " + Usage;
	}

	static void Wait(float seconds)
	{
		if (!RealTime)
		{
			Engine.Advance(seconds);
			return;
		}
		Stopwatch clock = Stopwatch.StartNew();
		for (int i = 1; i <= Math.Ceiling(seconds / Engine.FrameStep - 1e-4); i++)
		{
			Engine.Tick();
			int ahead = (int)(i * Engine.FrameStep * 1000 - clock.ElapsedMilliseconds);
			if (ahead > 0) Thread.Sleep(ahead);
		}
	}

	static string Call(string typeName, string methodName, List<string> args)
	{
		Type type = AppDomain.CurrentDomain.GetAssemblies().Select(asm => asm.GetType(typeName) ?? asm.GetType("UnityEngine." + typeName)).FirstOrDefault(t => t != null);
		if (type == null) return "no type " + typeName;
		List<MethodInfo> candidates = new List<MethodInfo>();
		for (Type t = type; t != null; t = t.BaseType)
		{
			candidates.AddRange(t.GetMethods(AnyMember | BindingFlags.DeclaredOnly).Where(m => m.Name == methodName && !m.ContainsGenericParameters
				&& m.GetParameters().Length >= args.Count && m.GetParameters().Count(p => !p.IsOptional) <= args.Count));
		}
		foreach (MethodInfo m in candidates)
		{
			object[] values = Convert(m.GetParameters(), args);
			if (values == null) continue;
			object target = null;
			if (!m.IsStatic)
			{
				PropertyInfo property = type.GetProperty("Instance", AnyMember | BindingFlags.FlattenHierarchy);
				FieldInfo field = type.GetField("Instance", AnyMember | BindingFlags.FlattenHierarchy);
				try
				{
					target = Find<Component>(null, c => type.IsInstanceOfType(c)) ?? (property != null ? property.GetValue(null) : field != null ? field.GetValue(null) : null);
				}
				catch (TargetInvocationException) when (Find<Component>(null, c => type.IsInstanceOfType(c), true) != null)
				{
					// A hidden part of the scene whose Instance only its Awake sets (the cheats panel, which nothing opens).
					target = Find<Component>(null, c => type.IsInstanceOfType(c), true);
				}
				if (target == null || (target is UnityEngine.Object && (UnityEngine.Object)target == null)) return "no active " + typeName;
			}
			object result = m.Invoke(target, values);
			return m.ReturnType == typeof(void) ? "" : result == null ? "null" : System.Convert.ToString(result, CultureInfo.InvariantCulture);
		}
		return candidates.Count == 0 ? "no method " + typeName + "." + methodName + " taking " + args.Count + " argument(s)" : "arguments do not fit " + typeName + "." + methodName;
	}

	// The arguments as the parameters' types (missing optional ones take their defaults); null if one does not fit.
	static object[] Convert(ParameterInfo[] parameters, List<string> args)
	{
		try
		{
			return parameters.Select((p, i) => i >= args.Count ? p.DefaultValue : p.ParameterType == typeof(string) ? args[i]
				: p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i], true) : System.Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
		}
		catch (Exception)
		{
			return null;
		}
	}

	// The first component (depth first from the scene roots, active objects only unless `hidden`) that
	// the test accepts, on an object whose path is `path` or ends with it (any object when path is null).
	static T Find<T>(string path, Func<T, bool> accept, bool hidden = false) where T : Component
	{
		return Engine.Roots.Select(root => Find(root, "/" + root.name, path == null ? null : "/" + path.Trim('/'), accept, hidden)).FirstOrDefault(c => c != null);
	}

	static T Find<T>(GameObject go, string fullPath, string pathEnd, Func<T, bool> accept, bool hidden) where T : Component
	{
		if (!go.activeInHierarchy && !hidden) return null;
		if (pathEnd == null || fullPath.EndsWith(pathEnd, StringComparison.Ordinal))
		{
			T own = Components(go).OfType<T>().FirstOrDefault(accept);
			if (own != null) return own;
		}
		foreach (Transform child in Children(go))
		{
			T found = Find(child.gameObject, fullPath + "/" + child.name, pathEnd, accept, hidden);
			if (found != null) return found;
		}
		return null;
	}

	// Prints the object's line when it or something under it has a shown text; returns whether it did.
	static bool Show(GameObject go, int depth, StringBuilder sb)
	{
		if (!go.activeInHierarchy) return false;
		List<Component> components = Components(go);
		Text label = components.OfType<Text>().FirstOrDefault(t => t.isActiveAndEnabled && t.text.Length > 0);
		InputField input = components.OfType<InputField>().FirstOrDefault(f => f.isActiveAndEnabled);
		string text = input != null && input.text.Length > 0 ? input.text : label != null ? label.text : null;
		Button button = components.OfType<Button>().FirstOrDefault(b => b.isActiveAndEnabled);
		Toggle toggle = components.OfType<Toggle>().FirstOrDefault(b => b.isActiveAndEnabled);
		string mark = (button != null ? " [button" + (button.interactable ? "]" : " disabled]") : "")
			+ (toggle != null ? (toggle.isOn ? " [toggle on]" : " [toggle off]") : "") + (input != null ? " [input]" : "");
		int start = sb.Length;
		sb.Append(new string(' ', depth * 2) + go.name + mark + (text != null ? ": " + text.Replace("\n", "\\n") : "") + "\n");
		bool shown = text != null;
		foreach (Transform child in Children(go))
		{
			shown |= Show(child.gameObject, depth + 1, sb);
		}
		if (!shown) sb.Length = start;
		return shown;
	}

	static List<Component> Components(GameObject go) => go.GetComponents<Component>().ToList();

	static List<Transform> Children(GameObject go) => Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i)).ToList();

	static string FirstLine(string s) => s.Split('\n')[0].TrimEnd('\r');

	static string Join(string a, string b) => a.Length == 0 ? b : b.Length == 0 ? a : a + "\n" + b;
}
