/*
 * Strikes the unit's current target by stretching a line from boltStart to it and dealing damage,
 * then animates the line material's alpha clip threshold over 0.1 seconds.
 */
using System.Collections;
using UnityEngine;

public class TeslaCoil : MonoBehaviour {
    /// <summary>
    /// The property ID is cached once, so each SetFloat call skips the name lookup.
    /// </summary>
    private static readonly int AlphaClipThreshold = Shader.PropertyToID("_AlphaClipThreshold");
    
    [SerializeField] private Unit unit;
    [SerializeField] private Transform boltStart;
    [SerializeField] private LineRenderer bolt;
    [SerializeField] private float damage;

    public void Attack() {
        if (!unit.prioritizedEnemy) return;
        
        bolt.SetPosition(0, boltStart.position);
        bolt.SetPosition(1, unit.prioritizedEnemy.transform.position);
        StartCoroutine(AttackCoroutine());

        unit.prioritizedEnemy.TryGetComponent<IDamagable>(out var enemy);
        enemy.TakeDamage(damage);
    }
    
    IEnumerator AttackCoroutine() {
        bolt.material.SetFloat(AlphaClipThreshold, 1f);

        float t = 0.1f; // Длительность анимации
        while (t > 0) {
            t -= Time.deltaTime;
            float normalizedTime = Mathf.Clamp01(t / 0.1f); // Приводим время к [0,1]
            // The value rises from near 0 to 1 at mid-flash and falls back; for example,
            // normalized time 0.75 gives 1 - 0.5^3 = 0.875.
            float alpha = 1 - Mathf.Pow(Mathf.Abs(1 - 2 * normalizedTime), 3);
        
            bolt.material.SetFloat(AlphaClipThreshold, alpha);
            yield return null;
        }
        // The threshold rests at 1 between attacks.
        bolt.material.SetFloat(AlphaClipThreshold, 1f);
    }
}
