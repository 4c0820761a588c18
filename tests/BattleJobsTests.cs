/*
 * Drives the battle scene through the Host's text commands (clicks, waits, timed touches, key
 * presses and the "show" dump), then checks the dumped lines, DataManager's saved values and the
 * live objects. Battle restarts the host, seeds Random, lets a test change DataManager before the
 * start click, and waits for the battle. Play stands in for a player. Line pulls the last "name:
 * value" line out of a dump, so later reports override earlier ones. The static lane and tutorials
 * fields carry over between calls within a test, and most tests end by asserting the engine logged
 * no errors.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The battle's jobs, started from the main screen as a player starts them, then
/// the rules and branches they rest on.
/// </summary>
public class BattleJobsTests
{
    /// <summary>Starts the game past the tutorials, sets the player's data, presses start and waits until the battle runs.</summary>
    static string Battle(Action<DataManager> set = null)
    {
        Host.Start();
        // Seeds UnityEngine.Random with 1 before the battle draws from it, so each run of a test
        // sees the same draws.
        UnityEngine.Random.InitState(1);
        // Play's lane counter is static; without this reset a second battle in the same test would
        // start on whatever lane the last one reached.
        lane = 0;
        DataManager.Instance.tutorialOrder = 3;
        DataManager.Instance.reviewPanelOpen = true;
        // set runs after the fixed fields above, so a test can still override them, as the
        // tower-skill tutorial test does with tutorialOrder 2.
        if (set != null) set(DataManager.Instance);
        // The 8 s wait covers the scene load and the battle start; the returned dump is what
        // callers read with Line.
        return Host.Run("click StartButton", "wait 8", "show");
    }

    /// <summary>Owns and equips the towers, slot by slot.</summary>
    static void Equip(DataManager d, params int[] towers)
    {
        // Slot i gets towers[i], and that value also indexes towerCardCurrentPossessNumber, so it
        // must be a valid tower number; slots past towers.Length keep what DataManager already
        // holds.
        for (int i = 0; i < towers.Length; i++) { d.selectedTowerNum[i] = towers[i]; d.towerEquipable[i] = true; d.towerCardCurrentPossessNumber[towers[i]] = 1; }
    }

    /// <summary>A strong player: a high weapon level, and the homing tower (21) in the first slot.</summary>
    static void Strong(DataManager d, bool homing = true) { d.weaponCardLevel[0] = 30; if (homing) Equip(d, 21); }

    /// <summary>
    /// The search starts from the last line, so in a dump built from several Run calls the newest
    /// report wins. For example, "HpText: 93/100" with name "HpText" gives "93/100". No matching
    /// line gives null.
    /// </summary>
    static string Line(string shown, string name)
    {
        string line = shown.Split('\n').LastOrDefault(l => l.StartsWith(name + ": "));
        return line == null ? null : line.Substring(name.Length + 2);
    }

    static GameManager Game() { return GameObject.Find("GameManager").GetComponent<GameManager>(); }
    static CardManager Cards() { return GameObject.Find("CardManager").GetComponent<CardManager>(); }
    static bool Shown(string name) { return GameObject.Find(name) != null; }
    /// <summary>
    /// Counts the BulletGrid slots whose first child is active, which the shooting test reads as
    /// the rounds left in the clip (30 when full).
    /// </summary>
    static int Loaded() { return GameObject.Find("BulletGrid").transform.Cast<Transform>().Count(t => t.GetChild(0).gameObject.activeSelf); }
    /// <summary>
    /// Reads CardManager's private currentCardLevel by reflection; the index is the same as in
    /// Assets.Cards.
    /// </summary>
    static int CardLevel(int card) { return ((int[])typeof(CardManager).GetField("currentCardLevel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Cards()))[card]; }

    /// <summary>
    /// GameObject.FindGameObjectsWithTag skips objects not active in the hierarchy, so enemies
    /// sitting inactive in their pool are not returned.
    /// </summary>
    static Enemy[] Foes() { return GameObject.FindGameObjectsWithTag("Enemy").Select(g => g.GetComponent<Enemy>()).ToArray(); }

    /// <summary>Draws from the enemy pool, as the spawner does, until it hands this dead enemy out again.</summary>
    static void Respawn(Enemy e)
    {
        ObjectPooler pool = GameObject.Find("EnemyObjectPooler").GetComponent<ObjectPooler>();
        // At most nine draws. Dropping "(Clone)" from the name gives the pool key, and each draw
        // is placed at the enemy's own x and at y 6. The loop stops once this enemy is active
        // again, so if all nine draws go to other pooled enemies it stays dead.
        for (int i = 0; i < 9 && !e.gameObject.activeSelf; i++) pool.GetPooledObject(e.name.Replace("(Clone)", ""), new Vector3(e.transform.position.x, 6f, 0f), Quaternion.identity);
    }

    /// <summary>
    /// The index of the next touch in lanePoints; it only grows and is taken modulo the array
    /// length.
    /// </summary>
    static int lane;
    /// <summary>
    /// Marks which of TutorialPanel0 to 5 Play has read; the first-stage tutorial test clears it
    /// before counting.
    /// </summary>
    static bool[] tutorials = new bool[6];
    /// <summary>The five lanes, high then low, as screen points.</summary>
    static readonly string[] lanePoints = { "540 1500", "329 1500", "751 1500", "118 1500", "962 1500", "540 540", "329 540", "751 540", "118 540", "962 540" };

    /// <summary>
    /// Plays on for the given seconds or until the result screen: holds the screen across the lanes, high and low (when touch),
    /// picks the first card but the warp whenever cards are offered, and reads each tutorial panel to its end.
    /// </summary>
    static string Play(float seconds, bool touch = true)
    {
        string shown = "";
        // Each pass is one action: a 1 s touch or wait, a 0.3 s wait and a tap, or 0.6 s on each
        // side of a card click. So seconds bounds the number of passes, not the exact game time,
        // and the loop ends early once ClearUI shows.
        for (int i = 0; i < seconds && !Shown("ClearUI"); i++)
        {
            // The -1 default means no panel is open; if two are open, the lower number is read
            // first.
            int panel = Enumerable.Range(0, 6).FirstOrDefault(p => Shown("TutorialPanel" + p), -1);
            if (panel >= 0)
            {
                // Any open tutorial panel must have stopped time.
                Assert.Equal(0f, Time.timeScale);
                tutorials[panel] = true;
                shown += Host.Run("wait 0.3", "click TutorialNext" + panel);
            }
            else if (Shown("CardPanel"))
            {
                string offer = Host.Run("wait 0.6", "show");
                // Card 1 is clicked whenever Card 0 is the warp, so Play never picks the warp and
                // the stage runs its full course.
                shown += offer + Host.Run("click Card" + (Line(offer, "CardTitle0") == "Warp" ? 1 : 0), "wait 0.6");
            }
            else shown += Host.Run(touch ? "touch " + lanePoints[lane++ % lanePoints.Length] + " 1" : "wait 1");
        }
        // A final show is appended, so Line sees the latest state even when the last action
        // printed nothing.
        return shown + Host.Show();
    }

    // ---- a stage ----

    [Fact]
    public void B1_StageWonBringsTheBossThenHomeBanksAndAdvances()
    {
        string shown = Battle(d => { Strong(d); d.currentStage = 1; d.currentGold = 100; });
        // Stage 1 shows as "LV.2", one above currentStage.
        Assert.Equal("LV.2", Line(shown, "StageText"));
        Assert.Equal("100/100", Line(shown, "HpText"));
        shown = Play(120);
        Assert.Contains("warning", shown);
        // A full map gauge means the stage ran to its end.
        Assert.Equal(1f, GameObject.Find("MapFG").GetComponent<Image>().fillAmount);
        Assert.Equal("WIN", Line(shown, "ClearTitle"));
        Assert.Contains("gameWin", shown);
        Assert.Equal(0f, Time.timeScale);
        // The stage's gold is read before going home, because going home banks it: the check below
        // expects the starting 100 plus this amount.
        Lanvabex.Money gold = Game().currentStageGetMoney;
        int boxes = int.Parse(Line(shown, "ClearBox"));

        Host.Run("click HomeButton", "wait 1");
        Assert.Equal("main", SceneManager.GetActiveScene().name);
        // The win on stage 1 moves currentStage to 2 and raises treeLevel to 1.
        Assert.Equal(2, DataManager.Instance.currentStage);
        Assert.Equal(1, DataManager.Instance.treeLevel);
        Assert.Equal((Lanvabex.Money)100 + gold, DataManager.Instance.currentGold);
        Assert.Equal(boxes, DataManager.Instance.currentPossessRainbowBoxNumber);
        Assert.Equal(1, DataManager.Instance.playCount);
        // Time away after the win grows the tree at its new level (1 gold a second of 1000).
        float grown = DataManager.Instance.treeFlourishedAmount;
        Host.Run("away 100");
        // 100 s at 1 gold a second against 1000 grows the tree by 0.1; the range allows 0.001
        // either way for float error.
        Assert.InRange(DataManager.Instance.treeFlourishedAmount - grown, 0.099f, 0.101f);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void B1_StageLostWhenTheBaseHpRunsOut()
    {
        Battle();
        // With default data and no input, two minutes lets the enemies wear the base down to 0.
        string shown = Host.Run("wait 120", "show");
        Assert.Equal("LOSE", Line(shown, "ClearTitle"));
        Assert.Equal("0/100", Line(shown, "HpText"));
        Assert.Contains("enemyMeleeAttack", shown);
        Assert.Equal(1, DataManager.Instance.loseCount);
        Host.Run("click HomeButton", "wait 1");
        Assert.Equal("main", SceneManager.GetActiveScene().name);
        // A loss leaves currentStage where it was, at 0.
        Assert.Equal(0, DataManager.Instance.currentStage);
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- shooting ----

    [Fact]
    public void B2_HoldingTheScreenFiresTheClipWhichReloadsAndKillsPay()
    {
        Battle();
        // A full clip shows 30 loaded rounds.
        Assert.Equal(30, Loaded());
        // One second of holding fires 9 to 12 rounds, leaving 18 to 21; the shot sound is reported
        // with an " x" count.
        string shown = Host.Run("touch 540 1500 1", "show");
        Assert.Contains("weaponBullet0 x", shown);
        Assert.InRange(Loaded(), 18, 21);
        // Five seconds without holding plays the reload sound and brings the count back above 21.
        shown = Host.Run("wait 5", "show");
        Assert.Contains("reloadBullet", shown);
        Assert.True(Loaded() > 21);

        shown = Play(20);
        Assert.NotEqual("0", Line(shown, "GoldText"));
        Assert.Contains("enemyNormalDeath", shown);
        // A level-up may have emptied the exp bar, so a raised level on any of cards 0 to 35 also
        // passes.
        Assert.True(GameObject.Find("ExpBar").GetComponent<Image>().fillAmount > 0f || Enumerable.Range(0, 36).Sum(CardLevel) > 0);
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- level-up cards ----

    [Fact]
    public void B3_LevelUpOffersThreeCardsWhileTimeStopsAndThePickApplies()
    {
        Battle();
        // Up to 60 one-second holds, over the five high lanes only, until a level-up opens the
        // panel.
        for (int i = 0; i < 60 && !Shown("CardPanel"); i++) Host.Run("touch " + lanePoints[i % 5] + " 1");
        string shown = Host.Show();
        Assert.Equal("SELECT A CARD!", Line(shown, "CardPanelTitle"));
        string[] titles = { Line(shown, "CardTitle0"), Line(shown, "CardTitle1"), Line(shown, "CardTitle2") };
        Assert.Equal(3, titles.Distinct().Count());
        Assert.Equal(0f, Time.timeScale);
        // The cards take clicks once the panel has opened.
        Host.Run("click Card0");
        Assert.True(Shown("CardPanel"));
        // The card's index is found from its shown title, so its level can be read after the pick.
        int card = Array.FindIndex(Assets.Cards, c => c.engTitle == titles[0]);
        // 0.6 s lets the panel finish opening before the click, and the second 0.6 s lets it
        // close.
        Host.Run("wait 0.6", "click Card0", "wait 0.6");
        Assert.False(Shown("CardPanel"));
        Assert.Equal(1, CardLevel(card));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- satellites ----

    [Fact]
    public void B4_SatellitesOrbitRestAndAct()
    {
        Battle(d => d.upgradeLevel[0] = 1000);
        // Cards 18 through 25 are applied directly, eight in all, and the next check expects one
        // Satellite-tagged object from each.
        for (int card = 18; card <= 25; card++) Cards().ApplyCardAbility(card);
        GameObject[] satellites = GameObject.FindGameObjectsWithTag("Satellite");
        Assert.Equal(8, satellites.Length);
        Vector3 before = satellites[0].transform.position;
        string shown = Host.Run("wait 1", "show");
        Assert.NotEqual(before, satellites[0].transform.position);
        // 150 passes without touches, so the weapon does not shoot and the sounds checked below
        // must come from elsewhere.
        shown += Play(150, false);
        foreach (string sound in new[] { "towerBullet2", "multiShot0", "dumpMine", "smashSatellite", "stealHealth", "sticky", "trashSatellite", "shieldBullet" })
            Assert.True(shown.Contains(sound), sound);
        // At least one MineBullet named "Mine(Clone)" is still alive at the end.
        Assert.Contains("Mine(Clone)", GameObject.FindObjectsOfType<MineBullet>().Select(m => m.name));
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- towers ----

    [Fact]
    public void B5_TowersShootPassivesApplyAndEachActiveSkillFires()
    {
        // Two sets of four towers are played in turn; Battle restarts the host for each set.
        int[][] sets = { new[] { 0, 1, 2, 4 }, new[] { 11, 13, 14, 15 } };
        for (int s = 0; s < 2; s++)
        {
            Battle(d => Equip(d, sets[s]));
            // A half-second hold, then 21 passes without touches, long enough for the skills to
            // report themselves ready.
            string shown = Host.Run("touch 540 1500 0.5") + Play(21, false);
            Assert.Contains("towerSkillActivated", shown);
            if (s == 0) Assert.Contains("towerBullet0", shown);
            // Each of the four skill buttons is pressed, 0.2 s apart.
            for (int i = 0; i < 4; i++) shown += Host.Run("click TowerSkill" + i, "wait 0.2");
            shown += Host.Run("wait 1", "show");
            Assert.Contains(s == 0 ? "DamageUpParticle" : "HealBaseParticle", GameObject.FindObjectsOfType<Transform>().Select(t => t.name));
            Assert.True(Shown(s == 0 ? "SpeedUpParticle" : "SnowWindParticle"));
        }
        Battle(d => Equip(d, 3, 5, 7, 10));
        // Towers 3, 5, 7 and 10 show their passives at the start, with no play: attack speed up
        // 0.1, gold up 0.2, the wall and the passive particle.
        Assert.Equal(0.1f, Game().towerSkill_weaponAttackSpeedUp);
        Assert.Equal(0.2f, Game().towerSkill_getGoldAmountUp);
        Assert.True(Shown("ThreeCushionWall"));
        Assert.True(Shown("PassiveSkillParticle0"));
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- continue ----

    [Fact]
    public void B6_ContinueAfterAWinFromStage10BanksAndRunsOnUntilDeath()
    {
        // Stage 10, with the strong weapon but no homing tower.
        Battle(d => { Strong(d, false); d.currentStage = 10; });
        string shown = Play(200);
        Assert.Equal("WIN", Line(shown, "ClearTitle"));
        Assert.True(Shown("ContinueButton"));
        Lanvabex.Money gold = Game().currentStageGetMoney;
        Lanvabex.Money before = DataManager.Instance.currentGold;
        // Continuing banks the stage's gold at once: currentGold rises by it, and the on-screen
        // GoldText starts again from 0.
        shown = Host.Run("click ContinueButton", "wait 3", "show");
        Assert.False(Shown("ClearUI"));
        Assert.False(Shown("MapGauge"));
        // The continue timer counts up: 3 s gives "+ 0:03".
        Assert.Equal("+ 0:03", Line(shown, "ContinueTimer"));
        Assert.Equal(before + gold, DataManager.Instance.currentGold);
        Assert.Equal("0", Line(shown, "GoldText"));

        shown = Play(300, false);
        Assert.Equal("WIN", Line(shown, "ClearTitle"));
        // The second end still reads WIN but offers the video button instead of continue.
        Assert.False(Shown("ContinueButton"));
        Assert.True(Shown("VideoButton"));
        Host.Run("click HomeButton", "wait 1");
        // Going home after continuing moves the stage from 10 to 11.
        Assert.Equal(11, DataManager.Instance.currentStage);
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- bonus gold ad ----

    [Fact]
    public void B7_VideoButtonMultipliesTheUnbankedGold()
    {
        Battle();
        Play(15);
        // The 15 passes with touches earn some gold; the 120 passes without touches let the base
        // fall.
        string shown = Play(120, false);
        Assert.Equal("LOSE", Line(shown, "ClearTitle"));
        double gold = double.Parse(Line(shown, "ClearGold"));
        // The multiplier is whatever follows the first character of VideoBonus.
        int times = int.Parse(Line(shown, "VideoBonus").Substring(1));
        Assert.True(gold > 0);
        shown = Host.Run("click VideoButton", "wait 0.1", "show");
        Assert.Contains("ad: rewarded shown", shown);
        // The shown gold becomes gold times the factor, and going home leaves currentGold at
        // exactly that product.
        Assert.Equal(gold * times, double.Parse(Line(shown, "ClearGold")));
        Assert.False(Shown("VideoButton"));
        Host.Run("click HomeButton", "wait 1");
        Assert.Equal(gold * times, (double)DataManager.Instance.currentGold);
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- battle tutorial ----

    [Fact]
    public void B8_FirstStageRunsTheTutorialPanelsPausingAndResuming()
    {
        Host.Start();
        UnityEngine.Random.InitState(1);
        lane = 0;
        // Unlike Battle, tutorialOrder is left as Host.Start sets it, so the stage opens with the
        // touch hint and no pause button.
        Strong(DataManager.Instance, false);
        DataManager.Instance.upgradeLevel[0] = 50;
        Host.Run("click StartButton", "wait 8");
        Assert.True(Shown("TutorialTouch"));
        Assert.False(Shown("PauseButton"));
        // tutorials is static, so it is cleared here and only this run's panels count.
        tutorials = new bool[6];
        Play(15, false);
        Assert.True(tutorials[0] && tutorials[3]);
        Play(300);
        bool[] seen = tutorials;
        // Panels 0 to 4 are read over the stage; panel 5 is never read, since no tower is
        // equipped.
        Assert.Equal(new[] { true, true, true, true, true, false }, seen);
        string shown = Host.Show();
        Assert.Equal("WIN", Line(shown, "ClearTitle"));
        // The first win gives one rainbow box, and going home sets tutorialOrder to 1.
        Assert.Equal("1", Line(shown, "ClearBox"));
        Host.Run("click HomeButton", "wait 1");
        Assert.Equal(1, DataManager.Instance.tutorialOrder);
        Assert.Equal(1, DataManager.Instance.currentPossessRainbowBoxNumber);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void B8_TowerSkillTutorialClosesWhenTheSkillIsPressed()
    {
        // tutorialOrder 2 with tower 0 in the first slot makes panel 5 open once the skill is
        // ready.
        Battle(d => { d.tutorialOrder = 2; Equip(d, 0); });
        // Single passes, up to 30, until panel 5 shows.
        for (int i = 0; i < 30 && !Shown("TutorialPanel5"); i++) Play(1, false);
        string shown = Host.Run("wait 2", "show");
        Assert.Equal("The tower's skill is ready. Press it!", Line(shown, "TutorialText5"));
        Assert.Equal(0f, Time.timeScale);
        shown = Host.Run("click TowerSkill0", "show");
        Assert.False(Shown("TutorialPanel5"));
        Assert.Contains("powerUp", shown);
        Assert.Equal(1f, Time.timeScale);
        // After the tutorial, TowerSkillUI0 must sit directly under Canvas.
        Assert.Equal(GameObject.Find("Canvas").transform, GameObject.Find("TowerSkillUI0").transform.parent);
    }

    [Fact]
    public void TwoTutorialPanelsOpenedInOneFrameEachReadAndCloseOnTheirOwnTaps()
    {
        Host.Start();
        // Two taps on TutorialNext0, 0.1 s apart, close the first panel.
        Host.Run("click StartButton", "wait 8", "click TutorialNext0", "wait 0.1", "click TutorialNext0");
        Assert.False(Shown("TutorialPanel0"));
        Game().SetExp(8);
        // Experience and damage given in the same frame open panels 2 and 3 together.
        Game().TakePlayerDamage(1);
        // Panel 3 is answered first, then panel 2; each one needs its own taps.
        foreach (int panel in new[] { 3, 2 })
        {
            // A tap 0.3 s in and a 2 s wait bring up the panel's text; the next tap closes it.
            string shown = Host.Run("wait 0.3", "click TutorialNext" + panel, "wait 2", "show");
            Assert.Equal(panel == 2 ? "A full bar lets you pick a card." : "When its HP runs out, the battle is lost.", Line(shown, "TutorialText" + panel));
            Assert.Equal(0f, Time.timeScale);
            Host.Run("click TutorialNext" + panel);
            Assert.False(Shown("TutorialPanel" + panel));
        }
        // Time resumes only once both panels are closed.
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- pause ----

    [Fact]
    public void B9_BackKeyOrPauseButtonPausesAndBackToMainEndsTheRun()
    {
        Battle();
        // Escape opens the option panel and stops time; pressing it again closes the panel and
        // restarts time.
        Host.Run("key escape");
        Assert.True(Shown("OptionPanel"));
        Assert.Equal(0f, Time.timeScale);
        Host.Run("key escape");
        Assert.False(Shown("OptionPanel"));
        Assert.Equal(1f, Time.timeScale);
        Host.Run("click PauseButton", "click SfxButton");
        Assert.True(DataManager.Instance.sfxOff);
        // Going back to main ends the run as a loss.
        string shown = Host.Run("click BackToMainButton", "show");
        Assert.Equal("LOSE", Line(shown, "ClearTitle"));
        // On the result screen, escape does not bring the option panel back.
        Host.Run("key escape");
        Assert.False(Shown("OptionPanel"));
        Host.Run("click HomeButton", "wait 1");
        Assert.Equal("main", SceneManager.GetActiveScene().name);
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- the rules the jobs rest on ----

    [Fact]
    public void BaseDamageIsCutByDefenceButNeverBelowHalfAPercent()
    {
        // Per the checks here, the 10 damage costs 7, so defence takes 3. The 2 would then cost
        // nothing, so it costs the floor of 0.5 instead, half a percent of the 100 maximum.
        Battle(d => d.upgradeLevel[1] = 3);
        Game().TakePlayerDamage(10f);
        Assert.Equal("93/100", Line(Host.Show(), "HpText"));
        Game().TakePlayerDamage(2f);
        Assert.Equal(92.5f, Game().currentBaseHp);
        // While the base is invincible, damage takes no HP.
        Cards().BecomeInstantlyInvincible(1f);
        Game().TakePlayerDamage(50f);
        Assert.Equal(92.5f, Game().currentBaseHp);
    }

    [Fact]
    public void HpBarTurnsBerserkerWithTheCardAndFatalWithout()
    {
        Battle();
        GameManager gm = Game();
        Image bar = GameObject.Find("HpBar").GetComponent<Image>();
        // With 60 of 100 lost the bar keeps its normal colour; with 80 lost it turns to the fatal
        // colour.
        gm.TakePlayerDamage(60f);
        Assert.Equal(gm.normalHpbarColor, bar.color);
        gm.TakePlayerDamage(20f);
        Assert.Equal(gm.fatalHpbarColor, bar.color);
        float damage = gm.GetFinalWeaponDamage();
        // Card 17 makes the bar refreshed by ResetHpBar take the berserker colour, and raises
        // weapon damage to 1.5 times.
        Cards().ApplyCardAbility(17);
        gm.ResetHpBar();
        Assert.Equal(gm.berserkerHpbarColor, bar.color);
        Assert.True(Shown("BerserkerParticle"));
        Assert.Equal(damage * 1.5f, gm.GetFinalWeaponDamage(), 3);
        // After GetBaseHP(50f) the bar is normal again and the damage is back to its earlier
        // value.
        gm.GetBaseHP(50f);
        Assert.Equal(gm.normalHpbarColor, bar.color);
        Assert.Equal(damage, gm.GetFinalWeaponDamage(), 3);
    }

    [Fact]
    public void CardOffersRerollPastMaxedCardsAndTheWarpDuringTheBoss()
    {
        Battle();
        CardManager cm = Cards();
        // After card 14 is applied, Twin Shot must never be offered; once the boss is spawned,
        // Warp must not be either. Forty offers check both.
        cm.ApplyCardAbility(14);
        Game().SpawnBoss();
        for (int i = 0; i < 40; i++)
        {
            cm.ShuffleAndShowCard();
            string shown = Host.Show();
            string[] titles = { Line(shown, "CardTitle0"), Line(shown, "CardTitle1"), Line(shown, "CardTitle2") };
            // Every offer still holds three different titles.
            Assert.Equal(3, titles.Distinct().Count());
            Assert.DoesNotContain("Twin Shot", titles);
            Assert.DoesNotContain("Warp", titles);
        }
    }

    [Fact]
    public void ActiveSkillWaitsForItsCoolDownAndStartsItAgain()
    {
        Battle(d => { Equip(d, 11); d.upgradeLevel[0] = 50; });
        // 300 damage leaves room for a heal to show.
        Game().TakePlayerDamage(300f);
        // 10 s in, the skill is not ready, so pressing it does nothing.
        Assert.DoesNotContain("skill_heal", Host.Run("wait 10", "click TowerSkill0", "show"));
        Host.Run("wait 11");
        float hp = Game().currentBaseHp;
        string shown = Host.Run("click TowerSkill0", "show");
        Assert.Contains("skill_heal", shown);
        // The heal must be at least 0.29 times the final maximum HP.
        Assert.True(Game().currentBaseHp >= hp + 0.29f * Game().GetFinalBaseMaxHP());
        Assert.DoesNotContain("skill_heal", Host.Run("wait 1", "click TowerSkill0", "show"));
        // A press 1 s after use does nothing, and SkillActive0's fill shows the restarted
        // cool-down between 0.01 and 0.1.
        Assert.InRange(GameObject.Find("SkillActive0").GetComponent<Image>().fillAmount, 0.01f, 0.1f);
    }

    [Fact]
    public void BombingWavesHitOnlyTheEnemiesStillThere()
    {
        Battle(d => Equip(d, 4));
        Host.Run("wait 18");
        // No more enemies come, so none of the dead comes back from its pool. These outlast the
        // first wave, and the second kills them.
        Game().spawner.StopAllCoroutines();
        Enemy[] foes = Foes();
        Assert.NotEmpty(foes);
        // bigNumber HP keeps the enemies alive through the first wave.
        foreach (Enemy e in foes) e.currentHp = GameManager.bigNumber;
        Host.Run("click TowerSkill0", "wait 1.1");
        // At 1 HP each, the next wave, 0.36 s later, kills them all.
        foreach (Enemy e in foes) e.currentHp = 1f;
        Host.Run("wait 0.36");
        Assert.All(foes, e => Assert.False(e.gameObject.activeSelf));
        // Each enemy's HP after its death is kept, to show the third wave leaves the dead alone.
        float[] hp = foes.Select(e => e.currentHp).ToArray();
        // Their deaths bring a level-up; once it is answered, the third wave passes the dead by.
        while (Shown("CardPanel")) Host.Run("wait 0.6", "click Card0", "wait 0.6");
        Host.Run("wait 0.5");
        Assert.Equal(hp, foes.Select(e => e.currentHp));
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void TwoLevelUpsInOneFrameEachGetAnOfferAndTimeRunsAfterTheLast()
    {
        Battle();
        Host.Run("wait 3");
        // Experience for the first level and almost all of the second; two kills in one frame bring both.
        typeof(GameManager).GetField("currentExp", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Game(), 29f);
        Enemy[] foes = Foes();
        // Both kills land in the same frame, before any step runs.
        foes[0].TakeDamage(GameManager.bigNumber);
        foes[1].TakeDamage(GameManager.bigNumber);
        // Each level-up gets its own panel, and time stays stopped until the second pick.
        for (int offer = 0; offer < 2; offer++)
        {
            Host.Run("wait 0.6");
            Assert.True(Shown("CardPanel"));
            Assert.Equal(0f, Time.timeScale);
            Host.Run("click Card0", "wait 0.6");
        }
        Assert.False(Shown("CardPanel"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void ContinueModeStrengthensEnemiesEveryFiveSeconds()
    {
        Battle(d => { Strong(d, false); d.currentStage = 10; });
        Play(200);
        Host.Run("click ContinueButton");
        // 0.06 right after continuing and 0.18 ten seconds later: 0.06 for each five seconds,
        // counting one at the start.
        Assert.Equal(0.06f, Game().continueStengthValue, 3);
        Host.Run("wait 10");
        Assert.Equal(0.18f, Game().continueStengthValue, 3);
        Enemy enemy = GameObject.FindGameObjectsWithTag("Enemy").Select(g => g.GetComponent<Enemy>()).First(e => !e.boss);
        // Takes the first enemy that is not the boss, and throws if there is none.
        Assert.True(enemy.finalMaxHp > enemy.basicMaxHp * 2f * 1.4f);
    }

    [Fact]
    public void FullScreenAdFollowsTheStageAndPlayCountAfterLongEnoughRuns()
    {
        // Stage 3–12: every third play; 13–25: every second; over 25: every run over 30 s. Short runs never.
        var cases = new[] { (5, 0, 20, true), (5, 1, 20, false), (5, 3, 3, false), (15, 2, 20, true), (15, 1, 20, false), (30, 7, 40, true), (30, 7, 15, false), (1, 0, 40, false) };
        foreach (var (stage, plays, seconds, ad) in cases)
        {
            Battle(d => { d.currentStage = stage; d.playCount = plays; d.upgradeLevel[0] = 1000; });
            // Each run ends by quitting through the pause menu and going home, which counts one
            // play.
            string shown = Host.Run("wait " + seconds, "click PauseButton", "click BackToMainButton", "click HomeButton", "wait 1");
            Assert.Equal(ad, shown.Contains("ad: interstitial shown"));
            Assert.Equal(plays + 1, DataManager.Instance.playCount);
        }
    }

    [Fact]
    public void PassiveTowersMakeTheShotsExplodeStealHealthAndBounceOffTheWalls()
    {
        // Towers 6, 17 and 10 (stage 18's buffers and healers stop and gather above the middle).
        Battle(d => { Equip(d, 6, 17, 10); d.currentStage = 18; });
        // The base is damaged first, so that a heal from the shot can show.
        Game().TakePlayerDamage(50f);
        Enemy[] foes = null;
        Enemy target = null;
        for (int i = 0; i < 60 && target == null; i++)
        {
            Host.Run("wait 0.5");
            foes = Foes();
            // Up to 60 half-second waits for an enemy below y 3 with another enemy within 1.2
            // units of it, so the explosion can reach a neighbour.
            target = foes.FirstOrDefault(e => e.transform.position.y < 3f && foes.Any(o => o != e && Vector2.Distance(o.transform.position, e.transform.position) < 1.2f));
        }
        // The target's world position is turned into screen coordinates for the touch.
        Vector3 at = Camera.main.WorldToScreenPoint(target.transform.position);
        GameObject shot = Fire(at.x, at.y);
        float[] hp = null;
        float baseHp = 0f;
        // Steps frame by frame, saving enemy HP and base HP before each step, so after the loop
        // they hold the values from just before the shot went inactive.
        for (int f = 0; f < 120 && shot.activeSelf; f++) { hp = foes.Select(e => e.currentHp).ToArray(); baseHp = Game().currentBaseHp; Engine.Step(); }
        // The frame the shot lands, it hurts its target and the neighbour, and heals the base by 5% of its damage.
        Assert.Equal(2, foes.Where((e, k) => e.currentHp < hp[k]).Count());
        Assert.Equal(baseHp + 0.05f * Game().GetFinalWeaponDamage(), Game().currentBaseHp, 3);
        // A low shot to the right turns back off the wall beside it.
        shot = Fire(1075, 400);
        Host.Run("wait 0.5");
        // Half a second later the shot is still flying, and its up vector now points left (x below
        // 0).
        Assert.True(shot.activeSelf && shot.transform.up.x < 0f);
        Assert.Equal(0, Engine.ErrorCount);
    }

    static GameObject Fire(float x, float y)
    {
        // This touch gives no duration, unlike the touches sent through Host.Run.
        Engine.Execute("touch " + x + " " + y);
        // Takes the first live bullet whose name starts with WeaponBullet; First throws if the
        // touch fired none.
        return GameObject.FindObjectsOfType<Bullet>().First(b => b.name.StartsWith("WeaponBullet")).gameObject;
    }

    [Fact]
    public void HealersHealAndBuffersQuickenAndStrengthenTheEnemiesAround()
    {
        // Stage 16's theme sends attack-speed buffers, healers and power buffers; a few shots hurt them, and the base holds.
        Battle(d => { d.currentStage = 16; d.upgradeLevel[0] = 1000; });
        bool healed = false, quickened = false, strengthened = false;
        var last = new System.Collections.Generic.Dictionary<Enemy, (float hp, float damage)>();
        for (int i = 0; i < 120 && !(healed && quickened && strengthened); i++)
        {
            // Every fourth pass touches for 0.1 s at height 1440, with x cycling through 329, 540
            // and 751 as (i / 4) % 3 picks 0, 1 or 2. For example, i = 4 gives 540. The other
            // passes wait 0.5 s.
            Host.Run(i % 4 == 0 ? "touch " + (329 + i / 4 % 3 * 211) + " 1440 0.1" : "wait 0.5");
            // now replaces last after each pass, so HP and damage are compared only for enemies
            // seen in two passes running.
            var now = new System.Collections.Generic.Dictionary<Enemy, (float hp, float damage)>();
            foreach (Enemy e in Foes())
            {
                // Below 4.5 an enemy has not just come back from its pool, so only a heal or a buff raises these.
                if (last.TryGetValue(e, out var was) && e.transform.position.y < 4.5f)
                {
                    healed |= e.currentHp > was.hp;
                    strengthened |= e.finalDamage > was.damage;
                }
                // A quickening counts at any height.
                quickened |= e.attackDelayBuffAmount > 0f;
                now[e] = (e.currentHp, e.finalDamage);
            }
            last = now;
        }
        Assert.True(healed);
        Assert.True(quickened);
        Assert.True(strengthened);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void BuffParticlesLeaveWithTheirEnemyWhicheverBuffEndsFirst()
    {
        Battle(d => d.upgradeLevel[0] = 1000);
        Host.Run("wait 6");
        Game().spawner.StopAllCoroutines();
        // Takes the first two enemies not marked notBuffed.
        Enemy[] two = Foes().Where(e => !e.notBuffed).Take(2).ToArray();
        // The first one's power buff ends first, the second one's quickening; both die with the other buff on.
        two[0].ActivateDamageBuff(1f, 0.5f);
        two[0].ActivateAttackDelayBuff(9f, 0.3f);
        two[1].ActivateAttackDelayBuff(1f, 0.3f);
        two[1].ActivateDamageBuff(9f, 0.5f);
        // After 1.5 s each enemy has lost its one-second buff but still has its nine-second buff.
        Host.Run("wait 1.5");
        // Each enemy still carries a ParticleSystem among its children.
        ParticleSystem[] left = two.Select(e => e.gameObject.GetComponentInChildren<ParticleSystem>()).ToArray();
        Assert.All(left, p => Assert.NotNull(p));
        // Each enemy is killed and then drawn back from its pool.
        foreach (Enemy e in two) { e.TakeDamage(GameManager.bigNumber); Respawn(e); }
        Assert.All(two, e => Assert.True(e.gameObject.activeSelf));
        // The particles found before are now detached and inactive, not riding along on the
        // respawned enemy.
        Assert.All(left, p => Assert.True(p.transform.parent == null && !p.gameObject.activeSelf));
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void MeleeEnemyKilledWhilePushedBackAttacksAgainAfterItsRespawn()
    {
        Battle(d => d.upgradeLevel[0] = 1000);
        MeleeEnemy melee = null;
        for (int i = 0; i < 60 && melee == null; i++)
        {
            Host.Run("wait 0.5");
            // Waits for a melee enemy that is not the boss and is within 0.25 of its minimumGoalY.
            melee = Foes().OfType<MeleeEnemy>().FirstOrDefault(e => !e.boss && e.transform.position.y < e.minimumGoalY + 0.25f);
        }
        melee.KnockBack(1f);
        Host.Run("wait 0.1");
        // It is killed 0.1 s after the knock-back, while still pushed back, then respawned.
        melee.TakeDamage(GameManager.bigNumber);
        Respawn(melee);
        while (Shown("CardPanel")) Host.Run("wait 0.6", "click Card0", "wait 0.6");
        // Back in its band, it lunges at the base again.
        float lowest = 9f;
        // Up to 300 waits of 0.05 s, 15 s in all, tracking its lowest y and stopping once it
        // reaches -3.5.
        for (int i = 0; i < 300 && lowest > -3.5f; i++) { Host.Run("wait 0.05"); lowest = Mathf.Min(lowest, melee.transform.position.y); }
        Assert.True(lowest <= -3.5f);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void BombNukeAndWarpCardsActWhenPicked()
    {
        Battle(d => { d.weaponCardLevel[0] = 3; d.towerCardLevel[0] = 3; });
        // Only these three cards are left to offer: the others are at their max level.
        int[] levels = (int[])typeof(CardManager).GetField("currentCardLevel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Cards());
        // Cards 0 to 33 go to their max level except card 32; cards from 34 up are left as they
        // are.
        for (int c = 0; c < 34; c++) if (c != 32) levels[c] = Assets.Cards[c].maxLevel;
        // A level-up may have opened the panel already; else it opens as a level-up opens it.
        Action<string> pick = title =>
        {
            if (!Shown("CardPanel")) Cards().ShuffleAndShowCard();
            string offer = Host.Run("wait 0.6", "show");
            // Clicks the slot whose title matches; First throws if that card is not offered.
            Host.Run("click Card" + Enumerable.Range(0, 3).First(i => Line(offer, "CardTitle" + i) == title), "wait 0.6");
        };
        // The bomb flies up the middle and bursts on the first enemy there.
        for (int i = 0; i < 30 && !Foes().Any(e => Mathf.Abs(e.transform.position.x) < 1f && e.transform.position.y < 4f); i++) Host.Run("wait 0.5");
        // The gold before the bomb, to show that its kill paid.
        Lanvabex.Money gold = Game().currentStageGetMoney;
        pick("Bomb");
        GameObject bomb = GameObject.FindObjectsOfType<Bullet>().First(b => b.name.StartsWith("Bomb")).gameObject;
        // 40 times the average damage, with the full bonus of level 3 (+51%).
        Assert.Equal(Assets.Weapons[0].damage * 1.51f * 40f, bomb.GetComponent<Bullet>().bulletDamage, 2);
        Host.Run("wait 2");
        Assert.False(bomb.activeSelf);
        Assert.True(Game().currentStageGetMoney > gold);

        Host.Run("wait 3");
        Enemy[] foes = Foes();
        Assert.NotEmpty(foes);
        pick("Nuke");
        Host.Run("wait 1.5");
        // Every enemy on the field when Nuke was picked is inactive 1.5 s later.
        Assert.All(foes, e => Assert.False(e.gameObject.activeSelf));

        pick("Warp");
        string shown = Host.Run("wait 4", "show");
        Assert.Equal(1f, GameObject.Find("MapFG").GetComponent<Image>().fillAmount);
        Assert.Contains("warning", shown);
        // Warp fills the map gauge and brings the warning and the boss.
        Assert.Contains(Foes(), e => e.boss);

        // A nuke that kills the boss: the boss's end clears the field, and each other enemy dies and pays once.
        levels[31] = 0;
        Game().spawner.StopAllCoroutines();
        ObjectPooler pool = GameObject.Find("EnemyObjectPooler").GetComponent<ObjectPooler>();
        // With the spawner stopped, four Melee enemies are drawn at x -1.5, -0.5, 0.5 and 1.5, all
        // at y 3.
        for (int i = 0; i < 4; i++) pool.GetPooledObject("Melee", new Vector3(i - 1.5f, 3f, 0f), Quaternion.identity);
        Enemy[] field = Foes();
        // The boss is left at 1 HP so the nuke kills it.
        field.First(e => e.boss).currentHp = 1f;
        pick("Nuke");
        shown = Host.Run("wait 3", "show");
        // The sounds line is split on ", ". An entry with " x" counts the number after it (for
        // example, "enemyNormalDeath x3" counts 3); any other entry counts once. The summed death
        // sounds must equal the number of non-boss enemies, so none of them died twice.
        int deaths = Line(shown, "sounds").Split(", ").Where(s => s.StartsWith("enemyNormalDeath") || s.StartsWith("enemyTrashDeath") || s.StartsWith("boxDeath"))
            .Sum(s => s.Contains(" x") ? int.Parse(s.Substring(s.IndexOf(" x") + 2)) : 1);
        Assert.Equal(field.Count(e => !e.boss), deaths);
        Assert.Equal(0, Engine.ErrorCount);
    }
}
