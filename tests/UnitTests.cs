/*
 * Tests the unit shop, placement rules, targeting, projectiles, bomb, Tesla coil, cauldron and
 * kill rewards. Each test opens Level0 or Level1, drops units through Play.Place or through raw
 * mouse drag commands, starts a wave with P, and then polls with Until or waits a fixed time
 * before checking enemy health, credits, materials or spawned objects. Credit numbers follow from
 * level 0 starting at 100 and a crossbow costing 50.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Splines;
using UnityEngine.UI;
using Xunit;

public class UnitTests
{
    /// <summary>
    /// Lists shop icon names in the order All returns them, so the assertions also fix the shop's
    /// order.
    /// </summary>
    static string[] Icons => Play.All<Image>().Where(i => i.name.EndsWith(" Icon")).Select(i => i.name).ToArray();
    /// <summary>
    /// The first Enemy named Goblin in All's order, which the tests treat as the wave's earliest
    /// goblin.
    /// </summary>
    static Enemy FirstGoblin => Play.All<Enemy>().First(e => e.name == "Goblin");

    [Fact]
    public void ShopShowsTheLevelsUnitsAndDimsWhatCostsTooMuch()
    {
        Play.Level0();
        Assert.Equal(new[] { "Crossbow Icon", "Cauldron Icon" }, Icons);
        var play = Play.Level1();
        Assert.Equal(new[] { "Crossbow Icon", "Bomb Thrower Icon", "Tesla Coil Icon", "Cauldron Icon" }, Icons);
        play.Place(780, 960, 540);
        // After the placement, the Tesla coil costs more than the remaining credits, so its icon
        // is dimmed to half alpha, while the bomb thrower stays fully visible.
        Assert.Equal(0.5f, Play.Find("Tesla Coil Icon").GetComponent<Image>().color.a);
        Assert.Equal(1f, Play.Find("Bomb Thrower Icon").GetComponent<Image>().color.a);
    }

    [Fact]
    public void PlacingRules()
    {
        var play = Play.Level0();
        play.Do("mouse 900 80", "down", "wait 0.1");
        // Level 0's shop has no bomb thrower icon, so pressing at that spot starts no drag.
        Assert.Null(Play.Find("Bomb Thrower Preview"));
        play.Do("up", "mouse 780 80", "down", "mouse 960 540", "wait 1");
        Assert.Equal("Valid", Play.Find("Crossbow Preview").GetComponent<MeshRenderer>().materials[0].name);
        // Dropping the valid crossbow charges 50: 100 becomes 50.
        Assert.Contains("[Credits] $50", play.Do("up", "wait 0.1"));
        Assert.Null(Play.Find("Crossbow Preview"));
        Assert.True(Play.Find("Crossbow").transform.position.magnitude < 0.1f);

        play.Do("mouse 1140 80", "down", "mouse 960 780", "wait 1");
        // The cauldron preview is invalid at the lower screen point and also on top of the placed
        // crossbow.
        Assert.Equal("Invalid", Play.Find("Cauldron Preview").GetComponent<MeshRenderer>().materials[0].name);
        play.Do("up", "mouse 1140 80", "down", "mouse 960 540", "wait 1");
        Assert.Equal("Invalid", Play.Find("Cauldron Preview").GetComponent<MeshRenderer>().materials[0].name);
        play.Do("up", "wait 0.1");
        Assert.Null(Play.Find("Cauldron"));
        // Releasing an invalid preview places nothing and charges nothing, so credits stay at 50.
        Assert.Equal(50, GameManager.Credits);

        play.Place(780, 1300, 540);
        // A second crossbow spends the last 50.
        Assert.Equal(0, GameManager.Credits);
        play.Do("mouse 1140 80", "wait 0.1", "down", "wait 0.1");
        Assert.Equal(0.5f, Play.Find("Cauldron Icon").GetComponent<Image>().color.a);
        // With 0 credits the cauldron icon is dimmed and pressing it creates no preview.
        Assert.Null(Play.Find("Cauldron Preview"));

        // Leaving one of two touched units still overlaps the other.
        GameManager.AddCredits(100);
        play.Place(780, 1004, 540);
        // The preview first touches both crossbows, then moves off the one at 1004 while still
        // overlapping the centre one.
        play.Do("mouse 780 80", "down", "mouse 982 540", "wait 1", "mouse 940 540", "wait 1");
        Assert.Equal("Invalid", Play.Find("Crossbow Preview").GetComponent<MeshRenderer>().materials[0].name);
        play.Do("up", "wait 0.1");
        // The invalid drop leaves the 100 added credits minus only the third crossbow's 50.
        Assert.Equal(50, GameManager.Credits);
    }

    [Fact]
    public void UnitTargetsTheEarliestEnemyInRangeAndAttacksOnCooldown()
    {
        var play = Play.Level0();
        play.Place(780, 960, 540);
        var unit = Play.All<Unit>().Single();
        play.Do("key P");
        // Until polls each frame for up to 8 seconds until the unit has a target.
        Assert.True(play.Until(() => unit.prioritizedEnemy, 8));
        Assert.Equal(FirstGoblin.gameObject, unit.prioritizedEnemy);
        play.Do("wait 0.1");
        var away = unit.transform.position - unit.prioritizedEnemy.transform.position;
        // The turret's forward is compared with the flattened direction from the enemy to the
        // unit, ignoring height.
        Assert.True(Vector3.Distance(Play.Find("Crossbow Turret").transform.forward, new Vector3(away.x, 0, away.z).normalized) < 0.05f);
        var audio = unit.GetComponent<AudioSource>();
        Assert.True(audio.isPlaying);
        // The attack sound's pitch is varied within about 7 percent of 1.
        Assert.InRange(audio.pitch, 0.93f, 1.07f);
        int arrows = 0;
        // 130 steps of 0.0167 s is about 2.2 s, and an arrow counts only when none existed on the
        // step before.
        for (int i = 0; i < 130; i++) { var before = Play.Find("Arrow"); play.Do("wait 0.0167"); if (!before && Play.Find("Arrow")) arrows++; }
        // Two or three arrows in that time is what the attack cooldown allows.
        Assert.InRange(arrows, 2, 3);
    }

    [Fact]
    public void CrossbowArrowLeadsTheEnemyAndIsRemovedOnHit()
    {
        var play = Play.Level0();
        play.Place(780, 960, 540);
        play.Do("key P");
        Assert.True(play.Until(() => Play.Find("Arrow"), 8));
        var arrow = Play.Find("Arrow").GetComponent<Projectile>();
        var goblin = FirstGoblin.transform;
        // The arrow aims one unit up and one unit ahead along the goblin's heading, leading the
        // target.
        Assert.True(Vector3.Distance(goblin.position + Vector3.up + goblin.forward, arrow.destination) < 0.1f);
        // The arrow is destroyed when it hits, within 2 seconds.
        Assert.True(play.Until(() => !arrow, 2));
        Assert.Equal(10, FirstGoblin.health);
    }

    [Fact]
    public void ProjectileAimsOnAnArcOrStraightWhenOutOfReach()
    {
        var play = Play.Level0();
        Projectile Launch(Vector3 from, Vector3 to)
        {
            var projectile = new GameObject("Test Projectile").AddComponent<Projectile>();
            projectile.gameObject.AddComponent<SphereCollider>().isTrigger = true;
            projectile.transform.position = from;
            projectile.Launch(to);
            return projectile;
        }
        var arc = Launch(new Vector3(0, 1, 20), new Vector3(10, 1, 20));
        Assert.True(arc.transform.forward.y > 0.05f);
        float nearest = float.MaxValue;
        // The lambda keeps the closest approach across polls, so the assertion doesn't depend on
        // where the projectile is when Until stops.
        play.Until(() => (nearest = System.Math.Min(nearest, Vector3.Distance(arc.transform.position, new Vector3(10, 1, 20)))) < 0.2f, 2);
        Assert.True(nearest < 0.2f);

        var straight = Launch(new Vector3(0, 1, 20), new Vector3(100, 1, 20));
        // A target 100 units away is out of reach, so the projectile flies flat along +x.
        Assert.True(Vector3.Distance(straight.transform.forward, new Vector3(1, 0, 0)) < 0.01f);
        Assert.True(play.Until(() => !straight, 1));

        var lost = Launch(new Vector3(0, 500, 0), new Vector3(0, 600, 0));
        play.Do("wait 4.9");
        // A projectile that hits nothing is still alive at 4.9 s and gone by 5.1 s, which gives it
        // about a 5-second lifetime.
        Assert.True(lost);
        play.Do("wait 0.2");
        Assert.False(lost);
    }

    [Fact]
    public void BombExplodesDamagingEnemiesInItsRadiusOnce()
    {
        var play = Play.Level1();
        play.Place(900, 960, 540);
        play.Do("key P");
        Assert.True(play.Until(() => Play.Find("Explosion"), 10));
        var explosion = Play.Find("Explosion").transform;
        // Index 0 of GetComponentsInChildren is the explosion itself, so index 1 is its first
        // child, used here as the decal.
        var (at, decal) = (explosion.position, explosion.GetComponentsInChildren<Transform>()[1]);
        var before = Play.All<Enemy>().ToDictionary(e => e, e => (e.health, e.transform.position));
        play.Do("wait 0.0167");
        foreach (var (enemy, (health, position)) in before)
            Assert.Equal(Vector3.Distance(position, at) < 3 ? health - 15 : health, enemy.health, 3);
        play.Do("wait 1.9");
        Assert.True(explosion);
        play.Do("wait 0.2");
        Assert.False(explosion);
        // The decal outlives the explosion and stays where the explosion happened.
        Assert.True(decal && decal.position == at);
    }

    [Fact]
    public void TeslaCoilDamagesAtOnceAndFlashesItsBolt()
    {
        var play = Play.Level1();
        play.Place(1020, 960, 540);
        play.Do("key P");
        Assert.True(play.Until(() => Play.All<Enemy>().Any(e => e.health < 20), 10));
        // The coil's hit lands immediately; there is no projectile travel.
        Assert.Equal(12, FirstGoblin.health);
        var bolt = Play.All<LineRenderer>().Single();
        Assert.Equal(Play.Find("Tesla Coil Tip").transform.position, bolt.GetPosition(0));
        Assert.True(Vector3.Distance(FirstGoblin.transform.position, bolt.GetPosition(1)) < 0.1f);
        var threshold = Shader.PropertyToID("_AlphaClipThreshold");
        play.Do("wait 0.05");
        // The bolt fades by raising its alpha clip threshold, which reaches 1 within 0.15 s.
        Assert.InRange(bolt.material.GetFloat(threshold), 0.1f, 0.99f);
        play.Do("wait 0.1");
        Assert.Equal(1f, bolt.material.GetFloat(threshold));
    }

    [Fact]
    public void CauldronSlowsEnemiesByAThirdInPlace()
    {
        var play = Play.Level0();
        play.Place(1140, 960, 604);
        play.Do("key P", "wait 2.1");
        var goblin = FirstGoblin.GetComponent<SplineAnimate>();
        var last = goblin.transform.position;
        Assert.True(play.Until(() =>
        {
            // Each poll also checks that the goblin moves less than 0.1 per frame, so slowing it
            // never makes it jump along the path.
            Assert.True(Vector3.Distance(goblin.transform.position, last) < 0.1f);
            last = goblin.transform.position;
            return goblin.MaxSpeed < 4;
        }, 8));
        // A speed of 4 slowed by a third is 8/3, about 2.667.
        Assert.Equal(4 * 2 / 3f, goblin.MaxSpeed, 3);
    }

    [Fact]
    public void KillingAnEnemyPaysItsPrice()
    {
        var play = Play.Level0();
        play.Place(780, 960, 540);
        play.Do("key P");
        Assert.True(play.Until(() => GameManager.Credits > 50, 12));
        // 50 credits left after the crossbow plus a 5-credit goblin price gives 55, with no leak
        // damage before the kill.
        Assert.Equal(55, GameManager.Credits);
        Assert.DoesNotContain("Player got damaged", play.Output.ToString());
    }
}
