/*
 * Checks the start menu, save rewriting, dialogs, scene fades and the music manager across scene
 * loads. Each test constructs a Play, optionally from a save JSON string, sends clicks, keys and
 * waits, and then inspects the save text, the current scene index or the displayed text. Scene 0
 * is the menu and scene 1 the level; the end tests reach scenes 2 and 3.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewGameRewritesTheSaveAndPlaysTheIntroductionOnce()
    {
        // The session starts from a save that has progress, so the test can show that New Game
        // discards it.
        var play = new Play("{\"level\":1,\"credits\":70,\"playTutorial\":false}");
        play.Do("click new");
        // New Game rewrites the save right away to level 0, 0 credits and the tutorial enabled,
        // before any scene load.
        Assert.Equal("{\"level\":0,\"credits\":0,\"playTutorial\":true}", play.Save);

        var shown = play.Do("wait 1");
        Assert.Equal(1, Play.Scene);
        Assert.Contains("Welcome, commander!", shown);
        // Once the introduction has been shown, the save turns the tutorial flag off so a later
        // New Game won't replay it.
        Assert.Contains("\"playTutorial\":false", play.Save);
    }

    [Fact]
    public void ContinueLoadsTheSavedLevel()
    {
        // The saved level picks which opening dialog appears, so levels 0 and 1 give different
        // lines.
        Assert.Contains("The goblins are back", new Play("{\"level\":0,\"credits\":0,\"playTutorial\":false}").Do("click continue", "wait 1"));
        Assert.Contains("New towers in the shop", new Play("{\"level\":1,\"credits\":0,\"playTutorial\":false}").Do("click continue", "wait 1"));
    }

    [Fact]
    public void QuitShowsTheExitDialogThenEnds()
    {
        var play = new Play();
        Assert.Contains("Leaving already?", play.Do("click quit"));
        play.Do("key E");
        // The first E press doesn't quit yet; the second one shows QUIT and requests the quit.
        Assert.False(Host.QuitRequested);
        Assert.Contains("QUIT", play.Do("key E"));
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void DialogAdvancesScreenByScreenWithItsFaceAndSound()
    {
        var play = new Play();
        var shown = play.Do("click new", "wait 1");
        Assert.Contains("[Answer] Press E> Tell me more", shown);
        var sound = Play.Find("Dialogs").GetComponent<AudioSource>();
        // Only one face object may exist at a time, and its name must match the one-shot sound
        // that was played.
        Assert.Equal(new[] { "Happy Face" }, Play.All<Transform>().Where(t => t.name.EndsWith("Face")).Select(t => t.name));
        Assert.Equal("Happy Face Sound", sound.lastOneShot.name);

        Assert.Contains("[Speaker] Drag towers", play.Do("key E"));
        Assert.NotNull(Play.Find("Neutral Face"));
        // Going to the next screen swaps the happy face for the neutral one rather than adding a
        // second face.
        Assert.Null(Play.Find("Happy Face"));
        Assert.Equal("Neutral Face Sound", sound.lastOneShot.name);

        play.Do("key E");
        // Pressing E on the last screen removes the dialog screen entirely.
        Assert.Null(Play.Find("Dialog Screen"));
    }

    [Fact]
    public void SceneFadesInAndOut()
    {
        var play = new Play();
        var panel = Play.All<Image>().Single(i => i.name == "Fade Panel");
        play.Do("wait 0.25");
        // An alpha near 0.5 after 0.25 s means the fade takes about half a second.
        Assert.InRange(panel.color.a, 0.4f, 0.6f);
        play.Do("wait 0.3");
        // After the fade-in finishes, the panel is disabled so it no longer covers the menu.
        Assert.False(panel.enabled);

        play.Do("click new", "wait 0.25");
        Assert.True(panel.enabled);
        Assert.InRange(panel.color.a, 0.4f, 0.6f);
        // The scene stays on the menu until the fade-out completes, and only then does the level
        // load.
        Assert.Equal(0, Play.Scene);
        play.Do("wait 0.5");
        Assert.Equal(1, Play.Scene);
        // The panel is looked up again because the new scene has its own, which starts mostly
        // opaque and fades in.
        Assert.True(Play.All<Image>().Single(i => i.name == "Fade Panel").color.a > 0.5f);
    }

    [Fact]
    public void EndScreenGoesBackToTheMenu()
    {
        // The start menu has no menu button, so the harness reports its absence instead of
        // clicking.
        Assert.Contains("no menu button", new Play().Do("click menu"));
        var play = Play.Level1();
        // P starts a wave, O ends the current one and E dismisses the dialog. On the final level
        // this leads to the end scene within 4 seconds.
        play.Do("key P", "key O", "key E", "wait 4");
        Assert.Equal(2, Play.Scene);
        play.Do("click menu", "wait 1");
        Assert.Equal(0, Play.Scene);
    }

    [Fact]
    public void OneMusicManagerLivesOnAcrossScenes()
    {
        var play = new Play();
        var music = MusicManager.Instance;
        play.Do("click new", "wait 1");
        Assert.Equal(1, Play.Scene);
        Assert.Same(music, MusicManager.Instance);
        // After the level loads, the one instance seen from the menu is still the only one, and it
        // keeps looping its audio.
        Assert.Single(Play.All<MusicManager>());
        Assert.True(music.audioSource.isPlaying && music.audioSource.loop);
    }
}
