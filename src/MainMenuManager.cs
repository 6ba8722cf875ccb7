/*
 * Main menu buttons: new game resets and saves progress before loading scene 1, continue loads
 * scene 1 with the existing save, and quit asks through an exit dialog first.
 */
using UnityEngine;

public class MainMenuManager: MonoBehaviour
{
    void Start()
    {
        GameSave.Load();
    }

    public void StartNewGame()
    {
        GameSave.Current = new GameSave();
        GameSave.Save();
        
        SceneSwitch.SwitchScene(sceneIndex: 1);
    }
    
    public void Continue()
    {
        SceneSwitch.SwitchScene(sceneIndex: 1);
    }
    
    public void Quit()
    {
        DialogScreensManager.instance.StartDialog(DialogScreensManager.instance.exitDialog,
            toDoAfter: () => { Debug.Log("QUIT"); Application.Quit(); });
    }
}
