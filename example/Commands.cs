// Stands in for the player's hands on Unity's UI: one typed line = a click on a wired button, typing into a field, a key, a wait.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Turns one typed command into either a reflection-driven action on live Unity objects or an input
/// event for EngineHost, and returns a one-line result or an "error: ..." text. Run dispatches on
/// the first word. The call, set and show commands strip quotes with Target or Unquote, then
/// Resolve finds the object through Live, the component through FindComponent, and walks member
/// paths with SplitPath and Get. Text arguments become typed values in Convert, and results go back
/// to text in Format. Component types found by name are cached in the shared types dictionary, and
/// Quit is a flag the "quit" command raises for the caller.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Only ever set to true here, by the "quit" command; nothing in this class clears it.
    /// </summary>
    public static bool Quit;
    /// <summary>
    /// DeclaredOnly makes each lookup see only one type's own members, so Hierarchy walks the base
    /// types itself; that also reaches private members of base classes, which reflection does not
    /// return from a derived type.
    /// </summary>
    const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
    /// <summary>
    /// Numbers parse and print the same on any machine locale, e.g. "0.5" is never read as five.
    /// </summary>
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    /// <summary>
    /// Maps a short type name to its Component type, filled by TypeNamed; once a name is cached,
    /// later lookups reuse that type without searching again.
    /// </summary>
    static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

    // call [Object/]Component.Method [args] | set [Object/]Component.path value | show [Object/]Component.path
    // click Object | key KeyCode | mouse x y | hold button | release button | scroll amount | wait seconds | quit.
    // Object may end in #n (n-th of that name); Component may be Type[path=value].
    public static string Run(string line)
    {
        // Only the first space splits, so parts[0] is the verb and parts[1] the untouched
        // remainder; a blank or all-space line gives no parts.
        string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        // An empty line is answered with an empty string rather than an error.
        if (parts.Length == 0) return "";
        // Trimmed again so extra spaces between the verb and its arguments don't reach the
        // handlers.
        string rest = parts.Length > 1 ? parts[1].Trim() : "";
        try
        {
            // Every branch returns a text; anything thrown below becomes an "error:" line, so one
            // bad command does not stop a script of them.
            switch (parts[0])
            {
                case "call": return Call(rest);
                case "set": return Set(rest);
                // Resolved with keep 0, so the last name is read as well and its value is printed,
                // e.g. show "Main Camera/CameraDrag.mouseScrollSpeed".
                case "show": return Format(Resolve(Unquote(rest), 0, out _));
                case "click":
                    // The first live object of that name wins, active ones before inactive (see
                    // Live); "Name#n" picks another.
                    GameObject go = FindObject(Unquote(rest)) ?? throw new Exception("no object " + rest);
                    EngineHost.Click(go);
                    return "clicked " + go.name;
                case "key":
                    // The key name is matched ignoring case, so "key space" and "key Space" give
                    // the same KeyCode.
                    EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                    return "pressed " + rest;
                case "mouse":
                    // Expects "x y"; z stays 0, and the reply reads the position back from
                    // EngineHost.
                    float[] at = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, Inv)).ToArray();
                    EngineHost.MousePosition = new Vector3(at[0], at[1]);
                    return "mouse at " + EngineHost.MousePosition;
                case "hold":
                case "release":
                    // Both verbs share one call: the argument is the button number and the bool
                    // tells press from let go.
                    EngineHost.HoldMouse(int.Parse(rest, Inv), parts[0] == "hold");
                    return parts[0] + " mouse button " + rest;
                case "scroll":
                    EngineHost.Scroll(float.Parse(rest, Inv));
                    return "scrolled " + rest;
                case "wait":
                    // The seconds are handed to EngineHost.RunFor before the reply, e.g. "wait
                    // 0.5".
                    EngineHost.RunFor(float.Parse(rest, Inv));
                    return "waited " + rest + " s";
                case "quit":
                    // Only the flag changes; stopping is left to whoever reads Quit.
                    Quit = true;
                    return "quit";
                // An unknown verb is reported, not thrown.
                default: return "error: unknown command " + parts[0];
            }
        }
        catch (Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            // Methods run through Invoke throw a TargetInvocationException wrapping the real one,
            // hence the unwrap above; the first stack frame outside this class and
            // System.Reflection is kept so the message points at the game code that threw.
            string at = e.StackTrace?.Split('\n').FirstOrDefault(l => !l.Contains(" Commands.") && !l.Contains("System.Reflection"))?.Trim();
            return "error: " + e.GetType().Name + ": " + e.Message + (at == null ? "" : " (" + at + ")");
        }
    }

    // The target, quoted when its object name has spaces ("Card(Clone)3 Tavern/CardScript.OnMouseDown"), then the rest.
    static string[] Target(string rest)
    {
        // Unquoted: target and remainder split at the first space; a bare target gives one
        // element, which callers check with parts.Length.
        if (!rest.StartsWith("\"")) return rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        // The search starts at 1 so the opening quote is not found again.
        int end = rest.IndexOf('"', 1);
        // E.g. "\"Card 3/CardScript.Play\" 5" gives ["Card 3/CardScript.Play", "5"].
        return new[] { rest.Substring(1, end - 1), rest.Substring(end + 1).Trim() };
    }

    /// <summary>
    /// Only quotes at either end go; quotes inside stay.
    /// </summary>
    static string Unquote(string text) { return text.Trim('"'); }

    static string Call(string rest)
    {
        string[] parts = Target(rest);
        // keep 1 leaves the method name out of the walk, so target is the object that owns it.
        object target = Resolve(parts[0], 1, out string name);
        // No argument text means zero arguments, not one empty string.
        List<string> args = parts.Length > 1 && parts[1].Length > 0 ? Tokens(parts[1]) : new List<string>();
        Type type = target.GetType();
        // First pass: the first method of that name whose parameter count fits, searching the
        // object's own type before its bases so a redeclaration wins. Second pass: a method taking
        // one string, which gets all the words.
        MethodInfo m = Hierarchy(type).SelectMany(t => t.GetMethods(All)).FirstOrDefault(x => x.Name == name && Fits(x, args.Count))
            ?? Hierarchy(type).SelectMany(t => t.GetMethods(All)).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType == typeof(string))
            ?? throw new Exception("no method " + type.Name + "." + name + " taking " + args.Count + " argument(s)");
        ParameterInfo[] ps = m.GetParameters();
        // With one parameter and several tokens, the tokens are rejoined with single spaces, e.g.
        // [hello, world] becomes "hello world".
        if (ps.Length == 1 && args.Count > 1) args = new List<string> { string.Join(" ", args) };
        // Each given token is converted to its parameter's type; parameters past the last token
        // take their declared default, which the first pass ensured exist.
        object[] values = ps.Select((p, i) => i < args.Count ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        // A static method gets no instance; the resolved target then only served to find the type.
        object result = m.Invoke(m.IsStatic ? null : target, values);
        // Void methods report just the call; others append the formatted return value.
        return "called " + type.Name + "." + name + (m.ReturnType == typeof(void) ? "" : " = " + Format(result));
    }

    /// <summary>
    /// E.g. for M(int a, int b = 2), counts 1 and 2 fit, 0 and 3 do not.
    /// </summary>
    static bool Fits(MethodInfo m, int count)
    {
        ParameterInfo[] ps = m.GetParameters();
        return count <= ps.Length && count >= ps.Count(p => !p.IsOptional);
    }

    static string Set(string rest)
    {
        string[] parts = Target(rest);
        object target = Resolve(parts[0], 1, out string name);
        // No value text gives an empty string, which Convert keeps as is for string members.
        string text = parts.Length > 1 ? parts[1] : "";
        // Member checks fields before properties at each level, from the most derived type down.
        MemberInfo member = Member(target.GetType(), name) ?? throw new Exception("no member " + name);
        if (member is FieldInfo f) f.SetValue(target, Convert(text, f.FieldType));
        else ((PropertyInfo)member).SetValue(target, Convert(text, ((PropertyInfo)member).PropertyType));
        // A field of a value (a position's x) was set on a copy: the copy goes back into the member it was read from, up to an object.
        object value = target;
        // E.g. "set Obj/Transform.position.x 3": target is a boxed copy of position and gets x =
        // 3; the path trims to "Obj/Transform.position", position is written back onto the
        // Transform, and the loop stops because a Transform is not a value type.
        for (string path = parts[0]; value.GetType().IsValueType; )
        {
            path = path.Substring(0, path.LastIndexOf('.'));
            object owner = Resolve(path, 1, out string held);
            MemberInfo into = Member(owner.GetType(), held) ?? throw new Exception("no member " + held);
            if (into is FieldInfo hf) hf.SetValue(owner, value);
            else ((PropertyInfo)into).SetValue(owner, value);
            value = owner;
        }
        // The value is read back from the target as stored, so the reply shows what the member now
        // holds.
        return "set " + parts[0] + " = " + Format(Get(target, name));
    }

    // Walks "[Object/]Component.a.b[2].c", leaving `keep` trailing names unresolved (returned in last).
    static object Resolve(string path, int keep, out string last)
    {
        string objName = null;
        // The object part ends at the last '/' before any '[', so a filter may contain '/':
        // "Hand/CardScript[tag=a/b].x" gives object "Hand".
        int slash = path.LastIndexOf('/', path.IndexOf('[') < 0 ? path.Length - 1 : path.IndexOf('['));
        if (slash >= 0)
        {
            objName = path.Substring(0, slash);
            path = path.Substring(slash + 1);
        }
        // names[0] is the component spec, the rest are members or indexes.
        List<string> names = SplitPath(path);
        // A null object name searches every live object.
        object current = FindComponent(objName, names[0]);
        last = null;
        for (int i = 1; i < names.Count; i++)
        {
            // E.g. "Player.stats.gold" with keep 1: current is the Player component, Get reads
            // stats, and "gold" is returned in last.
            if (i == names.Count - keep)
            {
                last = names[i];
                break;
            }
            current = Get(current, names[i]);
        }
        // With keep 1, a path naming only a component leaves nothing to call or set.
        if (keep > 0 && last == null) throw new Exception("missing member after " + names[0]);
        return current;
    }

    /// <summary>
    /// Dots inside brackets do not split, so "CardScript[info.id=3].x" gives
    /// ["CardScript[info.id=3]", "x"].
    /// </summary>
    static List<string> SplitPath(string path)
    {
        var names = new List<string>();
        int depth = 0, start = 0;
        for (int i = 0; i < path.Length; i++)
        {
            if (path[i] == '[') depth++;
            else if (path[i] == ']') depth--;
            else if (path[i] == '.' && depth == 0)
            {
                names.Add(path.Substring(start, i - start));
                start = i + 1;
            }
        }
        names.Add(path.Substring(start));
        return names;
    }

    static object Get(object target, string name)
    {
        // The name may be "member", "member[i]" or just "[i]", which indexes the value itself.
        int bracket = name.IndexOf('[');
        string member = bracket < 0 ? name : name.Substring(0, bracket);
        object value = target;
        if (member.Length > 0)
        {
            MemberInfo info = Member(target.GetType(), member) ?? throw new Exception("no member " + target.GetType().Name + "." + member);
            value = info is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)info).GetValue(target);
        }
        if (bracket < 0) return value;
        // The key is the text between '[' and the last character, taken to be ']'.
        string key = name.Substring(bracket + 1, name.Length - bracket - 2);
        // Indexes by enumeration position, so any sequence works: "cards[2]" is the third item,
        // and ElementAt throws past the end.
        return ((IEnumerable)value).Cast<object>().ElementAt(int.Parse(key, Inv));
    }

    static MemberInfo Member(Type type, string name)
    {
        foreach (Type t in Hierarchy(type))
        {
            // A field wins over a property of the same name declared on the same type.
            MemberInfo m = (MemberInfo)t.GetField(name, All) ?? t.GetProperty(name, All);
            if (m != null) return m;
        }
        return null;
    }

    static IEnumerable<Type> Hierarchy(Type type)
    {
        // Starts at the type itself and ends at object.
        for (Type t = type; t != null; t = t.BaseType) yield return t;
    }

    static object FindComponent(string objName, string spec)
    {
        string filter = null;
        int bracket = spec.IndexOf('[');
        if (bracket >= 0)
        {
            // E.g. "CardScript[m_id=5]" gives filter "m_id=5" and spec "CardScript".
            filter = spec.Substring(bracket + 1, spec.Length - bracket - 2);
            spec = spec.Substring(0, bracket);
        }
        // "GameObject" stands for the object itself, so its own properties can be walked.
        if (spec == "GameObject") return FindObject(objName) ?? throw new Exception("no object " + objName);
        Type type = TypeNamed(spec);
        // Components that are the type or derive from it, object by object in Live's order;
        // evaluated only when first read below.
        IEnumerable<Component> found = Live(objName).SelectMany(g => g.GetComponents<Component>()).Where(c => type.IsInstanceOfType(c));
        if (filter != null)
        {
            string[] kv = filter.Split('=', 2);
            // The walked value is compared as Format prints it, so a filter matches what show
            // would print, including " (inactive)" on objects.
            found = found.Where(c => Format(Walk(c, kv[0])) == kv[1]);
        }
        else if (objName == null)
        {
            // With neither filter nor object name, a static field of the type that holds a live
            // instance is used before any search; on a Component, Unity's == also skips destroyed
            // ones.
            Component single = Hierarchy(type).SelectMany(t => t.GetFields(All)).Where(f => f.IsStatic && type.IsAssignableFrom(f.FieldType))
                .Select(f => f.GetValue(null) as Component).FirstOrDefault(c => c != null);
            if (single != null) return single;
        }
        // The error names the type, object and filter that found nothing.
        return found.FirstOrDefault() ?? throw new Exception("no live " + spec + (objName == null ? "" : " on " + objName) + (filter == null ? "" : " with " + filter));
    }

    static object Walk(object current, string path)
    {
        foreach (string name in SplitPath(path)) current = Get(current, name);
        return current;
    }

    // Live objects with that name (all when null), active ones first; "Name#n" picks the n-th.
    static IEnumerable<GameObject> Live(string objName)
    {
        // -1 means no index was given.
        int index = -1;
        if (objName != null && objName.Contains('#'))
        {
            // Only the last '#' counts and n is zero-based: "Card#2#1" is the second object named
            // "Card#2".
            index = int.Parse(objName.Substring(objName.LastIndexOf('#') + 1), Inv);
            objName = objName.Substring(0, objName.LastIndexOf('#'));
        }
        // Unity's == on GameObject drops both null and destroyed entries.
        List<GameObject> all = EngineHost.Objects.Where(g => g != null && (objName == null || g.name == objName)).ToList();
        // Each group keeps the Objects order, so "#0" is the first active one when any exists.
        List<GameObject> ordered = all.Where(g => g.activeInHierarchy).Concat(all.Where(g => !g.activeInHierarchy)).ToList();
        // An index past the end yields nothing.
        return index < 0 ? ordered : ordered.Skip(index).Take(1);
    }

    /// <summary>
    /// Null when no live object has that name.
    /// </summary>
    static GameObject FindObject(string name) => Live(name).FirstOrDefault();

    static Type TypeNamed(string name)
    {
        if (!types.TryGetValue(name, out Type type))
        {
            // The Assembly-CSharp assembly is searched first so game types beat library types of
            // the same short name; an assembly that loads only in part still offers the types it
            // could load. Only Component types match.
            type = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.GetName().Name == "Assembly-CSharp" ? 0 : 1)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t)) ?? throw new Exception("no component type " + name);
            types[name] = type;
        }
        return type;
    }

    /// <summary>
    /// The checks run in order, so string, null and enums are settled before numeric or object
    /// lookups.
    /// </summary>
    static object Convert(string text, Type type)
    {
        if (type == typeof(string)) return text;
        // The word null is honoured only for reference types; a value type gets "null" parsed like
        // any other text.
        if (text == "null" && !type.IsValueType) return null;
        if (type.IsEnum) return Enum.Parse(type, text, true);
        // Only "1" or "true" in any case gives true; any other text gives false, never an error.
        if (type == typeof(bool)) return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
        // E.g. "2.5" for a float parameter, read with the invariant culture.
        if (type.IsPrimitive || type == typeof(decimal)) return System.Convert.ChangeType(text, type, Inv);
        if (type == typeof(GameObject)) return FindObject(text) ?? throw new Exception("no object " + text);
        // The first component of the wanted type on the named object; "#n" works here too.
        if (typeof(Component).IsAssignableFrom(type))
            return Live(text).SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(c => type.IsInstanceOfType(c)) ?? throw new Exception("no " + type.Name + " on " + text);
        // Anything else is read as JSON text for that type.
        return JsonConvert.DeserializeObject(text, type);
    }

    /// <summary>
    /// E.g. 1 "a b" c gives [1, a b, c]; an unclosed quote runs to the end of the text.
    /// </summary>
    static List<string> Tokens(string text)
    {
        var tokens = new List<string>();
        for (int i = 0; i < text.Length;)
        {
            if (text[i] == ' ') { i++; continue; }
            int end;
            if (text[i] == '"')
            {
                end = text.IndexOf('"', i + 1);
                if (end < 0) end = text.Length;
                tokens.Add(text.Substring(i + 1, end - i - 1));
                // Skips past the closing quote.
                i = end + 1;
                continue;
            }
            end = text.IndexOf(' ', i);
            if (end < 0) end = text.Length;
            tokens.Add(text.Substring(i, end - i));
            i = end;
        }
        return tokens;
    }

    public static string Format(object value) => Format(value, true);

    /// <summary>
    /// top is true only for the outermost value: only it expands a collection, one item per line;
    /// items inside use short forms.
    /// </summary>
    static string Format(object value, bool top)
    {
        switch (value)
        {
            case null: return "null";
            case string s: return s;
            // A destroyed Unity object compares equal to null though the reference is not; it is
            // caught here before its members are touched.
            case Object o when o == null: return "null (destroyed)";
            // Inside a collection, a Transform prints as its object's name.
            case Transform t when !top: return Format(t.gameObject, false);
            case GameObject g: return g.name + (g.activeInHierarchy ? "" : " (inactive)");
            // Dictionaries go to JSON even at top level, ahead of the IEnumerable case below.
            case IDictionary _: return Json(value);
            // E.g. a list of GameObjects prints one name per line.
            case IEnumerable items when top: return string.Join("\n", items.Cast<object>().Select(x => Format(x, false)));
            case Component c: return c.gameObject.name + " (" + c.GetType().Name + ")";
            // Numbers and similar values print with the invariant culture.
            case IFormattable f: return f.ToString(null, Inv);
        }
        // Remaining structs use ToString; remaining classes become JSON.
        return value.GetType().IsPrimitive || value.GetType().IsValueType ? value.ToString() : Json(value);
    }

    static string Json(object value)
    {
        try
        {
            // Reference loops are skipped rather than failing; any other serializer error falls
            // back to ToString.
            return JsonConvert.SerializeObject(value, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        }
        catch (Exception)
        {
            return value.ToString();
        }
    }
}
