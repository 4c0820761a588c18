using System.Collections.Generic;
using Lanvabex;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The battle's assets: the 36 level-up cards and the prefabs the battle's pools and cards hand out, by the
/// names the code asks for them.
/// </summary>
public static partial class Assets
{
    public static SelectableCard[] Cards;
    /// <summary>The satellites of cards 18–25.</summary>
    public static GameObject[] Satellites;
    /// <summary>One slot of the clip; its child shows the slot loaded.</summary>
    public static GameObject BulletUI;
    /// <summary>Pool tag → prefab, one table a pooler.</summary>
    public static Dictionary<string, GameObject> Bullets = new Dictionary<string, GameObject>();
    public static Dictionary<string, GameObject> Particles = new Dictionary<string, GameObject>();
    public static Dictionary<string, GameObject> Enemies = new Dictionary<string, GameObject>();
    public static Dictionary<string, GameObject> Boxes = new Dictionary<string, GameObject>();

    /// <summary>The enemy kinds the themes name, in the order a theme rotates them.</summary>
    public static readonly string[] EnemyKinds = { "Melee", "Range", "Bomber", "BuffSpeed", "Healer", "BuffPower" };

    static void MakeBattle()
    {
        Bullets.Clear(); Particles.Clear(); Enemies.Clear(); Boxes.Clear();
        MakeCards();

        // ---- bullets: the weapons', the towers', the satellites', the enemies' and card 34's bomb ----
        foreach (PlayerWeapon w in Weapons) Shot<Bullet>(w.bulletType, 0.12f);
        foreach (Tower t in Towers) if (t.isAttackable) Shot<Bullet>(t.bulletType, 0.12f);
        Shot<Bullet>("SatelliteBullet", 0.1f);
        Shot<MineBullet>("Mine", 0.25f);
        Shot<EnemyProjectile>("EnemyBullet", 0.12f).tag = "EnemyBullet";
        Shot<EnemyProjectile>("BossBullet", 0.2f).tag = "EnemyBullet";
        // The bomb flies up with its collider off; its clip switches the collider on as it reaches the enemies.
        GameObject bomb = Shot<Bullet>("Bomb", 1.2f);
        bomb.AddComponent<Animator>().AddSwitch(null, 0.8f, bomb.GetComponent<Collider2D>(), true);

        // ---- particles: every name the code asks "ParticleObjectPooler" for ----
        foreach (string p in new[] { "EnemyDead", "BossDead", "buff0", "buff1", "buff2", "HealWave", "BuffWave", "BomberBlast",
            "explosion", "meteor", "Steal_Base", "Steal_Enemy", "Sticky", "tb" })
            Particles[p] = Prefab(p, null, typeof(ParticleSystem));

        // ---- enemies (stats at stage 0; GameManager and Enemy scale them by stage) ----
        Foe<MeleeEnemy>("Melee", 10f, 2f, 5, 3f, 1f);
        RangeEnemy range = Foe<RangeEnemy>("Range", 8f, 1.5f, 6, 3f, 1.2f, 1);
        range.projectileName = "EnemyBullet"; range.shootDelay = 2.5f; range.projectileSpeed = 5f;
        Foe<SelfDestructiveEnemy>("Bomber", 6f, 5f, 5, 3f, 1.2f).explosionParticleName = "BomberBlast";
        HealerEnemy healer = Foe<HealerEnemy>("Healer", 8f, 0f, 6, 3f, 1f);
        healer.healEffectName = "HealWave"; healer.minimumGoalY = 2.5f;
        for (int type = 0; type < 2; type++)
        {
            BuffEnemy buff = Foe<BuffEnemy>(type == 0 ? "BuffSpeed" : "BuffPower", 8f, 0f, 6, 3f, 1f);
            buff.buffType = type; buff.buffAmount = type == 0 ? 0.3f : 0.5f; buff.buffEffectName = "BuffWave";
        }
        Foe<MeleeEnemy>("Trash", 4f, 1f, 2, 1f, 1.5f).trash = true;
        SelfDestructiveEnemy trashBomber = Foe<SelfDestructiveEnemy>("TrashBomber", 3f, 3f, 2, 1f, 1.5f);
        trashBomber.trash = true; trashBomber.explosionParticleName = "BomberBlast";
        // Each theme's mini (the boss of stages 0–3 of its five) and boss (stage 4); even themes walk up, odd ones shoot.
        for (int t = 0; t < 8; t++)
        {
            for (int big = 0; big < 2; big++)
            {
                string name = (big == 0 ? "Mini" : "Boss") + t;
                float hp = big == 0 ? 40f : 120f, damage = big == 0 ? 3f : 6f;
                Enemy e = t % 2 == 0 ? (Enemy)Foe<MeleeEnemy>(name, hp, damage, big == 0 ? 50 : 150, 10f, 0.6f)
                    : Foe<RangeEnemy>(name, hp, damage, big == 0 ? 50 : 150, 10f, 0.6f, big == 0 ? 2 : 4);
                e.boss = true; e.knockBackResistance = big == 0 ? 0.5f : 0.8f; e.destroyParticleName = "BossDead";
                if (e is RangeEnemy r) { r.projectileName = "BossBullet"; r.shootCount = 2; r.projectileSpeed = 4f; }
            }
            // The extra mini of stages 40 and up (Spawner.miniStrings) is no boss: only the stage's own boss ends the stage.
            Enemy extra = t % 2 == 0 ? (Enemy)Foe<MeleeEnemy>("ExtraMini" + t, 40f, 3f, 50, 10f, 0.6f) : Foe<RangeEnemy>("ExtraMini" + t, 40f, 3f, 50, 10f, 0.6f, 2);
            extra.knockBackResistance = 0.5f;
            if (extra is RangeEnemy x) { x.projectileName = "BossBullet"; x.shootCount = 2; x.projectileSpeed = 4f; }
        }
        // A supply box drifts down to the base; shooting it down gives a box.
        SelfDestructiveEnemy box = Foe<SelfDestructiveEnemy>("Box", 10f, 0f, 20, 2f, 0.5f);
        box.box = true; box.explosionParticleName = "EnemyDead";
        Enemies.Remove("Box");
        Boxes["Box"] = box.gameObject;

        // ---- the satellites of cards 18–25: shooting, multi-shot, mines, smash, health steal, slow, weaken, shield; orbit 0
        // sweeps just above the base, where the melee enemies stand, 2 where the shooters stand, 1 between ----
        Satellites = new GameObject[8];
        RadialAttackSatellite ignite = Satellite<RadialAttackSatellite>(0, 1);
        ignite.bulletType = "SatelliteBullet"; ignite.shootPos = Muzzles(ignite.transform, 0f); ignite.rotateSpeed = 0.25f; ignite.damagePercent = 0.3f;
        RadialAttackSatellite wave = Satellite<RadialAttackSatellite>(1, 2);
        wave.bulletType = "SatelliteBullet"; wave.shootPos = Muzzles(wave.transform, -20f, 0f, 20f); wave.homing = true;
        Satellite<MineSatellite>(2, 0).mineType = "Mine";
        Satellite<SmashSatellite>(3, 0);
        Satellite<SmashSatellite>(4, 0).stealHealth = true;
        Satellite<StickySmashSatellite>(5, 2);
        Satellite<TrashSatellite>(6, 2).debuffedColor = new Color(0.6f, 0.2f, 0.8f);
        // The shield is wider than the others, to stand in the way of the enemies' bullets.
        Satellite<ShieldSatellite>(7, 0).GetComponent<CircleCollider2D>().radius = 0.8f;

        BulletUI = Prefab("BulletSlot", null, typeof(Image));
        Prefab("Loaded", BulletUI.transform, typeof(Image));
    }

