// Stand-in for the engine's player: loads the first scene (a canvas holding the loading view),
// runs frames, and takes typed commands from standard input until it ends:
// click <path>, wait <seconds>, show [view], quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    public static void Main()
    {
        LoadFirstScene();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', 2);
            try
            {
                switch (words[0])
                {
                    case "click":
                        Console.WriteLine(Click(words[1]) ? "clicked " + words[1] : "no active button at " + words[1]);
                        PlayerLoop.Frame(1 / 30f);
                        break;
                    case "wait":
                        PlayerLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                        Console.WriteLine("waited " + words[1] + " s");
                        break;
                    case "show":
                        Console.Write(Show(words.Length > 1 ? words[1] : null));
                        break;
                    case "quit":
                        return;
                    case "":
                        break;
                    default:
                        Console.WriteLine("commands: click <path>, wait <seconds>, show [view], quit");
                        break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e);
            }
        }
    }

    public static void LoadFirstScene()
    {
        var canvas = new GameObject("Canvas");
        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/LoadingView"), canvas.transform);
    }

    /// <summary>Clicks the first active, interactable button at a path under the canvas.</summary>
    public static bool Click(string path)
    {
        var button = FindAll(GameObject.Find("Canvas").transform, path.Split('/'), 0)
            .Select(node => node.GetComponent<Button>())
            .FirstOrDefault(b => b && b.interactable && b.gameObject.activeInHierarchy);
        // onClick is invoked directly, with no EventSystem raycast, so a view on top does not
        // block the click as it would in Unity.
        button?.onClick.Invoke();
        return button;
    }

    private static IEnumerable<Transform> FindAll(Transform node, string[] names, int depth) =>
        depth == names.Length ? new[] { node } : node.children.Where(c => c.name == names[depth]).SelectMany(c => FindAll(c, names, depth + 1));

    /// <summary>The active texts, buttons, sliders and images of the open views, or of one.</summary>
    public static string Show(string view)
    {
        var text = new StringBuilder();
        foreach (var child in GameObject.Find("Canvas").transform.children.Where(c => c.gameObject.activeSelf && (view == null || c.name == view)))
        {
            text.AppendLine("== " + child.name);
            Describe(child, "", text);
        }
        return text.ToString();
    }

    private static void Describe(Transform node, string path, StringBuilder text)
    {
        foreach (var child in node.children.Where(c => c.gameObject.activeSelf))
        {
            var parts = new List<string>();
            var label = child.GetComponent<Text>();
            if (label && label.enabled && label.text != "") parts.Add("\"" + label.text.Replace("\n", "\\n") + "\"");
            var button = child.GetComponent<Button>();
            if (button) parts.Add(button.interactable ? "[button]" : "[button off]");
            var slider = child.GetComponent<Slider>();
            if (slider) parts.Add("[slider " + slider.value.ToString("0.00", CultureInfo.InvariantCulture) + "]");
            var image = child.GetComponent<Image>();
            if (image && image.enabled && image.sprite) parts.Add("<" + image.sprite.name + ">");
            if (image && image.enabled && image.material != Image.defaultMaterial) parts.Add("{" + image.material.name + "}");
            if (parts.Count > 0) text.AppendLine("  " + path + child.name + " " + string.Join(" ", parts));
            Describe(child, path + child.name + "/", text);
        }
    }
}
