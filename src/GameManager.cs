/*
 * Runs a level. Start loads the save, spawns the chosen profile's map, sets starting credits and
 * shows the opening dialog. StartNextWave queues the wave's enemy groups, and each frame
 * WaveUpdate starts a spawning coroutine for every group whose time has come; the wave ends once
 * the deaths reach the wave's enemy total. After the last wave, credits are saved, and the next
 * StartNextWave call advances the saved level index and reloads the scene. Static members use the
 * instance set in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Splines;

public class GameManager : MonoBehaviour
{
    static GameManager Instance;

    static bool HasInstance => Instance;

    [Header("Credits")]
    [SerializeField]
    TextMeshProUGUI creditsLabel;

    /// <summary>
    /// Credits is static, so it is reset to 0 in Start before the saved and starting credits are
    /// added.
    /// </summary>
    public static int Credits { get; private set; }

    [Header("Game Profile")]
    [SerializeField] LevelProfile[] profiles;

    LevelProfile currentLevelProfile;
    int currentLevelIndex;

    public static LevelProfile Profile => Instance.currentLevelProfile;

    [Header("Waves")]
    [SerializeField] GameObject nextWaveButton;
    [SerializeField] TextMeshProUGUI nextWaveButtonLabel;

    [SerializeField] TextMeshProUGUI enemiesRemainingLabel;
    [SerializeField] Animator enemiesRemainingLabelAnimator;
    static readonly int enemiesRemainingLabelAnimOnWaveStart = Animator.StringToHash("OnWaveStart");
    static readonly int enemiesRemainingLabelAnimOnWaveEnd   = Animator.StringToHash("OnWaveEnd");

    [Space(10)]
    [SerializeField] TextMeshProUGUI waveDisplayLabel;
    [SerializeField] Animator waveDisplayLabelAnimator;
    static readonly int NewWaveAnimationTrigger = Animator.StringToHash("NewWave");

    List<EnemyGroup> enemyGroupsToSpawn = new();
    List<Coroutine> enemySpawnCoroutines = new();

    int currentWave;
    bool waveOngoing;
    float waveTimer;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        GameSave.Load();

        // The saved level index selects the profile; an index past the end of the profiles array
        // throws here.
        currentLevelIndex = GameSave.Current.level;

        currentLevelProfile = profiles[currentLevelIndex];
        Instantiate(currentLevelProfile.mapPrefab);

        Credits = 0;
        // Example: 40 saved credits and a profile granting 100 start the level at 140.
        AddCredits(GameSave.Current.credits + currentLevelProfile.startingCredits);

        waveDisplayLabel.text = "";
        enemiesRemainingLabel.text = "";
        Instance.nextWaveButtonLabel.text = "START";

        UnitPlacer.Initialize();
        
        #region Dialogs

        // On the first level, the introduction runs once, because playTutorial is cleared and
        // saved before it starts; later visits get the start dialog. Other levels show a tutorial
        // only when one exists at their index.
        if (currentLevelIndex == 0) // first level
        {
            if (GameSave.Current.playTutorial)
            {
                GameSave.Update(x => { x.playTutorial = false; });
                DialogScreensManager.instance.StartDialog(DialogScreensManager.instance.intoductionDialog);
            }
            else DialogScreensManager.instance.StartDialog(DialogScreensManager.instance.startDialog);
        }
        else if (currentLevelIndex < DialogScreensManager.instance.levelTutorials.Length)
        {
            DialogScreensManager.instance.StartDialog(DialogScreensManager.instance.levelTutorials[currentLevelIndex]);
        }

        #endregion
    }

    void Update()
    {
        // P and O start or end a wave from the keyboard; each call does nothing when the wave
        // state already matches.
        if (Input.GetKeyDown(KeyCode.P)) StartNextWave();
        if (Input.GetKeyDown(KeyCode.O)) EndWave();

        if (waveOngoing) WaveUpdate();
    }

    void WaveUpdate()
    {
        {
            waveTimer += Time.deltaTime;

            // TotalEnemies reads the current wave, so this runs only while a wave is ongoing and
            // currentWave is at least 1.
            Instance.enemiesRemainingLabel.text = $"Remaining: {TotalEnemies - EnemiesManager.EnemiesDied} / {TotalEnemies}";

            if (enemyGroupsToSpawn.Count == 0)
            {
                // The wave ends only after every group has been started and the deaths counted
                // since the wave began equal the wave's total.
                if (EnemiesManager.EnemiesDied == TotalEnemies) EndWave();

                return;
            }

            // Started groups are collected first and removed after the loop, because the list
            // cannot change while it is being enumerated.
            List<EnemyGroup> toRemove = new();

            // Groups start 2 seconds after their startSpawningAt value: a group set to 3 begins
            // once waveTimer reaches 5.
            foreach (var enemyGroup in enemyGroupsToSpawn.Where(eg => eg.startSpawningAt <= waveTimer - 2))
            {
                toRemove.Add(enemyGroup);
                enemySpawnCoroutines.Add(StartCoroutine(SpawnEnemiesOverTime(
                    enemy: enemyGroup.enemy,
                    count: enemyGroup.count,
                    timeBetweenSpawns: enemyGroup.delayBetweenSpawns,
                    path: enemyGroup.GetPathAsSpline()
                )));
            }

            toRemove.ForEach(x => enemyGroupsToSpawn.Remove(x));
        }
    }

    IEnumerator SpawnEnemiesOverTime(string enemy, int count, float timeBetweenSpawns, SplineContainer path)
    {
        for (int i = 0; i < count; i++)
        {
            // This is checked before each spawn, so a wave that ended early stops the group
            // partway through.
            if (!waveOngoing) yield break;

            EnemiesManager.SpawnEnemy(enemy, path);

            yield return new WaitForSeconds(timeBetweenSpawns);
        }
    }

    #region Wave Management

    public static void StartNextWave()
    {
        if (!HasInstance) throw new System.NullReferenceException();
        if (Instance.waveOngoing) return;

        // When every wave is done, this call moves to the next level: the saved index is increased
        // and the current scene reloads, so Start picks the new profile.
        if (Instance.currentWave == Instance.WaveCount)
        {
            SetNextLevelIndex(Instance.currentLevelIndex + 1);
            SceneSwitch.SwitchScene(SceneManager.GetActiveScene().buildIndex);
            return;
        }

        Instance.waveOngoing = true;
        Instance.waveTimer = 0;
        // currentWave is 1-based, because currentWaveSettings reads waves[currentWave - 1].
        Instance.currentWave++;
        // Deaths are counted per wave, which the end test in WaveUpdate relies on.
        EnemiesManager.ResetEnemiesDiedCounter();

        Instance.nextWaveButton.SetActive(false);

        Instance.waveDisplayLabel.text = $"{Instance.currentWave} / {Instance.WaveCount}";
        Instance.waveDisplayLabelAnimator.SetTrigger(NewWaveAnimationTrigger);
        Instance.enemiesRemainingLabelAnimator.SetTrigger(enemiesRemainingLabelAnimOnWaveStart);

        Instance.currentWaveSettings.enemyGroups.ForEach(x => Instance.enemyGroupsToSpawn.Add(x));
    }

    public static void EndWave()
    {
        if (!HasInstance) throw new System.NullReferenceException();
        if (!Instance.waveOngoing) return;

        Instance.waveOngoing = false;

        Instance.nextWaveButtonLabel.text = "NEXT WAVE";
        Instance.nextWaveButton.SetActive(true);

        // Stops any spawning coroutines still running, so enemies of this wave that have not yet
        // spawned are dropped.
        Instance.enemySpawnCoroutines.ForEach(x => Instance.StopCoroutine(x));

        Instance.enemiesRemainingLabelAnimator.SetTrigger(enemiesRemainingLabelAnimOnWaveEnd);

        // The last wave leads to LevelComplete; any other wave shows a random wave-cleared dialog.
        if (Instance.currentWave == Instance.WaveCount)
        {
            LevelComplete();
        }
        else
        {
            DialogScreensManager.instance.StartDialog(DialogScreensManager.instance.waveClearedDiaolgs[UnityEngine.Random.Range(0,DialogScreensManager.instance.waveClearedDiaolgs.Length)]);
        }
    }

    static void LevelComplete()
    {
        Instance.waveDisplayLabel.text = "LEVEL COMPLETE";

        GameSave.Update(x => x.credits = Credits);
        GameSave.Save();

        // On the final profile, the button stays hidden and scene 2 loads 3 seconds after the
        // victory dialog; otherwise, the button offers the next level.
        if (Instance.profiles.Length - 1 == Instance.currentLevelIndex)
        {
            Instance.nextWaveButton.SetActive(false);
            DialogScreensManager.instance.StartDialog(DialogScreensManager.instance.victoryDialog,
                toDoAfter: () => Instance.StartCoroutine(Instance.FinalLevelComplete()));
        }
        else
        {
            DialogScreensManager.instance.StartDialog(DialogScreensManager.instance.victoryDialog);
            Instance.nextWaveButtonLabel.text = "NEXT LEVEL";
        }
    }

    bool lostAlready = false;
    public static void LevelLost()
    {
        if (!HasInstance) throw new System.NullReferenceException();

        // A loss counts only during a wave and only once per instance, because lostAlready is
        // never cleared.
        if (!Instance.waveOngoing) return;
        
        if (Instance.lostAlready) return;
        Instance.lostAlready = true;

        Instance.waveDisplayLabel.text = "";
        
        DialogScreensManager.instance.StartDialog(DialogScreensManager.instance.defeatDialog,
            toDoAfter: () => Instance.StartCoroutine(Instance.LevelLostCoroutine()));
    }

    IEnumerator FinalLevelComplete()
    {
        nextWaveButton.SetActive(false);

        yield return new WaitForSeconds(3);

        SceneSwitch.SwitchScene(2);
    }

    IEnumerator LevelLostCoroutine()
    {
        nextWaveButton.SetActive(false);

        yield return new WaitForSeconds(1);


        SceneSwitch.SwitchScene(3);
    }

    public static void SetNextLevelIndex(int index) => GameSave.Update(x => x.level = index);

    #endregion

    #region Credits

    public static void AddCredits(int amount)
    {
        // Negative amounts throw, so that each direction has its own method; the label shows the
        // total with a leading $.
        if (amount < 0) throw new Exception($"Amount is negative. Try using {nameof(GameManager)}.{nameof(RemoveCredits)}(); instead");

        if (!HasInstance) throw new NullReferenceException("Game Manager is missing in this scene");

        Credits += amount;
        Instance.creditsLabel.text = $"${Credits}";
    }

    public static void RemoveCredits(int amount)
    {
        if (amount < 0) throw new Exception($"Amount is negative. Try using {nameof(GameManager)}.AddCredits(); instead");

        if (!HasInstance) throw new NullReferenceException("Game Manager is missing in this scene");

        Credits -= amount;
        Instance.creditsLabel.text = $"${Credits}";
    }

    #endregion

    /// <summary>
    /// These values are valid only after StartNextWave has set currentWave to at least 1; at 0 the
    /// index would be -1 and the list would throw.
    /// </summary>
    int WaveCount => currentLevelProfile.waves.Count;
    int TotalEnemies => currentWaveSettings.TotalEnemies();

    WaveSettings currentWaveSettings => currentLevelProfile.waves[currentWave - 1];
}
