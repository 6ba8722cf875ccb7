/*
 * Fires a projectile from the tip toward a point one unit above and one unit ahead of the unit's
 * current target, and does nothing when there is no target.
 */
using UnityEngine;

public class Crossbow : MonoBehaviour {
    [SerializeField] private Unit unit;
    [SerializeField] private GameObject arrow;
    [SerializeField] private Transform tip;

    public void Attack() {
        if (!unit.prioritizedEnemy) return;

        Instantiate(arrow, tip.position, transform.rotation).GetComponent<Projectile>().Launch(unit.prioritizedEnemy.transform.position + Vector3.up + unit.prioritizedEnemy.transform.forward);
    }

}
