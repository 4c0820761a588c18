/*
 * Runs an upgrade shop whose levels live in DataManager.upgradeLevel and whose settings come from
 * upgradePro, matched by index. Start computes prices from levels, fills shop text, turns levels
 * into static bonuses that other scripts read (TreeManager reads the tree-speed bonus) and spawns
 * planet workers. A purchase checks funds and max level, pays, raises the level, reprices and then
 * refreshes text and bonuses. Index 5 is bought with gems at its own linear price; every other
 * index is bought with gold.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeManager : MonoBehaviour
{
    /// <summary>
    /// UI widgets for one shop entry, matched by index to upgradePro and upgradeLevel.
    /// </summary>
    [System.Serializable]
    public class UpgradeList
    {
        public Image image;
        public Text titleText;
        public Text explanationText;
        public Text priceText;
        public GameObject unlockPanel;
        public Text unlockPanelText;
    }
    public UpgradeList[] upgradeList;
    public UpgradeProperty[] upgradePro;
    public MainManager mainManager;

    public float basicBaseHP = 100f;
    public float basicBaseDP;
    public float basicBaseRegeneration;

    /// <summary>
    /// Static bonuses read elsewhere. UpgradeAbilityApply recomputes them from the current levels.
    /// </summary>
    public static float baseHP;
    public static float baseDP;
    public static float baseRegeneration;

    public static float upgrade_increaseGetGoldAmount;
    public static float upgrade_increaseGetExpAmount;

    /// <summary>
    /// Held as a whole number because UpgradeAbilityApply truncates level × increaseAmount.
    /// </summary>
    public static int upgrade_increaseGetBoxCardAmount;

    public static float upgrade_increaseTreeGetGoldSpeed;

    public static float upgrade_weaponDamage;
    public static float upgrade_towerAbility;

    public GameObject planetWorker;
    /// <summary>
    /// Count of workers spawned so far. Spawning stops once it passes 15.
    /// </summary>
    private int planetWorkerNumber;
    public Transform backgrounds;

    /// <summary>
    /// Prices must exist before ResetShopText prints them, and bonuses before
    /// SetUpgradeExplanationText shows them.
    /// </summary>
    private void Start()
    {
        InitCalculateCurrentUpgradePrice();
        ResetShopText();
        UpgradeAbilityApply();
        SetUpgradeExplanationText();
        InitInstantiatePlanetWorker();
    }

    /// <summary>
    /// Price = base + level^1.1 × ratio × base. With base 100, ratio 0.5 and level 2: 2^1.1 ≈ 2.14,
    /// so the price is about 100 + 2.14 × 0.5 × 100 ≈ 207.
    /// </summary>
    private Lanvabex.Money CalculateCurrentUpgradePrice(int upgradeIndex)
    {
        return upgradePro[upgradeIndex].basicPrice + Mathf.Pow(DataManager.Instance.upgradeLevel[upgradeIndex], 1.1f) * upgradePro[upgradeIndex].increasePriceRatio * upgradePro[upgradeIndex].basicPrice;
    }

    private void InitCalculateCurrentUpgradePrice()
    {
        for(int i=0; i<upgradePro.Length; i++)
        {
            upgradePro[i].currentPrice = CalculateCurrentUpgradePrice(i);
        }

        // Upgrade 5 gets a gem price of 2 × level + 2, which is 2 gems at level 0 and 8 at level
        // 3.
        upgradePro[5].currentPrice = DataManager.Instance.upgradeLevel[5] * 2 + 2; // 보급품 증가 아이템 -> 젬
    }

    /// <summary>
    /// languageNum 1 selects Korean titles and any other value selects English. Entries at or above
    /// maxLevel show "MAX" instead of a price.
    /// </summary>
    private void ResetShopText()
    {
        if(SaveAndLoad.languageNum == 1)
        {
            for (int i = 0; i < upgradeList.Length; i++)
            {
                upgradeList[i].titleText.text = "LV." + DataManager.Instance.upgradeLevel[i] + " " + upgradePro[i].korTitle;
                if (upgradePro[i].maxLevel > DataManager.Instance.upgradeLevel[i])
                {
                    upgradeList[i].priceText.text = upgradePro[i].currentPrice.ToString();
                }
                else upgradeList[i].priceText.text = "MAX";
            }
        }
        else
        {
            for (int i = 0; i < upgradeList.Length; i++)
            {
                upgradeList[i].titleText.text = "LV." + DataManager.Instance.upgradeLevel[i] + " " + upgradePro[i].engTitle;
                if (upgradePro[i].maxLevel > DataManager.Instance.upgradeLevel[i])
                {
                    upgradeList[i].priceText.text = upgradePro[i].currentPrice.ToString();
                }
                else upgradeList[i].priceText.text = "MAX";
            }
        }
    }

    /// <summary>
    /// Every index except 5 is paid in gold and needs enough gold and a level below maxLevel; a
    /// failure only plays an error sound. The price is recomputed after the level rises, so the
    /// next purchase is charged at the new level.
    /// </summary>
    public void PurchaseUpgrade(int num)
    {
        if(num != 5)
        {
            if (DataManager.Instance.currentGold >= upgradePro[num].currentPrice && upgradePro[num].maxLevel > DataManager.Instance.upgradeLevel[num])
            {
                SoundManager.Instance.BuySound();

                DataManager.Instance.currentGold -= upgradePro[num].currentPrice;
                DataManager.Instance.upgradeLevel[num]++;
                upgradePro[num].currentPrice = CalculateCurrentUpgradePrice(num);

                mainManager.ResetText();
                UpgradeAbilityApply();
                SetUpgradeExplanationText();
                ResetShopText();

                // Each tree-speed purchase adds one worker, up to the cap, once the tree has a level.
                if (num == 6) InstantiatePlanetWorker();
            }
            else
            {
                SoundManager.Instance.ErrorSound();
            }
        }
        else
        {
            // The gem price is cast to int for both the check and the deduction.
            if (DataManager.Instance.currentGem >= (int)upgradePro[num].currentPrice && upgradePro[num].maxLevel > DataManager.Instance.upgradeLevel[num])
            {
                SoundManager.Instance.BuySound();

                DataManager.Instance.currentGem -= (int)upgradePro[num].currentPrice;
                DataManager.Instance.upgradeLevel[num]++;
                upgradePro[num].currentPrice = DataManager.Instance.upgradeLevel[5] * 2 + 2; // 보급품 증가 아이템 -> 젬

                mainManager.ResetText();
                UpgradeAbilityApply();
                SetUpgradeExplanationText();
                ResetShopText();
            }
            else
            {
                SoundManager.Instance.ErrorSound();
            }
        }
    }

    /// <summary>
    /// Each bonus is level × increaseAmount from the matching upgradePro entry; HP adds a base of
    /// 100. For example, level 3 at 0.1 gives a gold bonus of 0.3, which SetUpgradeExplanationText
    /// shows as +30%.
    /// </summary>
    public void UpgradeAbilityApply()
    {
        baseHP = 100f + DataManager.Instance.upgradeLevel[0] * upgradePro[0].increaseAmount;
        baseDP = DataManager.Instance.upgradeLevel[1] * upgradePro[1].increaseAmount;
        baseRegeneration = DataManager.Instance.upgradeLevel[2] * upgradePro[2].increaseAmount;
        upgrade_increaseGetGoldAmount = DataManager.Instance.upgradeLevel[3] * upgradePro[3].increaseAmount;
        upgrade_increaseGetExpAmount = DataManager.Instance.upgradeLevel[4] * upgradePro[4].increaseAmount;
        upgrade_increaseGetBoxCardAmount = (int)(DataManager.Instance.upgradeLevel[5] * upgradePro[5].increaseAmount);
        upgrade_increaseTreeGetGoldSpeed = DataManager.Instance.upgradeLevel[6] * upgradePro[6].increaseAmount;
        upgrade_weaponDamage = DataManager.Instance.upgradeLevel[7] * upgradePro[7].increaseAmount;
        upgrade_towerAbility = DataManager.Instance.upgradeLevel[8] * upgradePro[8].increaseAmount;
    }

    /// <summary>
    /// Writes each effect line in the chosen language, turning fractional bonuses into percentages.
    /// It then shows lock panels according to shop_upgradeUnlock: 0 locks entries from index 3 up,
    /// 1 locks from index 6 up, and other values leave the panels unchanged.
    /// </summary>
    public void SetUpgradeExplanationText()
    {
        if (SaveAndLoad.languageNum == 1)
        {
            upgradeList[0].explanationText.text = "행성 체력 " + baseHP.ToString("0");
            upgradeList[1].explanationText.text = "행성 방어력 " + baseDP.ToString("0");
            // Regeneration keeps up to two decimals, so 0.0125 shows as +1.25%.
            upgradeList[2].explanationText.text = "행성 체력 회복 +" + (baseRegeneration * 100f).ToString("0.##") + "%/초";
            upgradeList[3].explanationText.text = "전투 중 골드 획득량 +" + (upgrade_increaseGetGoldAmount * 100f).ToString("0") + "%";
            upgradeList[4].explanationText.text = "전투 중 경험치 획득량 +" + (upgrade_increaseGetExpAmount * 100f).ToString("0") + "%";
            upgradeList[5].explanationText.text = "보급품 상자 평균 카드 개수 +" + upgrade_increaseGetBoxCardAmount.ToString("0");
            upgradeList[6].explanationText.text = "나무 골드 생성 속도 +" + (upgrade_increaseTreeGetGoldSpeed * 100f).ToString("0") + "%";
            upgradeList[7].explanationText.text = "우주선 공격력 +" + (upgrade_weaponDamage * 100f).ToString("0") + "%";
            upgradeList[8].explanationText.text = "타워 능력치 +" + (upgrade_towerAbility * 100f).ToString("0") + "%";
        }
        else
        {
            upgradeList[0].explanationText.text = "Planet Health " + baseHP.ToString("0");
            upgradeList[1].explanationText.text = "Planet Armor " + baseDP.ToString("0");
            upgradeList[2].explanationText.text = "Planet Health Regen +" + (baseRegeneration * 100f).ToString("0.##") + "%/s";
            upgradeList[3].explanationText.text = "Gold Income during Combat +" + (upgrade_increaseGetGoldAmount * 100f).ToString("0") + "%";
            upgradeList[4].explanationText.text = "EXP Income during Combat +" + (upgrade_increaseGetExpAmount * 100f).ToString("0") + "%";
            upgradeList[5].explanationText.text = "Average number of supply crate cards +" + upgrade_increaseGetBoxCardAmount.ToString("0");
            upgradeList[6].explanationText.text = "Tree Gold Generation Rate +" + (upgrade_increaseTreeGetGoldSpeed * 100f).ToString("0") + "%";
            upgradeList[7].explanationText.text = "Spaceship Damage +" + (upgrade_weaponDamage * 100f).ToString("0") + "%";
            upgradeList[8].explanationText.text = "Tower Abilities +" + (upgrade_towerAbility * 100f).ToString("0") + "%";
        }


        if(SaveAndLoad.languageNum == 1)
        {
            if (DataManager.Instance.shop_upgradeUnlock == 0)
            {
                for(int i = 3; i<upgradeList.Length; i++)
                {
                    upgradeList[i].unlockPanel.SetActive(true);
                    upgradeList[i].unlockPanelText.text = "LV." + upgradePro[i].unlockLevel + "부터 잠금해제";
                }
            }
            else if (DataManager.Instance.shop_upgradeUnlock == 1)
            {
                for (int i = 6; i < upgradeList.Length; i++)
                {
                    upgradeList[i].unlockPanel.SetActive(true);
                    upgradeList[i].unlockPanelText.text = "LV." + upgradePro[i].unlockLevel + "부터 잠금해제";
                }
            }
        }
        else
        {
            if (DataManager.Instance.shop_upgradeUnlock == 0)
            {
                for(int i = 3; i<upgradeList.Length; i++)
                {
                    upgradeList[i].unlockPanel.SetActive(true);
                    upgradeList[i].unlockPanelText.text = "Unlocks at LV." + upgradePro[i].unlockLevel;
                }
            }
            else if (DataManager.Instance.shop_upgradeUnlock == 1)
            {
                for (int i = 6; i < upgradeList.Length; i++)
                {
                    upgradeList[i].unlockPanel.SetActive(true);
                    upgradeList[i].unlockPanelText.text = "Unlocks at LV." + upgradePro[i].unlockLevel;
                }
            }
        }
    }

    /// <summary>
    /// At start, spawns upgradeLevel[6] + 1 workers at random spots under backgrounds, but only
    /// when the tree has a level. The count check sits inside the loop, so at most 16 spawn.
    /// </summary>
    private void InitInstantiatePlanetWorker()
    {
        if (DataManager.Instance.treeLevel <= 0)
            return;

        for (int i = 0; i < DataManager.Instance.upgradeLevel[6] + 1; i++)
        {
            if (planetWorkerNumber > 15) break;

            Instantiate(planetWorker, new Vector3(Random.Range(-2.5f, 2.5f), Random.Range(-1.8f, -1.45f), 0), Quaternion.identity, backgrounds);
            planetWorkerNumber++;
        }
    }

    private void InstantiatePlanetWorker()
    {
        // Uses the same cap and tree-level condition as the start-up spawn, adding one worker per
        // call.
        if (planetWorkerNumber > 15 || DataManager.Instance.treeLevel <= 0) return;

        Instantiate(planetWorker, new Vector3(Random.Range(-2.5f, 2.5f), Random.Range(-1.8f, -1.45f), 0), Quaternion.identity, backgrounds);
        planetWorkerNumber++;
    }
}
