/*
 * An enemy that walks down to a goal height in MovePosition, then repeatedly buffs nearby enemies
 * in UseBuff until it finds itself at or above maxY, which sends it back to MovePosition.
 * OnObjectSpawn sets maxY once per spawn; each MovePosition run picks a fresh currentGoalY.
 */
using Lanvabex;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuffEnemy : Enemy
{
    public float minimumGoalY = 2.0f;   // 최소 생포 Y값
    public float buffAmount = 1.0f;  // 적에게 주는 데버프 량
    public float buffConsistanceTime = 3.0f;  // 적에게 데버프를 주는 시간
    public float buffRadius = 2.0f;     // 반경
    public float useBuffDelay = 4.0f;   // 버프 사용 주기
    public string buffEffectName;    // 버프가 적에게 사용될 때의 이펙트
    public int buffType;

    ObjectPooler objectPooler;
    float maxY;
    float currentGoalY;

    protected override void Awake()
    {
        base.Awake();
        objectPooler = GameObject.Find("ParticleObjectPooler").GetComponent<ObjectPooler>();
    }

    public override void OnObjectSpawn()
    {
        base.OnObjectSpawn();
        // Upper edge of the goal band: with minimumGoalY 2.0, maxY is 2.4.
        maxY = minimumGoalY * 1.2f;
        StartCoroutine(MovePosition());
    }

    IEnumerator MovePosition()
    {
        if (!boss)
        {
            // Ordinary enemies stop somewhere between 2.0 and 2.4 with the defaults; bosses stop
            // exactly at minimumGoalY.
            currentGoalY = Random.Range(minimumGoalY, maxY);
        }
        else
        {
            currentGoalY = minimumGoalY;
        }
        while (transform.position.y >= currentGoalY)
        {
            // The card slow bonus scales speed: card_enemyMoveSlow 0.3 moves at 70% of speed.
            transform.Translate(Vector3.down * Time.deltaTime * speed * (1.0f - cardManager.card_enemyMoveSlow));
            yield return null;
        }

        // 버프 사용 시작
        StartCoroutine(UseBuff());
    }

    IEnumerator UseBuff()
    {
        // Checked once per cycle; if the enemy has been pushed up to maxY or above, the loop ends
        // and it walks back down.
        while (transform.position.y < maxY)
        {
            yield return new WaitForSeconds(1.0f);
            SoundManager.Instance.EnemyBuffSound();
            GameObject effect = objectPooler.GetPooledObject(buffEffectName, transform.position, Quaternion.identity);
            objectPooler.DisableParticleSystem(effect, 2.0f);
            float gapTime = 0.0f;
            yield return new WaitForSeconds(gapTime);
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            for (int i = 0; i < enemies.Length; i++)
            {
                // Strictly inside buffRadius; anything tagged Enemy counts, this object included
                // if it carries that tag.
                if (Vector3.Distance(enemies[i].transform.position, transform.position) < buffRadius)
                {
                    Enemy enemy = enemies[i].GetComponent<Enemy>();
                    if (enemy != null)
                    {
                        // buffType 0 buffs attack delay and 1 buffs damage; any other value sends
                        // no buff.
                        if (buffType == 0)
                        {
                            enemy.ActivateAttackDelayBuff(buffConsistanceTime, buffAmount);
                        }
                        else if (buffType == 1)
                        {
                            enemy.ActivateDamageBuff(buffConsistanceTime, buffAmount);
                        }
                    }
                }
            }
            // A full cycle is the 1-second lead-in plus this wait, 5 seconds with the defaults.
            yield return new WaitForSeconds(useBuffDelay - gapTime);
        }
        // 화면 안에 들어왔으면 다시 정상위치로
        StartCoroutine(MovePosition());
    }
}
