/*
 * The example that does the Unity player's part for the game's scripts: it registers the scenes,
 * loads the main one and runs frames, taking the player's input as typed commands, one a line:
 *   tap X Y / drag X1 Y1 X2 Y2   touch the table, in world units as `screen` prints them
 *   click PATH                   press a button, by its path as `screen` prints it
 *   key escape                   the back key
 *   wait SECONDS                 let the game run
 *   pause / resume               the application goes to the background and comes back
 *   screen                       print what the screen shows
 *   quit
 * Each tap, drag, click and key is followed by half a second of play, as a player's next move
 * would be. Log lines (Debug, audio, ads, analytics, Android calls) go to standard output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    private const float SETTLE = 0.5f;

    public static void Main()
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        SceneManager.RegisterScene("Main", MainScene.Build);
        SceneManager.RegisterScene("Daily", DailyScene.Build);
        SceneManager.LoadScene("Main");
        Run(2.5f);
        Console.WriteLine("ready: tap X Y, drag X1 Y1 X2 Y2, click PATH, key escape, wait S, pause, resume, screen, quit");
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0 && !Command(line.Trim()))
            {
                break;
            }
        }
    }

    private static bool Command(string line)
    {
        Console.WriteLine("> " + line);
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
        switch (words[0])
        {
            case "tap" when numbers.Length == 2 && !numbers.Any(float.IsNaN):
                Vector3 point = ToScreen(numbers[0], numbers[1]);
                Press(point, true);
                Press(point, false);
                break;
            case "drag" when numbers.Length == 4 && !numbers.Any(float.IsNaN):
                Vector3 from = ToScreen(numbers[0], numbers[1]);
                Vector3 to = ToScreen(numbers[2], numbers[3]);
                for (int i = 0; i <= 15; i++)
                {
                    Press(Vector3.Lerp(from, to, i / 15f), true);
                }
                Press(to, false);
                break;
            case "click" when words.Length == 2:
                Click(words[1]);
                break;
            case "key" when words.Length == 2 && words[1] == "escape":
                Input.Feed(Input.mousePosition, false, KeyCode.Escape);
                Engine.Frame();
                break;
            case "wait" when numbers.Length == 1 && numbers[0] >= 0:
                Run(numbers[0]);
                return true;
            case "pause":
            case "resume":
                Engine.ApplicationPause(words[0] == "pause");
                Engine.Frame();
                return true;
            case "screen":
                PrintScreen();
                return true;
            case "quit":
                return false;
            default:
                Console.WriteLine("unknown command: " + line);
                return true;
        }
        Run(SETTLE);
        return true;
    }

    private static Vector3 ToScreen(float x, float y)
    {
        return Camera.main.WorldToScreenPoint(new Vector3(x, y));
    }

    private static void Press(Vector3 screenPoint, bool pressed)
    {
        Input.Feed(screenPoint, pressed);
        Engine.Frame();
    }

    private static void Run(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 60) && !Application.quitRequested; i++)
        {
            Input.Feed(Input.mousePosition, false);
            Engine.Frame();
        }
    }

    /// <summary>The event system's part: pointer down on the object, then its button's click.</summary>
    private static void Click(string path)
    {
        GameObject target = GameObject.Find(path);
        if (target == null)
        {
            Console.WriteLine("no active object at " + path);
            return;
        }
        foreach (IPointerDownHandler handler in target.GetComponents<IPointerDownHandler>())
        {
            try
            {
                handler.OnPointerDown(new PointerEventData());
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        Button button = target.GetComponent<Button>();
        if (button != null && button.interactable)
        {
            button.onClick.Invoke();
        }
    }

    /// <summary>Prints the table's sprites (the top one of each pile) and the screen's UI.</summary>
    private static void PrintScreen()
    {
        Console.WriteLine("table:");
        var piles = UnityEngine.Object.FindObjectsOfType<SpriteRenderer>()
            .Where(r => r.sprite != null && r.enabled && Alpha(r.transform, r.color.a) > 0.01f && Scaled(r.transform))
            .GroupBy(r => (Math.Round(r.transform.position.x, 2), Math.Round(r.transform.position.y, 2)))
            .OrderBy(g => Math.Round(g.Key.Item1, 1)).ThenByDescending(g => g.Key.Item2);
        foreach (var pile in piles)
        {
            SpriteRenderer top = pile.OrderBy(r => r.sortingOrder).Last();
            float alpha = Alpha(top.transform, top.color.a);
            Vector3 scale = top.transform.lossyScale;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0}  ({1:F2}, {2:F2})  #{3}{4}{5}{6}", top.sprite.name,
                top.transform.position.x, top.transform.position.y, top.sortingOrder,
                pile.Count() > 1 ? "  (+" + (pile.Count() - 1) + " under)" : "", alpha < 0.99f ? string.Format(CultureInfo.InvariantCulture, "  alpha {0:F2}", alpha) : "",
                Math.Abs(scale.x - 1) > 0.01f || Math.Abs(scale.y - 1) > 0.01f ? string.Format(CultureInfo.InvariantCulture, "  scale {0:F2}, {1:F2}", scale.x, scale.y) : ""));
        }
        Console.WriteLine("screen:");
        foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
        {
            PrintUi(root, root.gameObject.name);
        }
    }

    private static void PrintUi(Transform t, string path)
    {
        if (!t.gameObject.activeInHierarchy || !Scaled(t))
        {
            return;
        }
        Image image = t.GetComponent<Image>();
        Text text = t.GetComponent<Text>();
        bool button = t.GetComponent<Button>() != null;
        Graphic graphic = (Graphic)text ?? image;
        bool visible = (graphic == null || Alpha(t, graphic.color.a * graphic.canvasRenderer.GetAlpha()) > 0.01f) && OnScreen(t);
        // An image's size shows when the scene or a script gave it one other than Unity's default 100 x 100.
        Vector2 size = image != null && t is RectTransform rect ? rect.sizeDelta : new Vector2(100, 100);
        bool sized = size.x != 100 || size.y != 100;
        if (visible && (button || (image != null && image.sprite != null) || sized || (text != null && text.text.Length > 0)))
        {
            Console.WriteLine("  " + path + (button ? "  [button]" : "") + (image != null && image.sprite != null ? "  " + image.sprite.name : "")
                + (sized ? string.Format(CultureInfo.InvariantCulture, "  {0:F0} x {1:F0}", size.x, size.y) : "")
                + (text != null && text.text.Length > 0 ? "  \"" + text.text.Replace("\n", "\\n") + "\"" : "")
                + (t is RectTransform ? "" : string.Format(CultureInfo.InvariantCulture, "  ({0:F2}, {1:F2})", t.position.x, t.position.y)));
        }
        foreach (Transform child in t)
        {
            PrintUi(child, path + "/" + child.gameObject.name);
        }
    }

    private static float Alpha(Transform t, float alpha)
    {
        for (; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            alpha *= group == null ? 1 : group.alpha;
        }
        return alpha;
    }

    /// <summary>A UI element is seen while its centre lies on the screen.</summary>
    private static bool OnScreen(Transform t)
    {
        return !(t is RectTransform) || (t.position.x >= 0 && t.position.x <= Screen.width && t.position.y >= 0 && t.position.y <= Screen.height);
    }

    private static bool Scaled(Transform t)
    {
        return Math.Abs(t.lossyScale.x) > 0.001f && Math.Abs(t.lossyScale.y) > 0.001f;
    }
}
