// The host's part of the engine: starts the scene on virtual time and plays it by typed commands (see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each acting command changes the scene through Engine.Later or the Input setters, and Execute
/// then runs game time so the change plays out before the next command is read.
/// </summary>
public class GameHost
{
    // Game time run after each command but wait/screen: screens fade in over 0.2 s delay + 1 s.
    public const float SettleSeconds = 1.5f;
    /// <summary>
    /// Virtual seconds that Start runs after loading, so the scene reaches its main menu before the
    /// first command.
    /// </summary>
    public const float StartSeconds = 2f;
    /// <summary>
    /// Used to read the private instance fields GameConsole.lines and UIManager.dialog by
    /// reflection.
    /// </summary>
    const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    public bool QuitRequested => Engine.QuitRequested;

    // A fresh scene from assets/ (or assetsPath), run until the main menu shows.
    public void Start(string assetsPath = null)
    {
        Engine.Reset();
        // activePopupsNum is static, so it outlives the old scene; it is zeroed by hand here, or a
        // count left from an earlier Start would carry into the new one.
        UIPopup.activePopupsNum = 0;
        AssetLoader.Load(assetsPath);
        Engine.Run(StartSeconds);
    }

    // Runs one command line; returns what it prints ("" for none, "error: ..." when it could not act).
    public string Execute(string line)
    {
        // Blank lines and lines starting with # print nothing and run no game time.
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return "";
        // The command is the first word and rest is everything after the first space, trimmed:
        // "call  Hero Move" gives cmd "call" and rest "Hero Move".
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line[..sp], rest = sp < 0 ? "" : line[(sp + 1)..].Trim();
        string result;
        try
        {
            // screen and wait return straight from the switch and skip SettleSeconds: screen
            // changes nothing, and wait already runs the time it was given.
            switch (cmd)
            {
                case "screen": return Screen();
                // The invariant culture makes "0.5" parse on any locale; "wait" with no number
                // throws FormatException, which the catch below turns into an error line.
                case "wait": Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture)); return "";
                case "quit": Application.Quit(); return "";
                case "press": result = Press(rest); break;
                case "call": result = Call(Tokens(rest)); break;
                case "tap": result = Tap(rest); break;
                case "type": result = Type(rest); break;
                case "toggle": result = Toggle(rest); break;
                case "key": result = Key(rest); break;
                default: return "error: unknown command " + cmd;
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
        {
            // Only parse and argument failures become error lines; any other exception is not
            // caught here and reaches the caller.
            return "error: " + e.Message;
        }
        // A command that could not act runs no game time, so the scene is left exactly as it was.
        if (result.StartsWith("error:")) return result;
        // Queued clicks and calls run during this time, and screen fades finish before the next
        // command.
        Engine.Run(SettleSeconds);
        return result;
    }

    // ---- commands ----

    string Press(string name)
    {
        // Find also takes NAME#N, and on failure why already holds the error line.
        var b = Find<Button>(name, out string why);
        if (b == null) return why;
        // A disabled button is refused rather than clicked, as a user could not press it either.
        if (!b.IsInteractable()) return "error: Button " + name + " is not interactable";
        // The click is queued with Engine.Later and is not made at once; OnPointerClick gets null
        // as its event data.
        Engine.Later(() => b.OnPointerClick(null));
        return "";
    }

