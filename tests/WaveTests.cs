/*
 * Covers wave start, spawning, leaks, the damage dialog and lives bar, wave and level completion,
 * victory, defeat, death effects and credit argument checks. Tests start waves with P or the next
 * button, move time forward with waits, kill enemies directly through TakeDamage, and assert on
 * logged text, saves and scene indices. Scene 2 follows the final level and scene 3 follows
 * defeat.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Splines;
using Xunit;

public class WaveTests
{
    static Enemy[] Enemies(string name) => Play.All<Enemy>().Where(e => e.name == name).ToArray();

    [Fact]
    public void NextStartsTheWaveAndGroupsSpawnOnTheirPaths()
    {
        // The P key and the next button both start wave 1 of 2.
        Assert.Contains("[Wave] 1 / 2", Play.Level0().Do("key P"));
        var play = Play.Level0();
        Assert.Contains("[Wave] 1 / 2", play.Do("click next"));
        Assert.Null(Play.Find("Next Wave Button"));
        play.Do("wait 2.1");
        // At 2.1 s exactly one goblin has spawned; a second goblin and the ogre come by 4.1 s.
        Assert.Single(Enemies("Goblin"));
        Assert.Empty(Enemies("Ogre"));
        play.Do("wait 2");
        Assert.Equal(2, Enemies("Goblin").Length);
        // Goblins follow path 0 and the ogre follows path 1.
        Assert.Equal(MapManager.GetPath(0), Enemies("Goblin")[0].GetComponent<SplineAnimate>().Container);
        Assert.Equal(MapManager.GetPath(1), Enemies("Ogre").Single().GetComponent<SplineAnimate>().Container);
        Enemies("Goblin")[0].TakeDamage(100);
        // The wave has four enemies, so one kill leaves 3 of 4.
        Assert.Contains("[Remaining] Remaining: 3 / 4", play.Do("wait 0.1"));
    }

    [Fact]
    public void EnemyAtThePathEndDamagesThePlayerAndPaysItsPrice()
    {
        var play = Play.Level0();
        play.Do("key P", "wait 2.1");
        var body = Enemies("Goblin").Single().transform.GetComponentsInChildren<Transform>()[1].localPosition;
        // The body's child offset lies inside a 1 by 1 square around the root and isn't zero.
        Assert.True(Math.Abs(body.x) <= 0.5f && Math.Abs(body.z) <= 0.5f && (body.x != 0 || body.z != 0));
        var shown = play.Do("wait 10");
        Assert.Contains("Player got damaged (2 HP)", shown);
        // A leaking enemy still pays its price: 100 plus 5 gives $105.
        Assert.Contains("[Credits] $105", shown);
        Assert.Contains("Remaining: 3 / 4", shown);
    }

    [Fact]
    public void OnlyTheFirstHitShowsTheDamageDialogAndTheBarEases()
    {
        // The damage dialog replaces the introduction on its second screen and starts from its first.
        var play = new Play();
        // The E press moves the introduction to its second screen before the wave starts.
        play.Do("click new", "wait 1", "key E");
        var shown = play.Do("key P", "wait 12.2");
        var bar = Play.Find("Lives Bar").GetComponent<UnityEngine.UI.Image>();
        // Just after the hit the bar is still between its old and new fill; it settles at 0.8
        // about a second later.
        Assert.InRange(bar.fillAmount, 0.81f, 0.99f);
        play.Do("wait 1.1");
        Assert.Equal(0.8f, bar.fillAmount, 2);
        shown += play.Do("wait 1");
        // Ouch! appears only once, even though later enemies also reach the path end.
        Assert.Single(shown.Split('\n'), l => l.Contains("Ouch!"));
        // The damage log comes after the dialog line.
        Assert.Contains("Player got damaged", shown.Split("Ouch!")[1]);
    }

    [Fact]
    public void WaveEndsWhenAllItsEnemiesDied()
    {
        var play = Play.Level0();
        play.Do("key P", "wait 5.1");
        foreach (var enemy in Play.All<Enemy>()) enemy.TakeDamage(100);
        var shown = play.Do("wait 0.1");
        Assert.Contains("[Next Wave Button] NEXT WAVE", shown);
        Assert.NotNull(Play.Find("Next Wave Button"));
        // One of two cleared lines is shown, so either text passes.
        Assert.True(shown.Contains("Wave cleared!") || shown.Contains("That's them gone"));

        // O ends the running wave at once, which also brings the next wave button back.
        Assert.Contains("NEXT WAVE", Play.Level0().Do("key P", "wait 1", "key O"));
    }

    [Fact]
    public void LevelCompleteSavesAndNextLevelAddsItsStartingCredits()
    {
        var play = Play.Level0();
        var shown = play.Do("key P", "key O", "key E", "key P", "key O");
        Assert.Contains("[Wave] LEVEL COMPLETE", shown);
        Assert.Contains("Level complete!", shown);
        Assert.Contains("[Next Wave Button] NEXT LEVEL", shown);
        // At level completion the save keeps level 0, records 100 credits and turns the tutorial
        // off.
        Assert.Equal("{\"level\":0,\"credits\":100,\"playTutorial\":false}", play.Save);
        shown = play.Do("key E", "click next", "wait 1");
        Assert.Contains("\"level\":1", play.Save);
        // 250 credits is the saved 100 plus level 1's starting 150.
        Assert.Contains("[Credits] $250", shown);
        Assert.Contains("New towers in the shop", shown);
    }

    [Fact]
    public void FinalLevelLeadsToTheVictoryScene()
    {
        var play = Play.Level1();
        play.Do("key P", "key O", "key E", "wait 2.5");
        // The victory scene isn't loaded 2.5 s after the dialog closes but is loaded by 3.8 s.
        Assert.Equal(1, Play.Scene);
        play.Do("wait 1.3");
        Assert.Equal(2, Play.Scene);
    }

    [Fact]
    public void DefeatDialogCannotBeReplacedAndLeadsToTheDefeatScene()
    {
        var play = Play.Level0();
        var shown = play.Do("key P", "wait 21");
        // Everything after the defeat line must contain no wave-cleared dialog that replaced it.
        var defeat = shown[shown.IndexOf("The castle has fallen")..];
        Assert.DoesNotContain("Wave cleared!", defeat);
        Assert.DoesNotContain("That's them gone", defeat);
        play.Do("key E", "wait 2");
        Assert.Equal(3, Play.Scene);
        Assert.Single(shown.Split('\n'), l => l.Contains("The castle has fallen"));
    }

    [Fact]
    public void DeathRunsTheDeathActionAndLeavesTheEffectForFiveSeconds()
    {
        var play = Play.Level0();
        play.Do("key P", "wait 4.1");
        var ogre = Enemies("Ogre").Single();
        var at = ogre.transform.position;
        ogre.TakeDamage(100);
        play.Do("wait 0.1");
        Assert.Contains("I cannot take this anymore", play.Output.ToString());
        // The death effect spawns where the ogre died.
        Assert.Equal(at, Play.Find("Ogre Death Effect").transform.position);
        play.Do("wait 4.8");
        // The effect is still there at 4.9 s and gone by 5.1 s.
        Assert.NotNull(Play.Find("Ogre Death Effect"));
        play.Do("wait 0.2");
        Assert.Null(Play.Find("Ogre Death Effect"));
    }

    [Fact]
    public void NegativeCreditsAndUnknownEnemiesThrow()
    {
        Play.Level0();
        // Assert.Throws requires exactly Exception, not a subtype, for negative amounts.
        Assert.Throws<Exception>(() => GameManager.AddCredits(-1));
        Assert.Throws<Exception>(() => GameManager.RemoveCredits(-1));
        var e = Assert.Throws<Exception>(() => EnemiesManager.SpawnEnemy("Dragon", MapManager.GetPath(0)));
        Assert.Equal("There is no 'Dragon' enemy registered in the EnemiesManager", e.Message);
    }
}
