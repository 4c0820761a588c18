/*
 * Builds the battle scene in code: a camera, the manager objects wired to each other, object pools
 * filled from the Assets tables, the spawner's lanes and themes, and the ground with base, weapons
 * and towers. It also builds the trigger boundaries and the canvas UI, whose parts are handed to
 * GameManager, CardManager, OptionManager and the tutorial. Everything reads the static Assets
 * fields, so Assets.Make has to run before Build, or the pools come out empty and the card,
 * satellite and bullet-slot references are null. At, Trigger and Pooler are small helpers for
 * placing objects, sizing their box triggers and turning a name-to-prefab table into pools.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Scene 1, the battle, built as the scene file holds it: the objects named as GameObject.Find looks for
/// them, the pools, the world (base, towers, weapons, end lines, walls, barrier), the touch input and the UI.
/// The persistent singletons come from scene 0.
/// </summary>
public static class BattleScene
{
    public static void Build()
    {
        GameObject cam = Obj("Main Camera", null, typeof(Camera));
        cam.tag = "MainCamera";
        // The camera sits at z -10, facing the objects that At always places on z 0.
        cam.transform.position = new Vector3(0f, 0f, -10f);
        Obj("EventSystem", null, typeof(EventSystem));

        GameManager gm = Add<GameManager>("GameManager");
        CardManager cm = Add<CardManager>("CardManager");
        Spawner spawner = Add<Spawner>("Spawner");
        Tutorial_Ingame tutorial = Add<Tutorial_Ingame>("Tutorial_Ingame");
        OptionManager option = Add<OptionManager>("OptionManager");
        // Each manager is given the others it works with; no other line in Build sets these
        // references.
        gm.cardManager = cm;
        gm.spawner = spawner;
        cm.gameManager = gm;

        // ---- pools, by the names the code asks for ----
        gm.bulletObjectPooler = Pooler("BulletObjectPooler", Assets.Bullets, 10);
        Pooler("ParticleObjectPooler", Assets.Particles, 2);
        spawner.enemyObjectPooler = Pooler("EnemyObjectPooler", Assets.Enemies, 2);
        spawner.boxObjectPooler = Pooler("BoxObjectPooler", Assets.Boxes, 1);

        // ---- the spawner: five lanes at the top over the width of the towers, 8 themes of five stages each ----
        spawner.spawnPos = new Transform[5];
        // Lanes sit at x = (i - 2) * 1.1, that is -2.2, -1.1, 0, 1.1 and 2.2, the same span as the
        // outer towers, all at y 6.
        for (int i = 0; i < 5; i++) spawner.spawnPos[i] = At(Obj("SpawnPos" + i), (i - 2) * 1.1f, 6f);
        spawner.bossSpawnPos = At(Obj("BossSpawnPos"), 0f, 6f);
        spawner.enemies = new Spawner.EnemyName[8];
        spawner.miniStrings = new string[8];
        for (int t = 0; t < 8; t++)
        {
            string[] names = new string[5];
            // Each theme takes five of the six kinds in a row, starting at its own index: theme 3
            // gets BuffSpeed, Healer, BuffPower, Melee, Range, and theme 7 wraps round to start at
            // Range.
            for (int k = 0; k < 5; k++) names[k] = Assets.EnemyKinds[(t + k) % Assets.EnemyKinds.Length];
            spawner.enemies[t] = new Spawner.EnemyName
            {
                enemyName = names,
                trashName = t % 2 == 0 ? new[] { "Trash" } : new[] { "Trash", "TrashBomber" },
                mini = "Mini" + t, boss = "Boss" + t,
                enemySpawnRate = 3f, trashSpawnRate = 6f,
                maxSpecies = new[] { 2, 3, 3, 4, 5 },
            };
            spawner.miniStrings[t] = "ExtraMini" + t;
        }
        // Box lives only in Assets.Boxes, so it is a tag of the box pool, not of the enemy pool.
        spawner.boxName = new[] { "Box" };

        // ---- the world: ground with the base, weapons and towers; end lines beyond the satellites' sweep; three-cushion walls; barrier ----
        Transform ground = At(Obj("Ground"), 0f, -4.3f);
        gm.ground = ground;
        GameObject baseGo = Obj("Base", ground, typeof(BoxCollider2D));
        baseGo.tag = "Base";
        // The base trigger spans 6 by 1.2 about its own centre.
        Trigger(baseGo, 6f, 1.2f);
        gm.weaponSpriteGB = new GameObject[4];
        gm.weaponShootPos = new GameManager.ShootPos[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject weapon = Obj("Weapon" + i, ground, typeof(SpriteRenderer));
            weapon.transform.localPosition = new Vector3(0f, 0.9f, 0f);
            Transform muzzleParent = weapon.transform;
            // Weapon 3's muzzles hang under an extra Gunpoint child handed to GameManager, so
            // rotating that transform carries the muzzles with it; the other weapons' muzzles sit
            // directly on the weapon.
            if (i == 3) muzzleParent = gm.weapon03Gunpoint = Obj("Gunpoint", weapon.transform).transform;
            // Weapon 2 gets four muzzles and the rest one. Each is offset by (k - (n - 1) / 2) *
            // 0.2, so weapon 2's sit at x -0.3, -0.1, 0.1 and 0.3, and a single muzzle sits at 0.
            int n = i == 2 ? 4 : 1;
            gm.weaponShootPos[i] = new GameManager.ShootPos { pos = new Transform[n] };
            for (int k = 0; k < n; k++)
            {
                gm.weaponShootPos[i].pos[k] = Obj("ShootPos" + k, muzzleParent).transform;
                gm.weaponShootPos[i].pos[k].localPosition = new Vector3((k - (n - 1) * 0.5f) * 0.2f, 0.3f, 0f);
            }
            gm.weaponSpriteGB[i] = weapon;
        }
        gm.towerSprite = new GameObject[4];
        gm.towerSpriteGFX = new SpriteRenderer[4];
        gm.towerShootPos = new Transform[4];
        gm.passiveSkillParticle = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            gm.towerSprite[i] = Obj("Tower" + i, ground);
            // Tower slot i takes the i-th x, two towers on each side of the centre, 0.6 above the
            // ground.
            gm.towerSprite[i].transform.localPosition = new Vector3(new[] { -2.2f, -1.2f, 1.2f, 2.2f }[i], 0.6f, 0f);
            gm.towerSpriteGFX[i] = Add<SpriteRenderer>("TowerGFX" + i, gm.towerSprite[i].transform);
            // The muzzle turns with the tower's sprite, so a sweeping tower shoots where it points.
            gm.towerShootPos[i] = At(Obj("TowerMuzzle" + i, gm.towerSpriteGFX[i].transform), 0f, 0.3f, true);
            gm.passiveSkillParticle[i] = Panel("PassiveSkillParticle" + i, gm.towerSprite[i].transform);
        }
        // Each row is x, y, width, height: a top line at y 7 and a bottom line at -6.5, both 10
        // wide, and side lines at x ±4.6, 16 tall. The lanes at y 6 lie inside them.
        foreach (float[] e in new[] { new[] { 0f, 7f, 10f, 1f }, new[] { 0f, -6.5f, 10f, 1f }, new[] { -4.6f, 0f, 1f, 16f }, new[] { 4.6f, 0f, 1f, 16f } })
        {
            GameObject line = Obj("Endline", null, typeof(BoxCollider2D));
            line.tag = "Endline";
            At(line, e[0], e[1]);
            Trigger(line, e[2], e[3]);
        }
        // The satellites' first orbit (RevolvedSatellite's orbit 0), drawn when the battle starts.
        DrawCircleLine orbit = Obj("OrbitLine", null, typeof(LineRenderer)).AddComponent<DrawCircleLine>();
        // Centred at y -6 with radius 5, the circle's top reaches y -1, above the ground at -4.3.
        orbit.segments = 60; orbit.xradius = orbit.yradius = 5f; orbit.center = new Vector3(0f, -6f, 0f);
        gm.threeCushionWall = Panel("ThreeCushionWall");
        // Two side walls at x ±2.9, 12 tall, and a top wall at y 5.3, 6 wide, are all children of
        // the wall object GameManager holds, so switching that object on or off carries them with
        // it.
        foreach (float[] w in new[] { new[] { -2.9f, 0f, 0.3f, 12f }, new[] { 2.9f, 0f, 0.3f, 12f }, new[] { 0f, 5.3f, 6f, 0.3f } })
            Trigger(At(Obj("Wall", gm.threeCushionWall.transform, typeof(BoxCollider2D)), w[0], w[1]).gameObject, w[2], w[3]);
        gm.barrierParticle = Panel("Barrier");
        gm.barrierParticle.tag = "Barrier";
        // The collider has to be added before Trigger, which only looks it up.
        gm.barrierParticle.AddComponent<BoxCollider2D>();
        Trigger(At(gm.barrierParticle, 0f, -3.2f).gameObject, 6f, 0.4f);

        // ---- the effects the skills and cards switch on ----
        gm.berserkerParticle = Panel("BerserkerParticle");
        gm.damageUpParticle = Panel("DamageUpParticle");
        gm.speedUpParticle = Panel("SpeedUpParticle");
        gm.tower_bombing = Panel("TowerBombing");
        gm.healBaseParticle = Panel("HealBaseParticle");
        gm.blackholeParticle = Panel("BlackholeParticle");
        gm.snowWindParticle = Panel("SnowWindParticle");
        cm.recoverParticle = Panel("RecoverParticle");
        cm.nuclearWeaponParticle = Panel("NuclearParticle");
        cm.invincibleParticle = Panel("InvincibleParticle");

        // ---- touch: the panel in front of the play area fires at the touch point ----
        GameObject touchInput = Obj("TouchInput", null, typeof(TouchInput));
        GameObject touchPanel = Obj("TouchPanel", touchInput.transform, typeof(BoxCollider2D), typeof(TouchPanel));
        // A z of -1 puts the panel in front of the play objects at z 0, on the camera's side.
        touchPanel.transform.position = new Vector3(0f, 0f, -1f);
        // 5.625 by 10 is a 9:16 area, the shape of a portrait screen ten units tall.
        Trigger(touchPanel, 5.625f, 10f);
        touchPanel.GetComponent<TouchPanel>().gameManager = gm;

        // ---- UI: status, clip, map gauge, tower skills ----
        GameObject canvasGo = Obj("Canvas", null, typeof(Animator));
        Transform canvas = canvasGo.transform;
        gm.canvasAnimator = canvasGo.GetComponent<Animator>();
        gm.currentStageText = Txt("StageText", canvas);
        gm.currentGetGoldText = Txt("GoldText", canvas);
        gm.currentGetBoxText = Txt("BoxText", canvas);
        gm.hpBar = Img("HpBar", canvas);
        gm.currentBaseHpText = Txt("HpText", canvas);
        gm.expBar = Img("ExpBar", canvas);
        gm.continueTimerText = Txt("ContinueTimer", canvas);
        gm.continueTimerText.enabled = false;
        gm.normalHpbarColor = new Color(0.2f, 0.8f, 0.2f);
        gm.berserkerHpbarColor = new Color(1f, 0.5f, 0f);
        gm.fatalHpbarColor = Color.red;
        gm.invincibleHpbarColor = Color.yellow;
        // The slot prefab and the grid that parents the slots are handed over separately; no slots
        // are created here.
        gm.bulletUI = Assets.BulletUI;
        gm.bulletUIParentGridlayout = Obj("BulletGrid", canvas, typeof(GridLayoutGroup)).transform;
        gm.mapGuageBG = Obj("MapGauge", canvas);
        gm.mapFG = Img("MapFG", gm.mapGuageBG.transform);
        gm.mapStarRect = (RectTransform)Obj("MapStar", gm.mapGuageBG.transform).transform;
        gm.mapStarProgressRect = (RectTransform)Obj("MapStarProgress", gm.mapGuageBG.transform).transform;
        gm.towerSkillUIGB = new GameObject[4];
        gm.towerSkillButton = new Button[4];
        gm.towerSkillActive = new Image[4];
        gm.towerSkillPassive = new Image[4];
        gm.activeSkillReadyParticle = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            gm.towerSkillUIGB[i] = Obj("TowerSkillUI" + i, canvas);
            // The skill buttons get no listener here.
            gm.towerSkillButton[i] = Btn("TowerSkill" + i, null, gm.towerSkillUIGB[i].transform);
            gm.towerSkillActive[i] = Img("SkillActive" + i, gm.towerSkillUIGB[i].transform);
            gm.towerSkillPassive[i] = Img("SkillPassive" + i, gm.towerSkillUIGB[i].transform);
            gm.activeSkillReadyParticle[i] = Panel("SkillReady" + i, gm.towerSkillUIGB[i].transform);
        }
        // The pause button is kept so the tutorial can be given it at the end.
        GameObject pause = Btn("PauseButton", option.ClickOption, canvas).gameObject;

        // The warning plays its sound, and its clip ends by calling the boss.
        gm.warningUI = Panel("Warning", canvas);
        // Animation events are sent to components on the Animator's object, so WarningSFX sits on
        // the same panel and is given the spawner.
        gm.warningUI.AddComponent<WarningSFX>().spawner = spawner;
        Animator warning = gm.warningUI.AddComponent<Animator>();
        warning.AddEvent(null, 0.1f, "WarningSound");
        warning.AddEvent(null, 3f, "SpawnBoss");
        Txt("WarningText", gm.warningUI.transform).text = "WARNING";

        // ---- level-up cards: the panel's clip enables the cards after it opens and closes the panel after "Close" ----
        cm.cardProperty = Assets.Cards;
        cm.satellites = Assets.Satellites;
        cm.cardPanel = Panel("CardPanel", canvas);
        cm.cardPanel.AddComponent<CardPanel>();
        cm.cardPanelAnimator = cm.cardPanel.AddComponent<Animator>();
        // Unscaled time keeps the clip and its events running when Time.timeScale is 0.
        cm.cardPanelAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        cm.cardPanelAnimator.AddEvent(null, 0.5f, "EnableCardButton");
        cm.cardPanelAnimator.AddEvent("Close", 0.5f, "CloseCardPanel");
        cm.cardPanelTitleText = Txt("CardPanelTitle", cm.cardPanel.transform);
        // Three card slots, each a button with its title, text, level, icon and satellite holder
        // as children.
        cm.cardList = new CardManager.CardList[3];
        for (int i = 0; i < 3; i++)
        {
            Button card = Btn("Card" + i, null, cm.cardPanel.transform);
            cm.cardList[i] = new CardManager.CardList
            {
                cardButton = card,
                cardTitleText = Txt("CardTitle" + i, card.transform),
                cardExplanationText = Txt("CardText" + i, card.transform),
                cardCurrentLevel = Txt("CardLevel" + i, card.transform),
                cardIconImage = Img("CardIcon" + i, card.transform),
                satellite = Obj("CardSatellite" + i, card.transform),
            };
        }

        // ---- the result screen ----
        gm.clearUI = Panel("ClearUI", canvas);
        Transform clear = gm.clearUI.transform;
        gm.clearUIAnimator = gm.clearUI.AddComponent<Animator>();
        gm.clearUIAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        gm.clearTitleText = Txt("ClearTitle", clear);
        gm.clearGetGoldText = Txt("ClearGold", clear);
        gm.clearGetBoxText = Txt("ClearBox", clear);
        gm.multipleVideoBenefitText = Txt("VideoBonus", clear);
        gm.bgBox = new[] { Img("BgBox0", clear), Img("BgBox1", clear) };
        // Two colours each for win and lose, one for each background box at the same index.
        gm.bgBoxWinColor = new[] { new Color(0.2f, 0.4f, 1f), new Color(0.4f, 0.8f, 1f) };
        gm.bgBoxLoseColor = new[] { new Color(0.5f, 0.5f, 0.5f), new Color(0.2f, 0.2f, 0.2f) };
        gm.clearUIstars = new[] { Obj("Star0", clear), Obj("Star1", clear), Obj("Star2", clear) };
        gm.continueButton = Btn("ContinueButton", gm.ClickContinueButton, clear).gameObject;
        gm.watchVideoButton = Btn("VideoButton", gm.WatchBonusGoldAds, clear).gameObject;
        Btn("HomeButton", gm.GoToMain, clear);

        // ---- pause ----
        option.optionPanel = Panel("OptionPanel", canvas);
        Transform optionPanel = option.optionPanel.transform;
        Btn("ResumeButton", option.ClickResumeButton, optionPanel);
        // Each star is a child of its toggle button and is handed to OptionManager.
        option.bgmStar = Obj("BgmStar", Btn("BgmButton", option.ClickBGMButton, optionPanel).transform);
        option.sfxStar = Obj("SfxStar", Btn("SfxButton", option.ClickSFXButton, optionPanel).transform);
        Btn("BackToMainButton", option.ClickBackToMainButton, optionPanel);

        // ---- the battle tutorial: 0 first enemy, 1 clip, 2 EXP, 3 base hit, 4 box, 5 tower skill ready (pressing it closes) ----
        string[][] en =
        {
            new[] { "An enemy is coming!", "Hold the screen to shoot where you touch." },
            new[] { "Each shot uses a bullet.", "Bullets reload while you wait." },
            new[] { "Defeated enemies give EXP.", "A full bar lets you pick a card." },
            new[] { "The planet was hit!", "When its HP runs out, the battle is lost." },
            new[] { "A supply box!", "Shoot it down to take it home." },
            new[] { "The tower's skill is ready. Press it!" },
        };
        // The Korean rows mirror the English ones, with the same count of lines per step.
        string[][] kr =
        {
            new[] { "적이 다가옵니다!", "화면을 누르고 있으면 누른 곳으로 쏩니다." },
            new[] { "쏠 때마다 총알을 씁니다.", "기다리면 총알이 장전됩니다." },
            new[] { "적을 물리치면 경험치를 얻습니다.", "바가 가득 차면 카드를 고릅니다." },
            new[] { "행성이 공격받았습니다!", "체력이 다하면 전투에서 집니다." },
            new[] { "보급 상자입니다!", "쏘아 떨어뜨리면 가져갈 수 있습니다." },
            new[] { "타워 스킬이 준비되었습니다. 눌러 보세요!" },
        };
        tutorial.tutorialItems = new Tutorial_Ingame.TutorialItem[6];
        for (int i = 0; i < 6; i++)
        {
            GameObject panel = Panel("TutorialPanel" + i, canvas);
            tutorial.tutorialItems[i] = new Tutorial_Ingame.TutorialItem
            {
                tutorialPanel = panel,
                tutorialPointer = Panel("TutorialPointer" + i, panel.transform),
                tutorialSentenceButton = Btn("TutorialNext" + i, null, panel.transform),
                tutorialText = Txt("TutorialText" + i, panel.transform),
                text_en = en[i],
                text_kr = kr[i],
                target = i == 5 ? gm.towerSkillUIGB[0].transform : null,
                targetButton = i == 5 ? gm.towerSkillButton[0] : null,
            };
        }
        // The tutorial and the spawner share the same TutorialTouch object.
        tutorial.tutorialTouch = spawner.tutorialTouch = Panel("TutorialTouch", canvas);
        tutorial.pauseButton = pause;
    }

    /// <summary>
    /// Builds one pool per table entry, tagged with the key and all of the same size. The entries
    /// are copied when this is called, so prefabs added to the table later get no pool, and an
    /// empty table gives an empty array.
    /// </summary>
    static ObjectPooler Pooler(string name, Dictionary<string, GameObject> prefabs, int size)
    {
        ObjectPooler pooler = Add<ObjectPooler>(name);
        List<ObjectPooler.Pool> pools = new List<ObjectPooler.Pool>();
        foreach (KeyValuePair<string, GameObject> p in prefabs)
            pools.Add(new ObjectPooler.Pool { tag = p.Key, prefab = p.Value, size = size });
        pooler.pools = pools.ToArray();
        return pooler;
    }

    /// <summary>
    /// Sets a world position or, with local, a parent-relative one, always with z 0, and returns
    /// the transform so calls can be chained.
    /// </summary>
    static Transform At(GameObject go, float x, float y, bool local = false)
    {
        if (local) go.transform.localPosition = new Vector3(x, y, 0f);
        else go.transform.position = new Vector3(x, y, 0f);
        return go.transform;
    }

    /// <summary>
    /// Needs a BoxCollider2D already on the object. It sets the size and makes the collider a
    /// trigger, so contacts are reported without physical pushes.
    /// </summary>
    static void Trigger(GameObject go, float width, float height)
    {
        BoxCollider2D box = go.GetComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = true;
    }
}
