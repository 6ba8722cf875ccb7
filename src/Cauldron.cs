/*
 * Slows any object with a SplineAnimate that enters this trigger by a third of its current top
 * speed, for example from 6 to 4 with the default divisor, and keeps it at the same point along
 * its path.
 */
using UnityEngine;
using UnityEngine.Splines;

public class Cauldron : MonoBehaviour {
    [SerializeField] private float timesSpeedReduced = 3f;
    
    private void OnTriggerEnter(Collider other) {
        if(other.gameObject.TryGetComponent<SplineAnimate>(out var obj)) {
            var normalizedTime = obj.NormalizedTime;
            obj.Pause();
            obj.MaxSpeed -= obj.MaxSpeed / timesSpeedReduced;
            obj.NormalizedTime = normalizedTime;
            obj.Play();
        }
    }
}
