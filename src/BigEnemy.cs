/*
 * Writes a fixed line to the Unity console whenever OnDeath is called.
 */
using UnityEngine;

public class BigEnemy : MonoBehaviour {
    public void OnDeath() {
        Debug.Log("I cannot take this anymore");
    }
}