    /// <summary>
    /// Tries each public instance method named t[1] on each matching object (in Named's rank order)
    /// and on its components, and calls the first whose parameter count fits and whose arguments
    /// convert.
    /// </summary>
    string Call(List<string> t)
    {
        if (t.Count < 2) return "error: call OBJECT METHOD [ARGS]";
        var objects = Named(t[0]);
        if (objects.Count == 0) return "error: no object named " + t[0];
        foreach (var go in objects)
            foreach (var target in new object[] { go }.Concat(go.GetComponents<Component>()))
                foreach (var m in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == t[1]))
                {
                    var ps = m.GetParameters();
                    var args = t.Skip(2).ToList();
                    // Surplus words are joined into a trailing string parameter: for Set(int,
                    // string), "call X Set 1 a b" passes 1 and "a b".
                    if (ps.Length > 0 && ps[^1].ParameterType == typeof(string) && args.Count > ps.Length)
                        args = args.Take(ps.Length - 1).Append(string.Join(" ", args.Skip(ps.Length - 1))).ToList();
                    // A count that still differs skips to the next overload or component.
                    if (ps.Length != args.Count) continue;
                    object[] values;
                    // A failed conversion also skips this overload, so a word given to an int
                    // overload lets a string overload of the same name match instead.
                    try { values = ps.Select((p, i) => Convert(args[i], p.ParameterType)).ToArray(); }
                    catch (Exception) { continue; }
                    string result = "";
                    // The queued call is followed at once by Engine.Step, so it has run and set
                    // result before result is returned.
                    Engine.Later(() =>
                    {
                        var r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, values, null);
                        // A non-void method prints "= value", and a null return prints "= null"; a
                        // void one prints nothing.
                        if (m.ReturnType != typeof(void)) result = "= " + (r ?? "null");
                    });
                    Engine.Step();
                    return result;
                }
        // Reached when no object, component or overload accepted the arguments.
        return "error: " + t[0] + " has no public method " + t[1] + " taking " + (t.Count - 2) + " argument(s) like these";
    }

    /// <summary>
    /// Strings pass through, enums parse by name ignoring case, and Unity objects are looked up
    /// through Named, the best-ranked match first. Everything else goes through ChangeType with the
    /// invariant culture; any failure throws, which Call takes as a reason to try the next
    /// overload.
    /// </summary>
    object Convert(string s, Type type)
    {
        if (type == typeof(string)) return s;
        if (type.IsEnum) return Enum.Parse(type, s, true);
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            var go = Named(s).FirstOrDefault() ?? throw new ArgumentException("no object named " + s);
            // A GameObject parameter takes the object itself; any other Unity type takes that
            // component of it, and throws when the object has none.
            return type == typeof(GameObject) ? go : go.GetComponent(type) ?? throw new ArgumentException(s + " has no " + type.Name);
        }
        return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
    }

    // A world click as InputController takes it: OnClick on the press frame, then the release frame.
    string Tap(string rest)
    {
        var t = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        GameObject target;
        // Two integers name a room cell on the current level, and anything else is an object name:
        // "tap 2 3" targets the room at x 2, y 3.
        if (t.Length == 2 && int.TryParse(t[0], out int x) && int.TryParse(t[1], out int y))
        {
            var level = GameManager.Instance == null ? null : GameManager.Instance.CurrentLevel;
            if (level == null) return "error: no level";
            var room = level.GetRoom(x, y);
            if (room == null) return "error: no room at (" + x + ", " + y + ")";
            target = room.gameObject;
        }
        else
        {
            var tr = Find<Transform>(rest, out string why);
            if (tr == null) return why;
            target = tr.gameObject;
        }
        // An inactive target is refused rather than sent a click it could not receive.
        if (!target.activeInHierarchy) return "error: " + target.name + " is not active";
        // The button stays down for the one Step in which OnClick is sent and is released after
        // it. SendMessage reaches OnClick by name whatever its access.
        Input.SetMouseButtonDown(0);
        Engine.Later(() => target.SendMessage("OnClick"));
        Engine.Step();
        Input.SetMouseButtonUp(0);
        return "";
    }

    string Type(string rest)
    {
        var t = Tokens(rest);
        if (t.Count == 0) return "error: type NAME TEXT";
        // The text starts after the name token, counting its two quotes when it is quoted: for
        // "\"Name Field\" hi there", t[0] has length 10, start is 12 and the text is "hi there",
        // inner spaces kept as typed.
        int start = rest.StartsWith("\"") ? t[0].Length + 2 : t[0].Length;
        // A name with nothing after it types an empty string.
        var text = start < rest.Length ? rest[(start + 1)..] : "";
        var field = Find<InputField>(t[0], out string why);
        if (field == null) return why;
        if (!field.IsInteractable()) return "error: InputField " + t[0] + " is not interactable";
        // Raising onEndEdit after setting the text makes listeners that act when editing ends run,
        // as they would after a user's edit.
        Engine.Later(() => { field.text = text; field.onEndEdit.Invoke(field.text); });
        return "";
    }

    string Toggle(string rest)
    {
        var t = Tokens(rest);
        // && binds tighter than ||, so the error is returned when there are not exactly two words
        // or the second is neither on nor off.
        if (t.Count != 2 || t[1] != "on" && t[1] != "off") return "error: toggle NAME on|off";
        var toggle = Find<Toggle>(t[0], out string why);
        if (toggle == null) return why;
        if (!toggle.IsInteractable()) return "error: Toggle " + t[0] + " is not interactable";
        // As a user's click: a group that allows no switch-off keeps its toggle on.
        Engine.Later(() => { if (toggle.isOn != (t[1] == "on")) toggle.OnPointerClick(null); });
        return "";
    }

    // "key Zoom in" holds a button, "key Horizontal 1" an axis, "key Menu" a KeyCode, for one frame.
    string Key(string rest)
    {
        // A numeric last word makes an axis value: "Horizontal -1". Otherwise the whole rest is
        // tried as a KeyCode name (case-sensitive), and failing that it is a button name, so "Zoom
        // in" becomes a button.
        int sp = rest.LastIndexOf(' ');
        if (sp > 0 && float.TryParse(rest[(sp + 1)..], NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
            Input.SetAxis(rest[..sp], v);
        else if (Enum.TryParse(rest, out KeyCode k) && k != KeyCode.None)
            Input.SetKeyDown(k);
        else if (rest.Length > 0)
            Input.SetButtonDown(rest);
        else return "error: key BUTTON [VALUE]";
        return "";
    }

    // ---- screen ----

    public string Screen()
    {
        var sb = new StringBuilder();
        var ui = UIManager.Instance;
        if (ui == null) return "no UIManager in the scene";
        // stops holds popups, open panels and the dialog; the screen's walk stops at them, and
        // each one is then described under its own heading.
        var stops = new HashSet<GameObject>(OpenPopups());
        var skip = new HashSet<Text>();
        var consoles = All().SelectMany(g => g.GetComponents<GameConsole>()).ToList();
        // Console lines go into skip first, so they print only on the console lines and never
        // among the screen's texts.
        foreach (var c in consoles) skip.UnionWith(Lines(c));
        var screen = CurrentScreen();
        // The screen's type prints even when no active UIScreen matches it, and that case
        // describes nothing below the heading.
        sb.AppendLine("screen: " + ui.CurrentScreen);
        if (screen != null) Describe(sb, screen.gameObject, stops, skip);
        foreach (var p in stops)
        {
            // A UIPopup heads as "popup NAME", the dialog as "dialog", and any other panel as
            // "panel NAME".
            sb.AppendLine((p.GetComponent<UIPopup>() != null ? "popup " + p.name : p == Dialog()?.gameObject ? "dialog" : "panel " + p.name) + ":");
            Describe(sb, p, stops, skip);
        }
        foreach (var c in consoles)
            sb.AppendLine("console " + c.Type + ": " + string.Join(" | ", Lines(c).Where(l => l != null && !string.IsNullOrEmpty(l.text)).Select(l => Flat(l.text))));
        var gm = GameManager.Instance;
        var pl = gm == null ? null : gm.ActivePlayer;
        if (pl != null)
        {
            var room = pl.LocationRoom;
            // {2:0.#} prints at most one decimal: health 40 prints "40", and 37.5 prints "37.5".
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "player: floor {0} room {1} health {2:0.#}/{3:0.#} hunger {4:0.#}/{5:0.#} gold {6}",
                gm.CurrentLevel?.Number, room == null ? "-" : "(" + room.location.x + ", " + room.location.y + ")",
                pl.Health, pl.MaxHealth, pl.Hunger, pl.MaxHunger, pl.inventory?.Money));
            // The rooms the player sees: * the player's, ! an enemy, > a passage the player can take.
            var rooms = new List<string>();
            // Rows run from y 0 upward, as Cell's y grows upwards, and x runs from 0 within each
            // row; with no level the loop does not run and "rooms:" is left empty.
            for (int y = 0; gm.CurrentLevel != null && y < gm.CurrentLevel.Size.y; y++)
                for (int x = 0; x < gm.CurrentLevel.Size.x; x++)
                {
                    var r = gm.CurrentLevel.GetRoom(x, y);
                    if (r == null || !r.IsVisible) continue;
                    // Each visible room prints its cell and type followed by its marks, so the
                    // player's room with an enemy in it ends in "*!".
                    rooms.Add("(" + x + "," + y + ")" + r.Type + (r == room ? "*" : "") + (r.HasEnemy ? "!" : "") + (room != null && r != room && room.IsConnected(r) ? ">" : ""));
                }
            sb.AppendLine("rooms: " + string.Join(" ", rooms));
        }
        return sb.ToString().TrimEnd();
    }

    /// <summary>
    /// Texts and controls are gathered in one walk and printed as two indented lines; an empty list
    /// prints no line.
    /// </summary>
    void Describe(StringBuilder sb, GameObject root, HashSet<GameObject> stops, HashSet<Text> skip)
    {
        var texts = new List<string>();
        var controls = new List<string>();
        Walk(root, root, stops, skip, texts, controls);
        if (texts.Count > 0) sb.AppendLine("  texts: " + string.Join(" | ", texts));
        if (controls.Count > 0) sb.AppendLine("  buttons: " + string.Join(" ", controls));
    }

    static void Walk(GameObject g, GameObject root, HashSet<GameObject> stops, HashSet<Text> skip, List<string> texts, List<string> controls)
    {
        // An object that is not activeSelf hides its whole subtree. Other stops are skipped, so
        // each prints once under its own heading, while the root itself is walked even when it is
        // a stop.
        if (!g.activeSelf || g != root && stops.Contains(g)) return;
        foreach (var c in g.GetComponents<Component>())
        {
            // skip.Add both tests and records, so a Text already used as a console line or as a
            // control's label is not listed again.
            if (c is Text t && t.enabled && !string.IsNullOrEmpty(t.text) && skip.Add(t)) texts.Add(Flat(t.text));
            if (!(c is Selectable s) || !s.enabled) continue;
            // A control's label is made of the enabled, non-empty Texts below it that were not
            // used yet.
            var inner = g.GetComponentsInChildren<Text>().Where(x => x.enabled && !string.IsNullOrEmpty(x.text)).ToList();
            var label = string.Join(" ", inner.Where(x => !skip.Contains(x)).Select(x => Flat(x.text)));
            // All of them are then marked used, so they do not reappear among texts when the walk
            // reaches the children.
            skip.UnionWith(inner);
            var off = s.IsInteractable() ? "" : " (disabled)";
            // Buttons print as [Name "label"], toggles as [Name on], and fields as [Name: "text"],
            // each with " (disabled)" when not interactable. Other Selectables print nothing, but
            // their texts are still marked used.
            if (s is Button) controls.Add("[" + g.name + (label == "" ? "" : " \"" + label + "\"") + off + "]");
            else if (s is Toggle tg) controls.Add("[" + g.name + " " + (tg.isOn ? "on" : "off") + off + "]");
            else if (s is InputField f) controls.Add("[" + g.name + ": \"" + f.text + "\"" + off + "]");
        }
        foreach (Transform ch in g.transform) Walk(ch.gameObject, root, stops, skip, texts, controls);
    }

    /// <summary>
    /// "a\r\nb" becomes "a / b".
    /// </summary>
    static string Flat(string s) => s.Replace("\r", "").Replace("\n", " / ");

    /// <summary>
    /// A missing field or a value that is not a Text[] gives an empty array, so the screen shows no
    /// lines for that console.
    /// </summary>
    static Text[] Lines(GameConsole c) => typeof(GameConsole).GetField("lines", Private)?.GetValue(c) as Text[] ?? new Text[0];

    // ---- finding objects ----

    static UIScreen CurrentScreen() =>
        UnityEngine.Object.FindObjectsOfType<UIScreen>().FirstOrDefault(s => s.GetScreenType() == UIManager.Instance.CurrentScreen);

    // Active popups, open panels (a CanvasGroup but the canvas's own outside every screen, popup and the dialog,
    // such as the settings), then the modal dialog when it is open.
    static List<GameObject> OpenPopups()
    {
        // FindObjectsOfType without true finds only active popups.
        var list = UnityEngine.Object.FindObjectsOfType<UIPopup>().Select(p => p.gameObject).Distinct().ToList();
        var dialog = Dialog();
        // outside holds the popups, every screen (inactive ones too) and the dialog. A CanvasGroup
        // under any of them is not a separate panel; the null that a missing dialog appends is
        // passed over by the o != null test.
        var outside = list.Concat(UnityEngine.Object.FindObjectsOfType<UIScreen>(true).Select(s => s.gameObject)).Append(dialog?.gameObject).ToList();
        // The UIManager's own CanvasGroup is left out too.
        list.AddRange(UnityEngine.Object.FindObjectsOfType<CanvasGroup>().Select(g => g.gameObject).Distinct()
            .Where(g => g != UIManager.Instance.gameObject && !outside.Any(o => o != null && Under(g, o))));
        // The dialog comes last, and only while it is active in the hierarchy.
        if (dialog != null && dialog.gameObject.activeInHierarchy) list.Add(dialog.gameObject);
        return list;
    }

    /// <summary>
    /// null when the field is missing or does not hold a CanvasGroup.
    /// </summary>
    static CanvasGroup Dialog() => typeof(UIManager).GetField("dialog", Private)?.GetValue(UIManager.Instance) as CanvasGroup;

    // Every scene object in hierarchy order, inactive ones too.
    static IEnumerable<GameObject> All()
    {
        // Engine's private static roots list is read by reflection and copied with ToList before
        // the walk.
        var roots = (IList)typeof(Engine).GetField("roots", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        return roots.Cast<GameObject>().ToList().SelectMany(Tree).ToList();
    }

    /// <summary>
    /// Preorder: the object first, then each child's subtree in transform order.
    /// </summary>
    static IEnumerable<GameObject> Tree(GameObject g) =>
        new[] { g }.Concat(g.transform.Cast<Transform>().SelectMany(t => Tree(t.gameObject)));

    /// <summary>
    /// True when root is g itself or one of its ancestors.
    /// </summary>
    static bool Under(GameObject g, GameObject root)
    {
        for (var t = g.transform; t != null; t = t.parent) if (t.gameObject == root) return true;
        return false;
    }

    // Objects matching NAME or "Parent/Name" (a clone's "(Clone)" may be left off): active ones
    // first, those in an open popup or dialog before those on the current screen before the rest.
    List<GameObject> Named(string path)
    {
        // Segments are matched from the last one up through the parents: "Panel/OK" matches OK or
        // OK(Clone) whose parent is Panel or Panel(Clone), and the parents above Panel are not
        // checked.
        var segs = path.Split('/');
        var popups = OpenPopups();
        var screen = CurrentScreen();
        // Rank is 0 inside an open popup, panel or dialog, 1 on the current screen, 2 for other
        // active objects and 3 for inactive ones; OrderBy is stable, so ties keep hierarchy order.
        int Rank(GameObject g) => !g.activeInHierarchy ? 3 : popups.Any(p => Under(g, p)) ? 0 : screen != null && Under(g, screen.gameObject) ? 1 : 2;
        return All().Where(g =>
        {
            var t = g.transform;
            for (int i = segs.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != segs[i] && t.name != segs[i] + "(Clone)") return false;
            return true;
        }).OrderBy(Rank).ToList();
    }

    // The best active T named NAME, or null with why not.
    // NAME#N takes the Nth active one of that name (1-based), e.g. the third of the roulette's room bars.
    T Find<T>(string name, out string why) where T : Component
    {
        // '#' must not be the first character, and a non-number after it keeps the whole name:
        // "Bar#3" gives Bar and 3, while "#3" and "Bar#x" stay whole with nth 1.
        int hash = name.LastIndexOf('#'), nth = 1;
        if (hash > 0 && int.TryParse(name[(hash + 1)..], out nth)) name = name[..hash]; else nth = 1;
        var all = Named(name).Select(g => g.GetComponent<T>()).Where(c => c != null).ToList();
        // Only active objects with the component enabled count toward N, taken in Named's rank
        // order.
        var found = all.Where(c => c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled)).Skip(nth - 1).FirstOrDefault();
        // The message tells an inactive match apart from no match at all, and says "object" when
        // the search was for a plain Transform.
        why = found != null ? null : all.Count > 0 ? "error: " + typeof(T).Name + " " + name + " is not active"
            : "error: no " + (typeof(T) == typeof(Transform) ? "object" : typeof(T).Name) + " named " + name;
        return found;
    }

    // Words, or "quoted words" as one.
    static List<string> Tokens(string s)
    {
        // Spaces separate words, and a quote opens a word that runs to the next quote, spaces
        // included; an unclosed quote runs to the end. `a "b c" d` gives a, b c, d.
        var list = new List<string>();
        for (int i = 0; i < s.Length;)
        {
            if (s[i] == ' ') { i++; continue; }
            int end = s[i] == '"' ? s.IndexOf('"', i + 1) : s.IndexOf(' ', i);
            if (end < 0) end = s.Length;
            list.Add(s[i] == '"' ? s[(i + 1)..end] : s[i..end]);
            i = end + 1;
        }
        return list;
    }
}
