/*
 * Holds the player's level index, credits and tutorial flag, and reads and writes them as JSON in
 * save.json under the persistent data path. Current is the shared copy, and Update applies a
 * change to it and saves at once.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class GameSave
{
    public int level;
    public int credits;
    public bool playTutorial = true;

    private const string SAVE_FILE = "save.json";
    public static GameSave Current;

    [RuntimeInitializeOnLoadMethod]
    void AutoLoad() => Load();

    public static void Update(Action<GameSave> updateAction)
    {
        updateAction(Current);
        Save();
    }

    public static void Save()
    {
        string json = JsonUtility.ToJson(Current);
        // The file is stored under Application.persistentDataPath, since the game data folder may be read-only.
        File.WriteAllText(Application.persistentDataPath + "/" + SAVE_FILE, json);
    }

    public static void Load()
    {
        var path = Application.persistentDataPath + "/" + SAVE_FILE;

        // A missing file yields the defaults (level 0, 0 credits, tutorial on), which are written
        // to disk straight away.
        if (!File.Exists(path))
        {
            Current = new GameSave();
            Save();
            return;
        }
        
        string json = File.ReadAllText(path);
        Current = JsonUtility.FromJson<GameSave>(json);
    }
}
