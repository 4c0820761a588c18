/*
 * Enemy that walks down to a random stopping height, then repeatedly heals nearby tagged enemies
 * by a share of their maximum health while it stays below its ceiling. If something pushes it
 * above that ceiling, the heal loop ends and the walk starts again, so the two coroutines
 * alternate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HealerEnemy : Enemy {
    ObjectPooler objectPooler;

    float maxY;
    float currentGoalY;

    public string healEffectName;
    public float minimumGoalY = 3.0f;
    public float healAmount = 0.3f;
    public float useHealDelay = 4.0f;
    public float healRadius = 2f;

    protected override void Awake() {
        base.Awake();
        objectPooler = GameObject.Find("ParticleObjectPooler").GetComponent<ObjectPooler>();
    }

    public override void OnObjectSpawn() {
        base.OnObjectSpawn();
        // Ceiling is 20% above the minimum goal: 3.0 gives 3.6, and goals are drawn between the
        // two.
        maxY = minimumGoalY * 1.2f;
        StartCoroutine(MovePosition());
    }
    IEnumerator MovePosition() {
        // The boss always stops at the minimum height.
        if (!boss)
            currentGoalY = Random.Range(minimumGoalY, maxY);
        else
            currentGoalY = minimumGoalY;

        while (this.transform.position.y >= currentGoalY) {
            transform.Translate(Vector3.down * Time.deltaTime * speed * (1f - cardManager.card_enemyMoveSlow));
            yield return null;
        }

        StartCoroutine(UseHeal());

    }
    IEnumerator UseHeal() {
        // With gapTime 0, each cycle takes 1 s plus useHealDelay, 5 s with the defaults.
        while (this.transform.position.y < maxY) {
            yield return new WaitForSeconds(1f);
            SoundManager.Instance.EnemyBuffSound();
            GameObject healEffect = objectPooler.GetPooledObject(healEffectName, transform.position, Quaternion.identity);
            objectPooler.DisableParticleSystem(healEffect, 2.0f);
            float gapTime = 0f;
            yield return new WaitForSeconds(gapTime);
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            for (int i = 0; i < enemies.Length; i++) {
                // Any object tagged Enemy within healRadius counts, measured centre to centre.
                if (Vector3.Distance(enemies[i].transform.position, this.transform.position) < healRadius) {
                    Enemy enemyScripts = enemies[i].GetComponent<Enemy>();
                    if (enemyScripts != null && !(enemyScripts.notBuffed)) {
                        // Bosses get 14% of the normal share: 0.3 becomes 4.2% of maximum health.
                        if (!enemyScripts.boss)
                            enemyScripts.currentHp = enemyScripts.currentHp + (enemyScripts.finalMaxHp * healAmount);
                        else
                            enemyScripts.currentHp = enemyScripts.currentHp + (enemyScripts.finalMaxHp * healAmount * 0.14f);
                        // SetHpBar clamps the raised health to the maximum.
                        enemyScripts.SetHpBar();
                        GameObject buff = particleObjectPooler.GetPooledObject("buff0", enemies[i].transform.position, Quaternion.identity);
                        ParticleSystem particleBuff = buff.GetComponent<ParticleSystem>();
                        SpriteRenderer bodySp = FindDescendentTransform(enemies[i].transform, "body").GetComponent<SpriteRenderer>();
                        var editableShape = particleBuff.shape;
                        editableShape.radius = bodySp.bounds.size.x * 0.5f;
                        particleObjectPooler.DisableParticleSystem(buff, 1f);
                    }
                }
            }

            yield return new WaitForSeconds(useHealDelay - gapTime);
        }

        StartCoroutine(MovePosition());
    }
}
