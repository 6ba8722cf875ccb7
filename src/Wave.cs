/*
 * Describes a wave as a list of enemy groups, each naming an enemy, how many to spawn, when to
 * start, the spacing between spawns and which map path to follow.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Splines;

[System.Serializable]
public class WaveSettings
{
    public List<EnemyGroup> enemyGroups;

    public int TotalEnemies()
    {
        int count = 0;

        // Example: groups of 5 and 3 give 8; the sum is recomputed on every call.
        enemyGroups.ForEach(x => count += x.count);

        totalEnemies_cache = count;

        return count;
    }

    int totalEnemies_cache = -1;
}

[System.Serializable]
public struct EnemyGroup: System.IEquatable<EnemyGroup>
{
    public string enemy;
    public int count;
    public float startSpawningAt;
    public float delayBetweenSpawns;
    public int pathIndex;

    public SplineContainer GetPathAsSpline() => MapManager.GetPath(pathIndex);

    public override bool Equals(object obj) => obj is EnemyGroup group && Equals(group);

    public override int GetHashCode() => System.HashCode.Combine(enemy, count, startSpawningAt, delayBetweenSpawns);

    /// <summary>
    /// pathIndex is left out of equality and the hash, so groups that differ only in path compare
    /// equal.
    /// </summary>
    public bool Equals(EnemyGroup other) => enemy == other.enemy && count == other.count && startSpawningAt.Equals(other.startSpawningAt) && delayBetweenSpawns.Equals(other.delayBetweenSpawns);
}
