using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts scene 0 afresh for each test, as the host does, and drives it with the host's commands.
/// </summary>
public abstract class GameTest
{
    protected const string Hud = "Canvas/MainPanel(Clone)/";
    protected const string Talk = "Canvas/TalkPanel(Clone)/";

    protected GameTest()
    {
        Boot(true);
    }

    /// <summary>
    /// A fresh start of the program; without clearing, PlayerPrefs are read back from their file.
    /// </summary>
    protected static void Boot(bool clearPrefs)
    {
        EngineLoop.Reset();
        if (clearPrefs)
        {
            PlayerPrefs.DeleteAll();
        }
        Scenes.Init();
        SceneManager.LoadScene(0);
        EngineLoop.Frame();
        EngineLoop.Frame();
    }

    /// <summary>
    /// Quits as the host does at the end of its input, then starts the program again.
    /// </summary>
    protected static void Restart()
    {
        Application.Quit();
        EngineLoop.Frame();
        Boot(false);
    }

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Commands.Execute(line);
        }
    }

    protected static GameObject Go(string path) => GameObject.Find(path);
    protected static string Text(string path) => Go(path).GetComponent<TextMeshProUGUI>().text;
    protected static float SliderValue(string path) => Go(path).GetComponent<Slider>().value;
    protected static PlayerHealth Player => PlayerHealth.Instance;
    protected static GameManager Game => GameManager.Instance;
    protected static List<PackageLocalItem> Items => PackageLocalData.Instance.items;
    protected static EnemyAI Boss => Go("Boss").GetComponent<EnemyAI>();

    protected static List<GameObject> ActiveChildren(string path)
        => Go(path).transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ToList();

    /// <summary>
    /// Whether AudioManager's source for this clip is playing; no public member shows it.
    /// </summary>
    protected static bool Playing(string clip)
    {
        var sources = (Dictionary<string, AudioSource>)typeof(AudioManager)
            .GetField("audioSources", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        return sources.TryGetValue(clip, out AudioSource source) && source != null && source.isPlaying;
    }

    /// <summary>
    /// A package entry with known rolled states, saved as GameManager saves new items.
    /// </summary>
    protected static PackageLocalItem Weapon(int id, params (StatesType type, float value)[] states)
    {
        var item = new PackageLocalItem
        {
            uid = "w" + Items.Count,
            id = id,
            num = 1,
            level = 1,
            states = states.Select(s => new WeaponStates { bonusType = s.type, value = s.value, unlockLevel = 1 }).ToList()
        };
        Items.Add(item);
        PackageLocalData.Instance.SavePackage();
        return item;
    }
}
