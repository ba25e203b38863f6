// The host's command interpreter: starts the game, feeds it typed commands (frames, UI presses, taps and drags,
// text, keys, dialog buttons) and returns what the game printed (logs, dialogs, ads, scene loads, shown values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    // A UI area that takes the pointer before the 3D world does, with the scene's EventTrigger calls
    // and, for a horizontal ScrollRect, the content it scrolls.
    public class Surface
    {
        public GameObject Go;
        public RectTransform Content;
        public Action Down, Up, Begin, Drag, End;
    }

    public static readonly List<Surface> Surfaces = new List<Surface>();
    // Input fields and the scene's onValueChanged call for each.
    public static readonly List<(InputField Field, Action Changed)> Inputs = new List<(InputField, Action)>();
    static readonly StringBuilder output = new StringBuilder();

    public static void Start(string[] extras)
    {
        EngineHost.Log = s => output.AppendLine(s);
        foreach (string e in extras)
        {
            int i = e.IndexOf('=');
            EngineHost.IntentExtras[e.Substring(0, i)] = e.Substring(i + 1);
        }
        EngineHost.SetLayers("Block", "NonWalkableBlock", "FallBlock", "Player", "StarredWall");
        EngineHost.RegisterScene("Main", SceneBuilder.Build);
        EngineHost.SceneLoaded -= Loaded;
        EngineHost.SceneLoaded += Loaded;
        EngineHost.LoadFirstScene("Main");
    }

    static void Loaded(string scene) => output.AppendLine("[Scene] " + scene + " loaded");

    // Runs one command line and returns all that was printed since the last call.
    public static string Run(string commandLine)
    {
        string line = commandLine.Trim();
        if (line.Length > 0 && line[0] != '#')
        {
            try
            {
                Execute(line);
            }
            catch (TargetInvocationException e)
            {
                output.AppendLine("[Exception] " + e.InnerException);
            }
            catch (Exception e)
            {
                output.AppendLine("[Host] " + e.Message);
            }
        }
        string s = output.ToString();
        output.Clear();
        return s;
    }

    static void Execute(string line)
    {
        string[] w = line.Split(' ', 2);
        string rest = w.Length > 1 ? w[1].Trim() : "";
        float[] n = w[0].StartsWith("tap") || w[0].StartsWith("drag") ? rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(F).ToArray() : null;
        switch (w[0])
        {
            case "wait":
                EngineHost.Run(F(rest));
                break;
            case "press":
                Press(rest);
                EngineHost.Frame();
                break;
            case "tap":
                Drag(new Vector3(n[0], n[1]), new Vector3(n[0], n[1]), 0);
                break;
            case "tapworld":
                Drag(ScreenAt(n, 0), ScreenAt(n, 0), 0);
                break;
            case "drag":
                Drag(new Vector3(n[0], n[1]), new Vector3(n[2], n[3]), n.Length > 4 ? n[4] : 0.5f);
                break;
            case "dragworld":
                Drag(ScreenAt(n, 0), ScreenAt(n, 3), n.Length > 6 ? n[6] : 0.5f);
                break;
            case "type":
                TypeText(rest);
                EngineHost.Frame();
                break;
            case "key":
                EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                EngineHost.Frame();
                break;
            case "dialog":
                bool found = true;
                Call(() => found = MobileNativePopups.Press(rest));
                if (!found)
                    output.AppendLine("[Host] no dialog has a button " + rest);
                EngineHost.Frame();
                break;
            case "show":
                output.AppendLine(rest + " = " + Format(Show(rest)));
                break;
            default:
                throw new ArgumentException("unknown command: " + w[0]);
        }
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // The screen point of the world point n[i..i+2].
    static Vector3 ScreenAt(float[] n, int i)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(new Vector3(n[i], n[i + 1], n[i + 2]));
        return new Vector3(p.x, p.y);
    }

    // Press at a, move to b over the frames of `seconds`, release. A UI surface under the pointer takes it
    // (drag events, scrolling its content); otherwise pointer down/up go to the 3D object hit, as Unity's
    // physics raycaster does. A tap is a drag of no length: down, frame, up, frame.
    static void Drag(Vector3 a, Vector3 b, float seconds)
    {
        EngineHost.MousePosition = a;
        EngineHost.SetMouseButton(0, true);
        Surface held = Surfaces.Find(s => s.Go && s.Go.activeInHierarchy);
        GameObject pressed = null;
        if (held != null)
            Call(held.Down);
        else if (Camera.main && Physics.Raycast(Camera.main.ScreenPointToRay(a), out RaycastHit hit))
        {
            pressed = Handler<IPointerDownHandler>(hit.collider.transform) ?? Handler<IPointerUpHandler>(hit.collider.transform);
            Send<IPointerDownHandler>(pressed, h => h.OnPointerDown(Event(a)));
        }
        EngineHost.Frame();
        int frames = (int)Math.Round(seconds * 60);
        for (int i = 1; i <= frames; i++)
        {
            Vector3 p = a + (b - a) * ((float)i / frames);
            float dx = p.x - EngineHost.MousePosition.x;
            EngineHost.MousePosition = p;
            if (held != null)
            {
                if (i == 1)
                    Call(held.Begin);
                // The content stays within its bounds, as in a clamped ScrollRect: from 0 to its last screen.
                if (held.Content)
                    held.Content.anchoredPosition = new Vector2(Mathf.Clamp(held.Content.anchoredPosition.x + dx,
                        Math.Min(0, Screen.width - held.Content.sizeDelta.x), 0), held.Content.anchoredPosition.y);
                Call(held.Drag);
            }
            EngineHost.Frame();
        }
        EngineHost.SetMouseButton(0, false);
        if (held != null)
        {
            Call(held.Up);
            if (frames > 0)
                Call(held.End);
        }
        Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(Event(b)));
        EngineHost.Frame();
    }

    static PointerEventData Event(Vector3 p) => new PointerEventData { position = p };

    // The nearest object up the hierarchy with an enabled handler, as Unity's ExecuteEvents finds it.
    static GameObject Handler<T>(Transform t)
    {
        for (; t != null; t = t.parent)
            if (Live(t.GetComponent<T>()))
                return t.gameObject;
        return null;
    }

    static bool Live(object c) => c is Behaviour b && b.enabled && b.gameObject.activeInHierarchy;

    static void Send<T>(GameObject go, Action<T> call)
    {
        if (go && Live(go.GetComponent<T>()))
            Call(() => call(go.GetComponent<T>()));
    }

    // Calls the game as Unity's event system does: an exception is printed with its stack and the input goes on.
    static void Call(Action call)
    {
        try
        {
            call?.Invoke();
        }
        catch (Exception e)
        {
            output.AppendLine("[Exception] " + e);
        }
    }

    // `Type.Method [ARG]`: a public method, static or on the first active component of the type (`Type#N` the N-th).
    static void Press(string spec)
    {
        string[] w = spec.Split(' ', 2);
        int dot = w[0].LastIndexOf('.');
        Type type = FindType(w[0].Substring(0, dot), out int index);
        string name = w[0].Substring(dot + 1);
        MethodInfo mi = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .Where(m => m.Name == name).OrderBy(m => m.GetParameters().Length == (w.Length > 1 ? 1 : 0) ? 0 : 1).First();
        ParameterInfo[] ps = mi.GetParameters();
        object[] args = ps.Select((p, i) => i == 0 && w.Length > 1
            ? Convert.ChangeType(w[1], p.ParameterType, CultureInfo.InvariantCulture)
            : p.DefaultValue).ToArray();
        mi.Invoke(mi.IsStatic ? null : Component(type, index), args);
    }

    // `Type.Field TEXT`: types TEXT into an input field (or the field whose text component it is), letter by
    // letter, calling the scene's onValueChanged for each, as long as the field stays interactable.
    static void TypeText(string spec)
    {
        string[] w = spec.Split(' ', 2);
        string text = w.Length > 1 ? w[1] : "";
        object target = Show(w[0]);
        (InputField field, Action changed) = Inputs.Find(i => i.Field == (Object)target || i.Field.textComponent == (Object)target);
        if (field == null)
        {
            ((Text)target).text = text;
            return;
        }
        for (int i = 1; i <= text.Length && field.interactable; i++)
        {
            field.text = text.Substring(0, i);
            Call(changed);
        }
    }

    // `Type.Member[.Member...]` (members may be indexed: `Name[2]`), static or on the first active component;
    // `PlayerPrefs.KEY` reads the saved int.
    static object Show(string path)
    {
        string[] parts = path.Split('.');
        if (parts[0] == "PlayerPrefs")
            return PlayerPrefs.GetInt(parts[1]);
        Type type = FindType(parts[0], out int index);
        object v = null;
        for (int i = 1; i < parts.Length; i++)
        {
            string name = parts[i], at = null;
            int b = name.IndexOf('[');
            if (b >= 0)
            {
                at = name.Substring(b + 1, name.Length - b - 2);
                name = name.Substring(0, b);
            }
            Type t = i == 1 ? type : v.GetType();
            MemberInfo m = Member(t, name);
            object owner = i > 1 ? v : IsStatic(m) ? null : Component(type, index);
            v = m is FieldInfo f ? f.GetValue(owner) : ((PropertyInfo)m).GetValue(owner);
            if (at != null)
                v = ((IList)v)[int.Parse(at)];
        }
        return v;
    }

    static MemberInfo Member(Type t, string name)
    {
        for (; t != null; t = t.BaseType)
        {
            MemberInfo m = t.GetMember(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .FirstOrDefault(x => x is FieldInfo || x is PropertyInfo);
            if (m != null)
                return m;
        }
        throw new ArgumentException("no member " + name);
    }

    static bool IsStatic(MemberInfo m) => m is FieldInfo f ? f.IsStatic : ((PropertyInfo)m).GetMethod.IsStatic;

    static string Format(object v)
    {
        if (v is Object o)
            return o ? o.name : "null";
        if (v is IEnumerable list && !(v is string))
            return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
        return v == null ? "null" : Convert.ToString(v, CultureInfo.InvariantCulture);
    }

    // A type of the game or of the stand-ins by its short name; `Name#N` picks the N-th component (from 1).
    static Type FindType(string spec, out int index)
    {
        string[] w = spec.Split('#');
        index = w.Length > 1 ? int.Parse(w[1]) - 1 : 0;
        return new[] { typeof(LevelManager).Assembly, typeof(Object).Assembly }.SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => t.Name == w[0]) ?? throw new ArgumentException("no type " + w[0]);
    }

    static Object Component(Type type, int index)
    {
        Object[] all = Object.FindObjectsOfType(type);
        if (index >= all.Length)
            throw new ArgumentException("no active " + type.Name + (index > 0 ? " #" + (index + 1) : ""));
        return all[index];
    }
}
