/*
 * Fades a full-screen panel out when a scene starts, and fades it in before loading another scene
 * by build index. The static SwitchScene runs through the instance set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneSwitch : MonoBehaviour
{
    static SceneSwitch Instance;

    [Header("References")]
    [SerializeField] Image fadePanel;
    [SerializeField] Color enterColor = new Color(0.03921569f, 0.03921569f, 0.08627451f, 1);
    [SerializeField] Color exitColor;

    void Awake()
    {
        Instance = this;
    }

    static bool HasInstance => Instance;

    void Start()
    {
        StartCoroutine(OnEnterScene());
    }

    public static void SwitchScene(int sceneIndex)
    {
        if (!HasInstance) throw new System.NullReferenceException("Scene Switch is not present in the current scene");

        Instance.StartCoroutine(Instance.OnExitScene(sceneIndex));
    }

    IEnumerator OnEnterScene()
    {
        fadePanel.enabled = true;
        fadePanel.color = new Color(enterColor.r, enterColor.g, enterColor.b, 1);

        float timer = 0.5f;

        while (timer > 0)
        {
            timer -= Time.deltaTime;
            // The alpha is timer*2, so it falls from 1 to 0 over 0.5 s; at timer 0.25 it is 0.5.
            fadePanel.color = new Color(fadePanel.color.r, fadePanel.color.g, fadePanel.color.b, timer * 2);
            yield return null;
        }

        // The panel is disabled afterwards so that it stops drawing over the scene.
        fadePanel.enabled = false;
        fadePanel.color = new Color(enterColor.r, enterColor.g, enterColor.b, 0);
    }

    IEnumerator OnExitScene(int sceneIndex)
    {
        fadePanel.enabled = true;
        fadePanel.color = new Color(exitColor.r, exitColor.g, exitColor.b, 0);

        float timer = 0.5f;

        while (timer > 0)
        {
            timer -= Time.deltaTime;
            // This mirrors the entry fade: the alpha is 1 - timer*2 and reaches 1 after 0.5 s,
            // then the solid colour is held for 0.2 s before the load.
            fadePanel.color = new Color(fadePanel.color.r, fadePanel.color.g, fadePanel.color.b, 1 - timer * 2);
            yield return null;
        }

        fadePanel.color = new Color(exitColor.r, exitColor.g, exitColor.b, 1);

        yield return new WaitForSeconds(.2f);
        
        SceneManager.LoadScene(sceneIndex);
    }
}
