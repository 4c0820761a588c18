/*
 * Builds the game's weapon, tower and upgrade data as ScriptableObject instances held in static
 * arrays. Through the battle half of the class, it then builds the cards and prefabs the battle
 * uses. Make runs the main data first because MakeBattle reads Weapons and Towers to register
 * their bullets. Each kind is filled from parallel arrays indexed by the loop counter, and weapons
 * and towers share Card for the fields every upgradable card has.
 */
using UnityEngine;

/// <summary>
/// The game's assets, made once as Unity's asset files would hold them.
/// </summary>
public static partial class Assets
{
    public static PlayerWeapon[] Weapons;
    public static Tower[] Towers;
    public static UpgradeProperty[] Upgrades;

    public static void Make()
    {
        // Must come before MakeBattle, whose bullet registration walks Weapons and Towers and
        // would find them null.
        MakeMain();
        MakeBattle();
    }

    static void MakeMain()
    {
        // Weapon 0 is the machine gun and 1 the sniper cannon of the tutorial; 2 fires from four positions, 3 turns its gun point.
        string[] en = { "Machine Gun", "Sniper Cannon", "Quad Gun", "Spinner" };
        string[] kr = { "기관단총", "저격포", "4연장포", "회전포" };
        // Parallel arrays, one entry a weapon: weapon 2 deals 8 damage every 0.25 s from a
        // 20-bullet clip, four bullets a shot.
        float[] damage = { 10f, 40f, 8f, 12f }, delay = { 0.1f, 0.8f, 0.25f, 0.15f }, reload = { 0.1f, 0.3f, 0.1f, 0.1f };
        int[] bullets = { 30, 6, 20, 40 }, perShot = { 1, 1, 4, 1 };
        Weapons = new PlayerWeapon[4];
        for (int i = 0; i < 4; i++)
        {
            PlayerWeapon w = Card<PlayerWeapon>("Weapon" + i, en[i], kr[i], "Weapon", "무기",
                new[] { "Damage", "Fire Delay", "Bullets", "Bullets a Shot", "Reload" }, new[] { "공격력", "발사 간격", "탄창", "발사 수", "재장전" });
            w.damage = damage[i]; w.shootDelay = delay[i]; w.maxBulletNumber = bullets[i]; w.oneShotBulletNumber = perShot[i];
            // The bullet type is the key Shot registers in the bullet pool, so weapon i fires the
            // prefab named "WeaponBullet" followed by i.
            w.reloadDelay = reload[i]; w.reloadStartDelay = 0.5f; w.bulletSpeed = 10f; w.bulletType = "WeaponBullet" + i; w.weaponNumber = i;
            Weapons[i] = w;
        }

        // Towers 0, 1, 2, 4, 11, 13, 14 and 15 have active skills, the rest passive ones; 0, 1, 2, 6, 7 and 21 shoot.
        int[] active = { 0, 1, 2, 4, 11, 13, 14, 15 };
        int[] attacking = { 0, 1, 2, 6, 7, 21 };
        // What each tower's skill adds (GameManager's skill switches): a share, a duration in seconds, a count or a knockback.
        float[] skill = { 0.5f, 0.5f, 0f, 0.1f, 3f, 0.2f, 0f, 0f, 0.1f, 5f, 0f, 0.3f, 0.01f, 5f, 3f, 1f, 0f, 0.05f, 0.2f, 0.5f, 0.2f, 0f };
        Towers = new Tower[22];
        for (int i = 0; i < 22; i++)
        {
            Tower t = Card<Tower>("Tower" + i, "Tower " + i, "타워 " + i, "Tower", "타워",
                new[] { "Health", "Armor", "Regeneration" }, new[] { "체력", "방어력", "회복" });
            // Membership is tested by IndexOf: tower 4 is active but not attacking, so it gets the
            // defence stats below.
            t.isActive = System.Array.IndexOf(active, i) >= 0;
            t.isAttackable = System.Array.IndexOf(attacking, i) >= 0;
            if (t.isAttackable)
            {
                t.statName_en = new[] { "Damage", "Fire Delay", "Aim" };
                t.statName_kr = new[] { "공격력", "발사 간격", "조준" };
                // Damage grows with the index, 5 for tower 0 and 26 for tower 21. shootType cycles
                // 0, 1, 2, so tower 7 gets 1. All shooters share one bullet type, which Shot
                // registers only once.
                t.damage = 5f + i; t.shootDelay = 1f; t.oneShotBulletNumber = 1; t.bulletSpeed = 8f;
                t.bulletType = "TowerBullet"; t.shootType = i % 3;
            }
            else
            {
                // Even indices add armor and multiples of three add regeneration: tower 12 gets
                // both, tower 5 only the health share.
                t.increaseHP = 0.1f; t.increaseDP = i % 2 == 0 ? 0.05f : 0f; t.regeneration = i % 3 == 0 ? 0.005f : 0f;
            }
            t.coolTime = 20f;
            t.skillAbilityIncreaseAmount = skill[i];
            t.skillExplanation_en = "Skill of tower " + i;
            t.skillExplanation_kr = "타워 " + i + " 스킬";
            Towers[i] = t;
        }

        // Titles after the texts UpgradeManager writes; 0-2 open from the start, 3-5 at LV.5 (stage 4), 6-8 at LV.10 (stage 9).
        string[] upEn = { "Planet Health", "Planet Armor", "Planet Regen", "Combat Gold", "Combat EXP", "Crate Cards", "Tree Gold Speed", "Spaceship Damage", "Tower Abilities" };
        string[] upKr = { "행성 체력", "행성 방어력", "행성 체력 회복", "전투 골드", "전투 경험치", "보급품 카드", "나무 골드 속도", "우주선 공격력", "타워 능력치" };
        float[] amount = { 10f, 1f, 0.001f, 0.05f, 0.05f, 1f, 0.1f, 0.05f, 0.05f };
        Upgrades = new UpgradeProperty[9];
        for (int i = 0; i < 9; i++)
        {
            UpgradeProperty u = ScriptableObject.CreateInstance<UpgradeProperty>();
            u.name = "Upgrade" + i; u.engTitle = upEn[i]; u.korTitle = upKr[i]; u.cardSprite = Build.Sprite(u.name);
            // Upgrade 5 stops at level 5, the rest at 30.
            u.maxLevel = i == 5 ? 5 : 30; u.basicPrice = 100; u.increasePriceRatio = 0.5f; u.increaseAmount = amount[i];
            // For example, upgrade 4 unlocks at 5 and upgrade 7 at 10.
            u.unlockLevel = i < 3 ? 1 : i < 6 ? 5 : 10;
            Upgrades[i] = u;
        }
    }

    /// <summary>
    /// Creates an instance of T and fills the texts every card shares. The explanation is built
    /// from the title and the sprite is looked up by the asset name, so both follow the strings
    /// passed in.
    /// </summary>
    static T Card<T>(string name, string en, string kr, string type_en, string type_kr, string[] stat_en, string[] stat_kr) where T : UpgradableCard
    {
        T c = ScriptableObject.CreateInstance<T>();
        c.name = name; c.title_en = en; c.title_kr = kr; c.type_en = type_en; c.type_kr = type_kr;
        c.explanation_en = "A " + en + "."; c.explanation_kr = kr + "입니다.";
        c.sprite = Build.Sprite(name); c.statName_en = stat_en; c.statName_kr = stat_kr;
        return c;
    }
}
