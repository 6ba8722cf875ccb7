/*
 * Flies a projectile on a ballistic arc toward a point, then damages or explodes on what it hits.
 * Launch solves for the initial velocity from the launch speed and gravity. Update then adds
 * gravity each frame and moves and turns the object along its velocity. The collision handlers
 * destroy it on enemies or map geometry. An unlaunched projectile stays still, and a launched one
 * is destroyed after selfDestructionTime in any case.
 */
using UnityEngine;

public class Projectile : MonoBehaviour {
    [Header("Explosion")]
    [SerializeField] private bool explodes;
    [SerializeField] private GameObject explosionPrefab;
    
    [Header("Projectile")]
    [SerializeField] private float damage = 10f;
    [SerializeField] private float speed = 20f;
    [SerializeField] private float selfDestructionTime = 5f;
    
    [HideInInspector] public Vector3 destination;

    private Vector3 velocity;
    private bool launched;

    // Gravity
    private const bool HIGH_ARC = false;
    private float gravity;

    void Awake() {
        gravity = Mathf.Abs(Physics.gravity.y); // magnitude (без знака)
    }

    void Update() {
        if (!launched) return;

        // физика полёта
        velocity += Vector3.down * (gravity * Time.deltaTime);
        // Velocity is updated before position, so each frame's step already includes that frame's
        // gravity.
        transform.position += velocity * Time.deltaTime;

        if (velocity.sqrMagnitude > 0.001f) {
            transform.rotation = Quaternion.LookRotation(velocity);
        }
    }

    public void Launch(Vector3 destination) {
        Launch(destination, speed);
    }
    
    public void Launch(Vector3 destination, float initialSpeed) {
        this.destination = destination;
        speed = initialSpeed;

        // считаем баллистическую скорость
        velocity = CalculateBallisticVelocity(transform.position, destination, speed, HIGH_ARC);
        // The guard avoids LookRotation with a zero vector, which a zero launch direction would
        // produce.
        if (velocity.sqrMagnitude > 0.001f)
            transform.rotation = Quaternion.LookRotation(velocity);
        
        launched = true;
        
        Destroy(gameObject, selfDestructionTime);
    }

    void OnCollisionEnter(Collision collision) {
        // Solid collisions go through the same handler as trigger contacts.
        OnTriggerEnter(collision.collider); // просто тригерит обычный тригер    
    }

    void OnTriggerEnter(Collider other) {
        Debug.Log(other.gameObject.name);
        // Colliders tagged neither Enemy nor Map are passed through.
        if (other.CompareTag("Enemy")) {
            if (other.TryGetComponent<IDamagable>(out var enemy)) {
                enemy.TakeDamage(damage);
            }
            ExplodeIfNeeded();
            Destroy(gameObject);
        } else if (other.CompareTag("Map")) {
            ExplodeIfNeeded();
            Destroy(gameObject);
        }
    }

    private void ExplodeIfNeeded() {
        if (explodes && explosionPrefab != null) {
            // Random.Range with integers gives a whole-degree yaw from -180 to 179.
            Instantiate(explosionPrefab, transform.position, Quaternion.Euler(0, Random.Range(-180, 180), 0));
        }
    }

    /// <summary>
    /// Returns the low-arc solution of the standard launch-angle formula, or a straight shot when
    /// the target is out of reach at this speed.
    /// </summary>
    private Vector3 CalculateBallisticVelocity(Vector3 start, Vector3 target, float launchSpeed, bool highArc) {
        Vector3 toTarget = target - start;
        Vector3 horizontal = new Vector3(toTarget.x, 0, toTarget.z);
        float distance = horizontal.magnitude;
        float deltaY = toTarget.y;

        float v2 = launchSpeed * launchSpeed;
        float g = gravity;

        // Если цель почти рядом — прямо по направлению
        if (distance < 0.0001f) {
            if (deltaY > 0) return Vector3.up * launchSpeed;
            return toTarget.normalized * launchSpeed; // продолжаем направление, если цель ниже
        }

        // This is the discriminant v^4 - g(g x^2 + 2 y v^2). With speed 20, g 9.81, distance 10
        // and height 0 it gives 160000 - 9623.6 = 150376.4, so sqrt is about 387.8, the low angle
        // is atan2(12.2, 98.1), about 7.1 degrees, and the high angle is about 82.9.
        float inside = v2 * v2 - g * (g * distance * distance + 2 * deltaY * v2);
        if (inside < 0f) {
            // не хватает скорости — возвращаем направление без расчёта угла
            return toTarget.normalized * launchSpeed;
        }

        float sqrt = Mathf.Sqrt(inside);
        float angleLow = Mathf.Atan2(v2 - sqrt, g * distance); // обычная (низкая) траектория
        float angleHigh = Mathf.Atan2(v2 + sqrt, g * distance); // высокая траектория
        float angle = highArc ? angleHigh : angleLow;

        return horizontal.normalized * (Mathf.Cos(angle) * launchSpeed) + Vector3.up * (Mathf.Sin(angle) * launchSpeed);
    }
}
