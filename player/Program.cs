// The Unity player's part: loads the game's first scene, runs the frame loop and reads each input line as a person's action.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    const float Frame = 1f / 30f;

    // The scenes named, as the editor's Play loads the scenes open in it (the first one active); else the game's first scene.
    static void Main(string[] scenes)
    {
        if (scenes.Length == 0)
            scenes = new[] { SSHeroValues.GLOBAL_SCENE_NAME };
        for (int i = 0; i < scenes.Length; i++)
            SceneManager.LoadScene(scenes[i], i == 0 ? LoadSceneMode.Single : LoadSceneMode.Additive);
        EngineLoop.Run(2f, Frame);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            if (words[0] == "quit")
                break;
            try
            {
                Act(words);
            }
            catch (Exception ex)
            {
                Console.WriteLine("! " + ex.Message);
            }
        }
        EngineLoop.Quit();
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static void Act(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                EngineLoop.Run(Number(words[1]), Frame);
                break;
            case "tap":
                if (words.Length == 1)
                {
                    TapTheScreen();
                    break;
                }
                Tap(string.Join(" ", words.Skip(1)));
                EngineLoop.Run(0.5f, Frame);
                break;
            case "type":
                Type(Find(string.Join(" ", words.Skip(1).Take(words.Length - 2))).GetComponent<InputField>(), words[words.Length - 1]);
                EngineLoop.Run(0.5f, Frame);
                break;
            case "set":
                Find(string.Join(" ", words.Skip(1).Take(words.Length - 2))).GetComponent<Slider>().value = Number(words[words.Length - 1]);
                EngineLoop.Run(0.5f, Frame);
                break;
            case "swipe":
                Swipe(new Vector3(Number(words[1]), Number(words[2])), new Vector3(Number(words[3]), Number(words[4])));
                break;
            case "screen":
                Screen();
                break;
            default:
                Console.WriteLine("! unknown action: " + words[0] + " (tap <path>, tap, type <path> <text>, set <path> <value>, swipe x1 y1 x2 y2, wait <seconds>, screen, quit)");
                break;
        }
    }

    // The object at that path that a person could tap: of the objects named so, the first active one whose control takes
    // taps, or with "[n]" after the path the n-th such one (as they come in the hierarchy).
    static GameObject Find(string path)
    {
        int n = 0, at = path.LastIndexOf('[');
        if (path.EndsWith("]") && at > 0)
            n = int.Parse(path.Substring(at + 1, path.Length - at - 2));
        string[] parts = (n > 0 ? path.Substring(0, at) : path).Split('/');
        GameObject found = Enumerable.Range(0, SceneManager.sceneCount)
            .SelectMany(i => SceneManager.GetSceneAt(i).GetRootGameObjects())
            .Where(root => root.name == parts[0])
            .SelectMany(root => Matches(root.transform, parts, 1))
            .Select(t => t.gameObject)
            .Where(g => g.activeInHierarchy && (g.GetComponent<Selectable>() == null || g.GetComponent<Selectable>().IsInteractable()))
            .ElementAtOrDefault(Math.Max(n, 1) - 1);
        if (found == null)
            throw new ArgumentException("nothing to tap at " + path);
        return found;
    }

    static IEnumerable<Transform> Matches(Transform t, string[] parts, int index)
    {
        if (index == parts.Length)
            return new[] { t };
        return t.Cast<Transform>().Where(c => c.name == parts[index]).SelectMany(c => Matches(c, parts, index + 1));
    }

    static void Tap(string path)
    {
        ExecuteEvents.Tap(Find(path), Vector2.zero);
    }

    // Tapping the field selects its text, so the first key typed replaces it and each key adds to what the field then holds
    // (its onValueChanged on every key); Done on the keyboard ends the edit (onEndEdit).
    static void Type(InputField field, string text)
    {
        for (int i = 0; i < text.Length; i++)
            field.text = (i == 0 ? "" : field.text) + text[i];
        field.onEndEdit.Invoke(field.text);
    }

    // A finger down and up on the screen, away from any control: what the game reads through Input (a fight's taps), two frames long.
    static void TapTheScreen()
    {
        Vector3 centre = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
        Input.SetMouse(centre, true);
        EngineLoop.Frame(Frame);
        Input.SetMouse(centre, false);
        EngineLoop.Frame(Frame);
    }

    static void Swipe(Vector3 from, Vector3 to)
    {
        const int steps = 10;
        Input.SetMouse(from, true);
        EngineLoop.Frame(Frame);
        for (int i = 1; i <= steps; i++)
        {
            Input.SetMouse(Vector3.Lerp(from, to, i / (float)steps), true);
            EngineLoop.Frame(Frame);
        }
        Input.SetMouse(to, false);
        EngineLoop.Run(0.5f, Frame);
    }

    static void Screen()
    {
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            if (!string.IsNullOrEmpty(text.text) && Shown(text.transform))
                Console.WriteLine(Path(text.transform) + ": " + text.text);
        foreach (Slider slider in UnityEngine.Object.FindObjectsOfType<Slider>())
            if (Shown(slider.transform))
                Console.WriteLine(Path(slider.transform) + ": " + slider.value.ToString(CultureInfo.InvariantCulture));
    }

    static bool Shown(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            Canvas canvas = t.GetComponent<Canvas>();
            if (canvas != null && !canvas.enabled)
                return false;
        }
        return true;
    }

    static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }
}
