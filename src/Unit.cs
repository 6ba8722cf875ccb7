/*
 * Tracks tagged enemies inside its trigger range, keeps the first one still present as its target,
 * and fires attackAction on a cooldown. It also turns an optional part toward the target. Crossbow
 * and TeslaCoil read prioritizedEnemy in their Attack methods.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Unit : MonoBehaviour {
    public UnityEvent onSpawnAction;
    public UnityEvent attackAction;

    [HideInInspector] public GameObject prioritizedEnemy;

    [SerializeField] private float cooldown = 0.1f;
    
    [SerializeField] private Transform partToRotate;
    
    private readonly List<GameObject> enemiesInRange = new();
    private float cooldownTimer;

    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip placeSound;
    
    void Start() {
        cooldownTimer = cooldown;
        
        onSpawnAction?.Invoke();
        
        if(placeSound)
            audioSource.PlayOneShot(placeSound);
    }

    // Update is called once per frame
    void Update() {
        if (prioritizedEnemy) {
            // An attack fires only on a frame where the timer is exactly 0. The timer is zeroed
            // when it reaches cooldown or when no enemy is in range, so the first enemy to enter
            // is attacked at once.
            if (enemiesInRange.Count > 0 && cooldownTimer == 0) {
                if (partToRotate) {
                    var direction = transform.position - prioritizedEnemy.transform.position;
                    // Uses the flattened vector from the target to this unit, so the part only
                    // turns about the vertical axis.
                    partToRotate.rotation = Quaternion.LookRotation(new Vector3(direction.x, 0, direction.z));
                }

                attackAction?.Invoke();

                audioSource.pitch = Random.Range(0.93f, 1.07f);
                audioSource.Play();
            }
        }
        else {
            PrioritizeEnemy();
        }

        if (cooldownTimer < cooldown && enemiesInRange.Count > 0) {
            cooldownTimer += Time.deltaTime;
        }
        else {
            cooldownTimer = 0;
        }
    }

    void OnTriggerEnter(Collider other) {
        if (!other.CompareTag("Enemy")) return;
        
        enemiesInRange.Add(other.gameObject);
        PrioritizeEnemy();
    }

    void OnTriggerExit(Collider other) {
        if (!other.CompareTag("Enemy")) return;
        
        enemiesInRange.Remove(other.gameObject);
        PrioritizeEnemy();
    }

    private void PrioritizeEnemy() {
        // Destroyed enemies compare equal to null and are dropped before the target is chosen.
        enemiesInRange.RemoveAll(item => item == null);
        if (enemiesInRange.Count > 0) {
            prioritizedEnemy = enemiesInRange[0];
        }
    }
}
