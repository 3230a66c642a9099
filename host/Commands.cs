/*
 * Turns one text line into a game action. The line is split on whitespace, the first word picks
 * the action, and the remaining words name objects, numbers or keys. Objects are found by walking
 * the active hierarchy from EngineLoop's roots and matching a bare name or a slash-joined path,
 * with an index to pick among duplicates. Key, click, slide and send then advance one frame so the
 * next command sees the effect. Malformed input is reported and skipped, so the session only ends
 * on quit or a quit request from the game.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using KinematicCharacterController.Examples;

/// <summary>
/// The player's side of the engine: one command a line, shared by the start and the tests.
/// </summary>
public static class Commands
{
    /// <summary>
    /// Runs one command; false on quit, or once the game has asked to quit.
    /// </summary>
    public static bool Execute(string line)
    {
        // A null separator array splits on any whitespace, and RemoveEmptyEntries drops the gaps,
        // so "  wait   2" gives ["wait", "2"] and a blank line gives an empty array.
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        try
        {
            switch (words[0])
            {
                case "wait":
                    // A missing argument throws IndexOutOfRangeException, which the catch below
                    // reports as a bad command.
                    EngineLoop.Run(Number(words[1]));
                    break;
                case "key":
                    // Parsing ignores case, so "key space" works; an unknown key name throws
                    // ArgumentException.
                    EngineLoop.PressKey(Enum.Parse<KeyCode>(words[1], true));
                    EngineLoop.Frame();
                    break;
                case "click":
                    // The optional third word picks the nth match counting from 0, so "click OK 1"
                    // presses the second active object that matches OK.
                    Button button = Get<Button>(words[1], words.Length > 2 ? int.Parse(words[2]) : 0);
                    // Get has already printed why it failed; this return skips the frame and the
                    // QuitRequested check.
                    if (button == null) return true;
                    button.onClick.Invoke();
                    EngineLoop.Frame();
                    break;
                case "slide":
                    Slider slider = Get<Slider>(words[1], 0);
                    if (slider == null) return true;
                    slider.value = Number(words[2]);
                    EngineLoop.Frame();
                    break;
                case "move":
                    GameObject target = Find(words[1], 0);
                    if (target == null) return true;
                    Vector3 position = new Vector3(Number(words[2]), Number(words[3]), Number(words[4]));
                    // An object with the example character controller is moved through
                    // TeleportToPosition instead of through its transform; move and touch advance
                    // no frame.
                    if (target.TryGetComponent(out ExampleCharacterController controller))
                    {
                        controller.TeleportToPosition(position);
                    }
                    else
                    {
                        target.transform.position = position;
                    }
                    break;
                case "touch":
                    GameObject a = Find(words[1], 0);
                    GameObject b = Find(words[2], 0);
                    if (a == null || b == null) return true;
                    // Touch reports false when no contact could be made; this prints why and keeps
                    // the session running.
                    if (!EngineLoop.Touch(a, b))
                    {
                        Console.WriteLine("no contact: a collider is missing, off, or ignored");
                    }
                    break;
                case "send":
                    GameObject receiver = Find(words[1], 0);
                    if (receiver == null) return true;
                    receiver.SendMessage(words[2]);
                    EngineLoop.Frame();
                    break;
                case "show":
                    foreach (GameObject go in ActiveObjects())
                    {
                        Console.WriteLine(Describe(go));
                    }
                    break;
                case "quit":
                    // Returns at once, without the QuitRequested check at the end.
                    return false;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    return true;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            // Only three kinds of error are caught: "wait" with no number (IndexOutOfRange), "wait
            // x" (Format) and "key Foo" (Argument); any other exception propagates.
            Console.WriteLine("bad command: " + line);
            return true;
        }
        // After a good command, this returns false once the game itself has asked to quit.
        return !EngineLoop.QuitRequested;
    }

    private static float Number(string text)
    {
        // The invariant culture makes "1.5" parse the same on every system locale; "1,5" throws
        // FormatException.
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The index-th active object whose path from the root, or whose name, is key; null (and a
    /// line saying so) when there is none.
    /// </summary>
    private static GameObject Find(string key, int index)
    {
        foreach (GameObject go in ActiveObjects())
        {
            // Short-circuit means only matches reach index--. With index 1, the first match sees 1
            // and decrements it, and the second match sees 0 and is returned.
            if ((go.name == key || PathOf(go.transform) == key) && index-- == 0)
            {
                return go;
            }
        }
        Console.WriteLine("no object: " + key);
        return null;
    }

    private static T Get<T>(string key, int index) where T : Component
    {
        GameObject go = Find(key, index);
        if (go == null)
        {
            return null;
        }
        // Returns null in both failure cases, after printing which one occurred.
        T component = go.GetComponent<T>();
        if (component == null)
        {
            Console.WriteLine("no " + typeof(T).Name + " on " + key);
        }
        return component;
    }

    /// <summary>
    /// Every active object, each root followed by its children, in creation order.
    /// </summary>
    private static List<GameObject> ActiveObjects()
    {
        List<GameObject> list = new List<GameObject>();
        foreach (GameObject root in EngineLoop.Roots())
        {
            Collect(root.transform, list);
        }
        return list;
    }

    private static void Collect(Transform t, List<GameObject> list)
    {
        // An inactive object cuts off its whole subtree, so children of a hidden panel are never
        // listed or found.
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        list.Add(t.gameObject);
        foreach (Transform child in t)
        {
            Collect(child, list);
        }
    }

    private static string PathOf(Transform t)
    {
        // Recomputed on each call: for example, Back under MainPanel under the root Canvas gives
        // "Canvas/MainPanel/Back".
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    private static string Describe(GameObject go)
    {
        Vector3 p = go.transform.position;
        string text = string.Format(CultureInfo.InvariantCulture, "{0} ({1:0.0}, {2:0.0}, {3:0.0})",
            PathOf(go.transform), p.x, p.y, p.z);
        if (go.TryGetComponent(out TextMeshProUGUI label))
        {
            text += " \"" + label.text + "\"";
        }
        if (go.TryGetComponent(out Slider slider))
        {
            text += " = " + slider.value.ToString("0.##", CultureInfo.InvariantCulture);
        }
        // TrimEnd drops the space left by an empty state name, so a state of "" with the flag
        // Attack gives " anim +Attack".
        if (go.TryGetComponent(out Animator animator) && (animator.stateName != "" || animator.flagsSet.Any()))
        {
            text += (" anim " + animator.stateName).TrimEnd() + string.Concat(animator.flagsSet.Select(flag => " +" + flag));
        }
        if (go.TryGetComponent(out Renderer renderer))
        {
            // Only the first material's main texture offset is shown, which exposes scrolling such
            // as UVscroll's.
            Vector2 offset = renderer.materials[0].GetTextureOffset("_MainTex");
            text += string.Format(CultureInfo.InvariantCulture, " offset ({0:0.00}, {1:0.00})", offset.x, offset.y);
        }
        if (go.TryGetComponent(out Volume volume) && volume.profile.TryGet(out ColorAdjustments color))
        {
            text += " saturation " + color.saturation.value.ToString("0.##", CultureInfo.InvariantCulture);
        }
        // Each playing source adds its own clip name, so one object can list several clips.
        foreach (AudioSource source in go.GetComponents<AudioSource>().Where(source => source.isPlaying))
        {
            text += " playing " + source.clip.name;
        }
        return text;
    }
}
