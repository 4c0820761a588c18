/*
 * Drops mines from a revolving satellite at random intervals. Start begins an endless coroutine
 * that plays a sound, takes a mine from the bullet pool at the satellite's position, matches its
 * scale, and sets its damage to a fraction of the average card damage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MineSatellite : RevolvedSatellite
{
    ObjectPooler bulletObjectPooler;
    public string mineType;
    public float spawnDelay = 1f;
    public float damagePercent = 0.2f;

    protected override void Awake()
    {
        base.Awake();

        // The pool is found by object name, so the scene needs a GameObject named
        // BulletObjectPooler that has an ObjectPooler.
        bulletObjectPooler = GameObject.Find("BulletObjectPooler").GetComponent<ObjectPooler>();
    }

    protected override void Start()
    {
        base.Start();

        StartCoroutine(SpawnMine());
    }

    IEnumerator SpawnMine()
    {
        while (true)
        {
            SoundManager.Instance.DumpMineSound();
            GameObject mine = bulletObjectPooler.GetPooledObject(mineType, transform.position, Quaternion.identity);
            mine.transform.localScale = transform.localScale;

            Bullet mineComp = mine.GetComponent<Bullet>();
            // With damagePercent 0.2 and an average damage of 50, each mine deals 10.
            mineComp.bulletDamage = CardInfoManager.Instance.bringAverageDamage() * damagePercent;

            // The wait is drawn between 0.2 and 1.8 times spawnDelay, so the default of 1 gives
            // gaps of 0.2 to 1.8 seconds that average one second.
            yield return new WaitForSeconds(Random.Range(spawnDelay * 0.2f, spawnDelay * 1.8f));
        }
    }
}