    static void MakeCards()
    {
        // Title, explanation, max level, increase a level; cards 18–25 are satellites; 31–34 act at once; 35 skips to the boss.
        object[,] c =
        {
            { "Planet HP", "Max HP +20%", 5, 0.2f }, { "Planet Armor", "Armor +20%", 5, 0.2f }, { "Regeneration", "Heal 0.5% of HP a second", 5, 0.005f },
            { "Tower Power", "Tower damage +20%", 5, 0.2f }, { "Tower Guard", "Defence towers +20%", 5, 0.2f }, { "Quick Skills", "Skills charge 20% faster", 5, 0.2f },
            { "Power Shot", "Weapon damage +20%", 5, 0.2f }, { "Rapid Fire", "Fire delay -10%", 5, 0.1f }, { "Fast Reload", "Reload -10%", 5, 0.1f },
            { "Bigger Clip", "Two more bullets", 5, 2f }, { "Fast Bullets", "Bullet speed +20%", 5, 0.2f }, { "Big Bullets", "Bullet size +20%", 5, 0.2f },
            { "Sticky Bullets", "Hits slow enemies by 20%", 3, 0.2f }, { "Heavy Bullets", "Hits push enemies back", 3, 0.5f },
            { "Twin Shot", "One more bullet a shot", 1, 1f }, { "Deadly Bullets", "3% chance to kill at once", 3, 0.03f },
            { "Critical", "Critical chance +10%", 5, 0.1f }, { "Berserker", "Damage +50% at half HP", 3, 0.5f },
            { "Gunner", "A satellite that shoots", 1, 0f }, { "Fan", "A satellite with three homing guns", 1, 0f },
            { "Miner", "A satellite that lays mines", 1, 0f }, { "Smasher", "A satellite that smashes enemies", 1, 0f },
            { "Leech", "A satellite that steals health", 1, 0f }, { "Glue", "A satellite that slows enemies", 1, 0f },
            { "Breaker", "A satellite that weakens enemies", 1, 0f }, { "Guard", "A satellite that blocks bullets", 1, 0f },
            { "Slow Field", "Enemies 10% slower", 3, 0.1f }, { "Gold Rush", "Gold +20%", 5, 0.2f }, { "Fast Learner", "EXP +20%", 5, 0.2f },
            { "Box Finder", "Boxes +30%", 3, 0.3f }, { "Big Satellites", "Satellites 20% bigger", 3, 0.2f },
            { "Repair", "Heal 30% of HP", 99, 0.3f }, { "Nuke", "Hit every enemy hard", 99, 0f }, { "Invincible", "No damage for 5 s", 99, 5f },
            { "Bomb", "Launch a big bomb", 99, 0f }, { "Warp", "Skip to the boss", 1, 0f },
        };
        Cards = new SelectableCard[36];
        for (int i = 0; i < 36; i++)
        {
            SelectableCard card = ScriptableObject.CreateInstance<SelectableCard>();
            card.name = "SelectableCard" + i.ToString("00");
            card.engTitle = (string)c[i, 0]; card.engExplanation = (string)c[i, 1];
            card.korTitle = "카드 " + i; card.korExplanation = (string)c[i, 1];
            card.cardSprite = Sprite(card.name);
            card.isSatellite = i >= 18 && i <= 25;
            card.maxLevel = (int)c[i, 2]; card.increaseAmount = (float)c[i, 3];
            Cards[i] = card;
        }
    }

