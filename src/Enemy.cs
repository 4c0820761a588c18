/*
 * Base behaviour for pooled enemies. On each spawn it scales stats from stage, theme, loss count
 * and continue values held by DataManager and GameManager, resets speed and clears leftover buff
 * effects. It then reacts to hits, slows, damage-amplifying debuffs, knockback and ally buffs.
 * Subclasses add movement and attacks from OnObjectSpawn and read finalDamage, speed and
 * attackDelayBuffAmount, which the timers here change. Awake must run first because it caches the
 * managers, health bar and animator that later calls use, and OnDisable stops every coroutine and
 * resets timer flags so a reused enemy starts clean.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lanvabex;

public class Enemy : MonoBehaviour, IPooledObject {
    /// <summary>
    /// Remaining health; reset to finalMaxHp on spawn and clamped back to it whenever SetHpBar
    /// runs.
    /// </summary>
    [HideInInspector]
    public float currentHp;

    /// <summary>
    /// Values named final are recomputed from the basic values by SetEnemyAbility on every spawn,
    /// so changes made to them last only until the enemy is reused.
    /// </summary>
    [HideInInspector]
    public float finalMaxHp;

    [HideInInspector]
    public float finalDamage;

    /// <summary>
    /// Flat reduction subtracted from each hit in TakeDamage.
    /// </summary>
    [HideInInspector]
    public float finalDP;

    [HideInInspector]
    public Money finalGold;

    /// <summary>
    /// Unslowed speed captured in Awake; every reset of speed starts again from this value.
    /// </summary>
    [HideInInspector]
    public float originalSpeed;

    [HideInInspector]
    public Transform hpBar;

    [HideInInspector]
    public Animator enemyAnimator;

    [HideInInspector]
    public GameManager gameManager;

    [HideInInspector]
    public CardManager cardManager;

    /// <summary>
    /// Sum of active attack-delay buff fractions; subclasses multiply their attack wait by 1 minus
    /// this and their lunge speed by 1 plus this.
    /// </summary>
    [HideInInspector]
    public float attackDelayBuffAmount;

    /// <summary>
    /// Set while a slow or damage debuff timer runs, so repeat calls only refresh the time instead
    /// of starting a second coroutine.
    /// </summary>
    bool stickyState = false;
    bool trashState = false;
    /// <summary>
    /// Extra fraction of incoming damage while the debuff is on: 0.25 turns a 40-point hit into 50
    /// before defense.
    /// </summary>
    float trash_increaseDamageAmount = 0f;

    protected ObjectPooler particleObjectPooler;

    public bool boss;
    public bool notBuffed;
    public bool trash;
    public bool box;
    public float basicMaxHp;
    public float basicDamage;
    public float basicDP;
    public Money basicGold;
    public float exp;
    public float speed;
    public float knockBackResistance;
    public string destroyParticleName;

    private string hpBarString = "hp_fg";
    private string animatorString = "gfx";

    /// ////////// ////////// SKILLED ENEMY ////////// //////////
    float stickyTime = 0f;
    float trashTime = 0f;
    SpriteRenderer hpfg = null;
    float damageBuffTime = 0f;
    bool damageBuffActivated = false;
    float attackDelayBuffTime = 0f;
    bool attackDelayBuffActivated = false;
    /// <summary>
    /// Buff particles parented to this enemy, kept so OnObjectSpawn can detach and deactivate any
    /// still attached when the enemy was disabled mid-buff.
    /// </summary>
    List<GameObject> buffList = new List<GameObject>();

    /// <summary>
    /// Reads speed before any slow can change it, and looks up the managers and pooler by object
    /// name, so those objects must exist in the scene. The animator child must exist too, since its
    /// lookup result is used directly.
    /// </summary>
    protected virtual void Awake() {
        originalSpeed = speed;
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
        cardManager = GameObject.Find("CardManager").GetComponent<CardManager>();
        particleObjectPooler = GameObject.Find("ParticleObjectPooler").GetComponent<ObjectPooler>();
        hpBar = FindDescendentTransform(transform, hpBarString);
        enemyAnimator = FindDescendentTransform(transform, animatorString).GetComponent<Animator>();
    }

    public virtual void OnObjectSpawn() {
        // Stats must be computed before health is filled, since currentHp copies finalMaxHp.
        SetEnemyAbility();
        // Starts from originalSpeed so a slow from the previous life does not carry over.
        speed = originalSpeed * (1f - cardManager.card_enemyMoveSlow);
        currentHp = finalMaxHp;
        SetHpBar();
        // Buff particles still attached from a previous life are unparented and deactivated before
        // reuse.
        if (buffList.Count > 0) {
            for (int i = 0; i < buffList.Count; i++) {
                buffList[i].transform.parent = null;
                buffList[i].SetActive(false);
            }
            buffList.Clear();
        }
    }

    /// <summary>
    /// StopAllCoroutines ends slow, debuff, buff and knockback timers before they reach their own
    /// cleanup, so their state is reset here; left true, the flags would stop the next StickyState
    /// or TrashState call from starting a timer.
    /// </summary>
    private void OnDisable() {
        // for skilled enemy
        StopAllCoroutines();
        speed = originalSpeed * (1f - cardManager.card_enemyMoveSlow);
        stickyTime = 0f;
        if (hpfg != null)
            hpfg.color = Color.red;
        stickyState = false;
        trashState = false;
        trash_increaseDamageAmount = 0f;
        attackDelayBuffAmount = 0f;
        // finalDamage is not lowered here; SetEnemyAbility overwrites it on the next spawn.
        damageBuffActivated = false;
        attackDelayBuffActivated = false;
    }

    void SetEnemyAbility() {
        // Each stat multiplies its basic value by linear stage growth, theme bonus, a GameManager
        // ratio, a 1% cut per recorded loss and the continue bonus. Example: basicMaxHp 100, stage
        // 10, growth 0.1, no theme or continue bonus, ratio 1 and 5 losses gives 100 × 2 × 0.95 =
        // 190.
        finalMaxHp = basicMaxHp * (1 + DataManager.Instance.currentStage * gameManager.enemyStrengthIncreaseRatio) * (1f + gameManager.IncreaseEnemyAbilityByTheme())
            * gameManager.enemyDefenseStrengthRatio * (1 - 0.01f * DataManager.Instance.loseCount) * (1f + gameManager.continueStengthValue);

        // Attack alone also gets the cycle bonus.
        finalDamage = basicDamage * (1f + DataManager.Instance.currentStage * gameManager.enemyStrengthIncreaseRatio) * (1f + gameManager.IncreaseEnemyAbilityByTheme())
            * gameManager.enemyAttackStrengthRatio * (1 - 0.01f * DataManager.Instance.loseCount) * (1f + gameManager.continueStengthValue) * (1f + gameManager.IncreaseEnemyAttackAbilityByCycle());

        // Defense uses the defense ratio plus a fixed 0.30 factor.
        finalDP = basicDP * (1f + DataManager.Instance.currentStage * gameManager.enemyStrengthIncreaseRatio) * (1f + gameManager.IncreaseEnemyAbilityByTheme())
            * gameManager.enemyDefenseStrengthRatio * (1 - 0.01f * DataManager.Instance.loseCount) * 0.30f * (1f + gameManager.continueStengthValue);

        // Gold grows with its own stage ratio and only 35% of the continue bonus.
        finalGold = basicGold * (1f + DataManager.Instance.currentStage * gameManager.enemyGetGoldIncreaseRatio) * (1f + gameManager.continueStengthValue * 0.35f);
    }

    /// <summary>
    /// Clamps overflowing health, such as after a heal, then scales the bar's x to the health
    /// fraction: 30 of 120 hp gives 0.25.
    /// </summary>
    public void SetHpBar() {
        if (currentHp > finalMaxHp)
            currentHp = finalMaxHp;
        if (hpBar == null)
            return;
        hpBar.localScale = new Vector3(currentHp / finalMaxHp, hpBar.localScale.y, hpBar.localScale.z);
    }

    public virtual void TakeDamage(float damage) {
        // An enemy already back in its pool takes no more hits, so a list gathered before a boss
        // clears the field pays nobody twice.
        if (!gameObject.activeSelf)
            return;
        // Defense is subtracted after the debuff multiplier and each hit removes at least 1: 50
        // damage with a 0.2 debuff against 20 defense removes 40, while 10 damage against 20
        // defense still removes 1.
        currentHp -= Mathf.Max((damage * (1f + trash_increaseDamageAmount)) - finalDP, 1f);
        if (enemyAnimator != null && gameObject.activeSelf)
            enemyAnimator.SetTrigger("Damaged");
        if (hpBar != null)
            SetHpBar();
        if (currentHp <= 0f) {
            // Reward is this enemy's gold scaled by card, tower skill and upgrade multipliers,
            // added to the stage total before the UI refresh.
            gameManager.currentStageGetMoney = gameManager.currentStageGetMoney + (finalGold *
                (1f + cardManager.card_getGoldIncrease) * (1f + gameManager.towerSkill_getGoldAmountUp) * (1f + UpgradeManager.upgrade_increaseGetGoldAmount));
            gameManager.SetExp(exp);
            if (box)
                gameManager.getBoxFromThisStage++;
            gameManager.SetIngameText();
            // The death particle is disabled through the pooler after 2 seconds.
            GameObject deadObject = particleObjectPooler.GetPooledObject(destroyParticleName, transform.position, Quaternion.identity);
            particleObjectPooler.DisableParticleSystem(deadObject, 2f);
            // Boss is checked first; a plain enemy is one that is none of boss, trash or box, then
            // trash is checked before box.
            if (boss) {
                SoundManager.Instance.EnemyBossDeathSound();
                gameManager.EnemyBossDie();
            }
            else if (!boss && !trash && !box)
                SoundManager.Instance.EnemyNormalDeathSound();
            else if (trash)
                SoundManager.Instance.EnemyTrashDeathSound();
            else if (box)
                SoundManager.Instance.BoxDeathSound();

            // Deactivation runs OnDisable, and the activeSelf check at the top blocks any further
            // hits.
            gameObject.SetActive(false);
        }
    }

    /// ////////// ////////// SKILLED ENEMY ////////// //////////
    public void StickyState(float stickySpeed) {
        // Each call refreshes the timer to 0.75 s and keeps the strongest slow, since the lower of
        // the new and current speed wins.
        stickyTime = 0.75f;
        speed = Mathf.Min(stickySpeed, speed);
        // Coroutines can only start on an active object, and only one sticky timer runs at a time.
        if (!stickyState && gameObject.activeSelf) {
            StartCoroutine(StickyTimer());
        }
        stickyState = true;
    }

    IEnumerator StickyTimer() {
        // Counts down in 0.1 s steps, so a fresh 0.75 s lasts about eight ticks; refreshes during
        // the wait extend it.
        while (stickyTime > 0) {
            yield return new WaitForSeconds(0.1f);
            stickyTime -= 0.1f;
        }
        EscapeStickyState();
    }

    void EscapeStickyState() {
        // Restores the card-slowed base speed, not any speed from before the slow.
        speed = originalSpeed * (1f - cardManager.card_enemyMoveSlow);
        stickyState = false;
    }

    public void TrashState(float trashAmount, Color debuffedColor) {
        // Works like the slow: the latest amount replaces the old one and the 0.5 s timer
        // restarts.
        trashTime = 0.5f;
        trash_increaseDamageAmount = trashAmount;
        if (hpBar != null) {
            // The bar renderer is cached so EscapeTrashState and OnDisable can set its colour back
            // to red.
            hpfg = hpBar.GetComponent<SpriteRenderer>();
            if (hpfg != null)
                hpfg.color = debuffedColor;
        }
        if (!trashState && gameObject.activeSelf) {
            StartCoroutine(TrashTimer());
        }
        trashState = true;
    }

    IEnumerator TrashTimer() {
        while (trashTime > 0) {
            yield return new WaitForSeconds(0.1f);
            trashTime -= 0.1f;
        }
        EscapeTrashState();
    }

    void EscapeTrashState() {
        if (hpfg != null)
            hpfg.color = Color.red;
        trash_increaseDamageAmount = 0f;
        trashState = false;
    }

    /// <summary>
    /// Resistance is a fraction removed from the push: 0.3 resistance leaves 70%.
    /// </summary>
    public virtual void KnockBack(float knockbackAmount) {
        if (gameObject.activeSelf)
            StartCoroutine(KnockBackExcution(knockbackAmount * (1f - knockBackResistance)));
    }

    public virtual IEnumerator KnockBackExcution(float knockbackAmount) {
        float remainingKnockback = knockbackAmount;

        while (remainingKnockback > 0f) {
            // Speed follows remaining distance to the power 1.5, floored at 0.5 so the last
            // stretch still finishes: with 2 units left it moves about 7.1 units per second along
            // the enemy's own up axis.
            float interpolation = Mathf.Pow(Mathf.Max(remainingKnockback, 0.5f), 1.5f);
            transform.Translate(Vector3.up * Time.deltaTime * interpolation * 2.5f);
            // Subtracts exactly what was moved, so total travel is the requested amount plus at
            // most one frame's overshoot.
            remainingKnockback -= Time.deltaTime * interpolation * 2.5f;
            yield return null;
        }
    }

    public void ActivateDamageBuff(float addTime, float buffAmount) {
        // Enemies marked notBuffed ignore ally buffs.
        if (notBuffed)
            return;
        StartCoroutine(ActivatingDamageBuff(addTime, buffAmount));
    }

    IEnumerator ActivatingDamageBuff(float addTime, float buffAmount) {
        // A second buff while one runs only resets the remaining time; amounts do not stack and
        // the first buff's amount is the one later removed.
        if (damageBuffActivated) {
            damageBuffTime = addTime;
        }
        else {
            Debug.Log("buffOn");
            damageBuffActivated = true;
            damageBuffTime = addTime;
            // Raises damage by a fraction: 0.5 turns 100 into 150.
            finalDamage = finalDamage + (finalDamage * buffAmount);

            GameObject buff = particleObjectPooler.GetPooledObject("buff2", transform.position, Quaternion.identity);
            buff.transform.SetParent(transform);
            buffList.Add(buff);
            ParticleSystem particleBuff = buff.GetComponent<ParticleSystem>();
            // The emitter radius is half the width of the child named body, so that child must
            // exist.
            SpriteRenderer bodySp = FindDescendentTransform(transform, "body").GetComponent<SpriteRenderer>();
            var editableShape = particleBuff.shape;
            editableShape.radius = bodySp.bounds.size.x * 0.5f;

            // Ticks in 0.2 s steps; refreshes from later calls keep it running.
            while (damageBuffTime > 0f) {
                damageBuffTime -= 0.2f;
                yield return new WaitForSeconds(0.2f);
            }
            Debug.Log("buffOff");
            damageBuffActivated = false;
            damageBuffTime = 0f;
            // Dividing by 1 plus the amount undoes the raise: 150 / 1.5 = 100.
            if (1f + buffAmount != 0f)
                finalDamage = finalDamage / (1f + buffAmount);
            else
                finalDamage = finalDamage - (finalDamage * buffAmount);

            // Detached before deactivation so it is not left under this enemy's hierarchy.
            buff.transform.parent = null;
            buff.SetActive(false);
            buffList.Remove(buff);
        }
    }
    public void ActivateAttackDelayBuff(float addTime, float buffAmount) {
        if (notBuffed)
            return;
        StartCoroutine(ActivatingAttackDelayBuff(addTime, buffAmount));
    }
    IEnumerator ActivatingAttackDelayBuff(float addTime, float buffAmount) {
        if (attackDelayBuffActivated) {
            attackDelayBuffTime = addTime;
        }
        else {
            attackDelayBuffActivated = true;
            attackDelayBuffTime = addTime;
            // Amounts add rather than multiply, and the same amount is subtracted when the timer
            // ends.
            attackDelayBuffAmount = attackDelayBuffAmount + buffAmount;

            GameObject buff = particleObjectPooler.GetPooledObject("buff1", transform.position, Quaternion.identity);
            buff.transform.SetParent(transform);
            buffList.Add(buff);
            ParticleSystem particleBuff = buff.GetComponent<ParticleSystem>();
            SpriteRenderer bodySp = FindDescendentTransform(transform, "body").GetComponent<SpriteRenderer>();
            var editableShape = particleBuff.shape;
            editableShape.radius = bodySp.bounds.size.x * 0.5f;

            while (attackDelayBuffTime > 0f) {
                attackDelayBuffTime -= 0.2f;
                yield return new WaitForSeconds(0.2f);
            }
            attackDelayBuffActivated = false;
            attackDelayBuffTime = 0f;
            attackDelayBuffAmount = attackDelayBuffAmount - buffAmount;

            buff.transform.parent = null;
            buff.SetActive(false);
            buffList.Remove(buff);
        }
    }

    /// <summary>
    /// Depth-first search in child order: a matching child is returned before its own children are
    /// searched, a non-matching child with children is searched recursively, and null means no
    /// descendant has the name. The root itself is never tested.
    /// </summary>
    public Transform FindDescendentTransform(Transform searchTransform, string descendantName) {
        Transform foundTransform = null;
        int childCount = searchTransform.childCount;
        for (int i = 0; i < childCount; i++) {
            Transform childTransform = searchTransform.GetChild(i);
            if (childTransform.name == descendantName || childTransform.childCount > 0) {
                if (childTransform.name != descendantName && childTransform.childCount > 0) {
                    Transform childMatch = FindDescendentTransform(childTransform, descendantName);
                    if (childMatch == null) {
                        continue;
                    }
                    else {
                        foundTransform = childMatch;
                        break;
                    }
                }
                else {
                    foundTransform = childTransform;
                    break;
                }
            }
        }
        return foundTransform;
    }
}
