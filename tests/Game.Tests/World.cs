using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts each test as a new process starts: an empty scene, new singletons and, unless kept, a
/// save folder of its own; then drives the game as the console player does.
/// </summary>
static class World
{
    public static void Reset(bool keepSave = false)
    {
        PlayerLoop.Reset();
        foreach (var type in new[] { typeof(Singleton<DataManager>), typeof(Singleton<UIManager>), typeof(Singleton<UINotify>), typeof(Singleton<FxManager>) })
            type.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        if (!keepSave)
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
        UnityEngine.Random.InitState(7);
    }

    /// <summary>A guide already done, so that it does not open over the menu.</summary>
    public static readonly (string, object) GuideDone = ("GuideIndex", 24);

    /// <summary>A new save holding the given values, then the game started on it.</summary>
    public static void Start(params (string key, object value)[] saved)
    {
        Reset();
        foreach (var (key, value) in saved)
            ES3.Save(key, value);
        Restart();
    }

    /// <summary>The first scene on the same save, run until the loading view has opened the menu.</summary>
    public static void Restart()
    {
        Reset(keepSave: true);
        Player.LoadFirstScene();
        PlayerLoop.Run(10);
    }

    public static DataManager Data => Singleton<DataManager>.Get();

    public static void Click(string path)
    {
        Assert.True(Player.Click(path), "no button at " + path);
        PlayerLoop.Frame(1 / 30f);
    }

    public static Transform Node(string path) => GameObject.Find("Canvas").transform.Find(path);

    public static string Text(string path) => Node(path).GetComponent<Text>().text;

    public static string Sprite(string path) => Node(path).GetComponent<Image>().sprite?.name;

    public static bool Active(string path) => Node(path) != null && Node(path).gameObject.activeInHierarchy;
}
