/*
 * Checks that loading with no save file creates and writes a default save with the tutorial on,
 * and that an update is written at once and survives a reload; tests run one at a time because
 * this state is static.
 */
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameSaveTests
{
    [Fact]
    public void LoadCreatesDefaultSaveAndUpdateWritesAtOnce()
    {
        Host.PersistentDataPath = Directory.CreateTempSubdirectory().FullName;

        GameSave.Load();
        Assert.True(GameSave.Current.playTutorial);
        Assert.Contains("\"playTutorial\":true", File.ReadAllText(Host.PersistentDataPath + "/save.json"));

        GameSave.Update(x => x.level = 1);
        GameSave.Current = null;
        GameSave.Load();
        Assert.Equal(1, GameSave.Current.level);
    }
}
