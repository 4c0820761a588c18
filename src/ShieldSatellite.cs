/*
 * Destroys enemy bullets that touch the shield. It plays a sound, spawns a pooled "tb" particle
 * where the bullet was, deactivates the bullet so that its pool can reuse it, and hides the
 * particle after one second.
 */
using UnityEngine;

public class ShieldSatellite : RevolvedSatellite
{
    private void OnTriggerStay2D(Collider2D coll)
    {
        if (coll.CompareTag("EnemyBullet"))
        {
            SoundManager.Instance.ShieldBulletSound();
            // The particle is placed before the bullet is deactivated, using the bullet's last
            // position.
            GameObject particle = particleObjectPooler.GetPooledObject("tb", coll.transform.position, Quaternion.identity);
            coll.gameObject.SetActive(false);
            particleObjectPooler.DisableParticleSystem(particle, 1f);
        }
    }
}
