/*
 * Enemy that walks down to a stopping height, then loops: waits, lunges to y -4, damages the
 * player and eases back. Leaving the band below maxY or being knocked back ends the loop, which
 * restarts the walk a frame later. Attack-delay buffs shorten the wait and speed up the lunge.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lanvabex;

public class MeleeEnemy : Enemy {
    float maxY;
    float currentGoalY;
    Vector3 currentPos;
    Vector3 attackPos;

    bool cantAttack = false;

    public float minimumGoalY = -2.3f;
    public float attackDelay = 0.6f;
    public float attackSpeed = 5f;

    public override void OnObjectSpawn() {
        // The attack band is 0.25 units deep: the default -2.3 gives a ceiling of -2.05.
        base.OnObjectSpawn(); maxY = minimumGoalY + 0.25f; cantAttack = false;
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
        currentPos = transform.position;
        attackPos = new Vector3(transform.position.x, -4f, transform.position.z);
        StartCoroutine(Attack());
    }
    IEnumerator Attack() {
        float lerpVal = 0f;
        float delayVal = 0f;
        while ((this.transform.position.y < maxY) && !cantAttack) {
            delayVal = 0f;
            lerpVal = 0f;
            // The wait shrinks with the buff: 0.6 s with a 0.5 buff becomes 0.3 s.
            while (attackDelay * (1f - attackDelayBuffAmount) > delayVal && (this.transform.position.y < maxY) && !cantAttack) {
                delayVal += Time.deltaTime;
                yield return null;
            }
            while (lerpVal <= 1f && (this.transform.position.y < maxY) && !cantAttack) {
                // Squared easing makes the lunge accelerate; at attackSpeed 5 with no buff it
                // takes about 0.2 s each way.
                lerpVal += Time.deltaTime * attackSpeed * (1f + attackDelayBuffAmount);
                float interpolation = Mathf.Pow(lerpVal, 2f);
                transform.position = Vector3.Lerp(currentPos, attackPos, interpolation);
                yield return null;
            }

            // Damage lands only if the lunge finished without leaving the band or being knocked
            // back.
            if ((this.transform.position.y < maxY) && !cantAttack) {
                SoundManager.Instance.EnemyMeleeAttackSound();
                gameManager.TakePlayerDamage(finalDamage);
            }

            while (lerpVal >= 0f && (this.transform.position.y < maxY) && !cantAttack) {
                lerpVal -= Time.deltaTime * attackSpeed * (1f + attackDelayBuffAmount);
                float interpolation = Mathf.Pow(Mathf.Max(lerpVal, 0f), 2f);
                transform.position = Vector3.Lerp(currentPos, attackPos, interpolation);
                yield return null;
            }
        }
        yield return null;
        StartCoroutine(MovePosition());
    }

    /// <summary>
    /// Resistance is not applied here; inside the band the push also adds the distance up to maxY
    /// so the enemy leaves it: at y -2.2 with ceiling -2.05, a push of 1 becomes 1.15.
    /// </summary>
    public override void KnockBack(float knockbackAmount) {
        float knockbackPlusAmount = knockbackAmount;
        if (transform.position.y < maxY) {
            knockbackPlusAmount += maxY - transform.position.y;
            // Stops the attack loop at its next check so no hit lands during the push.
            cantAttack = true;
        }
        if (gameObject.activeSelf)
            StartCoroutine(KnockBackExcution(knockbackPlusAmount));
    }

    public override IEnumerator KnockBackExcution(float knockbackAmount) {
        float remainingKnockback = knockbackAmount;

        while (remainingKnockback > 0f) {
            float interpolation = Mathf.Pow(Mathf.Max(remainingKnockback, 0.5f), 1.5f);
            transform.Translate(Vector3.up * Time.deltaTime * interpolation * 2.5f);
            remainingKnockback -= Time.deltaTime * interpolation * 2.5f;
            yield return null;
        }
        // Attacks are allowed again once the push ends.
        cantAttack = false;
    }
}
