/*
 * Turns one text command into simulated play on Engine and returns its reply: empty on success,
 * otherwise an error or the screen listing. Execute splits the line into words and dispatches to
 * the helpers. Each input is followed by Engine.Step calls, so its effect lands before the reply.
 * Click walks Engine.AllObjects with Pressable, Receiver and Holds, then narrows the match with
 * Path and Labels.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

// The host's commands (input, UI button messages, waiting, reading the screen); tests use them too.
public static class HostCommands
{
    /// <summary>
    /// Origin of every tap and swipe; a swipe ends 210 units from here, e.g. "left" ends at (30,
    /// 400).
    /// </summary>
    private static readonly Vector2 Centre = new Vector2(240, 400);

    public static string Execute(string line)
    {
        // A null separator splits on any whitespace and empty entries are dropped, so an empty
        // line gives no words and reaches the default branch.
        string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        string arg = words.Length > 1 ? words[1] : "";
        switch (words.Length > 0 ? words[0] : "")
        {
            // Press and release go in separate frames, then one more frame passes before the
            // reply.
            case "tap":
                Engine.Touch(TouchPhase.Began, Centre);
                Engine.Step();
                Engine.Touch(TouchPhase.Ended, Centre);
                Engine.Step();
                Engine.Step();
                return "";
            case "swipe":
                return Swipe(arg);
            case "key":
                KeyCode key;
                if (!Enum.TryParse(arg, true, out key))
                {
                    return "unknown key " + arg;
                }
                Engine.Key(key);
                Engine.Step();
                Engine.Step();
                return "";
            case "click":
                // The words after the target are rejoined with single spaces as the filter text,
                // so "click Shop.OnBuy Gold Pack" looks for "Gold Pack"; with no further words the
                // text is empty.
                return Click(arg, string.Join(" ", words, 2, Math.Max(0, words.Length - 2)));
            case "wait":
                float seconds;
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    return "unknown command";
                }
                Engine.Run(seconds);
                return "";
            case "screen":
                return Screen();
            case "background":
            case "foreground":
                Engine.ApplicationPause(words[0] == "background");
                Engine.Step();
                return "";
            default:
                return "unknown command";
        }
    }

    private static string Swipe(string direction)
    {
        Vector2 step;
        // Matching is case-sensitive, and an unknown direction returns before any touch is sent.
        switch (direction)
        {
            case "left":
                step = new Vector2(-70, 0);
                break;
            case "right":
                step = new Vector2(70, 0);
                break;
            case "up":
                step = new Vector2(0, 70);
                break;
            case "down":
                step = new Vector2(0, -70);
                break;
            default:
                return "unknown command";
        }
        Vector2 position = Centre;
        Engine.Touch(TouchPhase.Began, position);
        Engine.Step();
        // Three Moved events, each in its own frame, so "right" passes (310, 400) and (380, 400)
        // and ends at (450, 400).
        for (int i = 0; i < 3; i++)
        {
            position += step;
            Engine.Touch(TouchPhase.Moved, position);
            Engine.Step();
        }
        Engine.Touch(TouchPhase.Ended, position);
        Engine.Step();
        Engine.Step();
        return "";
    }

    // A finger's press on the first active button that the scene wired (NGUI's UIButtonMessage) to send
    // the message to an object holding the component, or on a control of that component (its own OnClick).
    // With a text, the receiver's path or active labels contain it (a row of a list).
    private static string Click(string target, string text)
    {
        // Split at the last dot: "Shop.OnBuy" gives component "Shop" and method "OnBuy". A target
        // with no dot, or with a leading dot, is rejected.
        int dot = target.LastIndexOf('.');
        if (dot <= 0)
        {
            return "unknown command";
        }
        string component = target.Substring(0, dot);
        string method = target.Substring(dot + 1);
        foreach (GameObject go in Engine.AllObjects)
        {
            if (!go.activeInHierarchy || !Pressable(go))
            {
                continue;
            }
            // With "OnClick" the pressed object must hold the component itself; otherwise the
            // receiver is where its UIButtonMessage sends the method.
            GameObject receiver = method == "OnClick" ? go : Receiver(go, method);
            if (receiver == null || !receiver.activeInHierarchy || !Holds(receiver, component))
            {
                continue;
            }
            if (text.Length > 0 && !Path(receiver).Contains(text) && !Labels(receiver).Contains(text))
            {
                continue;
            }
            // The message goes to the pressed object, not the receiver, so its own handlers run as
            // for a real press.
            go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
            Engine.Step();
            Engine.Step();
            return "";
        }
        return "no button " + target;
    }

    // Where a button on this object sends the message, or null when none sends it.
    private static GameObject Receiver(GameObject go, string method)
    {
        // Only buttons on go itself count, and disabled ones are skipped; a button with no target
        // sends to its own object.
        foreach (UIButtonMessage button in go.GetComponentsInChildren<UIButtonMessage>())
        {
            if (button.gameObject == go && button.enabled && button.functionName == method)
            {
                return button.target != null ? button.target : go;
            }
        }
        return null;
    }

    // A disabled image button takes no press, as its collider is off in NGUI.
    private static bool Pressable(GameObject go)
    {
        UIImageButton image = go.GetComponent<UIImageButton>();
        return image == null || image.isEnabled;
    }

    private static string Screen()
    {
        // Two passes, so every label line comes before every panel line; the reply is empty when
        // nothing is active.
        List<string> lines = new List<string>();
        foreach (GameObject go in Engine.AllObjects)
        {
            UILabel label = go.GetComponent<UILabel>();
            if (go.activeInHierarchy && label != null && label.enabled)
            {
                lines.Add(Path(go) + ": " + label.text);
            }
        }
        foreach (GameObject go in Engine.AllObjects)
        {
            if (go.activeInHierarchy && go.GetComponent<UIPanel>() != null)
            {
                lines.Add("[panel] " + Path(go));
            }
        }
        return string.Join("\n", lines);
    }

    private static string Labels(GameObject go)
    {
        StringBuilder sb = new StringBuilder();
        // Each enabled label's text ends with a newline, and the filter text holds no newline, so
        // a filter cannot match across two labels.
        foreach (UILabel label in go.GetComponentsInChildren<UILabel>())
        {
            if (label.enabled)
            {
                sb.Append(label.text).Append('\n');
            }
        }
        return sb.ToString();
    }

    // Whether the object itself holds a component of the class with this name.
    private static bool Holds(GameObject go, string className)
    {
        // Inactive children are included before the filter to go itself; the short type name is
        // compared and enabled state is ignored.
        foreach (Component c in go.GetComponentsInChildren<Component>(true))
        {
            if (c.gameObject == go && c.GetType().Name == className)
            {
                return true;
            }
        }
        return false;
    }

    private static string Path(GameObject go)
    {
        // Each parent name is prepended, giving a root-first path such as "UI Root/Shop/Buy".
        StringBuilder sb = new StringBuilder(go.name);
        for (Transform t = go.transform.parent; t != null; t = t.parent)
        {
            sb.Insert(0, t.name + "/");
        }
        return sb.ToString();
    }
}
