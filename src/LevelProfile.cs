/*
 * Asset holding one level's map prefab, its ordered waves, unit list, starting credits and
 * next-level fields.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "New Level Profile", menuName = "Game/Level Profile")]
public class LevelProfile : ScriptableObject
{
    public MapManager mapPrefab;
    public List<WaveSettings> waves;
    public List<int> units;
    public int startingCredits;
    public string nextLevelSceneName;
    public int nextLevelIndex;
}
