/*
 * Button handler that fades back to scene index 0 through SceneSwitch.
 */
using UnityEngine;

public class EndScreen : MonoBehaviour
{
    public void BackToMainMenu() => SceneSwitch.SwitchScene(sceneIndex: 0);
}
