using UnityEngine;

/// <summary>
/// An enemy kind that EnemiesManager can spawn by its name.
/// </summary>
[System.Serializable]
public class EnemySettings
{
    public string name;
    public GameObject prefab;
}
