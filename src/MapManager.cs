/*
 * Gives static callers this map's list of spline paths through the instance set in Awake;
 * EnemyGroup looks paths up here by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Splines;

public class MapManager : MonoBehaviour
{
    static MapManager Instance;

    [SerializeField] List<SplineContainer> paths;

    void Awake()
    {
        Instance = this;
    }

    static bool HasInstance => Instance;

    public static List<SplineContainer> GetPaths()
    {
        if (!HasInstance) throw new System.NullReferenceException("Map Manager is missing in the current scene");

        return Instance.paths;
    }

    public static SplineContainer GetPath(int index)
    {
        if (!HasInstance) throw new System.NullReferenceException("Map Manager is missing in the current scene");

        // An index outside the list throws ArgumentOutOfRangeException.
        return Instance.paths[index];
    }
}
