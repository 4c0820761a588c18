/*
 * Damages enemies that stay inside the satellite's trigger. Hits are limited by one cooldown per
 * satellite. Each hit deals a percentage of the average card damage. Without stealHealth it shows
 * a meteor particle. With stealHealth it shows particles at the base and at the enemy and heals
 * the base.
 */
using UnityEngine;

public class SmashSatellite : RevolvedSatellite
{
    public bool stealHealth;
    public float percentDamage = 0.05f;
    public float attackBetweenDelay = 0.15f;
    /// <summary>
    /// One timestamp for the whole satellite, so several enemies in contact share a cooldown
    /// instead of each being hit at the rate set by attackBetweenDelay.
    /// </summary>
    float nextDelay;

    private void OnTriggerStay2D(Collider2D coll)
    {
        if (coll.CompareTag("Enemy") && Time.time > nextDelay)
        {
            if (stealHealth == false)
            {
                SoundManager.Instance.SmashSatelliteSound();
                GameObject particle = particleObjectPooler.GetPooledObject("meteor", coll.transform.position, Quaternion.identity);
                particleObjectPooler.DisableParticleSystem(particle, 1f);
            }

            nextDelay = Time.time + attackBetweenDelay;
            Enemy enemy = coll.GetComponent<Enemy>();
            // With percentDamage 0.05 and an average damage of 50, each hit deals 2.5.
            enemy.TakeDamage(CardInfoManager.Instance.bringAverageDamage() * percentDamage);

            if (stealHealth)
            {
                SoundManager.Instance.StealHealthSound();
                GameObject baseParticle = particleObjectPooler.GetPooledObject("Steal_Base", 
                                                                                new Vector3(0, -2.88f, 0), 
                                                                                Quaternion.identity);

                particleObjectPooler.DisableParticleSystem(baseParticle, 1f);
                GameObject enemyParticle = particleObjectPooler.GetPooledObject("Steal_Enemy", coll.transform.position, Quaternion.identity);
                particleObjectPooler.DisableParticleSystem(enemyParticle, 1f);
                // Each hit heals 0.5% of the final max HP; a max of 1000 gives 5 per hit.
                // ResetHpBar then redraws the bar.
                gameManager.currentBaseHp += gameManager.GetFinalBaseMaxHP() * 0.005f;
                gameManager.ResetHpBar();
            }
        }
    }
}
