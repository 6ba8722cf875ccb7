/*
 * Holds the player's health, lowers it on damage, shows the damage dialog on the first hit, and
 * passes the remaining fraction to the lives display.
 */
using TMPro;
using UnityEngine;

public class PlayerManager : MonoBehaviour, IDamagable {
    float maxHealth;
    public float health;

    public static PlayerManager instance;
    bool gotDamaged;


    void Awake() {
        maxHealth = health;
        instance = this;
    }

    public void TakeDamage(float damage) {
        // Damage that would bring health to 0 or below sets it to exactly 0 and triggers defeat;
        // for example, 5 damage at 5 health ends at 0.
        if (health - damage > 0) {
            health -= damage;
        }
        else {
            health = 0;
            Defeat();
        }

        if (!gotDamaged) {
            DialogScreensManager.instance.StartDialog(DialogScreensManager.instance.damageDialog);
        }
        gotDamaged = true;
        // The display gets a fraction of the starting health, for example 30 of 100 gives 0.3.
        LivesDisplay.SetLevel(health / maxHealth);
    }

    void Defeat() {
        GameManager.LevelLost();
    }
}
