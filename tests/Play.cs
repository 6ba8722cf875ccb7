using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>The start program's game in a temp folder, driven by its commands, with what it printed.</summary>
public class Play
{
    public readonly StringWriter Output = new();
    public readonly string Dir = Directory.CreateTempSubdirectory().FullName;
    public readonly Game Game;

    public Play(string save = null)
    {
        if (save != null) File.WriteAllText(Dir + "/save.json", save);
        Host.Out = Output;
        Game = new Game(Dir);
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Do(params string[] commands)
    {
        int start = Output.GetStringBuilder().Length;
        foreach (var c in commands) Game.Run(c);
        return Output.ToString()[start..];
    }

    /// <summary>Runs frames until the condition holds, for at most the given seconds of game time.</summary>
    public bool Until(System.Func<bool> condition, float seconds)
    {
        for (int i = 0; i < seconds * 60; i++) { if (condition()) return true; Game.Run("wait 0.0167"); }
        return condition();
    }

    /// <summary>Drags the shop icon at x to the ground under the pointer X Y and lets go.</summary>
    public string Place(int iconX, int x, int y) => Do($"mouse {iconX} 80", "down", $"mouse {x} {y}", "wait 1", "up", "wait 0.1");

    public string Save => File.ReadAllText(Dir + "/save.json");
    public static GameObject Find(string name) => Host.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    public static T[] All<T>() => Host.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).Where(c => c != null).ToArray();
    public static int Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;

    /// <summary>Continues on level 0, past its start dialog.</summary>
    public static Play Level0() { var p = new Play("{\"level\":0,\"credits\":0,\"playTutorial\":false}"); p.Do("click continue", "wait 1", "key E"); return p; }
    public static Play Level1() { var p = new Play("{\"level\":1,\"credits\":0,\"playTutorial\":false}"); p.Do("click continue", "wait 1", "key E"); return p; }
}
