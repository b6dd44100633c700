// The host: plays Unity's player for the game's scripts. It builds the first scene, runs the frames and reads
// commands from standard input, one a line: tap NAME, drag NAME TARGET, wait SECONDS, look, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Each command runs to completion, including its frame steps, before the next line is read, so a
/// scripted input file gives the same sequence of frames every time.
/// </summary>
static class Program
{
    /// <summary>
    /// Step length handed to EngineLoop.RunFor and EngineLoop.Step. Every simulated frame advances
    /// the game by this fixed amount, whatever the real time.
    /// </summary>
    const float Frame = 1f / 30;

    static int Main()
    {
        // Invariant culture for this thread and new ones, so number parsing and printing in the
        // game's scripts behave the same on any machine locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The scene runs for one second of frames before the first command is read.
        Scene.Build();
        EngineLoop.RunFor(1f, Frame);
        string line;
        // End of input falls through to ApplicationQuit below, the same as a "quit" command.
        while ((line = Console.ReadLine()) != null)
        {
            // Runs of spaces are collapsed, so an object whose name contains a space cannot be
            // named in a command.
            var parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with '#' are skipped without being echoed.
            if (parts.Length == 0 || parts[0].StartsWith("#")) continue;
            // Each command is echoed with "> " so the results that follow can be matched to it.
            Console.WriteLine("> " + line.Trim());
            switch (parts[0])
            {
                // A tap or drag with a missing argument is ignored without any message.
                case "tap": if (parts.Length > 1) Tap(parts[1]); break;
                case "drag": if (parts.Length > 2) Drag(parts[1], parts[2]); break;
                case "wait": if (parts.Length > 1) EngineLoop.RunFor(float.Parse(parts[1], CultureInfo.InvariantCulture), Frame); break;
                case "look": Look(); break;
                case "quit": EngineLoop.ApplicationQuit(); return 0;
                default: Console.WriteLine("? unknown command: " + parts[0]); break;
            }
            // Flushing after each command lets a program driving standard input read the results
            // before it sends the next line.
            Console.Out.Flush();
        }
        EngineLoop.ApplicationQuit();
        return 0;
    }

    /// <summary>
    /// Builds the name path from the root down by recursing through parents, e.g.
    /// "UI/UI_Main(Clone)/PackButton".
    /// </summary>
    static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    /// <summary>
    /// Pre-order walk. An object whose activeSelf is false is skipped together with its whole
    /// subtree, so under an active root this yields exactly the objects that are active in the
    /// hierarchy.
    /// </summary>
    static IEnumerable<GameObject> Active(Transform t)
    {
        if (!t.gameObject.activeSelf) yield break;
        yield return t.gameObject;
        for (int i = 0; i < t.childCount; i++)
            foreach (var go in Active(t.GetChild(i))) yield return go;
    }

    static IEnumerable<GameObject> AllActive()
    {
        foreach (var root in EngineLoop.GetRootObjects())
            foreach (var go in Active(root.transform)) yield return go;
    }

    // By object name, or by a path ending such as UI_Main(Clone)/PackButton; the last match is the one in front.
    // NAME#N takes the N-th match from the top instead (rows of a list).
    static GameObject FindActive(string name, Func<GameObject, bool> filter)
    {
        GameObject found = null;
        int hash = name.LastIndexOf('#'), nth;
        // "Row#2" gives name "Row" and nth 2. When the text after '#' is not an integer, the whole
        // string, '#' included, is used as the name. A leading '#' is never split off.
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash); else nth = 0;
        foreach (var go in AllActive())
            if ((go.name == name || PathOf(go.transform).EndsWith("/" + name)) && filter(go))
            {
                found = go;
                // With nth 0 the loop never breaks, so found ends as the last match. With nth 2
                // the first match leaves 1, and the second reaches 0 and stops.
                if (nth > 0 && --nth == 0) break;
            }
        // Fewer than N matches leaves nth above zero, and the lookup fails.
        if (nth > 0) found = null;
        if (found == null) Console.WriteLine("? nothing active named " + name);
        return found;
    }

    static void Tap(string name)
    {
        // An object with a Button counts only while that Button is active and enabled. Any other
        // object counts when one of its components handles pointer clicks.
        var go = FindActive(name, g => g.GetComponent<Button>() != null ? g.GetComponent<Button>().isActiveAndEnabled : g.GetComponent<IPointerClickHandler>() != null);
        if (go == null) return;
        var button = go.GetComponent<Button>();
        if (button != null && !button.interactable) { Console.WriteLine("? " + name + " is not interactable"); return; }
        // The click handler is called directly, with an event that has no EventSystem. An
        // exception is logged rather than ending the session, and one frame then runs so the
        // click's effects show before the next command.
        try { (button ?? go.GetComponent<IPointerClickHandler>()).OnPointerClick(new PointerEventData(null)); }
        catch (Exception e) { Debug.LogError(e); }
        EngineLoop.Step(Frame);
    }

    static void Drag(string name, string target)
    {
        var go = FindActive(name, g => g.GetComponent<IBeginDragHandler>() != null);
        // Both names are looked up before the null check, so each missing one is reported.
        var to = FindActive(target, g => true);
        if (go == null || to == null) return;
        var data = new PointerEventData(null);
        // The drop target is passed only through pointerCurrentRaycast, at the target's world
        // position.
        data.pointerCurrentRaycast = new RaycastResult { gameObject = to, worldPosition = to.transform.position };
        // Begin, drag and end each run on every handler of the object and are each followed by one
        // frame step. Only the end phase catches exceptions.
        foreach (var h in go.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(data);
        EngineLoop.Step(Frame);
        foreach (var h in go.GetComponents<IDragHandler>()) h.OnDrag(data);
        EngineLoop.Step(Frame);
        try { foreach (var h in go.GetComponents<IEndDragHandler>()) h.OnEndDrag(data); }
        catch (Exception e) { Debug.LogError(e); }
        EngineLoop.Step(Frame);
    }

    // The open screens (active children of the canvas UI) and, under each, the active objects' texts and buttons.
    static void Look()
    {
        // GameObject.Find returns only active objects, so an inactive canvas also prints "no
        // canvas UI".
        var ui = GameObject.Find("UI");
        if (ui == null) { Console.WriteLine("| no canvas UI"); return; }
        for (int i = 0; i < ui.transform.childCount; i++)
        {
            var screen = ui.transform.GetChild(i);
            if (!screen.gameObject.activeSelf) continue;
            Console.WriteLine("| " + screen.name);
            foreach (var go in Active(screen))
            {
                if (go == screen.gameObject) continue;
                var sb = new StringBuilder();
                var text = go.GetComponent<Text>();
                if (text != null && !string.IsNullOrEmpty(text.text)) sb.Append(" \"" + text.text.Replace("\n", " ") + "\"");
                var button = go.GetComponent<Button>();
                if (button != null && button.isActiveAndEnabled) sb.Append(button.interactable ? " [button]" : " [button, off]");
                bool drag = go.GetComponent<IBeginDragHandler>() != null;
                if (drag) sb.Append(" [drag]");
                // Draggable objects are printed with their path relative to the screen (the
                // screen's path plus the '/' is cut off), so the printed text can be given to drag
                // as a path ending. Other objects are printed by name only.
                if (sb.Length > 0) Console.WriteLine("|   " + (drag ? PathOf(go.transform).Substring(PathOf(screen).Length + 1) : go.name) + sb);
            }
        }
    }
}
