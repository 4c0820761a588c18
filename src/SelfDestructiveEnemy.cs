/*
 * Enemy that keeps moving down every physics step and, on reaching the base, explodes, damages the
 * player and deactivates itself.
 */
using UnityEngine;
using Lanvabex;

public class SelfDestructiveEnemy : Enemy {
    public string explosionParticleName;

    void FixedUpdate() {
        transform.Translate(Vector3.down * Time.fixedDeltaTime * speed * (1f - cardManager.card_enemyMoveSlow));
    }

    private void OnTriggerEnter2D(Collider2D coll) {
        if (coll.CompareTag("Base")) {
            GameObject deadObject = particleObjectPooler.GetPooledObject(explosionParticleName, transform.position, Quaternion.identity);
            if (!trash)
                SoundManager.Instance.InstantkillSound();
            else
                SoundManager.Instance.EnemyTrashDeathSound();
            particleObjectPooler.DisableParticleSystem(deadObject, 2f);
            // Uses the unscaled basicDamage and skips TakeDamage, so no gold or experience is
            // awarded.
            gameManager.TakePlayerDamage(basicDamage);
            gameObject.SetActive(false);
        }
    }
}
