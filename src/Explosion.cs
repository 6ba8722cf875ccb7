/*
 * When spawned, damages each collider within radius that has an Enemy component. It then detaches
 * its decal so the decal outlives the explosion object, which is destroyed after two seconds.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {
    [SerializeField] private float radius = 3f;
    [SerializeField] private float damage = 10f;

    [SerializeField] private Transform decal;
    
    void Start() {
        var damagables = Physics.OverlapSphere(transform.position, radius);

        foreach (var item in damagables) {
            if (item.TryGetComponent<Enemy>(out var damagable)) {
                damagable.TakeDamage(damage);
            }
        }
        
        decal.parent = null;
        
        Destroy(gameObject, 2);
    }
}
