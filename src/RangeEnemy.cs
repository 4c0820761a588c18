/*
 * Enemy that walks down to a random stopping height, then fires volleys from every child of its
 * shotPos object while it stays below its ceiling; being pushed above it restarts the walk.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lanvabex;

public class RangeEnemy : Enemy {
    ObjectPooler objectPooler;

    [HideInInspector]
    public Transform shotPosParent;
    [HideInInspector]
    public Transform[] shotPos;

    float maxY;
    float currentGoalY;

    public string projectileName;
    public float shootDelay = 1f;
    public float projectileSpeed = 10f;
    public int shootCount = 1;
    public float minimumGoalY = 3.0f;

    string shotPosParentString = "shotPos";

    protected override void Awake() {
        base.Awake();
        objectPooler = GameObject.Find("BulletObjectPooler").GetComponent<ObjectPooler>();
        shotPosParent = FindDescendentTransform(transform, shotPosParentString);
        // Shot points are fixed at Awake from the direct children of that object, which must
        // exist.
        shotPos = new Transform[shotPosParent.childCount];
        for (int i = 0; i < shotPosParent.childCount; i++)
            shotPos[i] = shotPosParent.GetChild(i).GetComponent<Transform>();
    }

    public override void OnObjectSpawn() {
        base.OnObjectSpawn();
        maxY = minimumGoalY * 1.2f;
        StartCoroutine(MovePosition());
    }
    IEnumerator MovePosition() {
        if (!boss)
            currentGoalY = Random.Range(minimumGoalY, maxY);
        else
            currentGoalY = minimumGoalY;

        while (this.transform.position.y >= currentGoalY) {
            transform.Translate(Vector3.down * Time.deltaTime * speed * (1f - cardManager.card_enemyMoveSlow));
            yield return null;
        }

        StartCoroutine(NormalShootProjectile());
    }
    IEnumerator NormalShootProjectile() {
        // The first volley comes 1 s after stopping.
        yield return new WaitForSeconds(1f);
        while (this.transform.position.y < maxY) {
            // Each volley is shootCount bursts 0.15 s apart, one bullet per shot point: 3 bursts
            // from 2 points gives 6 bullets over 0.3 s.
            for (int j = 0; j < shootCount; j++) {
                if (j != 0)
                    yield return new WaitForSeconds(0.15f);
                if (boss)
                    SoundManager.Instance.BossBulletShotSound();
                else if (shotPos.Length >= 4)
                    SoundManager.Instance.EnemyRangeAttackSound(true);
                else
                    SoundManager.Instance.EnemyRangeAttackSound(false);
                for (int i = 0; i < shotPos.Length; i++) {
                    GameObject bullet = objectPooler.GetPooledObject(projectileName, shotPos[i].position, shotPos[i].rotation);
                    EnemyProjectile bulletScripts = bullet.GetComponent<EnemyProjectile>();

                    // Damage and speed are set on each bullet after it is taken from the pool,
                    // replacing values from its last use.
                    bulletScripts.bulletDamage = finalDamage;
                    bulletScripts.bulletSpeed = projectileSpeed;
                }
            }
            // The delay between volleys shrinks by the attack-delay buff fraction.
            yield return new WaitForSeconds(shootDelay * (1f - attackDelayBuffAmount));
        }
        yield return null;
        StartCoroutine(MovePosition());
    }
}
