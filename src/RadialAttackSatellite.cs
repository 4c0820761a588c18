using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fires a ring of bullets from a revolving satellite. Start begins a coroutine that checks every
/// 0.1 seconds whether shootDelay has passed and the satellite is on its path. If so, it spawns one
/// pooled bullet per shootPos, using that point's position and rotation. Each bullet is given the
/// homing flag, speed, and a share of the average card damage.
/// </summary>
public class RadialAttackSatellite : RevolvedSatellite
{
    ObjectPooler bulletObjectPooler;
    public Transform[] shootPos;
    public string bulletType;
    public bool homing;

    /// <summary>
    /// Counts up 0.1 for each tick and is reset to 0 on each volley.
    /// </summary>
    float currentReloadStartTime;
    /// <summary>
    /// Time.time after which the next volley may fire.
    /// </summary>
    float nextDelay;

    public float shootDelay = 1f;
    public float damagePercent = 0.1f;
    public float bulletSpeed = 6f;

    protected override void Awake()
    {
        base.Awake();

        bulletObjectPooler = GameObject.Find("BulletObjectPooler").GetComponent<ObjectPooler>();
    }

    protected override void Start()
    {
        base.Start();

        StartCoroutine(CalculateCurrentTowerReloadStartTime());
    }

    IEnumerator CalculateCurrentTowerReloadStartTime()
    {
        while (true)
        {
            currentReloadStartTime += 0.1f;

            // isOutside comes from RevolvedSatellite, so the satellite does not fire while it
            // rests off its path. Because of the 0.1 second polling, a shot can come up to one
            // tick after the delay has passed.
            if (Time.time > nextDelay && isOutside == false)
            {
                // A satellite with more than one muzzle plays the multi-shot sound once per volley
                // instead of the single-bullet sound.
                if (shootPos.Length > 1)
                {
                    SoundManager.Instance.MultiShotSound(0);
                }
                else
                {
                    SoundManager.Instance.TowerBulletSound(2);
                }

                currentReloadStartTime = 0;
                nextDelay = Time.time + shootDelay;

                for (int i = 0; i < shootPos.Length; i++)
                {
                    GameObject bullet = bulletObjectPooler.GetPooledObject(bulletType, shootPos[i].position, shootPos[i].rotation);
                    bullet.transform.localScale = transform.localScale;

                    Bullet bulletComp = bullet.GetComponent<Bullet>();
                    bulletComp.homing = homing;
                    // With damagePercent 0.1 and an average damage of 50, each bullet deals 5.
                    bulletComp.bulletDamage = CardInfoManager.Instance.bringAverageDamage() * damagePercent;
                    bulletComp.bulletSpeed = bulletSpeed;
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }
}
