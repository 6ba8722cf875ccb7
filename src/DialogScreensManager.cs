/*
 * Shows a dialog one screen at a time on a single panel and runs an optional callback once the
 * last screen is passed. StartDialog resets the index and draws the first screen. Update then
 * advances with the E key while the panel is active. UpdateScreen either draws the current screen
 * or ends the dialog. The current dialog, index and callback are shared state that each
 * StartDialog call overwrites.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class DialogScreensManager : MonoBehaviour {
    
    [Header("Unconditional Dialogs")]
    public Dialog intoductionDialog;
    public Dialog startDialog;
    [Header("Level tutorials")]
    public Dialog[] levelTutorials;
    
    [Header("Triggered Dialogs")]
    public Dialog damageDialog;
    
    public Dialog victoryDialog;
    public Dialog defeatDialog;

    public Dialog[] waveClearedDiaolgs;

    [Header("Пасхалко")]
    public Dialog exitDialog;

    [Header("References")]
    [SerializeField] private GameObject dialogScreen;
    [SerializeField] private GameObject[] expressionScreens;
    [SerializeField] private TMP_Text speakerText;
    [SerializeField] private TMP_Text answerText;

    [Header("Sounds")]
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip[] expressionSounds;

    private Dialog currentDialog;
    private int currentScreenIndex;
    private System.Action currentCallback;

    /// <summary>
    /// Assigned in Start, so it is still null while other scripts run Awake.
    /// </summary>
    public static DialogScreensManager instance;

    // Start is called before the first frame update
    void Start() {
        instance = this;
    }

    // Update is called once per frame
    void Update() {
        if (dialogScreen.activeSelf && Input.GetKeyDown(KeyCode.E)) {
            NextScreen();
        }
    }

    public void StartDialog(Dialog dialog) {
        StartDialog(dialog, null);
    }

    public void StartDialog(Dialog dialog, System.Action toDoAfter) {
        // While the defeat dialog is running, every other dialog is ignored; the guard lifts when
        // EndDialog clears currentDialog.
        if (currentDialog == defeatDialog) return;
        // Replacing a running dialog drops its callback and starts from the first screen.
        currentCallback = toDoAfter;
        currentScreenIndex = 0;
        currentDialog = dialog;
        EnableScreen();
    }

    private void EnableScreen() {
        dialogScreen.SetActive(true);
        UpdateScreen();
    }

    public void NextScreen() {
        currentScreenIndex++;
        UpdateScreen();
    }

    void UpdateScreen() {
        // The dialog ends once the index passes the last text: with three texts, index 3 is past
        // the last index, 2.
        if (currentScreenIndex > currentDialog.texts.Length - 1) {
            EndDialog();
            return;
        }

        for (int i = 0; i < expressionScreens.Length; i++) {
            expressionScreens[i].SetActive(false);
        }
        // The expression enum value indexes both expressionScreens and expressionSounds, so both
        // arrays need an entry for every value a dialog uses.
        expressionScreens[(int)currentDialog.expressions[currentScreenIndex]].SetActive(true);
        audioSource.PlayOneShot(expressionSounds[(int)currentDialog.expressions[currentScreenIndex]]);

        speakerText.text = currentDialog.texts[currentScreenIndex];
        answerText.text = "Press E> " +  currentDialog.answers[currentScreenIndex];
    }

    private void EndDialog() {
        dialogScreen.SetActive(false);
        currentDialog = null;
        currentScreenIndex = 0;
        
        // State is cleared before the callback runs, so the callback can start another dialog
        // without it being closed straight afterwards.
        currentCallback?.Invoke();
    }
}
