/*
 * Registers this object's transform with CameraRig as a weighted pull on the camera anchor while
 * enabled, and asks for its removal when disabled; any exception from either call is swallowed.
 */
using Unity.Cinemachine;
using UnityEngine;

public class CameraAnchor : MonoBehaviour
{
    [SerializeField]
    private float weight;

    private void OnEnable()
    {
        try
        {
            CameraRig.AddAnchor(transform, weight);
        }
        catch (System.Exception)
        {
        }
    }
    private void OnDisable()
    {
        try
        {
            CameraRig.TryRemoveAnchor(transform);
        }
        catch (System.Exception)
        {
        }
    }
}
