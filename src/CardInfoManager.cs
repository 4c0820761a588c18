/*
 * Builds per-level upgrade tables once in Awake and turns a card's base stats into current and
 * next-level values. Every table has maxLevel entries indexed by card level. The stat methods read
 * the saved level from DataManager, the cumulative bonus for that level from
 * currentAbilityIncreaseAmount, and a global bonus from UpgradeManager. DataManager must therefore
 * exist, and the level must be below maxLevel, or below maxLevel - 1 for the NextLevelUp methods.
 */
using UnityEngine;
using Lanvabex;

public class CardInfoManager : MonoBehaviour
{
    // 싱글턴
    private static CardInfoManager instance;

    /// <summary>
    /// Weapon and tower card assets; the stat methods index them by cardNumber and cast them to
    /// PlayerWeapon or Tower.
    /// </summary>
    public UpgradableCard[] weapons;
    public UpgradableCard[] towers;
    
    [HideInInspector] public float[] abilityIncreaseAmount;
    [HideInInspector] public float[] currentAbilityIncreaseAmount;
    [HideInInspector] public int[] needCardNumber;
    [HideInInspector] public Money[] needGoldAmount;
    [HideInInspector] public int[] needCardNumberForTower;
    [HideInInspector] public Money[] needGoldAmountForTower;
    public int maxLevel = 1000;
    // Singleton location and deactivate another in scene object
    public static CardInfoManager Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        // Handle Singleton
        if (instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            instance = this;
        }
        else
        {
            DestroyObject(this.gameObject);
        }