    static GameObject Shot<T>(string name, float radius) where T : Bullet
    {
        if (Bullets.ContainsKey(name)) return Bullets[name];
        GameObject go = Prefab(name, null, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(T));
        go.GetComponent<CircleCollider2D>().radius = radius;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        Bullets[name] = go;
        return go;
    }

    /// <summary>An enemy tagged "Enemy" with the children Enemy looks up: "gfx" (Animator) holding "body", "hp_fg"; "shotPos" with muzzles for shooters.</summary>
    static T Foe<T>(string name, float hp, float damage, double gold, float exp, float speed, int muzzles = 0) where T : Enemy
    {
        GameObject go = Prefab(name, null, typeof(CircleCollider2D), typeof(Rigidbody2D));
        go.tag = "Enemy";
        go.GetComponent<CircleCollider2D>().radius = name.StartsWith("Boss") ? 0.6f : 0.35f;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        GameObject gfx = Prefab("gfx", go.transform, typeof(Animator));
        Prefab("body", gfx.transform, typeof(SpriteRenderer));
        GameObject hpfg = Prefab("hp_fg", go.transform, typeof(SpriteRenderer));
        hpfg.GetComponent<SpriteRenderer>().color = Color.red;
        hpfg.transform.localPosition = new Vector3(0f, 0.5f, 0f);
        if (muzzles > 0)
        {
            GameObject shotPos = Prefab("shotPos", go.transform);
            for (int i = 0; i < muzzles; i++)
            {
                GameObject m = Prefab("muzzle" + i, shotPos.transform);
                m.transform.localPosition = new Vector3((i - (muzzles - 1) * 0.5f) * 0.2f, -0.3f, 0f);
                m.transform.rotation = Quaternion.Euler(0f, 0f, (i - (muzzles - 1) * 0.5f) * 15f);
            }
        }
        T e = go.AddComponent<T>();
        e.basicMaxHp = hp; e.basicDamage = damage; e.basicGold = (Money)gold; e.exp = exp; e.speed = speed;
        e.destroyParticleName = "EnemyDead";
        Enemies[name] = go;
        return e;
    }

    static T Satellite<T>(int index, int orbit) where T : RevolvedSatellite
    {
        GameObject go = Prefab("Satellite" + index, null, typeof(SpriteRenderer), typeof(CircleCollider2D));
        go.tag = "Satellite";
        go.GetComponent<CircleCollider2D>().radius = 0.4f;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        T s = go.AddComponent<T>();
        s.revolveNumber = orbit; s.rotateSpeed = 1f;
        Satellites[index] = go;
        return s;
    }

    static Transform[] Muzzles(Transform parent, params float[] angles)
    {
        Transform[] muzzles = new Transform[angles.Length];
        for (int i = 0; i < angles.Length; i++)
        {
            muzzles[i] = Prefab("shootPos" + i, parent).transform;
            muzzles[i].rotation = Quaternion.Euler(0f, 0f, angles[i]);
        }
        return muzzles;
    }
}
