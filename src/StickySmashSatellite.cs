/*
 * Slows enemies in contact by calling StickyState with stickySpeed. A sound and a "Sticky"
 * particle play on each application, and one cooldown per satellite limits how often they fire.
 */
using UnityEngine;

public class StickySmashSatellite : RevolvedSatellite
{
    public float stickySpeed = 0.1f;
    public float betweenDelay = 0.3f;
    float nextDelay;

    private void OnTriggerStay2D(Collider2D coll)
    {
        if (coll.CompareTag("Enemy") && Time.time > nextDelay)
        {
            SoundManager.Instance.StickySound();
            GameObject particle = particleObjectPooler.GetPooledObject("Sticky", coll.transform.position, Quaternion.identity);
            particleObjectPooler.DisableParticleSystem(particle, 1f);

            // With betweenDelay 0.3 the effect is reapplied at most about three times a second,
            // shared among all touching enemies.
            nextDelay = Time.time + betweenDelay;
            Enemy enemy = coll.GetComponent<Enemy>();
            enemy.StickyState(stickySpeed);
        }
    }
}
