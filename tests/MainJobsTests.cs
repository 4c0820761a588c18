/*
 * Plays the main screen as a player would and checks what it prints and what it leaves in the
 * game's data. Each test starts the host through one of two helpers. NewGame is a first start on
 * an empty prefs file. Returning sets the data directly, saves it and restarts on the same file,
 * so the normal load path reads it back. Tests then send commands through Host.Run and read labels
 * out of the "show" dump with Line, which all later checks depend on. Every test ends by requiring
 * Engine.ErrorCount to be zero, so any logged error fails it.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The main screen's jobs, run from the example's scene 0 as a player runs them,
/// then the rules and error paths they rest on.
/// </summary>
public class MainJobsTests
{
    /// <summary>A new player's first start, past the intro.</summary>
    static string NewGame()
    {
        // Each call gets a fresh temp prefs file, so nothing saved by an earlier test is loaded.
        Host.Start();
        // Two seconds of game time carry the first start past the intro before the screen is
        // dumped.
        return Host.Run("wait 2", "show");
    }

    /// <summary>A returning player: the data a save would hold is set, saved, and the game starts again on it.</summary>
    static string Returning(Action<DataManager> set)
    {
        Host.Start();
        // Order 3 is the value the tutorial reaches at its end (see M12), so a returning player
        // sees no tutorial unless the caller sets it back.
        DataManager.Instance.tutorialOrder = 3;
        set(DataManager.Instance);
        // Saving and then restarting on the same prefs file makes the values pass through a real
        // save and load rather than staying in memory.
        SaveAndLoad.Instance.SaveData();
        Host.Start(Host.PrefsFile);
        return Host.Run("wait 2", "show");
    }

    /// <summary>The text of the first shown line "NAME: text".</summary>
    static string Line(string shown, string name)
    {
        // Matches the name plus ": ", so "UpgradeTitle0" never matches "UpgradeTitle01" and a
        // label missing from the dump gives null instead of throwing.
        string line = shown.Split('\n').FirstOrDefault(l => l.StartsWith(name + ": "));
        // Skips the name and the two characters ": ", so "GoldText: 900" gives "900".
        return line == null ? null : line.Substring(name.Length + 2);
    }

    /// <summary>
    /// Reads the gem ad cooldown shown as minutes and seconds, so "4:58" gives 4 * 60 + 58 = 298.
    /// </summary>
    static int Seconds(string shown)
    {
        // Throws if the timer label is not shown, which fails the test instead of returning a
        // wrong count.
        string[] t = Line(shown, "GemAdsTimerText").Split(':');
        return int.Parse(t[0]) * 60 + int.Parse(t[1]);
    }

    /// <summary>
    /// Counts objects by name, so a result of 0 means the object is inactive or gone and 1 means it
    /// is on screen; several clones with one name are all counted.
    /// </summary>
    static int Active(string name) { return GameObject.FindObjectsOfType<Transform>().Count(t => t.name == name); }

    // ---- save and load ----

    [Fact]
    public void M1_ProgressSurvivesQuitAndStart()
    {
        // Stage 4 and 1000 gold are saved first. The actions below then change gems, gold,
        // upgrades and sound before quitting.
        Returning(d => { d.currentStage = 4; d.currentGold = 1000; });
        // The gem ad gives 10 gems, Upgrade0 costs 100 gold, and the BGM button mutes the music.
        // QuitButton must go through the options panel.
        Host.Run("click GemAdsButton", "click UpgradeTab", "click Upgrade0", "click CloseShopButton", "click OptionButton", "click BgmButton", "click QuitButton");
        Assert.True(Engine.Quitted);
        // Restarting on the same file checks that quitting saved what was done in this session.
        Host.Start(Host.PrefsFile);
        string shown = Host.Run("wait 2", "show");
        // 1000 - 100 = 900 gold. The shown level is currentStage + 1, so stage 4 reads "LV.5".
        Assert.Equal("10", Line(shown, "GemText"));
        Assert.Equal("900", Line(shown, "GoldText"));
        Assert.Equal("LV.5", Line(shown, "StageText"));
        // The 300 second cooldown started by the ad has kept running across the quit and restart,
        // leaving between 296 and 299 seconds.
        Assert.InRange(Seconds(shown), 296, 299);
        Assert.Contains("music: main bgm volume 0\n", shown);
        Assert.Equal(1, DataManager.Instance.upgradeLevel[0]);
        // One machine gun card and an empty first tower slot (-1) are the defaults that survive
        // the round trip.
        Assert.Equal(1, DataManager.Instance.weaponCardCurrentPossessNumber[0]);
        Assert.Equal(-1, DataManager.Instance.selectedTowerNum[0]);
        Assert.False(SaveAndLoad.errorOccur);
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- main screen ----

    [Fact]
    public void M2_MainScreenShowsProgressReviewAndTabs()
    {
        // Stage 11 is high enough for the review prompt to appear.
        string shown = Returning(d => { d.currentStage = 11; d.currentGold = 1500; d.currentGem = 20; d.currentPossessRainbowBoxNumber = 2; });
        // 1500 gold is shown in the "A" form, as "1.5 A".
        Assert.Equal("1.5 A", Line(shown, "GoldText"));
        Assert.Equal("20", Line(shown, "GemText"));
        Assert.Equal("LV.12", Line(shown, "StageText"));
        Assert.Equal("2", Line(shown, "BoxCountText"));
        // 30 bullets and HP 100 / AP 0 are the stats that come from the default equipment.
        Assert.Equal("30", Line(shown, "BulletText"));
        Assert.Equal("HP 100 / <color=#2AA8FFFF>AP 0</color>", Line(shown, "HpApText"));
        Assert.Equal("Captain! Please rate the app to support this war!", Line(shown, "ReviewText"));
        // Answering yes opens the store page and hides the prompt for good, which is checked again
        // after the restart below.
        Assert.Contains("open URL: https://play.google.com/store/apps/details?id=com.Quatavia.SpaceDefense", Host.Run("click ReviewYes"));
        Assert.Null(Line(Host.Show(), "ReviewText"));

        // The upgrade tab shows titles with their levels, and upgrade 8 shows no lock text at
        // stage 11.
        shown = Host.Run("click UpgradeTab", "show");
        Assert.Equal("LV.0 Planet Health", Line(shown, "UpgradeTitle0"));
        Assert.Null(Line(shown, "UpgradeLockText8"));
        Host.Run("click ShopTab");
        Assert.Equal(1, Active("ShopPanel"));
        // Switching to the card tab hides the upgrade list. "1/2" is the default card's copies out
        // of the copies needed.
        shown = Host.Run("click CardTab", "show");
        Assert.Null(Line(shown, "UpgradeTitle0"));
        Assert.Equal("1/2", Line(shown, "CardNumberText"));
        shown = Host.Run("click CloseShopButton", "show");
        Assert.Null(Line(shown, "CardNumberText"));

        Host.Run("click OptionButton", "click QuitButton");
        Assert.True(Engine.Quitted);
        Host.Start(Host.PrefsFile);
        // The review answer was saved, so the prompt stays hidden after quitting and starting
        // again.
        Assert.Null(Line(Host.Run("wait 2", "show"), "ReviewText"));
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- start a battle ----

    [Fact]
    public void M3_StartButtonBoardsSavesAndLoadsTheBattle()
    {
        // A new game can press START at once. The tutorial does not block the button.
        NewGame();
        // After two seconds the loading panel is up but the scene has not yet switched.
        Host.Run("click StartButton", "wait 2");
        Assert.Equal("main", SceneManager.GetActiveScene().name);
        Assert.True(Manager().loadingPanel.activeSelf);
        // The battle scene is active only after the further 1.5 seconds.
        Host.Run("wait 1.5");
        Assert.Equal("battle", SceneManager.GetActiveScene().name);
        // Boarding saves first, so the save string under key "0" exists when the battle loads.
        Assert.Equal("0", ObscuredPrefs.GetString("0"));
        Assert.Equal(0, Engine.ErrorCount);
    }

    /// <summary>
    /// Looks the manager up by object name in the active scene each time, so it finds the current
    /// instance after a restart.
    /// </summary>
    static MainManager Manager() { return GameObject.Find("MainManager").GetComponent<MainManager>(); }

    // ---- free gems for an ad ----

    [Fact]
    public void M4_GemAdRewardsAndStartsTheCooldown()
    {
        NewGame();
        // The first press shows a rewarded ad, gives 10 gems and starts a 300 second cooldown.
        string shown = Host.Run("click GemAdsButton", "show");
        Assert.Contains("ad: rewarded shown", shown);
        Assert.Equal("10", Line(shown, "GemText"));
        Assert.InRange(Seconds(shown), 299, 300);
        Assert.Null(Line(shown, "GemAdsFreeText"));
        // Pressing again during the cooldown shows no ad and gives nothing, while the timer keeps
        // falling.
        shown = Host.Run("wait 10", "click GemAdsButton", "show");
        Assert.DoesNotContain("ad:", shown);
        Assert.Equal("10", Line(shown, "GemText"));
        Assert.InRange(Seconds(shown), 289, 290);
        // Time away counts too: 290 - 120 - 1 leaves 169 seconds.
        shown = Host.Run("away 120", "wait 1", "show");
        Assert.InRange(Seconds(shown), 168, 169);
        // Another 200 seconds away takes the timer past zero, and the button shows FREE.
        shown = Host.Run("away 200", "wait 1", "show");
        Assert.Equal("FREE", Line(shown, "GemAdsFreeText"));
        // Six seconds are waited before the next press, and that press shows a second ad, bringing
        // gems to 20.
        Assert.Contains("ad: rewarded shown", Host.Run("wait 6", "click GemAdsButton"));
        Assert.Equal("20", Line(Host.Show(), "GemText"));
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- supply box ----

    [Fact]
    public void M5_SupplyBoxCreditsEachCardAndListsThem()
    {
        // Stage 1 with one box, so opening it gives the smallest reward set.
        Returning(d => { d.currentStage = 1; d.currentPossessRainbowBoxNumber = 1; });
        // Total card copies before opening, to compare with the copies credited afterwards.
        int before = DataManager.Instance.weaponCardCurrentPossessNumber.Sum() + DataManager.Instance.towerCardCurrentPossessNumber.Sum();
        int shownCards = 0, got = 0;
        // Opening uses up the box at once, before any card is shown.
        Host.Run("click BoxButton");
        Assert.Equal(0, DataManager.Instance.currentPossessRainbowBoxNumber);
        // Each NextCardButton shows one card until the close button appears. The one second waits
        // let each card's reveal finish.
        for (string shown = Host.Run("click NextCardButton", "show"); Active("CloseBoxButton") == 0; shown = Host.Run("wait 1", "click NextCardButton", "show"))
        {
            shownCards++;
            // Gem cards are not card copies, so only the others are added. "X10" becomes 10 once
            // the "X" is dropped.
            if (Line(shown, "BoxCardTitle") != "GEM") got += int.Parse(Line(shown, "BoxCardCount").Substring(1));
        }
        // A stage 1 box shows two or three cards. After the last one, all of them are listed
        // together, one count line per card.
        Assert.InRange(shownCards, 2, 3);
        Assert.Equal(shownCards, Host.Show().Split('\n').Count(l => l.StartsWith("BoxCardCount: X")));
        // Only these totals are accepted, so a wrong reward shows up as a mismatch with the copies
        // actually credited.
        Assert.Contains(got, new[] { 10, 20, 40 });
        Assert.Equal(before + got, DataManager.Instance.weaponCardCurrentPossessNumber.Sum() + DataManager.Instance.towerCardCurrentPossessNumber.Sum());
        Assert.Null(Line(Host.Run("click CloseBoxButton", "show"), "BoxCardCount"));
        // With no boxes left the box button is hidden.
        Assert.Equal(0, Active("BoxButton"));
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- cards ----

    [Fact]
    public void M6_CardsUpgradeEquipAndBuyASlot()
    {
        // Three machine gun copies, one of weapon 1 and one of tower 3, plus gold and gems for an
        // upgrade and a slot.
        Returning(d => { d.currentGold = 1000; d.currentGem = 60; d.weaponCardCurrentPossessNumber[0] = 3; d.weaponCardCurrentPossessNumber[1] = 1; d.towerCardCurrentPossessNumber[3] = 1; });
        string shown = Host.Run("click CardTab", "show");
        // Each text is copies over copies needed. The first 16 characters, "CardNumberText: ", are
        // cut off, and the rest are sorted so the order of cards on screen does not matter.
        Assert.Equal(new[] { "1/1", "1/2", "3/2" }, shown.Split('\n').Where(l => l.StartsWith("CardNumberText")).Select(l => l.Substring(16)).OrderBy(l => l));
        // The info panel previews the upgrade as current value plus gain, here 10 +1.
        shown = Host.Run("click CardBG", "click UpgradeButton", "show");
        Assert.Equal("Machine Gun", Line(shown, "InfoTitle"));
        Assert.Equal("TYPE: Weapon", Line(shown, "InfoType"));
        Assert.Equal("10<color=#F00085FF> +1</color>", Line(shown, "StatValue0"));
        Assert.Equal("30", Line(shown, "StatValue2"));
        Assert.Equal("300", Line(shown, "InfoPrice"));
        // The upgrade costs 300 gold (1000 to 700) and uses 2 of the 3 copies, leaving 1.
        shown = Host.Run("click InfoUpgradeButton", "show");
        Assert.Equal("700", Line(shown, "GoldText"));
        Assert.Equal(1, DataManager.Instance.weaponCardLevel[0]);
        Assert.Equal(1, DataManager.Instance.weaponCardCurrentPossessNumber[0]);

        // "#2" picks the second object with that name. Using it makes weapon 1 the selected
        // weapon.
        Host.Run("click CardBG#2", "click UseButton");
        Assert.Equal(1, DataManager.Instance.selectedWeaponNum);
        // A tower card is placed by pressing Use and then an empty slot. Here tower 3 goes into
        // slot 0.
        Host.Run("click CardBG#8", "click UseButton", "click EmptySlotButton");
        Assert.Equal(3, DataManager.Instance.selectedTowerNum[0]);

        // Slot 1 starts locked and costs 50 gems. Buying it leaves 60 - 50 = 10 and makes it an
        // empty slot.
        shown = Host.Run("click LockedSlotButton", "show");
        Assert.Equal("50", Line(shown, "SlotPriceText"));
        shown = Host.Run("click BuySlotButton", "show");
        Assert.Equal("10", Line(shown, "GemText"));
        Assert.True(DataManager.Instance.towerEquipable[1]);
        Assert.Equal(1, Active("EmptySlotButton"));

        // Closing the shop recomputes the shown stats from the new weapon and tower.
        shown = Host.Run("click CloseShopButton", "show");
        Assert.Equal("6", Line(shown, "BulletText"));
        Assert.Equal("HP 110 / <color=#2AA8FFFF>AP 0</color>", Line(shown, "HpApText"));
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- upgrades and workers ----

    [Fact]
    public void M7_UpgradesCostMoreEachLevelAndAddWorkers()
    {
        // Tree level 1 brings one worker with it. Stage 9 unlocks upgrades 5 and 6.
        string shown = Returning(d => { d.currentStage = 9; d.treeLevel = 1; d.currentGold = 1000; d.currentGem = 5; });
        Assert.Equal(1, Active("PlanetWorker(Clone)"));
        shown = Host.Run("click UpgradeTab", "show");
        // Upgrade 0 costs 100 at level 0 and 150 at level 1, and each level adds 10 planet health
        // (100 to 110).
        Assert.Equal("100", Line(shown, "UpgradePrice0"));
        Assert.Equal("Planet Health 100", Line(shown, "UpgradeInfo0"));
        shown = Host.Run("click Upgrade0", "show");
        Assert.Equal("900", Line(shown, "GoldText"));
        Assert.Equal("LV.1 Planet Health", Line(shown, "UpgradeTitle0"));
        Assert.Equal("150", Line(shown, "UpgradePrice0"));
        Assert.Equal("Planet Health 110", Line(shown, "UpgradeInfo0"));
        // Upgrade 5 is paid in gems, 5 - 2 = 3, and its next price is 4.
        shown = Host.Run("click Upgrade5", "show");
        Assert.Equal("3", Line(shown, "GemText"));
        Assert.Equal("4", Line(shown, "UpgradePrice5"));
        // Upgrade 6 raises the tree rate and adds one more worker, making two.
        shown = Host.Run("click Upgrade6", "show");
        Assert.Equal("Tree Gold Generation Rate +10%", Line(shown, "UpgradeInfo6"));
        Assert.Equal(2, Active("PlanetWorker(Clone)"));
        Assert.Equal("HP 110 / <color=#2AA8FFFF>AP 0</color>", Line(Host.Run("click CloseShopButton", "show"), "HpApText"));

        // The workers drift with the tilt, inside their strip.
        Transform[] workers = GameObject.FindObjectsOfType<PlanetWorkerController>().Select(w => w.transform).ToArray();
        // With a full tilt held long enough, every worker ends at the strip's edge, x = 2.5 or
        // -2.5. Their height stays inside a band.
        Host.Run("tilt 1", "wait 10");
        Assert.All(workers, w => Assert.Equal(2.5f, w.position.x, 2));
        Host.Run("tilt -1", "wait 15");
        Assert.All(workers, w => Assert.Equal(-2.5f, w.position.x, 2));
        Assert.All(workers, w => Assert.InRange(w.position.y, -1.8f, -1.45f));
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- gold tree ----

    [Fact]
    public void M8_TreeGrowsAlsoWhileAwayAndHarvests()
    {
        // A level 1 tree with 5 gold. After the first two seconds, 2 of the 1000 cap have grown.
        string shown = Returning(d => { d.treeLevel = 1; d.currentGold = 5; });
        Assert.Equal("2/1.0 A", Line(shown, "HarvestText"));
        // Growth continues while away: 9 more seconds in game and 100 away take it to 111.
        shown = Host.Run("wait 9", "away 100", "wait 0.2", "show");
        Assert.Equal("111/1.0 A", Line(shown, "HarvestText"));
        Assert.Equal(1, Active("TreeGold"));
        // Harvesting adds the grown gold to the 5 held, empties the tree and removes the gold
        // shown on it.
        shown = Host.Run("click HarvestButton", "wait 1", "show");
        Assert.Equal("117", Line(shown, "GoldText"));
        Assert.Equal("0/1.0 A", Line(shown, "HarvestText"));
        Assert.Equal(0, Active("TreeGold"));
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- fish boost ----

    [Fact]
    public void M9_FishAdBoostsTheTree()
    {
        // Stage 3 with a tree, so the fish is there to tap.
        Returning(d => { d.currentStage = 3; d.treeLevel = 1; });
        Host.Run("wait 1");
        // The fish's world position is turned into screen pixels so that the touch command hits
        // it.
        Transform fish = GameObject.Find("Fish").transform;
        Vector3 at = Camera.main.WorldToScreenPoint(fish.position);
        string shown = Host.Run("touch " + (int)at.x + " " + (int)at.y, "show");
        // Tapping the fish asks about an ad. Answering yes shows the ad and closes the question.
        Assert.Equal("Captain! Would you like to watch an advert and receive development boost?", Line(shown, "FishAdsText"));
        Assert.Contains("ad: rewarded shown", Host.Run("click FishYes"));
        Assert.Null(Line(Host.Show(), "FishAdsText"));
        Host.Run("wait 4");
        // The boost moves the fish to the middle and fills the tree to its 1000 cap within four
        // seconds.
        Assert.InRange(fish.position.x, -0.2f, 0.2f);
        Assert.Equal("1.0 A/1.0 A", Line(Host.Show(), "HarvestText"));
        // The boost factor is 1300 while it lasts and is 1 again after the next seven seconds.
        Assert.Equal(1300f, GameObject.Find("TreeManager").GetComponent<TreeManager>().treeCollectGoldBoost);
        Host.Run("wait 7");
        Assert.Equal(1f, GameObject.Find("TreeManager").GetComponent<TreeManager>().treeCollectGoldBoost);
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- options ----

    [Fact]
    public void M10_OptionsPauseSwitchSoundAndQuit()
    {
        // An empty setter keeps the defaults but still skips the tutorial.
        Returning(d => { });
        // Escape opens the options and pauses the game by setting the time scale to 0. A second
        // escape resumes it.
        Host.Run("key escape");
        Assert.Equal(0f, Time.timeScale);
        // Both sound buttons mute their sound and hide their stars.
        string shown = Host.Run("click BgmButton", "click SfxButton", "show");
        Assert.Contains("music: main bgm volume 0", shown);
        Assert.Equal(0, Active("BgmStar") + Active("SfxStar"));
        Host.Run("key escape");
        Assert.Equal(1f, Time.timeScale);
        Host.Run("click OptionButton", "click QuitButton");
        Assert.True(Engine.Quitted);
        // Both mutes are saved on quit. The music prints volume 0 and the effects source is silent
        // after the restart.
        Host.Start(Host.PrefsFile);
        Assert.Contains("music: main bgm volume 0\n", Host.Run("wait 2", "show"));
        Assert.Equal(0f, SoundManager.Instance.SFXSource.volume);
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- leaderboard ----

    [Fact]
    public void M11_RankPostsTheStageAndShowsTheBoard()
    {
        // Stage 7 is the score that the board lists below.
        Returning(d => { d.currentStage = 7; });
        // A failed sign-in posts nothing and is counted in the saved data.
        PlayGamesPlatform.FailSignIn = true;
        // The sign-in failure is switched back off in finally, so a failed assert here cannot
        // leave later tests failing to sign in.
        try { Assert.Equal("", Host.Run("click RankButton")); }
        finally { PlayGamesPlatform.FailSignIn = false; }
        // The failed attempt is stored in the prefs under key "16" as a count of 1.
        Assert.Equal(1, ObscuredPrefs.GetInt("16"));
        // A signed-in press posts the stage and prints the board. Carriage returns are removed so
        // that the comparison does not depend on line endings.
        Assert.Equal("leaderboard LEADERBOARD_ID_PLACEHOLDER\n  1. Player 7\n", Host.Run("click RankButton").Replace("\r", ""));
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- main tutorial ----

    [Fact]
    public void M12_TutorialLeadsFromTheFirstBoxToTheHarvest()
    {
        string shown = NewGame();
        Assert.StartsWith("Captain!", Line(shown, "TutorialText"));
        Assert.Equal("Press START to defend the planet!", Line(Host.Run("click TutorialNext", "wait 2", "show"), "TutorialText"));

        // After the first win: one box, the tutorial at order 1.
        Returning(d => { d.tutorialOrder = 1; d.currentStage = 1; d.currentPossessRainbowBoxNumber = 1; });
        Assert.Equal("Tap the box to open it.", Line(Host.Run("click TutorialNext", "wait 1", "show"), "TutorialText"));
        Host.Run("click BoxButton", "click NextCardButton", "wait 1", "click NextCardButton", "wait 1", "click NextCardButton", "click CloseBoxButton");
        Assert.Equal(new[] { 5, 0, 0, 0 }, DataManager.Instance.weaponCardCurrentPossessNumber);
        Assert.Equal(2, DataManager.Instance.towerCardCurrentPossessNumber[0]);
        Host.Run("wait 2", "click TutorialNext", "wait 1", "click CardTab", "wait 2");
        Assert.Equal("300", Line(Host.Show(), "GoldText"));
        Assert.Equal("Tap your weapon and upgrade it.", Line(Host.Show(), "TutorialText"));
        Host.Run("click CardBG", "click UpgradeButton", "click InfoUpgradeButton", "wait 2");
        Assert.Equal("Now equip the tower you got.", Line(Host.Show(), "TutorialText"));
        Host.Run("click CardBG#5", "click UseButton", "wait 2");
        Assert.Equal("Put it into the empty slot.", Line(Host.Show(), "TutorialText"));
        Host.Run("click EmptySlotButton", "wait 2", "click TutorialNext", "wait 2");
        Assert.Equal(2, DataManager.Instance.tutorialOrder);
        Assert.Equal("Go win the next battle!", Line(Host.Show(), "TutorialText"));
        Host.Run("click TutorialNext");
        Assert.Null(Line(Host.Show(), "TutorialText"));

        // Back from the next battle with a tree: it is grown fast, then harvested.
        Returning(d => { d.tutorialOrder = 2; d.currentStage = 2; d.treeLevel = 1; });
        Host.Run("click TutorialNext", "wait 3");
        Assert.Equal("1.0 A/1.0 A", Line(Host.Show(), "HarvestText"));
        Assert.Equal("Tap it to harvest.", Line(Host.Run("click TutorialNext", "wait 1", "show"), "TutorialText"));
        Host.Run("click HarvestButton", "wait 2");
        Assert.Null(Line(Host.Show(), "TutorialText"));
        Assert.Equal(3, DataManager.Instance.tutorialOrder);
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- sound ----

    [Fact]
    public void M13_MenuMusicFadesIntoBattleMusic()
    {
        string shown = NewGame();
        Assert.Contains("music: main bgm volume 0.65", shown);
        Assert.Contains("mainCanvasAnimation", shown);
        shown = Host.Run("click StartButton", "wait 4", "show");
        Assert.Contains("click, gameStart", shown);
        Assert.DoesNotContain("music: battle", shown);
        shown = Host.Run("wait 2", "show");
        Assert.Contains("music: battle bgm volume 0.65", shown);
        Assert.Equal(0, Engine.ErrorCount);
    }

    // ---- rules and error paths ----

    [Fact]
    public void Load_FallsBackToTheBackupStringThenToTheDefaults()
    {
        // The data is saved normally, then the main save string is emptied so that the load must
        // fall back.
        Returning(d => { d.currentGem = 42; d.towerCardCurrentPossessNumber[21] = 9; });
        ObscuredPrefs.SetString("0", "");
        // With the main string empty, the values come from "SaveString", and no error is flagged.
        Host.Start(Host.PrefsFile);
        Assert.Equal("42", Line(Host.Run("wait 1", "show"), "GemText"));
        Assert.Equal(9, DataManager.Instance.towerCardCurrentPossessNumber[21]);
        Assert.False(SaveAndLoad.errorOccur);

        ObscuredPrefs.SetString("0", "");
        // Putting malformed text in the fallback string as well makes the load flag an error.
        ObscuredPrefs.SetString("SaveString", "1%x%");
        Host.Start(Host.PrefsFile);
        Assert.True(SaveAndLoad.errorOccur);

        // A new prefs file has neither string, which is also flagged. The game then starts on
        // defaults with 0 gems and level 1.
        Host.Start();
        Assert.True(SaveAndLoad.errorOccur);
        Assert.Equal(0, DataManager.Instance.currentGem);
        Assert.Equal("LV.1", Line(Host.Run("wait 1", "show"), "StageText"));
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void Purchases_NeedEnoughGoldGemsAndCopies()
    {
        // 299 gold is one short of the 300 card upgrade, and the gem count is left at its default.
        Returning(d => { d.currentStage = 4; d.currentGold = 299; d.weaponCardCurrentPossessNumber[0] = 2; });
        // A refused upgrade leaves the stat, the level and the gold unchanged.
        string shown = Host.Run("click CardTab", "click CardBG", "click UpgradeButton", "click InfoUpgradeButton", "show");
        Assert.Equal("10", Line(shown, "StatValue0"));
        Assert.Equal(0, DataManager.Instance.weaponCardLevel[0]);
        Assert.Equal("299", Line(shown, "GoldText"));
        // The slot purchase is refused too. It plays the error sound and the slot stays locked.
        shown = Host.Run("click CloseCardInfo", "click LockedSlotButton", "click BuySlotButton", "show");
        Assert.Contains("error", Line(shown, "sounds"));
        Assert.False(DataManager.Instance.towerEquipable[1]);
        // The gem upgrade is refused as well, and its level stays 0.
        shown = Host.Run("click CloseSlotButton", "click UpgradeTab", "click Upgrade5", "show");
        Assert.Equal("LV.0 Crate Cards", Line(shown, "UpgradeTitle5"));
        Assert.Contains("error", Line(shown, "sounds"));
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void Upgrades_StopAtMaxAndStayLockedBelowTheirStage()
    {
        // Upgrade 5 is already at level 5, so it shows MAX and a press costs nothing. Stage 4 is
        // below upgrade 7's level 10.
        string shown = Returning(d => { d.currentGold = 100000; d.currentGem = 100; d.upgradeLevel[5] = 5; d.currentStage = 4; });
        shown = Host.Run("click UpgradeTab", "click Upgrade5", "click Upgrade7", "show");
        Assert.Equal("MAX", Line(shown, "UpgradePrice5"));
        Assert.Equal("100", Line(shown, "GemText"));
        Assert.Null(Line(shown, "UpgradeLockText5"));
        // A locked upgrade shows the level that unlocks it and does not change when pressed.
        Assert.Equal("Unlocks at LV.10", Line(shown, "UpgradeLockText7"));
        Assert.Equal(0, DataManager.Instance.upgradeLevel[7]);

        // At the default stage, upgrade 3 is locked until level 5.
        shown = Returning(d => { d.currentGold = 100000; });
        shown = Host.Run("click UpgradeTab", "click Upgrade3", "show");
        Assert.Equal("Unlocks at LV.5", Line(shown, "UpgradeLockText3"));
        Assert.Equal(0, DataManager.Instance.upgradeLevel[3]);
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void Options_AreBlockedDuringTheFirstTutorialSteps()
    {
        // During the opening tutorial steps, neither escape nor the options button opens the panel
        // or pauses the game.
        NewGame();
        Host.Run("key escape", "click OptionButton");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0, Active("OptionPanel"));
        Assert.Equal(0, Engine.ErrorCount);
    }

    [Fact]
    public void Texts_AreKoreanOnAKoreanDevice()
    {
        // The old LANG is kept and restored in finally, so the tests that follow see the original
        // setting.
        string lang = Environment.GetEnvironmentVariable("LANG");
        // The Korean texts follow from this LANG setting, which is read when the host starts.
        Environment.SetEnvironmentVariable("LANG", "ko_KR.UTF-8");
        try
        {
            // The prompt, the upgrade names and the card names below all appear in Korean.
            string shown = Returning(d => { d.currentStage = 11; });
            Assert.Equal("대장! 전 우주가 우리의 전쟁을 지지할 수 있도록 앱을 평가해주세요!", Line(shown, "ReviewText"));
            shown = Host.Run("click ReviewNo", "click UpgradeTab", "show");
            Assert.Equal("LV.0 행성 체력", Line(shown, "UpgradeTitle0"));
            Assert.Equal("행성 체력 100", Line(shown, "UpgradeInfo0"));
            shown = Host.Run("click CardTab", "click CardBG", "click InfoButton", "show");
            Assert.Equal("기관단총", Line(shown, "InfoTitle"));
            // A new game starts the tutorial in Korean as well.
            Host.Start();
            Assert.StartsWith("대장!", Line(Host.Run("wait 2", "show"), "TutorialText"));
        }
        finally { Environment.SetEnvironmentVariable("LANG", lang); }
        // The error count is checked after LANG has been restored.
        Assert.Equal(0, Engine.ErrorCount);
    }
}
