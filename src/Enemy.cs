/*
 * Moves an enemy along a spline, hurts the player if it reaches the end, and dies either there or
 * when its health runs out. Dying fires onDeathAction, spawns a death effect that is removed after
 * five seconds, notifies EnemiesManager and pays out the enemy's price.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Splines;

public class Enemy : MonoBehaviour, IDamagable {
    [Header("Main stats")]
    public float health;
    public float damage;
    public int price;
    
    [Header("Effects")]
    [SerializeField] private GameObject deathVFX;

    [SerializeField] private Transform body;

    [SerializeField] private float offset = 1f;
    
    [Header("Actions")]
    public UnityEvent onSpawnAction;
    public UnityEvent onDeathAction;
    
    [Header("Path")]
    [SerializeField] private SplineContainer spline;
    [SerializeField] private SplineAnimate splineAnimate;
    
    private bool isDead;

    void Start() {
        onSpawnAction?.Invoke();
        
        splineAnimate.Play();

        // Shifts the visible body by up to offset on x and z, so enemies on the same path do not
        // overlap exactly.
        body.transform.localPosition += new Vector3(Random.Range(-offset, offset), 0, Random.Range(-offset, offset));
    }
    
    void Update() {
        if (splineAnimate.NormalizedTime >= 1) {
            DealDamage();
            Die();
        }
    }

    private void Die() {
        // Die is reached both from the path end and from TakeDamage; this flag keeps the rewards,
        // the event and the enemy count to one per enemy.
        if (isDead) {
            return;
        }
        
        onDeathAction?.Invoke();
        
        Destroy(gameObject);
        Destroy(Instantiate(deathVFX, transform.position, Quaternion.identity), 5f);
        EnemiesManager.OnEnemyDied();
        isDead = true;
        
        GameManager.AddCredits(price);
    }

    private void DealDamage() {
        PlayerManager.instance.TakeDamage(damage);
        Debug.Log($"Player got damaged ({damage} HP)");
    }

    public void TakeDamage(float damage) {
        health -= damage;
        if (health <= 0) {
            Die();
        }
    }
}
