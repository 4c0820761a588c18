/*
 * Runs one stage of play, from setup to the result screen. Start reads the selected weapon and
 * tower slots from DataManager and their data from CardInfoManager, then starts endless coroutines
 * for reloading, tower fire, muzzle sweeps, skill cooldowns, regeneration, stage progress and play
 * time. ShootBullet, TakePlayerDamage, SetExp and EnemyBossDie are the entry points that change
 * that state. The bullet UI list serves as the ammo count, since a slot is loaded when its first
 * child is active. The towerSkill_* fields and the card values on cardManager are multipliers read
 * by the damage, delay and HP formulas. A stage ends in GameEnd or
 * PlayerDeadWhenClickContinueButton, and the player then continues with ClickContinueButton or
 * leaves through GoToMain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Lanvabex;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Used as damage in EnemyBossDieOperation, large enough that every enemy still on the field
    /// dies from one hit.
    /// </summary>
    public static float bigNumber = 100000000000;

    public Transform ground;
    private Vector3 originalGroundPos;
    public ObjectPooler bulletObjectPooler;
    public Spawner spawner;

    /// <summary>
    /// One entry per weapon number, holding that weapon's muzzle transforms. Weapon 2 reads four of
    /// them (indexes 0 to 3); the other weapons read only pos[0].
    /// </summary>
    [System.Serializable]
    public class ShootPos
    {
        public Transform[] pos;
    }
    public ShootPos[] weaponShootPos;

    public Transform[] towerShootPos;

    public GameObject bulletUI;
    public Transform bulletUIParentGridlayout;

    /// <summary>
    /// Each entry is the first child of a spawned bullet UI slot, and an active child means a
    /// loaded round. Slots fill and empty from the front, so index 0 is the first to load and the
    /// last to empty.
    /// </summary>
    private List<Transform> bulletReloadedUIs = new List<Transform>();

    [Header("Enemy Info")]
    public float enemyAttackStrengthRatio = 1;
    public float enemyDefenseStrengthRatio = 1f;
    public float enemyStrengthIncreaseRatio = 0.1f;
    public float enemyGetGoldIncreaseRatio = 0.2f;
    public float enemyStrengthIncreaseByThemeRatio = 0.2f;

    [Header("Shake Info")]
    public float shakeDuration = 0.2f;
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1;

    /// <summary>
    /// Absolute Time.time before which ShootBullet ignores input.
    /// </summary>
    private float nextWeaponDelay;

    /// <summary>
    /// Per tower slot, the Time.time at which that tower may fire again. It starts at 0, so each
    /// attacking tower fires on its first check.
    /// </summary>
    private float[] nextTowerDelay = new float[4];

    public float towerRotateSpeed = 10f;
    public float maximumTowerRotateAngle = 25f;

    public float initExp = 10;
    public float powRatio = 1.07f;

    /// <summary>
    /// The level counter feeds CalculateNeedExp. It counts card offers shown, because each level-up
    /// opens a card panel.
    /// </summary>
    private int currentExpLevel = 0;
    private float currentExp = 0;

    public Image expBar;
    public Image hpBar;

    public Color normalHpbarColor;
    public Color berserkerHpbarColor;
    public Color fatalHpbarColor;
    public Color invincibleHpbarColor;

    [HideInInspector]
    public float currentBaseHp;
    public Text currentBaseHpText;

    private float currentWeaponReloadStartTime = 0;
    private float[] currentTowerReloadStartTime = new float[4];

    /// <summary>
    /// One-based cursor into bulletReloadedUIs. ReloadingBullets refills slot currentReloadedBullet
    /// - 1, and ShootBullet moves the cursor to the slot it just emptied.
    /// </summary>
    private int currentReloadedBullet = 0;

    [HideInInspector]
    public bool invincible = false;

    private PlayerWeapon[] weapons;
    private Tower[] towers;

    /// <summary>
    /// Gold earned in this stage. It is added to DataManager's total only on continue or on return
    /// to the main scene, and is zeroed after each payout so the same gold is never added twice.
    /// </summary>
    public Money currentStageGetMoney = 0;
    public int getBoxFromThisStage;

    public Text currentStageText;
    public Text currentGetGoldText;
    public Text currentGetBoxText;

    public GameObject clearUI;
    public Animator clearUIAnimator;

    public Text clearTitleText;
    public Text clearGetGoldText;
    public Text clearGetBoxText;

    public Text multipleVideoBenefitText;

    public Image[] bgBox;
    public Color[] bgBoxWinColor;
    public Color[] bgBoxLoseColor;

    public GameObject[] clearUIstars;

    public GameObject continueButton;

    public CardManager cardManager;

    public GameObject mapGuageBG;
    public Image mapFG;
    public RectTransform mapStarRect;
    public RectTransform mapStarProgressRect;

    /// <summary>
    /// Progress from 0 to 1, computed by ProgressStage as currentStageTime / endStageTime.
    /// </summary>
    [HideInInspector]
    public float mapProgressAmount;
    public float endStageTime;
    [HideInInspector]
    public float currentStageTime = 0;

    public GameObject[] weaponSpriteGB;

    public Transform weapon03Gunpoint;

    public GameObject[] towerSprite;
    public SpriteRenderer[] towerSpriteGFX;

    public GameObject[] towerSkillUIGB;
    public Image[] towerSkillActive;
    public Image[] towerSkillPassive;

    public Button[] towerSkillButton;
    private float[] towerSkill_maxCoolTime = new float[4];
    private float[] towerSkill_currentCoolTime = new float[4];

    public GameObject[] activeSkillReadyParticle;
    public GameObject[] passiveSkillParticle;

    public GameObject warningUI;

    public Animator canvasAnimator;

    public GameObject watchVideoButton;

    [HideInInspector]
    public bool isGameEnd = false;
    private float playTime = 0;

    private int tutorialShootCount;
    private bool shootTutorialShown;

    private bool tutorialHpShown;

    /// <summary>
    /// Either 0 or 1, set by ResetHpBar. It switches card_weaponDamageUpWhenBaseHpLow on and off in
    /// GetFinalWeaponDamage.
    /// </summary>
    private float berserker = 0;
    public float basicStageEndTime = 45;

    public GameObject berserkerParticle;

    private bool tutorialExpShown = false;
    /// <summary>
    /// Per tower slot, remembers that the cooldown has already been announced as full, so the sound
    /// and particle fire once per fill.
    /// </summary>
    private bool[] activated = new bool[4] { false, false, false, false };

    /// <summary>
    /// Caches the ground's resting position so ShakeCamera can return to it after any number of
    /// shakes.
    /// </summary>
    private void Awake()
    {
        originalGroundPos = ground.localPosition;
    }

    /// <summary>
    /// The order matters. towers must be filled before SumDefenseTowerAbility and SetTower index
    /// it, and SetWeapon must build the bullet slots before SetTower, because tower 9's passive
    /// adds slots and moves the cursor.
    /// </summary>
    void Start()
    {
        InitSetInfoReference();
        SumDefenseTowerAbility();
        BossTimeCalculator();

        // StartCoroutine runs the first regeneration tick at once, before HP is set. The
        // assignment to currentBaseHp a few lines below replaces whatever that tick added.
        StartCoroutine(ActivateBaseRegeneration());

        StartCoroutine(ProgressStage());
        SetIngameText();
        // Must follow SumDefenseTowerAbility, since max HP includes the summed defensive-tower
        // bonus.
        currentBaseHp = GetFinalBaseMaxHP();
        ResetHpBar();

        // Adding zero experience only draws the experience bar for level 0.
        SetExp(0);

        SetWeapon();
        SetTower();

        // Waits in real time because time may be stopped while the loading animation plays.
        StartCoroutine(LoadingAnimationEnd());

        StartCoroutine(PlayTimeIncreaser());
    }

    /// <summary>
    /// Counts whole seconds of scaled time, so time spent paused is not counted. GoToMain reads the
    /// total to decide whether to show an ad.
    /// </summary>
    IEnumerator PlayTimeIncreaser()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            playTime++;
        }
    }

    /// <summary>
    /// Hands time control back to SaveAndLoad and stops the canvas animator once the intro has
    /// played for two real-time seconds.
    /// </summary>
    IEnumerator LoadingAnimationEnd()
    {
        yield return new WaitForSecondsRealtime(2f);

        SaveAndLoad.Instance.TimeScaleRestoreController();
        canvasAnimator.enabled = false;
    }

    /// <summary>
    /// Copies the shared card arrays into typed arrays of the same length. A cast throws
    /// InvalidCastException if an element is not a PlayerWeapon or a Tower.
    /// </summary>
    private void InitSetInfoReference()
    {
        weapons = new PlayerWeapon[CardInfoManager.Instance.weapons.Length];
        towers = new Tower[CardInfoManager.Instance.towers.Length];

        for (int i = 0; i < weapons.Length; i++)
        {
            weapons[i] = (PlayerWeapon)CardInfoManager.Instance.weapons[i];
        }
        for (int i = 0; i < towers.Length; i++)
        {
            towers[i] = (Tower)CardInfoManager.Instance.towers[i];
        }
    }

    /// <summary>
    /// Builds the slots before starting ReloadingBullets, because that coroutine indexes
    /// bulletReloadedUIs from its first frame.
    /// </summary>
    private void SetWeapon()
    {
        SetWeaponImage();
        SetBulletUI();

        StartCoroutine(ReloadingBullets());
        StartCoroutine(CalculateCurrentWeaponReloadStartTime());
    }

    /// <summary>
    /// Hides every weapon sprite and then shows the selected one. selectedWeaponNum must be a valid
    /// index into weaponSpriteGB.
    /// </summary>
    private void SetWeaponImage()
    {
        for (int i = 0; i < weaponSpriteGB.Length; i++)
        {
            weaponSpriteGB[i].SetActive(false);
        }
        weaponSpriteGB[DataManager.Instance.selectedWeaponNum].SetActive(true);
    }

    /// <summary>
    /// Walks the selected tower slots. The per-slot arrays are sized 4, so at most four slots are
    /// supported. Every slot is hidden first and shown again only if it holds a tower.
    /// </summary>
    private void SetTower()
    {
        for (int i = 0; i < DataManager.Instance.selectedTowerNum.Length; i++)
        {
            towerSprite[i].SetActive(false);
            towerSkillUIGB[i].SetActive(false);

            // A negative tower number marks an empty slot, which stays hidden.
            if (DataManager.Instance.selectedTowerNum[i] >= 0)
            {
                towerSprite[i].SetActive(true);
                towerSkillUIGB[i].SetActive(true);

                towerSpriteGFX[i].sprite = towers[DataManager.Instance.selectedTowerNum[i]].sprite;
                towerSkillActive[i].enabled = towers[DataManager.Instance.selectedTowerNum[i]].isActive;
                towerSkillPassive[i].enabled = !towers[DataManager.Instance.selectedTowerNum[i]].isActive;

                if (towers[DataManager.Instance.selectedTowerNum[i]].isActive)
                {
                    // Copies the loop index so each listener keeps its own slot number rather than
                    // the shared loop variable. The tower number is read from DataManager again at
                    // click time.
                    int towerPos = i;
                    towerSkillButton[towerPos].onClick.AddListener
                    (() =>
                    {
                        SetActiveTowerSkillButton(DataManager.Instance.selectedTowerNum[towerPos], towerPos);
                    }
                    );
                    // Only active skills get a cooldown coroutine. Passive ones apply once, below,
                    // and have no cooldown.
                    towerSkill_maxCoolTime[towerPos] = towers[DataManager.Instance.selectedTowerNum[towerPos]].coolTime;
                    StartCoroutine(TowerSkill_CoolTimeIncreaser(towerPos));
                }
                else
                {
                    // Passive skills take effect immediately and last for the whole stage.
                    ActivatePassiveTowerSkill(DataManager.Instance.selectedTowerNum[i]);
                    passiveSkillParticle[i].SetActive(true);
                }

                // Only towers marked attackable shoot, and only shootType 1 also sweeps its muzzle
                // sprite back and forth.
                if (towers[DataManager.Instance.selectedTowerNum[i]].isAttackable)
                {
                    StartToShootBulletByAttackableTower(i);
                    if (towers[DataManager.Instance.selectedTowerNum[i]].shootType == 1)
                    {
                        StartToRotateMuzzleTower(i);
                    }
                }
            }
        }

    }

    private void StartToShootBulletByAttackableTower(int towerPos)
    {
        StartCoroutine(CalculateCurrentTowerReloadStartTime(towerPos));
    }

    private void StartToRotateMuzzleTower(int towerPos)
    {
        StartCoroutine(RotateMuzzleTower(towerPos));
    }

    /// <summary>
    /// Sweeps the tower sprite up to +maximumTowerRotateAngle, pauses one second, sweeps down to
    /// -maximumTowerRotateAngle, pauses, and repeats. Rotation uses Time.deltaTime and the pauses
    /// use scaled time, so the sweep freezes while time is stopped.
    /// </summary>
    IEnumerator RotateMuzzleTower(int towerPos)
    {
        while (true)
        {
            // Compares in the signed range from ReturnCurrentAngle. A raw eulerAngles.z of 350
            // reads as -10, so the test stays correct below zero.
            while (ReturnCurrentAngle(towerSpriteGFX[towerPos].transform.eulerAngles.z) <= maximumTowerRotateAngle)
            {
                towerSpriteGFX[towerPos].transform.Rotate(Vector3.forward * towerRotateSpeed * Time.deltaTime);
                yield return null;
            }

            yield return new WaitForSeconds(1f);

            while (ReturnCurrentAngle(towerSpriteGFX[towerPos].transform.eulerAngles.z) >= -maximumTowerRotateAngle)
            {
                towerSpriteGFX[towerPos].transform.Rotate(Vector3.back * towerRotateSpeed * Time.deltaTime);
                yield return null;
            }

            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Creates one slot per maxBulletNumber of the selected weapon. The slots count as loaded, so
    /// the cursor starts at the last one.
    /// </summary>
    private void SetBulletUI()
    {
        for (int i = 0; i < weapons[DataManager.Instance.selectedWeaponNum].maxBulletNumber; i++)
        {
            GameObject targetObj = Instantiate(bulletUI, bulletUIParentGridlayout);
            bulletReloadedUIs.Add(targetObj.transform.GetChild(0));
        }
        currentReloadedBullet = bulletReloadedUIs.Count;
    }

    /// <summary>
    /// Appends one empty slot. If the previous last slot was loaded, the cursor moves to the new
    /// slot so reloading fills it next. If the previous last slot was empty, the cursor already
    /// points at an earlier gap.
    /// </summary>
    public void AddBullet()
    {
        GameObject targetObj = Instantiate(bulletUI, bulletUIParentGridlayout);
        bulletReloadedUIs.Add(targetObj.transform.GetChild(0));
        targetObj.transform.GetChild(0).gameObject.SetActive(false);

        // Needs at least one existing slot, because it reads the entry just before the new one.
        if (bulletReloadedUIs[bulletReloadedUIs.Count-2].gameObject.activeSelf)
        {
            currentReloadedBullet = bulletReloadedUIs.Count; ;
        }
    }

    /// <summary>
    /// Fires the selected weapon toward the world point pos. It spends one loaded round, spawns
    /// pooled bullets, and applies card and tower-skill modifiers to damage, speed, size and
    /// special flags.
    /// </summary>
    public void ShootBullet(Vector2 pos)
    {
        // Fires only after the shot delay has passed and while slot 0 is loaded. Slots fill from
        // the front, so slot 0 being empty means the magazine is empty.
        if (Time.time > nextWeaponDelay && bulletReloadedUIs[0].gameObject.activeSelf)
        {
            // During the first tutorial, the sixth shot opens tutorial panel 1 and stops time,
            // once per stage.
            if(DataManager.Instance.tutorialOrder == 0 && !shootTutorialShown)
            {
                tutorialShootCount++;
                if(tutorialShootCount > 5)
                {
                    GameObject.Find("Tutorial_Ingame").GetComponent<Tutorial_Ingame>().SetTutorialValueAndOpenPanel(1);
                    SaveAndLoad.Instance.TimeScaleStopController();
                    shootTutorialShown = true;
                }
                
            }

            // Restarts the pause that ReloadingBullets waits for before reloading.
            currentWeaponReloadStartTime = 0;

            // The three reductions multiply. For example, shootDelay 0.5 with card 0.2, no reload
            // skill and attack-speed skill 0.1 gives 0.5 × 0.8 × 1 × 0.9 = 0.36 seconds.
            nextWeaponDelay = Time.time + weapons[DataManager.Instance.selectedWeaponNum].shootDelay * (1f - cardManager.card_upgradeWeaponAttackSpeed) * (1f - towerSkill_weaponReloadSpeedUp) * (1f - towerSkill_weaponAttackSpeedUp);

            // Scans backward from the last slot for the highest loaded round and empties it. With
            // five slots and slots 0 to 2 loaded, the cursor goes 5 → 4 → 3, slot 2 is emptied,
            // and the cursor stays at 3 so reloading refills slot 2 first.
            currentReloadedBullet = bulletReloadedUIs.Count;

            while (currentReloadedBullet > 0)
            {
                if (bulletReloadedUIs[currentReloadedBullet - 1].gameObject.activeSelf)
                {
                    bulletReloadedUIs[currentReloadedBullet - 1].gameObject.SetActive(false);
                    break;
                }
                else
                {
                    currentReloadedBullet = currentReloadedBullet - 1;

                    // Keeps the cursor at 1 or above so index cursor - 1 stays valid. The scan
                    // always ends, because slot 0 was checked as loaded before entering.
                    if(currentReloadedBullet == 0)
                    {
                        currentReloadedBullet = 1;
                    }
                }
            }

            SoundManager.Instance.WeaponShootSound(DataManager.Instance.selectedWeaponNum);

            // Every weapon except 2 fires from pos[0].
            if (DataManager.Instance.selectedWeaponNum != 2)
            {
                Vector2 targetVec = pos - (Vector2)weaponShootPos[DataManager.Instance.selectedWeaponNum].pos[0].position;
                float angle = Mathf.Atan2(targetVec.y, targetVec.x) * Mathf.Rad2Deg;

                // Weapon 3 also turns its gun sprite to face the aim.
                if(DataManager.Instance.selectedWeaponNum == 3)
                {
                    weapon03Gunpoint.rotation = Quaternion.AngleAxis(angle + 270, Vector3.forward);
                }

                GameObject targetObj = bulletObjectPooler.GetPooledObject(weapons[DataManager.Instance.selectedWeaponNum].bulletType,
                    weaponShootPos[DataManager.Instance.selectedWeaponNum].pos[0].position,
                    Quaternion.identity);
                // Adding 270 degrees points the bullet's local up axis, rather than its right
                // axis, along the aim direction. The rest of the file uses the same offset.
                targetObj.transform.rotation = Quaternion.AngleAxis(angle + 270, Vector3.forward);
                Bullet targetObj_bullet = targetObj.GetComponent<Bullet>();

                CheckWeaponBulletSpecialAbility(targetObj_bullet);

                targetObj_bullet.bulletDamage = GetFinalWeaponDamage();
                targetObj_bullet.bulletSpeed = weapons[DataManager.Instance.selectedWeaponNum].bulletSpeed *
                     (1f + cardManager.card_weaponBulletSpeedUp);
                targetObj.transform.localScale = Vector3.one * (1f + cardManager.card_weaponBulletSizeUp);


                // With the extra-bullet card, a second bullet spawns at 72% damage. The pair is
                // split 0.2 units left and right, and both aim from their midpoint so they fly
                // parallel.
                if (cardManager.card_weaponBulletAddOneMore)
                {
                    GameObject targetObj_add = bulletObjectPooler.GetPooledObject(weapons[DataManager.Instance.selectedWeaponNum].bulletType,
                        weaponShootPos[DataManager.Instance.selectedWeaponNum].pos[0].position,
                        Quaternion.identity);
                    Bullet targetObj_bullet_add = targetObj_add.GetComponent<Bullet>();
                    CheckWeaponBulletSpecialAbility(targetObj_bullet_add);
                    targetObj_bullet_add.bulletDamage = GetFinalWeaponDamage() * 0.72f;
                    targetObj_bullet_add.bulletSpeed = weapons[DataManager.Instance.selectedWeaponNum].bulletSpeed *
                         (1f + cardManager.card_weaponBulletSpeedUp);
                    targetObj_add.transform.localScale = Vector3.one * (1f + cardManager.card_weaponBulletSizeUp);

                    // Shifts the bullets apart before measuring their midpoint, so the midpoint
                    // equals the original muzzle position.
                    targetObj.transform.position -= Vector3.right * 0.2f;
                    targetObj_add.transform.position += Vector3.right * 0.2f;

                    Vector2 middlePos = (targetObj.transform.position + targetObj_add.transform.position) * 0.5f;
                    Vector2 targetVec_add = pos - middlePos;
                    float angle_add = Mathf.Atan2(targetVec_add.y, targetVec_add.x) * Mathf.Rad2Deg;
                    targetObj.transform.rotation = Quaternion.AngleAxis(angle_add + 270, Vector3.forward);
                    targetObj_add.transform.rotation = Quaternion.AngleAxis(angle_add + 270, Vector3.forward);
                }
            }
            else if (DataManager.Instance.selectedWeaponNum == 2)
            {
                // Weapon 2 fires one bullet from each of its muzzles. The aiming below reads
                // indexes 0 to 3, so this weapon needs at least four positions.
                GameObject[] targetObjs = new GameObject[weaponShootPos[DataManager.Instance.selectedWeaponNum].pos.Length];
                for (int i = 0; i < targetObjs.Length; i++)
                {
                    targetObjs[i] = bulletObjectPooler.GetPooledObject(weapons[DataManager.Instance.selectedWeaponNum].bulletType,
                        weaponShootPos[DataManager.Instance.selectedWeaponNum].pos[i].position,
                        Quaternion.identity);
                    Bullet targetObjs_bullet = targetObjs[i].GetComponent<Bullet>();
                    CheckWeaponBulletSpecialAbility(targetObjs_bullet);
                    targetObjs_bullet.bulletDamage = GetFinalWeaponDamage();
                    targetObjs_bullet.bulletSpeed = weapons[DataManager.Instance.selectedWeaponNum].bulletSpeed *
                     (1f + cardManager.card_weaponBulletSpeedUp);
                    targetObjs[i].transform.localScale = Vector3.one * (1f + cardManager.card_weaponBulletSizeUp);
                }

                if (cardManager.card_weaponBulletAddOneMore)
                {
                    GameObject targetObj_add = bulletObjectPooler.GetPooledObject(weapons[DataManager.Instance.selectedWeaponNum].bulletType,
                        weaponShootPos[DataManager.Instance.selectedWeaponNum].pos[0].position,
                        Quaternion.identity);
                    Bullet targetObj_bullet_add = targetObj_add.GetComponent<Bullet>();
                    CheckWeaponBulletSpecialAbility(targetObj_bullet_add);
                    targetObj_bullet_add.bulletDamage = GetFinalWeaponDamage() * 0.72f;
                    targetObj_bullet_add.bulletSpeed = weapons[DataManager.Instance.selectedWeaponNum].bulletSpeed *
                         (1f + cardManager.card_weaponBulletSpeedUp);
                    targetObj_add.transform.localScale = Vector3.one * (1f + cardManager.card_weaponBulletSizeUp);

                    // The extra bullet starts halfway between muzzles 1 and 2 and aims from there
                    // on its own.
                    targetObj_add.transform.position = (targetObjs[1].transform.position + targetObjs[2].transform.position) * 0.5f;
                    Vector2 targetVec_add = pos - (Vector2)targetObj_add.transform.position;
                    float angle_add = Mathf.Atan2(targetVec_add.y, targetVec_add.x) * Mathf.Rad2Deg;
                    targetObj_add.transform.rotation = Quaternion.AngleAxis(angle_add + 270, Vector3.forward);
                }

                // All four bullets aim from the centroid of the muzzles.
                Vector2 targetVec = pos - (Vector2)(targetObjs[0].transform.position + targetObjs[1].transform.position + targetObjs[2].transform.position + targetObjs[3].transform.position) * 0.25f;
                float angle = Mathf.Atan2(targetVec.y, targetVec.x) * Mathf.Rad2Deg;

                targetObjs[1].transform.rotation = Quaternion.AngleAxis(angle + 270, Vector3.forward);
                targetObjs[2].transform.rotation = Quaternion.AngleAxis(angle + 270, Vector3.forward);
                // Inner bullets 1 and 2 fly straight at the target, while outer bullets 0 and 3
                // are turned 20 degrees either way to make a spread.
                targetObjs[0].transform.rotation = Quaternion.AngleAxis(angle + 290, Vector3.forward);
                targetObjs[3].transform.rotation = Quaternion.AngleAxis(angle + 250, Vector3.forward);
            }
        }
    }

    /// <summary>
    /// Polls every 0.01 seconds. Once the time since the last shot exceeds the reload-start delay
    /// and the cursor slot is empty, it loads that slot and then waits reloadDelay before loading
    /// the next.
    /// </summary>
    IEnumerator ReloadingBullets()
    {
        while (true)
        {
            // Example: reloadStartDelay 1 with card 0.2 and no skill gives a threshold of 0.8.
            // currentWeaponReloadStartTime must pass that value before the first round returns.
            if (currentWeaponReloadStartTime > weapons[DataManager.Instance.selectedWeaponNum].reloadStartDelay * (1f - cardManager.card_upgradeReloadSpeed) * (1f - towerSkill_weaponReloadSpeedUp) && !bulletReloadedUIs[currentReloadedBullet - 1].gameObject.activeSelf)
            {
                SoundManager.Instance.ReloadBulletSound();

                bulletReloadedUIs[currentReloadedBullet - 1].gameObject.SetActive(true);
                // Advances the cursor to the next slot, capped at the slot count. Once the last
                // slot is loaded, the loaded check above stops further reloads.
                currentReloadedBullet += 1;
                if(currentReloadedBullet > bulletReloadedUIs.Count)
                {
                    currentReloadedBullet = bulletReloadedUIs.Count;
                }

                // A shot during this wait resets currentWeaponReloadStartTime, and the next reload
                // starts only after that delay passes again.
                yield return new WaitForSeconds(weapons[DataManager.Instance.selectedWeaponNum].reloadDelay * (1f - cardManager.card_upgradeReloadSpeed) * (1f - towerSkill_weaponReloadSpeedUp));
            }

            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// Time since the last shot, in 0.1-second steps of scaled time. ShootBullet resets it and
    /// ReloadingBullets reads it.
    /// </summary>
    IEnumerator CalculateCurrentWeaponReloadStartTime()
    {
        while (true)
        {
            currentWeaponReloadStartTime += 0.1f;

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// One loop per attacking tower slot. Every 0.1 seconds it fires a pooled bullet once Time.time
    /// passes the slot's next-fire time.
    /// </summary>
    IEnumerator CalculateCurrentTowerReloadStartTime(int towerPos)
    {
        // The first check comes 0.1 seconds after setup. nextTowerDelay starts at 0, so each
        // attacking tower fires on that check.
        yield return new WaitForSeconds(0.1f);

        while (true)
        {
            currentTowerReloadStartTime[towerPos] += 0.1f;

            // The next shot is scheduled from the moment of firing, so the real interval is
            // shootDelay rounded up to the 0.1-second polling.
            if (Time.time > nextTowerDelay[towerPos])
            {
                SoundManager.Instance.TowerBulletSound(towers[DataManager.Instance.selectedTowerNum[towerPos]].shootType);

                currentTowerReloadStartTime[towerPos] = 0;

                nextTowerDelay[towerPos] = Time.time + towers[DataManager.Instance.selectedTowerNum[towerPos]].shootDelay;

                GameObject targetObj = bulletObjectPooler.GetPooledObject(towers[DataManager.Instance.selectedTowerNum[towerPos]].bulletType, towerShootPos[towerPos].position, towerShootPos[towerPos].rotation);
                Bullet targetObj_bullet = targetObj.GetComponent<Bullet>();


                if (towers[DataManager.Instance.selectedTowerNum[towerPos]].shootType == 0)
                {
                    // shootType 0 aims at the object FindGameObjectWithTag returns, which is not
                    // necessarily the nearest enemy. With no enemy found, the bullet keeps the
                    // shoot point's rotation.
                    GameObject target = GameObject.FindGameObjectWithTag("Enemy");
                    if (target != null)
                    {
                        Vector2 targetVec = target.transform.position - towerShootPos[towerPos].position;
                        float angle = Mathf.Atan2(targetVec.y, targetVec.x) * Mathf.Rad2Deg;

                        targetObj.transform.rotation = Quaternion.AngleAxis(angle + 270, Vector3.forward);
                    }
                }
                else if (towers[DataManager.Instance.selectedTowerNum[towerPos]].shootType == 2)
                {
                    // shootType 2 turns on homing. The other types keep the rotation given above.
                    targetObj_bullet.homing = true;
                }

                // Tower numbers 7 and 6 also give their own bullets penetration and explosion, the
                // same flags their passives give weapon bullets.
                if (DataManager.Instance.selectedTowerNum[towerPos] == 7)
                {
                    targetObj_bullet.penetrate = true;
                }

                if (DataManager.Instance.selectedTowerNum[towerPos] == 6)
                {
                    targetObj_bullet.explosion = true;
                }

                targetObj_bullet.bulletDamage = GetFinalTowerDamage(DataManager.Instance.selectedTowerNum[towerPos]);
                targetObj_bullet.bulletSpeed = towers[DataManager.Instance.selectedTowerNum[towerPos]].bulletSpeed;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Maps a Unity Euler angle in [0, 360) to the signed range [-180, 180). Examples: 30 stays 30
    /// and 350 becomes -10.
    /// </summary>
    float ReturnCurrentAngle(float eulerAngle)
    {
        float currentAngle = 0;
        if (eulerAngle < 180)
        {
            currentAngle = eulerAngle;
        }
        else
        {
            currentAngle = eulerAngle - 360;
        }

        return currentAngle;

    }

    /// <summary>
    /// Subtracts damage reduced by defense, with a floor of 0.5% of max HP per hit. With max HP
    /// 1000, DP 30 and damage 32, the loss is max(2, 5) = 5.
    /// </summary>
    public void TakePlayerDamage(float damage)
    {
        if (invincible)
        {
            return;
        }

        // The floor means a hit never does less than 0.5% of max HP, however high DP is.
        currentBaseHp -= Mathf.Max(damage - GetFinalBaseDP(), GetFinalBaseMaxHP() * 0.005f);

        if (currentBaseHp < 0)
        {
            currentBaseHp = 0;
        }

        StartCoroutine(ShakeCamera());
        ResetHpBar();

        if (currentBaseHp <= 0)
        {
            // loseCount is capped at 20. A win in GameEnd lowers it by 3, with a floor of 0.
            DataManager.Instance.loseCount++;
            if (DataManager.Instance.loseCount > 20)
            {
                DataManager.Instance.loseCount = 20;
            }

            // After a continue, death ends the run through the win screen, so the gold earned in
            // continue mode is kept.
            if (!continueActivated)
            {
                GameEnd(false);
            }
            else
            {
                PlayerDeadWhenClickContinueButton();
            }
        }

        // In the first tutorial, the first hit opens tutorial panel 3 and stops time once. This
        // also happens on the hit that ends the game.
        if(DataManager.Instance.tutorialOrder == 0 && !tutorialHpShown)
        {
            tutorialHpShown = true;
            GameObject.Find("Tutorial_Ingame").GetComponent<Tutorial_Ingame>().SetTutorialValueAndOpenPanel(3);
            SaveAndLoad.Instance.TimeScaleStopController();
        }
    }

    /// <summary>
    /// Adds HP with no cap of its own. ResetHpBar applies the max-HP cap.
    /// </summary>
    public void GetBaseHP(float healAmount)
    {
        currentBaseHp += healAmount;
        ResetHpBar();
    }

    public void SetIngameText()
    {
        currentStageText.text = "LV." + (DataManager.Instance.currentStage + 1);
        currentGetGoldText.text = currentStageGetMoney.ToString();
        currentGetBoxText.text = string.Empty + getBoxFromThisStage;
    }

    /// <summary>
    /// Clamps HP to max, redraws the bar and text, and recomputes the berserker state and bar
    /// colour. Every change to HP or max HP goes through here.
    /// </summary>
    public void ResetHpBar()
    {
        if(currentBaseHp > GetFinalBaseMaxHP())
        {
            currentBaseHp = GetFinalBaseMaxHP();
        }

        hpBar.fillAmount = currentBaseHp / GetFinalBaseMaxHP();
        currentBaseHpText.text = currentBaseHp.ToString("0") + "/" + GetFinalBaseMaxHP().ToString("0");

        // With the low-HP damage card, the threshold is 50% and berserker mode turns on below it.
        // Without the card, the bar only turns the fatal colour at 25%.
        if (cardManager.card_weaponDamageUpWhenBaseHpLow > 0)
        {
            if (currentBaseHp <= GetFinalBaseMaxHP() * 0.5f)
            {
                berserker = 1;
                berserkerParticle.SetActive(true);

                // While invincible, the bar keeps whatever colour it already has.
                if (!invincible)
                {
                    hpBar.color = berserkerHpbarColor;
                }
            }
            else
            {
                berserker = 0;
                berserkerParticle.SetActive(false);

                if (!invincible)
                {
                    hpBar.color = normalHpbarColor;
                }
            }
        }
        else
        {
            berserker = 0;
            if (currentBaseHp <= GetFinalBaseMaxHP() * 0.25f)
            {
                if (!invincible)
                {
                    hpBar.color = fatalHpbarColor;
                }
            }
            else
            {
                if (!invincible)
                {
                    hpBar.color = normalHpbarColor;
                }
            }
        }
    }

    /// <summary>
    /// Needed experience grows linearly and geometrically with level. With initExp 10 and powRatio
    /// 1.07, level 0 needs 10, level 1 needs 1.7 × 10 × 1.07 = 18.19, and level 2 needs 2.4 × 10 ×
    /// 1.1449 ≈ 27.48.
    /// </summary>
    private float CalculateNeedExp()
    {
        return (currentExpLevel * 0.7f + 1) * initExp * Mathf.Pow(powRatio, currentExpLevel);
    }

    public void SetExp(float getExp)
    {
        currentExp += getExp * (1f + cardManager.card_getExpIncrease) * (1f + towerSkill_getExpAmountUp) * (1f + UpgradeManager.upgrade_increaseGetExpAmount);
        // In the first tutorial, tutorial panel 2 opens once, when experience first reaches 70% of
        // the current need.
        if (DataManager.Instance.tutorialOrder == 0 && !tutorialExpShown && currentExp >= CalculateNeedExp() * 0.7f)
        {
            GameObject.Find("Tutorial_Ingame").GetComponent<Tutorial_Ingame>().SetTutorialValueAndOpenPanel(2);
            SaveAndLoad.Instance.TimeScaleStopController();
            tutorialExpShown = true;
        }

        // At most one level-up per call, and the surplus carries over. A single large gain, or a
        // level-up while a card offer is open, waits above the need until the next call.
        if (currentExp >= CalculateNeedExp() && !cardManager.cardPanel.activeSelf)
        {
            currentExp -= CalculateNeedExp();
            currentExpLevel++;
            cardManager.ShuffleAndShowCard();
        }

        // Can exceed 1 while a level-up is held back, in which case the bar simply shows as full.
        expBar.fillAmount = currentExp / CalculateNeedExp();
    }

    /// <summary>
    /// Locks the options panel right away, then runs the end sequence as a coroutine.
    /// </summary>
    public void EnemyBossDie()
    {
        GameObject.Find("OptionManager").GetComponent<OptionManager>().cantOpenOptionPanel = true;
        StartCoroutine(EnemyBossDieOperation());
    }

    private bool enemybossDie;
    /// <summary>
    /// The enemybossDie guard lets the sequence run only once, even if the boss death is reported
    /// again.
    /// </summary>
    IEnumerator EnemyBossDieOperation()
    {
        if (!enemybossDie)
        {
            enemybossDie = true;

            // Stops spawning before the sweep, so no new enemy arrives during the 2.5-second wait.
            spawner.StopAllCoroutines();

            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

            for (int i = 0; i < enemies.Length; i++)
            {
                // Each Enemy-tagged object must have an Enemy component.
                enemies[i].GetComponent<Enemy>().TakeDamage(bigNumber);
            }

            GameObject[] enemyBullets = GameObject.FindGameObjectsWithTag("EnemyBullet");

            for (int i = 0; i < enemyBullets.Length; i++)
            {
                enemyBullets[i].SetActive(false);
            }

            // Uses scaled time, so the wait stalls while time is stopped.
            yield return new WaitForSeconds(2.5f);
            GameEnd(true);
        }
    }

    private bool gameWin;

    /// <summary>
    /// Stops time, sets isGameEnd, fills and shows the result screen, and records the outcome that
    /// GoToMain reads. A win also ends the first tutorial and updates loseCount and treeLevel.
    /// </summary>
    public void GameEnd(bool win)
    {
        // SetClearUI runs before the win branch, so a win in the first tutorial shows exactly one
        // box.
        SaveAndLoad.Instance.TimeScaleStopController();

        isGameEnd = true;
        SetClearUI(win);
        clearUI.SetActive(true);

        if (win)
        {
            if (DataManager.Instance.tutorialOrder == 0)
            {
                DataManager.Instance.tutorialOrder = 1;
            }

            DataManager.Instance.loseCount -= 3;
            if (DataManager.Instance.loseCount < 0)
            {
                DataManager.Instance.loseCount = 0;
            }

            SoundManager.Instance.GameWinSound();

            // treeLevel rises after wins on stages 1 and 2, and after wins on stages of 4 or more
            // that divide by 4 (4, 8, 12 and so on). Stages 0 and 3 give nothing.
            if(DataManager.Instance.currentStage == 1 || DataManager.Instance.currentStage == 2)
            {
                DataManager.Instance.treeLevel += 1;
            }
            else if(DataManager.Instance.currentStage >= 3 && DataManager.Instance.currentStage % 4 == 0)
            {
                DataManager.Instance.treeLevel += 1;
            }

            gameWin = true;
            clearUIAnimator.SetTrigger("Win");
            // moveUpStage tells SaveAndLoad whether the stage was cleared.
            SaveAndLoad.Instance.moveUpStage = true;
        }
        else
        {
            gameWin = false;
            SoundManager.Instance.GameLoseSound();
            clearUIAnimator.SetTrigger("Lose");
            SaveAndLoad.Instance.moveUpStage = false;
        }
    }

    /// <summary>
    /// Set once by ClickContinueButton and never cleared here. It sends the next death to
    /// PlayerDeadWhenClickContinueButton and hides the continue button.
    /// </summary>
    public bool continueActivated;
    [HideInInspector]
    public float continueStengthValue;

    /// <summary>
    /// Resumes play in an endless mode after a win. It pays out the gold and boxes earned so far
    /// and zeroes them, so GoToMain later adds only what continue mode earns. It then restarts
    /// spawning at continue-mode speed and starts the timer and the strength ramp.
    /// </summary>
    public void ClickContinueButton()
    {
        SoundManager.Instance.ClickSound();
        GameObject.Find("OptionManager").GetComponent<OptionManager>().cantOpenOptionPanel = false;
        clearUI.SetActive(false);
        isGameEnd = false;

        SaveAndLoad.Instance.TimeScaleRestoreController();

        // Pays out now because the counters are reset below and earn again during continue mode.
        DataManager.Instance.currentGold += currentStageGetMoney;
        DataManager.Instance.currentPossessRainbowBoxNumber += getBoxFromThisStage;

        currentStageGetMoney = 0;
        getBoxFromThisStage = 0;

        continueActivated = true;

        SetIngameText();

        // The timer counts up from continueTimer's current value and is shown as elapsed time.
        StartCoroutine(IncreaseContinueTimer());
        continueTimerText.enabled = true;

        mapGuageBG.SetActive(false);

        // Restarts spawning, which EnemyBossDieOperation stopped.
        spawner.SpawnEnemyStart();
        spawner.ChangeSpawnSpeedByContinueMode();

        StartCoroutine(ReinForceByContinueModeCor());
    }

    /// <summary>
    /// Raises continueStengthValue by 0.06 every five seconds of scaled time for as long as the
    /// scene lives.
    /// </summary>
    IEnumerator ReinForceByContinueModeCor()
    {
        while (true)
        {
            continueStengthValue += 0.06f;
            yield return new WaitForSeconds(5f);
        }
    }

    /// <summary>
    /// The end screen for continue mode. It is always shown as a win, with the bonus-video button
    /// offered and the gold text reset to white.
    /// </summary>
    public void PlayerDeadWhenClickContinueButton()
    {
        SaveAndLoad.Instance.TimeScaleStopController();
        isGameEnd = true;
        SetClearUI(true);
        clearUI.SetActive(true);

        SoundManager.Instance.GameWinSound();
        clearUIAnimator.SetTrigger("Win");
        watchVideoButton.SetActive(true);
        clearGetGoldText.color = Color.white;
    }

    /// <summary>
    /// Applies the stage result and pays out the remaining gold and boxes. It saves, may show an
    /// interstitial ad, counts the play, and loads scene 0.
    /// </summary>
    public void GoToMain()
    {
        // gameWin is set only by GameEnd. In continue mode it stays true from the win that offered
        // the continue, so the stage still advances.
        if(gameWin)
        {
            DataManager.Instance.currentStage++;
        }
        continueTimerText.enabled = false;
        SaveAndLoad.Instance.TimeScaleRestoreController();

        DataManager.Instance.currentGold += currentStageGetMoney;
        DataManager.Instance.currentPossessRainbowBoxNumber += getBoxFromThisStage;

        currentStageGetMoney = 0;
        getBoxFromThisStage = 0;

        SaveAndLoad.Instance.SaveData();

        SoundManager.Instance.FadeOutAndPlayMusic(true);

        // The ad rule uses the stage after the increment above. Stages 3 to 12 show an ad on every
        // third play, stages 13 to 25 on every second play, and later stages on every play. In
        // each case the stage must have run over 15 seconds, or over 30 for stages past 25.
        if (DataManager.Instance.currentStage > 2 && DataManager.Instance.currentStage <= 12)
        {
            if (DataManager.Instance.playCount % 3 == 0 && playTime > 15)
            {
                AdsManager.Instance.ShowAdmobFullBanner();
            }
        }
        else if (DataManager.Instance.currentStage > 12 && DataManager.Instance.currentStage <= 25)
        {
            if (DataManager.Instance.playCount % 2 == 0 && playTime > 15)
            {
                AdsManager.Instance.ShowAdmobFullBanner();
            }
        }
        else if (DataManager.Instance.currentStage > 25)
        {
            if (playTime > 30)
            {
                AdsManager.Instance.ShowAdmobFullBanner();
            }
        }

        // Counted after the ad check, so the modulo tests read the count from before this play.
        DataManager.Instance.playCount++;

        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Fills the progress bar and moves both markers by the same amount in proportion to
    /// mapProgressAmount.
    /// </summary>
    public void UpdateStatusProgress()
    {
        mapFG.fillAmount = mapProgressAmount;
        mapStarRect.anchoredPosition = new Vector2(mapProgressAmount * 315.5876f, 0);
        mapStarProgressRect.anchoredPosition = new Vector2(mapProgressAmount * 315.5876f, 0);
    }

    /// <summary>
    /// Advances stage time in 0.3-second steps of scaled time and redraws progress. When progress
    /// reaches 1 it calls SpawnBoss, and the spawnBoss flag keeps that to a single call.
    /// </summary>
    IEnumerator ProgressStage()
    {
        UpdateStatusProgress();

        while (true)
        {
            yield return new WaitForSeconds(0.3f);
            currentStageTime += 0.3f;
            mapProgressAmount = Mathf.Min(currentStageTime / endStageTime, 1);

            UpdateStatusProgress();

            // The coroutine keeps running after the boss appears, and mapProgressAmount stays
            // capped at 1.
            if (!spawnBoss && mapProgressAmount >= 1)
            {
                SpawnBoss();
            }
        }
    }

    /// <summary>
    /// Stage length in seconds, piecewise linear and capped at 200. With basicStageEndTime 45, the
    /// slope is 5 per stage below 10, 4 up to 19, 3 up to 29, then 2. The tier offsets 50, 40 and
    /// 30 keep the curve continuous: stage 9 gives 90, stage 10 gives 95, stage 20 gives 135, stage
    /// 30 gives 165, and stage 48 reaches the 200 cap.
    /// </summary>
    private void BossTimeCalculator()
    {
        if (DataManager.Instance.currentStage < 10)
        {
            endStageTime = Mathf.Min(basicStageEndTime + DataManager.Instance.currentStage * 5, 200f);
        }
        else if (DataManager.Instance.currentStage >= 10 && DataManager.Instance.currentStage < 20)
        {
            endStageTime = Mathf.Min(basicStageEndTime + (50f) + (DataManager.Instance.currentStage - 10) * 4, 200f);
        }
        else if (DataManager.Instance.currentStage >= 20 && DataManager.Instance.currentStage < 30)
        {
            endStageTime = Mathf.Min(basicStageEndTime + (50f + 40f) + (DataManager.Instance.currentStage - 20) * 3, 200f);
        }
        else if (DataManager.Instance.currentStage >= 30)
        {
            endStageTime = Mathf.Min(basicStageEndTime + (50f+40f+30f) + (DataManager.Instance.currentStage - 30) * 2, 200f);
        }
    }

    [HideInInspector]
    public bool spawnBoss;

    /// <summary>
    /// Sets the spawnBoss flag and shows the warning.
    /// </summary>
    public void SpawnBoss()
    {
        spawnBoss = true;
        warningUI.SetActive(true);
    }

    private int multipleVideoBenefit;

    /// <summary>
    /// Fills the result screen from the outcome. Win and lose use their own title, colours and
    /// stars. The bgBox colour arrays must be at least as long as bgBox.
    /// </summary>
    private void SetClearUI(bool win)
    {
        GameObject.Find("OptionManager").GetComponent<OptionManager>().cantOpenOptionPanel = true;

        // Random.Range with integer bounds excludes the upper bound, so the video multiplier is 2
        // or 3.
        multipleVideoBenefit = Random.Range(2, 4);
        if (win)//WIN
        {
            clearTitleText.text = "WIN";
            for (int i = 0; i < bgBox.Length; i++)
            {
                bgBox[i].color = bgBoxWinColor[i];
            }

            for(int i = 0; i < clearUIstars.Length; i++)
            {
                clearUIstars[i].SetActive(true);
            }
        }
        else//LOSE
        {
            clearTitleText.text = "LOSE";
            for (int i = 0; i < bgBox.Length; i++)
            {
                bgBox[i].color = bgBoxLoseColor[i];
            }
            for (int i = 0; i < clearUIstars.Length; i++)
            {
                clearUIstars[i].SetActive(false);
            }
        }

        clearGetGoldText.text = currentStageGetMoney.ToString();

        //APPLY TUTORIAL 1 BOX
        if (DataManager.Instance.tutorialOrder == 0)
        {
            // A win during the first tutorial always shows exactly one box, whatever was
            // collected.
            if(win)
            {
                getBoxFromThisStage = 1;
            }
        }
        clearGetBoxText.text = string.Empty + getBoxFromThisStage;

        multipleVideoBenefitText.text = "x" + multipleVideoBenefit;

        // Continue is offered only on wins from stage 10 upward, and only once per scene.
        if (DataManager.Instance.currentStage >= 10 && win && !continueActivated)
        {
            continueButton.SetActive(true);
        }
        else
        {
            continueButton.SetActive(false);
        }
    }

    /// <summary>
    /// Blocks repeated taps while a reward ad is starting. It clears after six real-time seconds,
    /// so it works with time stopped.
    /// </summary>
    bool alreadyWatchAds;

    /// <summary>
    /// Requests reward ad 1. The payout comes through SuccessToWatchBonusGoldAds.
    /// </summary>
    public void WatchBonusGoldAds()
    {
        if(!alreadyWatchAds)
        {
            AdsManager.Instance.ShowRewardAds(1);
            alreadyWatchAds = true;
            StartCoroutine(ResetAlreadyWatchAds());
        }
    }

    IEnumerator ResetAlreadyWatchAds()
    {
        yield return new WaitForSecondsRealtime(6f);
        alreadyWatchAds = false;
    }

    /// <summary>
    /// Multiplies this stage's unpaid gold by the multiplier shown on the result screen, hides the
    /// button so it cannot apply twice, and marks the new total in yellow.
    /// </summary>
    public void SuccessToWatchBonusGoldAds()
    {
        currentStageGetMoney = (Money)multipleVideoBenefit * currentStageGetMoney;
        watchVideoButton.SetActive(false);
        clearGetGoldText.text = currentStageGetMoney.ToString();
        clearGetGoldText.color = Color.yellow;
    }

    /// <summary>
    /// Base weapon damage times four factors. For example, base 100 with card 0.2, berserker on
    /// with low-HP card 0.5, and skill 0.3 gives 100 × 1.2 × 1.5 × 1.3 = 234.
    /// </summary>
    public float GetFinalWeaponDamage()
    {
        return CardInfoManager.Instance.CurrentWeaponDamage(DataManager.Instance.selectedWeaponNum) * (1f + cardManager.card_upgradeWeaponDamage) * (1f + berserker * cardManager.card_weaponDamageUpWhenBaseHpLow) * (1f + towerSkill_weaponDamageUp);
    }
    public float GetFinalTowerDamage(int towerNum)
    {
        return CardInfoManager.Instance.CurrentTowerDamage(towerNum) * (1f + cardManager.card_upgradeAttackTower);
    }

    public float GetFinalAverageDamage()
    {
        return CardInfoManager.Instance.bringAverageDamage();
    }

    /// <summary>
    /// For example, baseHP 1000, defensive towers 0.2, card 0.1 and no growth skill give 1000 × 1.2
    /// × 1.1 = 1320. Tower 12's passive keeps raising the last factor.
    /// </summary>
    public float GetFinalBaseMaxHP()
    {
        return UpgradeManager.baseHP * (1f + sumOfTowerHP) * (1f + cardManager.card_increaseBaseHP) * (1f + towerSkill_baseHpIncreaseContinously);
    }

    /// <summary>
    /// Defense that TakePlayerDamage subtracts from each hit before applying the 0.5% floor.
    /// </summary>
    public float GetFinalBaseDP()
    {
        return UpgradeManager.baseDP * (1f + sumOfTowerDP) * (1f + cardManager.card_increaseBaseDP);
    }

    /// <summary>
    /// A fraction of max HP restored per second. A total of 0.01 heals 1% of max HP each second.
    /// </summary>
    public float GetFinalBaseRegeneration()
    {
        return UpgradeManager.baseRegeneration + sumOfTowerRegeneration + cardManager.card_baseRegeneration;
    }

    private float sumOfTowerHP = 0;
    private float sumOfTowerDP = 0;
    private float sumOfTowerRegeneration = 0;

    /// <summary>
    /// Heals once per second of scaled time. ResetHpBar caps the result at max HP.
    /// </summary>
    IEnumerator ActivateBaseRegeneration()
    {
        while (true)
        {
            currentBaseHp += GetFinalBaseMaxHP() * GetFinalBaseRegeneration(); 
            ResetHpBar();
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Resets the three sums and adds up every selected non-attacking tower, scaled by the
    /// defensive-tower card. Because it starts from zero, calling it again gives a fresh total
    /// rather than adding to the old one.
    /// </summary>
    public void SumDefenseTowerAbility()
    {
        sumOfTowerHP = 0; sumOfTowerDP = 0; sumOfTowerRegeneration = 0;
        for (int i = 0; i < DataManager.Instance.selectedTowerNum.Length; i++)
        {
            // Checks for an empty slot before indexing towers, since an empty slot holds a
            // negative number.
            if (DataManager.Instance.selectedTowerNum[i] >= 0 && !towers[DataManager.Instance.selectedTowerNum[i]].isAttackable)
            {
                sumOfTowerHP += CardInfoManager.Instance.CurrentTowerIncreaseHP(DataManager.Instance.selectedTowerNum[i]) * (1f + cardManager.card_upgradeDefenseTower);
                sumOfTowerDP += CardInfoManager.Instance.CurrentTowerIncreaseDP(DataManager.Instance.selectedTowerNum[i]) * (1f + cardManager.card_upgradeDefenseTower);
                sumOfTowerRegeneration += CardInfoManager.Instance.CurrentTowerIncreaseRegeneration(DataManager.Instance.selectedTowerNum[i]) * (1f + cardManager.card_upgradeDefenseTower);
            }
        }
    }

    /// <summary>
    /// Jitters the ground around its cached rest position for shakeDuration, then puts it back.
    /// </summary>
    IEnumerator ShakeCamera()
    {
        float tempShakeDuration = shakeDuration;
        while (tempShakeDuration > 0)
        {

            ground.localPosition = originalGroundPos + Random.insideUnitSphere * shakeAmount;
            // Counts down in unscaled time, so a shake that starts as time stops still ends on
            // schedule.
            tempShakeDuration -= Time.unscaledDeltaTime * decreaseFactor;
            yield return null;

        }
        ground.localPosition = originalGroundPos;

    }

    /// <summary>
    /// Multipliers and flags from tower skills. The active skills add a value and later subtract
    /// it, and the passives add once for the whole stage.
    /// </summary>
    private float towerSkill_weaponDamageUp;
    private float towerSkill_weaponReloadSpeedUp;
    [HideInInspector]
    public float towerSkill_weaponAttackSpeedUp;

    [HideInInspector]
    public float towerSkill_getGoldAmountUp;

    private bool towerSkill_weaponExplosionFunctionAdd;
    private bool towerSkill_weaponPenetrateFunctionAdd;
    private float towerSkill_criticalProbabilityUp;
    private bool towerSkill_threeCushionFunctionAdd;
    public GameObject threeCushionWall;
    private float towerSkill_baseHpIncreaseContinously;
    private float towerSkill_stealHealthFunctionAdd;
    private float towerSkill_getExpAmountUp;

    [HideInInspector]
    public float towerSkill_getBoxAmountUp;
    [HideInInspector]
    public float towerSkill_satelliteAppearTimeIncrease;

    private bool towerSkill_weaponHomingFunctionAdd;

    /// <summary>
    /// Runs an active tower skill chosen by tower number, but only when the slot's cooldown is
    /// full. The cooldown then restarts at zero, including for tower numbers with no case below.
    /// </summary>
    private void SetActiveTowerSkillButton(int towerNumber, int posNumber)
    {
        // A press before the cooldown fills does nothing.
        if(towerSkill_currentCoolTime[posNumber] < towerSkill_maxCoolTime[posNumber])
        {
            return;
        }

        switch (towerNumber)
        {
            case 0:
                StartCoroutine(TowerSkill_DamageUp(towers[towerNumber].skillAbilityIncreaseAmount, 5f));
                break;
            case 1:
                StartCoroutine(TowerSkill_SpeedUp(towers[towerNumber].skillAbilityIncreaseAmount, 5f));
                break;
            // Tower 2's instant reload is skipped, and its cooldown kept, when the last slot is
            // already loaded. Slots fill from the front, so this means the magazine is full.
            case 2:
                if (bulletReloadedUIs[bulletReloadedUIs.Count - 1].gameObject.activeSelf)
                {
                    return;
                }
                ReloadBulletInstantly();
                break;
            case 4:
                StartCoroutine(UseTowerBombingSkill(towers[towerNumber].skillAbilityIncreaseAmount));
                break;
            case 11:
                StartCoroutine(TowerSkill_HealBase(towers[towerNumber].skillAbilityIncreaseAmount));
                break;
            case 13:
                StartCoroutine(TowerSkill_Barrier(towers[towerNumber].skillAbilityIncreaseAmount));
                break;
            case 14:
                StartCoroutine(TowerSkill_Blackhole(towers[towerNumber].skillAbilityIncreaseAmount));
                break;
            case 15:
                StartCoroutine(TowerSkill_SnowWind(towers[towerNumber].skillAbilityIncreaseAmount));
                break;
            default:
                break;
        }
        towerSkill_currentCoolTime[posNumber] = 0;
    }

    public GameObject damageUpParticle;
    public GameObject speedUpParticle;

    /// <summary>
    /// Raises weapon damage by increaseAmount for durationTime seconds of scaled time, then removes
    /// exactly that amount.
    /// </summary>
    IEnumerator TowerSkill_DamageUp(float increaseAmount, float durationTime)
    {
        SoundManager.Instance.Skill_PowerUpSound();
        towerSkill_weaponDamageUp += increaseAmount;
        damageUpParticle.SetActive(true);
        yield return new WaitForSeconds(durationTime);
        towerSkill_weaponDamageUp -= increaseAmount;
        damageUpParticle.SetActive(false);
    }

    IEnumerator TowerSkill_SpeedUp(float increaseAmount, float durationTime)
    {
        SoundManager.Instance.Skill_PowerUpSound();
        towerSkill_weaponReloadSpeedUp += increaseAmount;
        speedUpParticle.SetActive(true);
        yield return new WaitForSeconds(durationTime);
        towerSkill_weaponReloadSpeedUp -= increaseAmount;
        speedUpParticle.SetActive(false);
    }

    /// <summary>
    /// Loads every slot at once and moves the cursor to the end, so ReloadingBullets finds nothing
    /// left to refill.
    /// </summary>
    private void ReloadBulletInstantly()
    {
        SoundManager.Instance.Skill_WeaponReloadSound();
        for (int i = 0; i < bulletReloadedUIs.Count; i++)
        {
            bulletReloadedUIs[i].gameObject.SetActive(true);
        }
        currentReloadedBullet = bulletReloadedUIs.Count;
    }

    public GameObject tower_bombing;

    /// <summary>
    /// Deals three hits, each a third of average damage times damageAmount, at 1, 1.36 and 1.83
    /// seconds. Enemies are looked up again before each hit, so new arrivals are hit too. With
    /// average 90 and amount 3, each hit does 90.
    /// </summary>
    IEnumerator UseTowerBombingSkill(float damageAmount)
    {
        SoundManager.Instance.Skill_BombingSound();
        tower_bombing.SetActive(true);

        yield return new WaitForSeconds(1f);

        GameObject[] enemies;

        enemies = GameObject.FindGameObjectsWithTag("Enemy");
        for (int i = 0; i < enemies.Length; i++)
        {
            enemies[i].GetComponent<Enemy>().TakeDamage(GetFinalAverageDamage() * damageAmount / 3f);
        }

        yield return new WaitForSeconds(0.36f);

        enemies = GameObject.FindGameObjectsWithTag("Enemy");
        for (int i = 0; i < enemies.Length; i++)
        {
            enemies[i].GetComponent<Enemy>().TakeDamage(GetFinalAverageDamage() * damageAmount / 3f);
        }

        yield return new WaitForSeconds(0.47f);

        enemies = GameObject.FindGameObjectsWithTag("Enemy");
        for (int i = 0; i < enemies.Length; i++)
        {
            enemies[i].GetComponent<Enemy>().TakeDamage(GetFinalAverageDamage() * damageAmount / 3f);
        }

        yield return new WaitForSeconds(3f);
        tower_bombing.SetActive(false);
    }

    public GameObject healBaseParticle;

    /// <summary>
    /// Heals a fraction of max HP. With increaseAmount 0.2 and max 1320, the heal is 264, capped by
    /// ResetHpBar.
    /// </summary>
    IEnumerator TowerSkill_HealBase(float increaseAmount)
    {
        SoundManager.Instance.Skill_HealSound();
        healBaseParticle.SetActive(true);
        currentBaseHp += increaseAmount * GetFinalBaseMaxHP();
        ResetHpBar();
        yield return new WaitForSeconds(3f);
        healBaseParticle.SetActive(false);
    }

    public GameObject barrierParticle;

    /// <summary>
    /// The tower's skill amount is passed here as the barrier particle's duration in seconds.
    /// </summary>
    IEnumerator TowerSkill_Barrier(float durationTime)
    {
        SoundManager.Instance.Skill_ShieldSound();
        barrierParticle.SetActive(true);
        yield return new WaitForSeconds(durationTime);
        barrierParticle.SetActive(false);
    }

    public GameObject blackholeParticle;

    /// <summary>
    /// The skill amount is the duration. When it ends, every enemy's velocity is cleared, so each
    /// Enemy-tagged object needs a Rigidbody2D.
    /// </summary>
    IEnumerator TowerSkill_Blackhole(float durationTime)
    {
        SoundManager.Instance.Skill_BlackholeSound();
        blackholeParticle.SetActive(true);
        yield return new WaitForSeconds(durationTime); 
        blackholeParticle.SetActive(false);

        // Waits two frames after the particle turns off before clearing velocities.
        yield return null;
        yield return null;
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        for (int i = 0; i < enemies.Length; i++)
        {
            enemies[i].GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }
    }

    public GameObject snowWindParticle;
    /// <summary>
    /// Half a second after the effect appears, every enemy present is knocked back by
    /// knockbackAmount. The particle stays on for four more seconds.
    /// </summary>
    IEnumerator TowerSkill_SnowWind(float knockbackAmount)
    {
        SoundManager.Instance.Skill_WindSound();
        snowWindParticle.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        for (int i = 0; i < enemies.Length; i++)
        {
            enemies[i].GetComponent<Enemy>().KnockBack(knockbackAmount);
        }

        yield return new WaitForSeconds(4f);

        snowWindParticle.SetActive(false);
    }

    private bool tutorialActiveSkillShow;

    /// <summary>
    /// Fills one slot's cooldown each frame and redraws its fill image. The card value speeds it
    /// up: at 0.5, a 10-second cooldown fills in about 6.7 seconds.
    /// </summary>
    IEnumerator TowerSkill_CoolTimeIncreaser(int posNumber)
    {
        while (true)
        {
            // Uses scaled Time.deltaTime, so cooldowns pause while time is stopped.
            towerSkill_currentCoolTime[posNumber] += Time.deltaTime * (1f + cardManager.card_towerSkillCoolTimeReduce);

            if (towerSkill_currentCoolTime[posNumber] >= towerSkill_maxCoolTime[posNumber])
            {
                towerSkill_currentCoolTime[posNumber] = towerSkill_maxCoolTime[posNumber];

                // The ready sound, particle and tutorial panel 5 fire once per fill. After
                // SetActiveTowerSkillButton resets the cooldown, the else branch clears the flag.
                if (!activated[posNumber])
                {
                    activated[posNumber] = true;
                    SoundManager.Instance.TowerSkillActivatedSound();
                    activeSkillReadyParticle[posNumber].SetActive(true);

                    if (DataManager.Instance.tutorialOrder == 2 && !tutorialActiveSkillShow)
                    {
                        tutorialActiveSkillShow = true;
                        GameObject.Find("Tutorial_Ingame").GetComponent<Tutorial_Ingame>().SetTutorialValueAndOpenPanel(5);
                        SaveAndLoad.Instance.TimeScaleStopController();
                    }
                }
            }
            else
            {
                activated[posNumber] = false;
                activeSkillReadyParticle[posNumber].SetActive(false);
            }

            towerSkillActive[posNumber].fillAmount = towerSkill_currentCoolTime[posNumber] / towerSkill_maxCoolTime[posNumber];
            yield return null;
        }
    }

    //WEAPON BULLET ADDITIONAL ABILITY
    private void CheckWeaponBulletSpecialAbility(Bullet bullet)
    {
        // Copies the active weapon modifiers onto a pooled bullet. The flags here are only ever
        // set to true, and critical chance is passed to the bullet's own SumCriticalProbability.
        if (towerSkill_weaponExplosionFunctionAdd)
        {
            bullet.explosion = true;
        }

        if(towerSkill_weaponPenetrateFunctionAdd)
        {
            bullet.penetrate = true;
        }

        bullet.SumCriticalProbability(towerSkill_criticalProbabilityUp + cardManager.card_weaponCriticalProbabilityUp);

        if(towerSkill_threeCushionFunctionAdd)
        {
            bullet.threeCushion = true;
            bullet.CheckPrevPos();
        }

        if (towerSkill_stealHealthFunctionAdd > 0)
        {
            bullet.stealHealth = towerSkill_stealHealthFunctionAdd;
            bullet.AssignGameManager();
        }

        if(towerSkill_weaponHomingFunctionAdd)
        {
            bullet.homing = true;
        }

        if(cardManager.card_weaponBulletAddInstantDeathFunction > 0)
        {
            bullet.instantlyDeath = cardManager.card_weaponBulletAddInstantDeathFunction;
        }

        if(cardManager.card_weaponBulletAddSlow > 0)
        {
            bullet.makeSlow = cardManager.card_weaponBulletAddSlow;
        }


        if(cardManager.card_weaponBulletAddKnockback > 0)
        {
            bullet.makeKnockback = cardManager.card_weaponBulletAddKnockback;
        }
    }

    /// <summary>
    /// Applies a passive tower skill once, at setup. Numeric effects add up, so two towers with the
    /// same number stack.
    /// </summary>
    private void ActivatePassiveTowerSkill(int towerNumber)
    {
        switch (towerNumber)
        {
            case 3:
                towerSkill_weaponAttackSpeedUp += towers[towerNumber].skillAbilityIncreaseAmount;
                break;
            case 5:
                towerSkill_getGoldAmountUp += towers[towerNumber].skillAbilityIncreaseAmount;
                break;
            case 6:
                towerSkill_weaponExplosionFunctionAdd = true;
                break;
            case 7:
                towerSkill_weaponPenetrateFunctionAdd = true;
                break;
            case 8:
                towerSkill_criticalProbabilityUp += towers[towerNumber].skillAbilityIncreaseAmount;
                break;
            // Adds five more ammo slots, built the same way as in SetBulletUI, and moves the
            // cursor forward by the tower's amount truncated to an int.
            case 9:
                for (int i = 0; i < 5; i++)
                {
                    GameObject targetObj = Instantiate(bulletUI, bulletUIParentGridlayout);
                    bulletReloadedUIs.Add(targetObj.transform.GetChild(0));
                }
                currentReloadedBullet += (int)(towers[towerNumber].skillAbilityIncreaseAmount);
                break;
            case 10:
                towerSkill_threeCushionFunctionAdd = true;
                threeCushionWall.SetActive(true);
                break;
            // Raises the max-HP factor by increaseAmount every second, with no end, and redraws
            // the bar after each raise.
            case 12:
                StartCoroutine(IncreaseMaxHPByTowerSkill(towers[towerNumber].skillAbilityIncreaseAmount));
                break;
            case 16:
                StartCoroutine(SpawnSatellite());
                break;
            case 17:
                towerSkill_stealHealthFunctionAdd += towers[towerNumber].skillAbilityIncreaseAmount;
                break;
            case 18:
                towerSkill_getExpAmountUp += towers[towerNumber].skillAbilityIncreaseAmount;
                break;
            case 19:
                towerSkill_getBoxAmountUp += towers[towerNumber].skillAbilityIncreaseAmount;
                break;
            case 20:
                towerSkill_satelliteAppearTimeIncrease += towers[towerNumber].skillAbilityIncreaseAmount;
                break;
            case 21:
                towerSkill_weaponHomingFunctionAdd = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Grows without limit for as long as the scene runs.
    /// </summary>
    IEnumerator IncreaseMaxHPByTowerSkill(float increaseAmount)
    {
        while (true)
        {
            towerSkill_baseHpIncreaseContinously += increaseAmount;
            ResetHpBar();
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// After one second, applies three different card abilities picked from 18 to 25. Random.Range
    /// with integer bounds excludes 26.
    /// </summary>
    IEnumerator SpawnSatellite()
    {
        yield return new WaitForSeconds(1f);

        int[] satelliteNumbers = new int[3];
        for (int i = 0; i < 3; i++)
        {
            if (i == 0)
            {
                satelliteNumbers[i] = Random.Range(18, 26);
            }
            else if (i == 1)
            {
                satelliteNumbers[i] = Random.Range(18, 26);
                while (satelliteNumbers[i - 1] == satelliteNumbers[i])
                {
                    satelliteNumbers[i] = Random.Range(18, 26);
                }
            }
            else if (i == 2)
            {
                satelliteNumbers[i] = Random.Range(18, 26);
                // Redraws the third pick until all three differ. The first two already differ, so
                // only the third value can cause a retry.
                while (satelliteNumbers[i - 2] == satelliteNumbers[i - 1] || satelliteNumbers[i - 2] == satelliteNumbers[i] || satelliteNumbers[i - 1] == satelliteNumbers[i])
                {
                    satelliteNumbers[i] = Random.Range(18, 26);
                }
            }

            cardManager.ApplyCardAbility(satelliteNumbers[i]);
        }
    }

    /// <summary>
    /// Integer division: every 5 stages add one tier, and every 40 stages add three more. Stage 42
    /// gives 8 + 3 = 11 tiers, which at ratio 0.2 is 2.2.
    /// </summary>
    public float IncreaseEnemyAbilityByTheme()
    {
        int themeTier = DataManager.Instance.currentStage / 5 + (DataManager.Instance.currentStage / 40 * 3);
        return themeTier * enemyStrengthIncreaseByThemeRatio;
    }

    /// <summary>
    /// Adds 0.8 per full 40-stage cycle. Stage 85 gives 2 × 0.8 = 1.6.
    /// </summary>
    public float IncreaseEnemyAttackAbilityByCycle()
    {
        return (DataManager.Instance.currentStage / 40) * 0.8f;
    }


    private int minutes;
    private int seconds;
    public Text continueTimerText;

    private float continueTimer = 0;

    /// <summary>
    /// Whole hours are dropped before splitting. 125 seconds gives 2:05, and 3725 seconds also
    /// gives 2:05.
    /// </summary>
    void SetMinutesAndSeconds(float restTime)
    {
        minutes = ((int)restTime % 3600) / 60;
        seconds = ((int)restTime % 3600) % 60;
    }

    public void ChangeContinueTimeText()
    {
        SetMinutesAndSeconds(continueTimer);
        continueTimerText.text = "+ " + minutes + ":" + seconds.ToString("D2");
    }

    /// <summary>
    /// Shows the timer at once, then adds one second per second of scaled time.
    /// </summary>
    IEnumerator IncreaseContinueTimer()
    {
        ChangeContinueTimeText();
        while (true)
        {
            yield return new WaitForSeconds(1f);
            continueTimer++;
            ChangeContinueTimeText();
        }
    }
}
