/*
 * Drives an Image fill toward a target level that is set through the static SetLevel, which uses
 * the instance set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class LivesDisplay : MonoBehaviour
{
    static LivesDisplay Instance;

    static bool HasInstance => Instance;

    [SerializeField] Image livesDisplay;
    [SerializeField] float interpolationSpeed;

    void Awake()
    {
        Instance = this;
    }

    float currentLevel = 1;
    float targetLevel = 1;

    void Update()
    {
        // Frame-rate-scaled lerp: each frame closes interpolationSpeed*deltaTime of the remaining
        // gap, so a speed of 5 with a 0.02 s frame closes 10%.
        currentLevel = Mathf.Lerp(currentLevel, targetLevel, interpolationSpeed * Time.deltaTime);
        livesDisplay.fillAmount = currentLevel;
    }

    public static void SetLevel(float level01)
    {
        if (!HasInstance) throw new System.NullReferenceException("Lives Display is not present in the current scene. Better fix it, dumbass");
        
        Instance.targetLevel = level01;
    }
}
