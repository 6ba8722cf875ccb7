/*
 * Moves a shared anchor transform to the weighted average of the registered target positions and
 * the point where the mouse ray meets a horizontal plane. Anchors are added and removed through
 * static methods that use the instance set in Awake, so that instance must exist first. Removal
 * fades a puller's weight to zero in a coroutine before dropping it from the list. The camera's
 * follow offset can also be pushed along its original direction.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Cinemachine;
using UnityEngine;

public class CameraRig : MonoBehaviour
{
    private static CameraRig Instance;

    [Header("Setup"), SerializeField] private Transform anchor;
    [SerializeField] private CinemachineCamera virtualCamera;
    /// <summary>
    /// Fetched from the virtual camera in Start, so SetVirtualCameraOffset works only after Start
    /// has run.
    /// </summary>
    private CinemachineFollow cinemachineFollow;

    [Header("Cursor"), SerializeField] private Transform cursorPlane;

    [Header("Pullers"), SerializeField] private List<CameraPuller> pullers = new();
    [SerializeField] private float cursorWeight = 1;



    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        cinemachineFollow = virtualCamera.GetComponent<CinemachineFollow>();
    }

    void Update()
    {
        Vector3 position = Vector3.zero;
        float totalWeight = 0;

        // Example: a puller at (10,0,0) with weight 2 and a cursor hit at (0,0,4) with weight 1
        // give (20,0,4)/3, about (6.67,0,1.33).
        foreach (var puller in pullers)
        {
            // A destroyed target stays listed while it fades out, and adds nothing.
            if (!puller.target) continue;
            position += puller.target.position * puller.weight;
            totalWeight += puller.weight;
        }

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Plane plane = new Plane(Vector3.up, cursorPlane.position);

        if (plane.Raycast(ray, out float enter))
        {
            Vector3 hitPoint = ray.GetPoint(enter);

            position += hitPoint * cursorWeight;
            totalWeight += cursorWeight;
        }

        // With no live pullers and no plane hit, the anchor keeps its last position instead of
        // dividing by zero.
        if (totalWeight > 0)
            position /= totalWeight;
        else
            return;
        anchor.position = position;
    }

    public static void AddAnchor(Transform target, float weight)
    {
        Instance.pullers.Add(new CameraPuller()
        {
            target = target,
            weight = weight
        });
    }

    public static void TryRemoveAnchor(Transform target)
    {
        try
        {
            for (int i = 0; i < Instance.pullers.Count; i++)
            {
                if (Instance.pullers[i].target != target) continue;

                // Only the first puller with this target is faded; any later duplicates stay in
                // the list.
                Instance.StartCoroutine(Instance.SmoothRemoveAnchor(Instance.pullers[i], duration: 1));
                break;
            }
        }
        catch (System.Exception)
        {
        }
    }
    
    /// <summary>
    /// Fades the puller's weight toward zero over the duration and then removes it.
    /// </summary>
    IEnumerator SmoothRemoveAnchor(CameraPuller puller, float duration)
    {
        float timer = 0;
        
        while (timer < duration)
        {
            timer += Time.deltaTime;

            // Lerp starts from the already reduced weight each frame, so the fade runs faster than
            // linear; once timer/duration reaches 1, the weight is 0.
            puller.weight = Mathf.Lerp(puller.weight, 0, timer / duration);

            yield return null;
        }

        // delete the puller after some seconds...
        pullers.Remove(puller);
    }

    Vector3 initialCinemachineOffset = Vector3.zero;
    public void SetVirtualCameraOffset(float distance)
    {
        // A zero vector marks the original offset as not yet captured. Later calls build on that
        // first value, so the distance is measured from it rather than added up across calls.
        if (initialCinemachineOffset == Vector3.zero)
        {
            initialCinemachineOffset = cinemachineFollow.FollowOffset;
        }

        cinemachineFollow.FollowOffset = initialCinemachineOffset + initialCinemachineOffset.normalized * distance;
    }
}

[System.Serializable]
class CameraPuller
{
    public Transform target;
    public float weight;
}