        SetUpgradableCardsPriceAndNeeds();
    }

    private void SetUpgradableCardsPriceAndNeeds()
    {
        // 강화 수치, 필요 카드, 필요 골드 초기화
        abilityIncreaseAmount = new float[maxLevel];
        currentAbilityIncreaseAmount = new float[maxLevel];
        needCardNumber = new int[maxLevel];
        needGoldAmount = new Money[maxLevel];
        needCardNumberForTower = new int[maxLevel];
        needGoldAmountForTower = new Money[maxLevel];

        // 필요 카드 수
        needCardNumber[0] = 2;
        needCardNumber[1] = 4;
        for (int i = 2; i < needCardNumber.Length; i++)
        {
            // Each step adds its own index: 2, 4, 6, 9, 13, and so on.
            needCardNumber[i] = i + needCardNumber[i - 1];
        }

        // 필요 골드 양
        for (int i = 0; i < needGoldAmount.Length; i++)
        {
            // Quadratic gold cost: 300, 800, 2300 and 4800 for levels 0 to 3.
            needGoldAmount[i] = 300 + 500 * i * i;
        }

        // 방어 타워 카드 강화 비용
        for (int i = 0; i < needCardNumber.Length; i++)
        {
            // Tower cards need half as many, rounded down by integer division, so 9 becomes 4.
            needCardNumberForTower[i] = needCardNumber[i] / 2;
        }

        // 방어 타워 카드 강화 비용
        for (int i = 0; i < needGoldAmount.Length; i++)
        {
            needGoldAmountForTower[i] = (needGoldAmount[i] / 2);
        }

        // 강화 수치
        abilityIncreaseAmount[0] = 0.00f;
        for (int i = 1; i < abilityIncreaseAmount.Length; i++)
        {
            // Gain for reaching level i: 0.10 at level 1, then 0.07 more per level (0.17, 0.24,
            // ...); level 0 adds nothing.
            abilityIncreaseAmount[i] = 0.10f + 0.07f * (i-1);
        }
        for (int i = 0; i < currentAbilityIncreaseAmount.Length; i++)
        {
            for (int j = 0; j < i + 1; j++)
            {
                // Running total of the gains up to and including level i, relying on the new array
                // starting at zero: 0, 0.10, 0.27 and 0.51 for levels 0 to 3.
                currentAbilityIncreaseAmount[i] += abilityIncreaseAmount[j];
            }
        }
    }

    public float CurrentWeaponDamage(int cardNumber)
    {
        PlayerWeapon weapon = (PlayerWeapon)weapons[cardNumber];
        // Base damage times the cumulative bonus times the permanent upgrade: damage 10 at level 2
        // with upgrade 0.2 gives 10 * 1.27 * 1.2 = 15.24.
        return weapon.damage * (1.0f + currentAbilityIncreaseAmount[DataManager.Instance.weaponCardLevel[cardNumber]]) * (1.0f + UpgradeManager.upgrade_weaponDamage);
    }

    public float CurrentTowerDamage(int cardNumber)
    {
        Tower tower = (Tower)towers[cardNumber];
        return tower.damage * (1.0f + currentAbilityIncreaseAmount[DataManager.Instance.towerCardLevel[cardNumber]]) * (1.0f + UpgradeManager.upgrade_towerAbility);
    }

    public float CurrentTowerIncreaseHP(int cardNumber)
    {
        Tower tower = (Tower)towers[cardNumber];
        return tower.increaseHP * (1.0f + currentAbilityIncreaseAmount[DataManager.Instance.towerCardLevel[cardNumber]]) * (1.0f + UpgradeManager.upgrade_towerAbility);
    }

    public float CurrentTowerIncreaseDP(int cardNumber)
    {
        Tower tower = (Tower)towers[cardNumber];
        return tower.increaseDP * (1.0f + currentAbilityIncreaseAmount[DataManager.Instance.towerCardLevel[cardNumber]]) * (1.0f + UpgradeManager.upgrade_towerAbility);
    }

    public float CurrentTowerIncreaseRegeneration(int cardNumber)
    {
        Tower tower = (Tower)towers[cardNumber];
        return tower.regeneration * (1.0f + currentAbilityIncreaseAmount[DataManager.Instance.towerCardLevel[cardNumber]]) * (1.0f + UpgradeManager.upgrade_towerAbility);
    }

    public float NextLevelUpIncreaseWeaponDamage(int cardNumber)
    {
        PlayerWeapon weapon = (PlayerWeapon)weapons[cardNumber];
        // Only the next level's gain, not the total: at level 1 the extra is damage * 0.17 * (1 +
        // upgrade).
        return weapon.damage * abilityIncreaseAmount[DataManager.Instance.weaponCardLevel[cardNumber] + 1] * (1.0f + UpgradeManager.upgrade_weaponDamage);
    }

    public float NextLevelUpIncreaseTowerDamage(int cardNumber)
    {
        Tower tower = (Tower)towers[cardNumber];
        return tower.damage * abilityIncreaseAmount[DataManager.Instance.towerCardLevel[cardNumber] + 1] * (1.0f + UpgradeManager.upgrade_towerAbility);
    }

    public float NextLevelUpIncreaseTowerHP(int cardNumber)
    {
        Tower tower = (Tower)towers[cardNumber];
        // Unlike CurrentTowerIncreaseHP, this result is multiplied by 100, as are the DP and
        // regeneration versions below.
        return tower.increaseHP * 100 * abilityIncreaseAmount[DataManager.Instance.towerCardLevel[cardNumber] + 1] * (1.0f + UpgradeManager.upgrade_towerAbility);
    }

    public float NextLevelUpIncreaseTowerDP(int cardNumber)
    {
        Tower tower = (Tower)towers[cardNumber];
        return tower.increaseDP * 100 * abilityIncreaseAmount[DataManager.Instance.towerCardLevel[cardNumber] + 1] * (1.0f + UpgradeManager.upgrade_towerAbility);
    }

    public float NextLevelUpIncreaseTowerRegeneration(int cardNumber)
    {
        Tower tower = (Tower)towers[cardNumber];
        return tower.regeneration * 100 * abilityIncreaseAmount[DataManager.Instance.towerCardLevel[cardNumber] + 1] * (1.0f + UpgradeManager.upgrade_towerAbility);
    }

    public float bringAverageDamage()
    {
        // Highest weapon level and highest tower level; an empty array leaves its maximum at 0.
        int maxWeaponLevel = 0;
        int maxTowerLevel = 0;
        for (int i = 0; i < DataManager.Instance.weaponCardLevel.Length; i++)
        {
            if (DataManager.Instance.weaponCardLevel[i] >= maxWeaponLevel)
            {
                maxWeaponLevel = DataManager.Instance.weaponCardLevel[i];
            }
        }

        for (int i = 0; i < DataManager.Instance.towerCardLevel.Length; i++)
        {
            if (DataManager.Instance.towerCardLevel[i] >= maxTowerLevel)
            {
                maxTowerLevel = DataManager.Instance.towerCardLevel[i];
            }
        }
        // Midpoint truncated by the int cast: levels 3 and 4 give 3.
        int averageLevel = (int)((maxWeaponLevel + maxTowerLevel) * 0.5f);
        PlayerWeapon weapon = (PlayerWeapon)weapons[0];

        // Uses the first weapon's base damage and the mean of the weapon and tower upgrade
        // bonuses.
        return weapon.damage * (1.0f + currentAbilityIncreaseAmount[averageLevel]) * (1.0f + (UpgradeManager.upgrade_weaponDamage + UpgradeManager.upgrade_towerAbility) * 0.5f);
    }
}
