/*
 * The host example: does Unity's part. It makes the scene's root object Startup as a placeholder,
 * adds the Startup component as the scene would give it, and runs the player loop paced to the wall
 * clock, while it reads what a finger and the screen do from its input, one command a line:
 *   tap PATH | set PATH VALUE | axis NAME VALUE | wait SECONDS | screen | quit
 * PATH is an object's hierarchy path below the UI panels' root, e.g. UIMainMenuPanel/Bottom/BT_Start.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public static class Host
{
    static readonly BlockingCollection<string> Lines = new BlockingCollection<string>();

    public static void Main(string[] args)
    {
        Application.persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "car-game-host");
        Directory.CreateDirectory(Application.persistentDataPath);

        GameObject root = Engine.Placeholder("Startup");
        Startup startup = root.AddComponent<Startup>();
        startup.ExecuteLua = Array.IndexOf(args, "--lua") >= 0;

        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) { Lines.Add(line); }
            Lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        float waitUntil = 0f;
        while (true)
        {
            if (Time.time >= waitUntil)
            {
                if (Lines.IsCompleted) { return; }
                string line;
                if (Lines.TryTake(out line))
                {
                    string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length > 0 && words[0] == "quit") { return; }
                    if (words.Length > 0 && words[0] == "wait") { waitUntil = Time.time + float.Parse(words[1]); }
                    else if (words.Length > 0) { Console.WriteLine(Run(words)); }
                }
            }

            Engine.Frame();
            int ahead = (int)(Time.realtimeSinceStartup * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) { Thread.Sleep(ahead); }
        }
    }

    static string Run(string[] words)
    {
        Transform panels = Game.UIPanelMgr.PanelRoot;
        if (words[0] == "screen")
        {
            var sb = new System.Text.StringBuilder();
            if (panels != null) { Describe(panels.parent, string.Empty, sb); }
            return sb.ToString().TrimEnd();
        }
        if (words[0] == "axis" && words.Length == 3)
        {
            // An axis name may hold a space ("Mouse X"): the value is the last word.
            string rest = words[1] + " " + words[2];
            int cut = rest.LastIndexOf(' ');
            CrossPlatformInputManager.SetAxis(rest.Substring(0, cut), float.Parse(rest.Substring(cut + 1)));
            return "ok";
        }
        // A path may hold spaces ("Scroll View"): tap takes the rest of the line, set the shortest
        // leading part that names an object and then the value.
        string line = words.Length < 2 ? string.Empty : words.Length == 2 ? words[1] : words[1] + " " + words[2];
        string path = line, value = null;
        for (int cut = line.IndexOf(' '); words[0] == "set" && value == null && cut >= 0 && panels != null; cut = line.IndexOf(' ', cut + 1))
        {
            if (Lookup(panels, line.Substring(0, cut)) != null) { path = line.Substring(0, cut); value = line.Substring(cut + 1); }
        }
        Transform target = panels == null || path.Length == 0 ? null : Lookup(panels, path);
        if (target == null) { return "no such object: " + path; }
        if (words[0] == "tap")
        {
            Button button = Get<Button>(target);
            Base.ObjectEventListener pressed = Get<Base.ObjectEventListener>(target);
            if (button == null && pressed != null && Visible(target))
            {
                // A finger on an object that listens for the pointer itself: down, then up.
                var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
                pressed.OnPointerDown(data);
                pressed.OnPointerUp(data);
                return "ok";
            }
            if (button == null || !button.interactable || !Visible(target)) { return "not a button on screen: " + path; }
            button.onClick.Invoke();
            return "ok";
        }
        if (words[0] == "set" && value != null)
        {
            if (Get<Toggle>(target) != null) { Get<Toggle>(target).isOn = bool.Parse(value); }
            else if (Get<Slider>(target) != null) { Get<Slider>(target).value = float.Parse(value); }
            else if (Get<InputField>(target) != null) { Get<InputField>(target).text = value; Get<InputField>(target).onEndEdit.Invoke(value); }
            else { return "not a toggle, slider or input field: " + path; }
            return "ok";
        }
        return "unknown command";
    }

    // What the screen shows: each active text with its path, and each active button (or pressable object) in brackets.
    static void Describe(Transform parent, string path, System.Text.StringBuilder sb)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (!Visible(child)) { continue; }
            // The panels' root and the loading panel beside it: paths start below that root.
            if (child == Game.UIPanelMgr.PanelRoot) { Describe(child, path, sb); continue; }
            string childPath = path.Length == 0 ? child.name : path + "/" + child.name;
            if (Get<Button>(child) != null || Get<Base.ObjectEventListener>(child) != null) { sb.AppendLine("[" + childPath + "]"); }
            Text text = Get<Text>(child);
            if (text != null && !string.IsNullOrEmpty(text.text)) { sb.AppendLine(childPath + ": " + text.text); }
            TMPro.TextMeshProUGUI richText = Get<TMPro.TextMeshProUGUI>(child);
            if (richText != null && !string.IsNullOrEmpty(richText.text)) { sb.AppendLine(childPath + ": " + richText.text); }
            InputField field = Get<InputField>(child);
            if (field != null) { sb.AppendLine(childPath + ": " + field.text); }
            Describe(child, childPath, sb);
        }
    }

    // Active, and not animated out: an Animator with its "Show" parameter off hides its object; a
    // panel's Animator starts with it off, as its controller would.
    static bool Visible(Transform t)
    {
        Transform panels = Game.UIPanelMgr.PanelRoot;
        for (; t != null && t != panels.parent; t = t.parent)
        {
            if (!t.gameObject.activeSelf) { return false; }
            Animator animator = Get<Animator>(t);
            bool panel = t.parent == panels || t.parent == panels.parent;
            if (animator != null && !animator.GetBool("Show") && (panel || animator.HasParameter("Show"))) { return false; }
        }
        return true;
    }

    static Transform Lookup(Transform parent, string path)
    {
        foreach (string name in path.Split('/'))
        {
            Transform found = null;
            for (int i = 0; i < parent.childCount && found == null; i++)
            {
                if (parent.GetChild(i).name == name) { found = parent.GetChild(i); }
            }
            if (found == null) { return null; }
            parent = found;
        }
        return parent;
    }

    // Components already on the object; a lookup here must not add what a placeholder lacks.
    static T Get<T>(Transform t) where T : Component
    {
        T component;
        return t.TryGetComponent(out component) ? component : null;
    }
}
