/*
 * Spawns enemies by name from its registered list and keeps a per-instance count of live enemies
 * plus a static count of deaths. Static members use the instance set in Awake and throw if it is
 * missing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Splines;

public class EnemiesManager : MonoBehaviour
{
    static EnemiesManager Instance;

    static bool HasInstance => Instance;

    /// <summary>
    /// This count is static, so it outlives the instance; GameManager zeroes it at each wave start
    /// and compares it to the wave's total.
    /// </summary>
    public static int EnemiesDied { get; private set; }

    public static void ResetEnemiesDiedCounter() => EnemiesDied = 0;

    int enemiesAlive;

    public static int EnemiesAlive
    {
        get
        {
            if (!HasInstance) throw new System.NullReferenceException();
            return Instance.enemiesAlive;
        }
    }

    public static bool AllEnemiesDead
    {
        get
        {
            if (!HasInstance) throw new System.NullReferenceException();
            return Instance.enemiesAlive == 0;
        }
    }

    [SerializeField] public List<EnemySettings> enemies;

    void Awake()
    {
        Instance = this;
    }

    public static void SpawnEnemy(string enemyID, SplineContainer path)
    {
        if (!HasInstance) throw new System.NullReferenceException();

        if (!Instance.enemies.Any(x => x.name == enemyID))
        {
            throw new System.Exception($"There is no '{enemyID}' enemy registered in the EnemiesManager");
        }

        // If two entries share the name, the first one is used. The enemy appears far above the
        // map under this object, and its SplineAnimate is then given the path.
        var go = Instantiate(Instance.enemies.FirstOrDefault(x => x.name == enemyID).prefab,
            position: new Vector3(0, 1000, 0),
            rotation: Quaternion.identity,
            parent: Instance.transform);

        var followSpline = go.GetComponent<SplineAnimate>();
        followSpline.Container = path;

        Instance.enemiesAlive++;
    }

    public static void OnEnemyDied()
    {
        if (!HasInstance) throw new System.NullReferenceException();

        Instance.enemiesAlive--;
        EnemiesDied++;
    }
}
