/*
 * Debuffs enemies in contact by passing increaseDamageAmount and debuffedColor to TrashState. One
 * cooldown per satellite limits how often this happens.
 */
using UnityEngine;

public class TrashSatellite : RevolvedSatellite
{
    public Color debuffedColor;
    public float increaseDamageAmount = 0.5f;
    public float betweenDelay = 0.3f;
    float nextDelay;

    private void OnTriggerStay2D(Collider2D coll)
    {
        if (coll.CompareTag("Enemy") && Time.time > nextDelay)
        {
            SoundManager.Instance.TrashSatelliteSound();
            Enemy enemy = coll.GetComponent<Enemy>();

            // The cooldown is set before the debuff is applied and is shared among all enemies
            // touching the satellite.
            nextDelay = Time.time + betweenDelay;
            enemy.TrashState(increaseDamageAmount, debuffedColor);
        }
    }
}
