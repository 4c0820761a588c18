/*
 * Enemy bullet that moves along its own down axis each physics step; touching the base damages the
 * player, and it deactivates on the base, end line or barriers.
 */
using UnityEngine;

public class EnemyProjectile : Bullet {
    protected override void FixedUpdate() {
        transform.Translate(Vector3.down * Time.fixedDeltaTime * bulletSpeed);
    }

    protected override void OnTriggerEnter2D(Collider2D coll) {
        if (coll.CompareTag("Base")) {
            GameManager scripts = GameObject.Find("GameManager").GetComponent<GameManager>();
            // Integer Random.Range excludes its upper bound, so this picks 1 or 2.
            SoundManager.Instance.BulletHittedSound(Random.Range(1, 3));
            scripts.TakePlayerDamage(bulletDamage);
            gameObject.SetActive(false);
        }
        if (coll.CompareTag("Endline")) {
            gameObject.SetActive(false);
        }
        if(coll.CompareTag("Barrier")) {
            SoundManager.Instance.ShieldBulletSound();
            gameObject.SetActive(false);
        }
    }
}
