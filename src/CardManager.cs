/*
 * Runs the in-game card pick. ShuffleAndShowCard pauses time, opens the panel and fills each slot
 * with a distinct random card still below its maxLevel; the buttons stay disabled until
 * CardButtonEnable is called, which CardPanel forwards. A click applies the card through
 * ApplyCardAbility, plays the panel's Close animation and disables the buttons again.
 * CloseCardPanel then restores time and hides the panel. Picked cards either add to the public
 * card_ fields that other code reads (BuffEnemy slows by card_enemyMoveSlow) or act at once on
 * GameManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Lanvabex;

public class CardManager : MonoBehaviour
{
    public GameManager gameManager;
    public GameObject cardPanel;
    public SelectableCard[] cardProperty;
    public CardList[] cardList;
    public Text cardPanelTitleText;
    /// <summary>
    /// Number of times each card has been picked, indexed like cardProperty and created in Start,
    /// so no offer can be made before Start runs.
    /// </summary>
    int[] currentCardLevel;
    public GameObject[] satellites;
    public Animator cardPanelAnimator;
    public GameObject recoverParticle;
    public GameObject nuclearWeaponParticle;
    public GameObject invincibleParticle;

    public float card_increaseBaseHP = 0.0f;
    public float card_increaseBaseDP = 0.0f;
    public float card_baseRegeneration = 0.0f;
    public float card_upgradeAttackTower = 0.0f;
    public float card_upgradeDefenseTower = 0.0f;
    public float card_towerSkillCoolTimeReduce = 0.0f;
    public float card_upgradeWeaponDamage = 0.0f;
    public float card_upgradeWeaponAttackSpeed = 0.0f;
    public float card_upgradeReloadSpeed = 0.0f;
    public float card_weaponBulletSpeedUp = 0.0f;
    public float card_weaponBulletSizeUp = 0.0f;
    public float card_weaponBulletAddSlow = 0.0f;
    public float card_weaponBulletAddKnockback = 0.0f;
    public bool card_weaponBulletAddOneMore = false;
    public float card_weaponBulletAddInstantDeathFunction = 0.0f;
    public float card_weaponCriticalProbabilityUp = 0.0f;
    public float card_weaponDamageUpWhenBaseHpLow = 0.0f;
    public float card_enemyMoveSlow = 0.0f;
    public float card_getGoldIncrease = 0.0f;
    public float card_getExpIncrease = 0.0f;
    public float card_getBoxIncrease = 0.0f;
    public float card_satelliteSizeUp = 0.0f;

    /// <summary>
    /// Indices of the cards in the current offer, one per slot; cardList may have at most three
    /// slots.
    /// </summary>
    int[] selectedCardNumber = new int[3];
    /// <summary>
    /// Remaining invincibility in seconds, shared by every InstantlyInvincible call so that later
    /// pickups extend the countdown already running.
    /// </summary>
    float invincibleTime = 0;

    void Start()
    {
        currentCardLevel = new int[cardProperty.Length];
        InitCardPanelText();
    }

    private void InitCardPanelText()
    {
        if (SaveAndLoad.languageNum == 1) // 한글
        {
            cardPanelTitleText.text = "카드를 선택하세요!";
        }
        else
        {

            cardPanelTitleText.text = "SELECT A CARD!";
        }
    }

    public void ShuffleAndShowCard()
    {
        SoundManager.Instance.IngameCardOpenSound();
        // Time stays paused until CloseCardPanel restores it.
        SaveAndLoad.Instance.TimeScaleStopController();
        cardPanel.SetActive(true);
        SetNewCard();
    }

    void SetNewCard()
    {
        if (gameManager.spawnBoss)
        {
            // Marks card 35, which ends the stage and spawns the boss, as picked once; this keeps
            // it out of offers only when its maxLevel is 1 or less.
            currentCardLevel[35] = 1; // 보스에서 도화지는 나오지 않음.
        }
        selectedCardNumber[0] = Random.Range(0, cardProperty.Length);
        selectedCardNumber[1] = Random.Range(0, cardProperty.Length);
        selectedCardNumber[2] = Random.Range(0, cardProperty.Length);
        // Redraws all three until they are distinct and each is below its maxLevel; at least three
        // such cards must exist or this loop never exits.
        while (selectedCardNumber[0] == selectedCardNumber[1] ||
            selectedCardNumber[1] == selectedCardNumber[2] ||
            selectedCardNumber[0] == selectedCardNumber[2] ||
            currentCardLevel[selectedCardNumber[0]] >= cardProperty[selectedCardNumber[0]].maxLevel ||
            currentCardLevel[selectedCardNumber[1]] >= cardProperty[selectedCardNumber[1]].maxLevel ||
            currentCardLevel[selectedCardNumber[2]] >= cardProperty[selectedCardNumber[2]].maxLevel)
        {
            selectedCardNumber[0] = Random.Range(0, cardProperty.Length);
            selectedCardNumber[1] = Random.Range(0, cardProperty.Length);
            selectedCardNumber[2] = Random.Range(0, cardProperty.Length);
        }
        for (int i = 0; i < cardList.Length; i++)
        {
            // Copied into a per-iteration local so each listener keeps its own card; capturing i
            // would give every button the loop's final value.
            int cardNumber = selectedCardNumber[i];
            if (SaveAndLoad.languageNum == 1) // 한글
            {
                cardList[i].cardTitleText.text = cardProperty[selectedCardNumber[i]].korTitle;
                cardList[i].cardExplanationText.text = cardProperty[selectedCardNumber[i]].korExplanation;
            }
            else
            {
                cardList[i].cardTitleText.text = cardProperty[selectedCardNumber[i]].engTitle;
                cardList[i].cardExplanationText.text = cardProperty[selectedCardNumber[i]].engExplanation;
            }
            cardList[i].cardIconImage.sprite = cardProperty[selectedCardNumber[i]].cardSprite;
            // Cards 0 to 30 show the level they would reach, so a card picked twice shows Lv.3;
            // instant cards from 31 up show no level.
            if (selectedCardNumber[i] < 31)
            {
                cardList[i].cardCurrentLevel.text = "Lv." + (currentCardLevel[selectedCardNumber[i]] + 1).ToString("0");
            }
            else
            {
                cardList[i].cardCurrentLevel.text = "";
            }
            cardList[i].satellite.SetActive(cardProperty[selectedCardNumber[i]].isSatellite);
            // Drops the previous offer's listener so a click applies only the card shown now.
            cardList[i].cardButton.onClick.RemoveAllListeners();
            cardList[i].cardButton.onClick.AddListener(() => SelectCardAndApplyAbility(cardNumber));
            // Buttons stay off until CardButtonEnable is called.
            cardList[i].cardButton.enabled = false;
        }
    }
    public void CardButtonEnable()
    {
        for (int i = 0; i < cardList.Length; i++)
        {
            cardList[i].cardButton.enabled = true;
        }
    }

    void SelectCardAndApplyAbility(int cardNumber)
    {
        ApplyCardAbility(cardNumber);
        // Only the animation is triggered here; the panel is hidden by CloseCardPanel.
        cardPanelAnimator.SetBool("Close", true);
        for (int i = 0; i < cardList.Length; i++)
        {
            cardList[i].cardButton.enabled = false;
        }
    }

    /// <summary>
    /// Also callable directly. Every case, including instant ones, raises currentCardLevel for cardNumber.
    /// </summary>
    public void ApplyCardAbility(int cardNumber)
    {
        // Index ranges: 0 to 17 raise base, tower and weapon bonuses, 18 to 25 spawn satellites,
        // 26 to 30 are special bonuses, and 31 to 35 act once.
        switch (cardNumber)
        {
            // 기본 능력
            case 0:
                // Reads max HP before and after the bonus and heals by the difference, so a max
                // going from 100 to 120 also adds 20 current HP.
                float oldMaxHp = gameManager.GetFinalBaseMaxHP();
                card_increaseBaseHP += cardProperty[cardNumber].increaseAmount;  // 기본 HP 증가
                float newMaxHp = gameManager.GetFinalBaseMaxHP();

                gameManager.GetBaseHP(newMaxHp - oldMaxHp);
                break;
            case 1:
                card_increaseBaseDP += cardProperty[cardNumber].increaseAmount;
                break;
            case 2:
                card_baseRegeneration += cardProperty[cardNumber].increaseAmount;
                break;
            // 타워 강화
            case 3:
                card_upgradeAttackTower += cardProperty[cardNumber].increaseAmount;
                break;
            case 4:
                card_upgradeDefenseTower += cardProperty[cardNumber].increaseAmount;
                // Defense tower totals are recomputed at once so the new bonus takes effect.
                gameManager.SumDefenseTowerAbility();
                break;
            case 5:
                card_towerSkillCoolTimeReduce += cardProperty[cardNumber].increaseAmount;
                break;
            // 무기 강화
            case 6:
                card_upgradeWeaponDamage += cardProperty[cardNumber].increaseAmount;
                break;
            case 7:
                card_upgradeWeaponAttackSpeed += cardProperty[cardNumber].increaseAmount;
                break;
            case 8:
                card_upgradeReloadSpeed += cardProperty[cardNumber].increaseAmount;
                break;
            case 9:
                // Card 9 adds two bullets per pick.
                gameManager.AddBullet();
                gameManager.AddBullet();
                break;
            case 10:
                card_weaponBulletSpeedUp += cardProperty[cardNumber].increaseAmount;
                break;
            case 11:
                card_weaponBulletSizeUp += cardProperty[cardNumber].increaseAmount;
                break;
            case 12:
                card_weaponBulletAddSlow += cardProperty[cardNumber].increaseAmount;
                break;
            case 13:
                card_weaponBulletAddKnockback += cardProperty[cardNumber].increaseAmount;
                break;
            case 14:
                card_weaponBulletAddOneMore = true;
                break;
            case 15:
                card_weaponBulletAddInstantDeathFunction += cardProperty[cardNumber].increaseAmount;
                break;
            case 16:
                card_weaponCriticalProbabilityUp += cardProperty[cardNumber].increaseAmount;
                break;
            case 17:
                card_weaponDamageUpWhenBaseHpLow += cardProperty[cardNumber].increaseAmount;
                break;
            // 위성봇
            case 18:
                // Each satellite spawns at the origin, then SetSatelliteSize gives it, and every
                // existing satellite, the current size bonus.
                Instantiate(satellites[0], Vector3.zero, Quaternion.identity);  // 점화
                SetSatelliteSize();
                break;
            case 19:
                Instantiate(satellites[1], Vector3.zero, Quaternion.identity);  // 파동
                SetSatelliteSize();
                break;
            case 20:
                Instantiate(satellites[2], Vector3.zero, Quaternion.identity);  // 핵산
                SetSatelliteSize();
                break;
            case 21:
                Instantiate(satellites[3], Vector3.zero, Quaternion.identity);  // 임포터
                SetSatelliteSize();
                break;
            case 22:
                Instantiate(satellites[4], Vector3.zero, Quaternion.identity);  // 테라스
                SetSatelliteSize();
                break;
            case 23:
                Instantiate(satellites[5], Vector3.zero, Quaternion.identity);  // 이항
                SetSatelliteSize();
                break;
            case 24:
                Instantiate(satellites[6], Vector3.zero, Quaternion.identity);  // 카메라
                SetSatelliteSize();
                break;
            case 25:
                Instantiate(satellites[7], Vector3.zero, Quaternion.identity);  // 다이빙
                SetSatelliteSize();
                break;
            // 특수
            case 26:
                card_enemyMoveSlow += cardProperty[cardNumber].increaseAmount;
                break;
            case 27:
                card_getGoldIncrease += cardProperty[cardNumber].increaseAmount;
                break;
            case 28:
                card_getExpIncrease += cardProperty[cardNumber].increaseAmount;
                break;
            case 29:
                card_getBoxIncrease += cardProperty[cardNumber].increaseAmount;
                break;
            case 30:
                card_satelliteSizeUp += cardProperty[cardNumber].increaseAmount;
                SetSatelliteSize();
                break;
            // 즉발
            case 31:
                // Heals a fraction of max HP: increaseAmount 0.3 with a max of 200 adds 60.
                gameManager.currentBaseHp += (cardProperty[cardNumber].increaseAmount * gameManager.GetFinalBaseMaxHP());
                SoundManager.Instance.Skill_HealSound();
                recoverParticle.SetActive(true);
                StartCoroutine(DeactiveObject(recoverParticle, 3.0f));
                gameManager.ResetHpBar();
                break;
            case 32:
                StartCoroutine(UseNuclearWeapon());
                break;
            case 33:
                // increaseAmount is the number of seconds of invincibility added.
                BecomeInstantlyInvincible(cardProperty[cardNumber].increaseAmount);
                break;
            case 34:
                SoundManager.Instance.OneBombingSound();
                // The bomb comes from the bullet pool at (0, -5) with 40 times the average damage
                // and speed 6.5, and its collider switched off.
                ObjectPooler objectPooler = GameObject.Find("BulletObjectPooler").GetComponent<ObjectPooler>();
                GameObject bomb = objectPooler.GetPooledObject("Bomb", new Vector3(0.0f, -5.0f, 0.0f), Quaternion.identity);
                Bullet bombBullet = bomb.GetComponent<Bullet>();
                bombBullet.bulletDamage = gameManager.GetFinalAverageDamage() * 40.0f;
                bombBullet.bulletSpeed = 6.5f;
                bomb.GetComponent<Collider2D>().enabled = false;
                break;
            case 35:
                // Moves progress and stage time to their ends, then spawns the boss.
                gameManager.mapProgressAmount = 1.0f;
                gameManager.currentStageTime = gameManager.endStageTime;
                gameManager.UpdateStatusProgress();
                gameManager.SpawnBoss();
                break;
            default:
                break;
        }
        // cardNumber must be a valid cardProperty index, or this line throws after the effect has
        // already run.
        currentCardLevel[cardNumber]++;
        SoundManager.Instance.ClickSound();
    }

    IEnumerator UseNuclearWeapon()
    {
        SoundManager.Instance.RocketShootSound();
        nuclearWeaponParticle.SetActive(true);
        // Enemies are hit 1.2 seconds after launch; only those present then take damage, each 12
        // times the average damage.
        yield return new WaitForSeconds(1.2f);
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        for (int i = 0; i < enemies.Length; i++)
        {
            Enemy enemy = enemies[i].GetComponent<Enemy>();
            if (enemy != null)
            {
                enemy.TakeDamage(gameManager.GetFinalAverageDamage() * 12.0f);
            }
        }
        yield return new WaitForSeconds(4.0f);
        // The effect stays visible for 4 more seconds before it is hidden.
        nuclearWeaponParticle.SetActive(false);
    }

    IEnumerator DeactiveObject(GameObject targetObject, float duration)
    {
        yield return new WaitForSeconds(duration);
        targetObject.SetActive(false);
    }

    public void SetSatelliteSize()
    {
        GameObject[] satelliteList = GameObject.FindGameObjectsWithTag("Satellite");
        if (satelliteList != null)
        {
            for (int i = 0; i < satelliteList.Length; i++)
            {
                // Scale is 1 plus the bonus: card_satelliteSizeUp 0.25 gives 1.25.
                satelliteList[i].transform.localScale = Vector3.one * (1.0f + card_satelliteSizeUp);
            }
        }
    }


    public void BecomeInstantlyInvincible(float addTime)
    {
        StartCoroutine(InstantlyInvincible(addTime));
    }

    IEnumerator InstantlyInvincible(float addTime)
    {
        // A countdown already running just receives more time; no second countdown starts.
        if (gameManager.invincible)
        {
            invincibleTime += addTime;
        }
        else
        {
            SoundManager.Instance.InvincibleSound();
            invincibleParticle.SetActive(true);
            gameManager.hpBar.color = gameManager.invincibleHpbarColor;
            gameManager.invincible = true;
            invincibleTime += addTime;
            // Counts down in 0.2-second steps, so 3 seconds takes about 15 steps; time added in
            // the meantime lengthens it.
            while (invincibleTime > 0)
            {
                invincibleTime -= 0.2f;
                yield return new WaitForSeconds(0.2f);
            }
            gameManager.invincible = false;
            // Resets the counter so a value left below zero does not shorten the next
            // invincibility.
            invincibleTime = 0.0f;
            invincibleParticle.SetActive(false);
            gameManager.ResetHpBar();
        }
    }


    public void CloseCardPanel()
    {
        SaveAndLoad.Instance.TimeScaleRestoreController();
        cardPanel.SetActive(false);
        // A level-up that waited while this offer was open gets its own offer now.
        gameManager.SetExp(0);
    }

    [System.Serializable]
    public class CardList
    {
        public Text cardTitleText;
        public Text cardExplanationText;
        public Text cardCurrentLevel;
        public Image cardIconImage;
        public GameObject satellite;
        public Button cardButton;
    }
}
