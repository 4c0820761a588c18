/*
 * Builds the main scene's object graph in code and fills the managers' public fields with what it
 * creates, so the components find their UI, sprites and data already wired. Build makes the
 * managers first, then each screen section; each section creates objects through the Build helpers
 * and stores them in the fields of the manager that drives them. Button handlers are bound
 * straight to manager methods, or left null where no listener is wanted. BuildCards and BuildBox
 * fill the card and box managers from references Build passes in. The tutorial comes last, because
 * its targets point at objects those earlier sections made.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Scene 0 "main", built as the scene file holds it: the persistent singletons first, in the order their
/// Awakes need them, then the main screen's managers, named as GameObject.Find looks for them, and its UI.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// Each section reads managers made earlier in this method, so moving a section above the Add
    /// call of a manager it uses would pass null references into fields.
    /// </summary>
    public static void Build()
    {
        // ---- persistent singletons: DataManager first, SaveAndLoad loads into it, SoundManager reads its options ----
        DataManager data = Add<DataManager>("DataManager");
        // A new player: weapon 0 owned and equipped, tower slots empty with the first one open.
        data.weaponCardLevel = new int[4];
        // Weapon 0 starts with one card held and the other three with none; the four-entry weapon
        // arrays and 22-entry tower arrays keep matching lengths in every per-card array below.
        data.weaponCardCurrentPossessNumber = new[] { 1, 0, 0, 0 };
        data.towerCardLevel = new int[22];
        data.towerCardCurrentPossessNumber = new int[22];
        // Four equip slots, with -1 marking a slot that holds no tower, so all four start empty.
        data.selectedTowerNum = new[] { -1, -1, -1, -1 };
        // Only slot 0 is equipable at the start, which matches the zero price for the first slot
        // in BuildCards.
        data.towerEquipable = new[] { true, false, false, false };
        // Nine levels, one for each of the nine upgrade rows built further down.
        data.upgradeLevel = new int[9];
        // An empty array rather than null, so code that walks it sees no entries instead of a null
        // reference.
        data.inhouseInstalled = new bool[0];
        data.notNewWeaponcard = new bool[4];
        data.notNewTowercard = new bool[22];
        Add<SaveAndLoad>("SaveAndLoad");
        CardInfoManager cardInfo = Add<CardInfoManager>("CardInfoManager");
        cardInfo.weapons = Assets.Weapons;
        cardInfo.towers = Assets.Towers;
        // SoundManager is made with Obj rather than Add because its transform is needed next as
        // the parent of the BGM and SFX sources.
        GameObject soundGo = Obj("SoundManager", null, typeof(SoundManager));
        SoundManager sound = soundGo.GetComponent<SoundManager>();
        sound.BGMSource = Add<AudioSource>("BGM", soundGo.transform);
        // Only the BGM source loops, so music repeats while effects play once.
        sound.BGMSource.loop = true;
        sound.SFXSource = Add<AudioSource>("SFX", soundGo.transform);
        // Every clip, named after its field; the arrays as long as the indices battle plays.
        foreach (FieldInfo f in typeof(SoundManager).GetFields())
        {
            // Replace drops every "Clip" in the field name, so "weaponBulletClip" becomes
            // "weaponBullet", the base for its clip names.
            string clip = f.Name.Replace("Clip", "");
            // A plain AudioClip field gets one clip and then fails the array check below, so the
            // loop moves on.
            if (f.FieldType == typeof(AudioClip)) f.SetValue(sound, Clip(clip));
            if (f.FieldType != typeof(AudioClip[])) continue;
            // The conditional operator groups from the right and || binds tighter, so
            // weaponBulletClip gets 4, towerBulletClip and bulletHittedClip get 3, any name ending
            // in "BGM" gets 1, and all the rest get 2.
            int n = f.Name == "weaponBulletClip" ? 4 : f.Name == "towerBulletClip" || f.Name == "bulletHittedClip" ? 3 : f.Name.EndsWith("BGM") ? 1 : 2;
            AudioClip[] clips = new AudioClip[n];
            // mainBGM and ingameBGM get the fixed names "main bgm" and "battle bgm"; any other
            // array gets its base name plus the index, so a two-entry field "hitClip" gets "hit0"
            // and "hit1".
            for (int i = 0; i < n; i++) clips[i] = Clip(f.Name == "mainBGM" ? "main bgm" : f.Name == "ingameBGM" ? "battle bgm" : clip + i);
            f.SetValue(sound, clips);
        }
        Add<AdsManager>("AdsManager");
        Add<GPGSManager>("GPGSManager");

        // ---- camera, input, world ----
        GameObject cam = Obj("Main Camera", null, typeof(Camera));
        // The MainCamera tag is what Camera.main looks for; z at -10 keeps the camera in front of
        // sprites that sit at z 0.
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0f, 0f, -10f);
        GameObject eventSystem = Obj("EventSystem", null, typeof(EventSystem));
        GameObject touchInput = Obj("TouchInput", null, typeof(TouchInput));
        // TouchInput starts inactive and is handed to MainManager below.
        touchInput.SetActive(false);
        Transform backgrounds = Obj("Backgrounds").transform;
        // The character's Animator and SpriteRenderer are handed to MainManager below.
        GameObject character = Obj("Character", backgrounds, typeof(SpriteRenderer), typeof(Animator));
        SpriteRenderer topWeapon = Add<SpriteRenderer>("TopWeapon", backgrounds);

        // ---- UI: the canvas plays its intro with the EventSystem off for 1.5 s ----
        GameObject canvasGo = Obj("Canvas", null, typeof(Animator), typeof(EventManagerController));
        Transform canvas = canvasGo.transform;
        // The controller gets the EventSystem's GameObject, which the canvas animation events
        // switch off and on.
        canvasGo.GetComponent<EventManagerController>().eventSystem = eventSystem;
        Animator canvasAnimator = canvasGo.GetComponent<Animator>();
        canvasAnimator.AddEvent(null, 0f, "DeactivateEventSystem");
        canvasAnimator.AddEvent(null, 1.5f, "ActivateEventSystem");

        // UpgradeManager starts before MainManager and TreeManager, which read the base stats and tree speed it publishes.
        UpgradeManager upgrade = Add<UpgradeManager>("UpgradeManager");
        MainManager main = Add<MainManager>("MainManager");
        TreeManager tree = Add<TreeManager>("TreeManager");
        OptionManager option = Add<OptionManager>("OptionManager");
        Tutorial_Main tutorial = Add<Tutorial_Main>("Tutorial_Main");
        CardUpgradeManager cards = Add<CardUpgradeManager>("CardUpgradeManager");
        BoxOpenManager box = Add<BoxOpenManager>("BoxOpenManager");

        // ---- top bar and the main screen ----
        main.goldText = Txt("GoldText", canvas);
        main.gemText = Txt("GemText", canvas);
        main.stageText = Txt("StageText", canvas);
        main.bulletText = Txt("BulletText", canvas);
        main.hpdpText = Txt("HpApText", canvas);
        // The start button is kept for the tutorial's first target.
        Button start = Btn("StartButton", main.ClickGameStartButton, canvas);
        Btn("RankButton", main.ClickRankButton, canvas);
        main.gemAdsButton = Btn("GemAdsButton", main.WatchFreeGemAds, canvas);
        main.gemAdsTimerText = Txt("GemAdsTimerText", main.gemAdsButton.transform);
        // Label sets the text once at build time; the timer text beside it is left empty.
        main.gemAdsFreeText = Label("GemAdsFreeText", main.gemAdsButton.transform, "FREE");
        // 300 seconds is the cooldown that AdsManager copies into DataManager.adsLeftTime after a
        // gem ad pays out.
        main.adsWaitTime = 300f;
        // The box button serves both as MainManager's rainbowBox object and as the tutorial's
        // second target.
        Button boxButton = Btn("BoxButton", main.ClickRainbowBoxButton, canvas);
        main.rainbowBox = boxButton.gameObject;
        main.rainbowBoxPossessNumberText = Txt("BoxCountText", boxButton.transform);
        Btn("OptionButton", option.ClickOption, canvas);
        main.canvasAnimator = canvasAnimator;
        main.charactorAnimator = character.GetComponent<Animator>();
        main.weaponCharacterSpriteRenderer = character.GetComponent<SpriteRenderer>();
        // The array holds four null sprites, one per weapon.
        main.weaponCharacterSprite = new Sprite[4];
        main.topWeaponImage = topWeapon;
        main.topTowerImage = new SpriteRenderer[4];
        main.towerLockImage = new GameObject[4];
        // Index i is tower slot i, matching the four entries of selectedTowerNum; the sprites sit
        // in the world under Backgrounds, while the lock objects sit on the canvas.
        for (int i = 0; i < 4; i++)
        {
            main.topTowerImage[i] = Add<SpriteRenderer>("TopTower" + i, backgrounds);
            main.towerLockImage[i] = Obj("TowerLock" + i, canvas);
        }
        main.backgroundsTransform = backgrounds;
        main.optionManager = option;
        main.cardUpgradeManager = cards;
        main.boxOpenManager = box;
        main.touchInput = touchInput;
        main.loadingPanel = Panel("LoadingPanel", canvas);
        main.loadingGuage = new GameObject[10];
        // Ten gauge pieces, each an inactive panel under the loading panel.
        for (int i = 0; i < 10; i++) main.loadingGuage[i] = Panel("LoadingGauge" + i, main.loadingPanel.transform);

        main.reviewPanel = Panel("ReviewPanel", canvas);
        main.reviewText = Txt("ReviewText", main.reviewPanel.transform);
        // Each text is parented to its button, so the button is made inline and only its text is
        // stored.
        main.reviewYesText = Txt("ReviewYesText", Btn("ReviewYes", main.YesReview, main.reviewPanel.transform).transform);
        main.reviewNoText = Txt("ReviewNoText", Btn("ReviewNo", main.NoReview, main.reviewPanel.transform).transform);

        // ---- the fish: from stage 3 MainManager turns it on; a touch offers the boost ad ----
        main.fishAdsPanel = Panel("FishAdsPanel", canvas);
        main.fishAdsText = Txt("FishAdsText", main.fishAdsPanel.transform);
        main.fishYesText = Txt("FishYesText", Btn("FishYes", main.ShowFishAds, main.fishAdsPanel.transform).transform);
        main.fishNoText = Txt("FishNoText", Btn("FishNo", main.CloseFishAdsPanel, main.fishAdsPanel.transform).transform);
        // The 1 by 0.6 BoxCollider2D gives the fish an area that can be hit; the position is set
        // after parenting, in world space.
        GameObject fishGo = Obj("Fish", backgrounds, typeof(FishController), typeof(BoxCollider2D));
        fishGo.transform.position = new Vector3(0f, -3f, 0f);
        fishGo.GetComponent<BoxCollider2D>().size = new Vector2(1f, 0.6f);
        fishGo.SetActive(false);
        FishController fish = fishGo.GetComponent<FishController>();
        fish.fishAdsPanel = main.fishAdsPanel;
        fish.fishFountainParticle = Obj("FishFountain", fishGo.transform, typeof(ParticleSystem));
        // The fountain particle object starts hidden under the fish.
        fish.fishFountainParticle.SetActive(false);
        // A one-entry array holding the fish body renderer.
        fish.fishSpriteRenderer = new[] { Add<SpriteRenderer>("FishBody", fishGo.transform) };
        // The fish's x range of plus or minus 2.5 is the same one the planet worker gets below.
        fish.minX = -2.5f;
        fish.maxX = 2.5f;
        main.fishController = fish;

        // ---- shop: the card, upgrade and shop tabs ----
        main.mainShopPanel = Panel("MainShopPanel", canvas);
        Transform shop = main.mainShopPanel.transform;
        Btn("CloseShopButton", main.CloseMainShopPanel, shop);
        // The three tab panels are made active under the inactive shop panel, so opening the shop
        // shows them all until the tab handlers switch them.
        main.cardUpgradePanel = Obj("CardUpgradePanel", shop);
        main.upgradePanel = Obj("UpgradePanel", shop);
        main.shopPanel = Obj("ShopPanel", shop);
        string[] tabs = { "Card", "Upgrade", "Shop" };
        // Entries line up by index with tabs, so tab i calls tabClicks[i].
        UnityEngine.Events.UnityAction[] tabClicks = { main.ClickCardButton, main.ClickUpgradeButton, main.ClickShopButton };
        main.shopButtonBGImage = new Image[3];
        main.shopButtonImage = new Image[3];
        main.shopText = new Text[3];
        Button[] tabButtons = new Button[3];
        for (int i = 0; i < 3; i++)
        {
            // The tab buttons sit on the canvas rather than inside the shop panel; the button's
            // own Image serves as its background image.
            tabButtons[i] = Btn(tabs[i] + "Tab", tabClicks[i], canvas);
            main.shopButtonBGImage[i] = tabButtons[i].GetComponent<Image>();
            main.shopButtonImage[i] = Img(tabs[i] + "TabIcon", tabButtons[i].transform);
            // ToUpper turns the captions into "CARD", "UPGRADE" and "SHOP", the word the
            // tutorial's third panel tells the player to tap.
            main.shopText[i] = Label(tabs[i] + "TabText", tabButtons[i].transform, tabs[i].ToUpper());
        }
        // Both sprite arrays hold three nulls, one per tab.
        main.shopClickedButtonImage = new Sprite[3];
        main.shopUnclickedButtonImage = new Sprite[3];
        main.shopClickedColor = Color.white;
        // Unclicked tabs are tinted to half grey at full opacity.
        main.shopUnclickedColor = new Color(0.5f, 0.5f, 0.5f, 1f);

        // ---- gold tree: three roots of two branches; root 0's first branch holds the extra golds ActiveTreeGold reaches ----
        tree.mainManager = main;
        main.treeguageGB = Obj("TreeGauge", canvas);
        tree.harvestUI = Obj("HarvestUI", main.treeguageGB.transform);
        tree.harvestFGImage = Img("HarvestGauge", tree.harvestUI.transform);
        tree.harvestText = Txt("HarvestText", tree.harvestUI.transform);
        Button harvest = Btn("HarvestButton", tree.CollectTreeGold, tree.harvestUI.transform);
        tree.goldUIAnimator = Add<Animator>("GoldIcon", canvas);
        tree.roots = new TreeManager.Root[3];
        for (int r = 0; r < 3; r++)
        {
            // Roots sit at world x of -1, 0 and 1, with y at -1.
            tree.roots[r] = new TreeManager.Root { root = Obj("TreeRoot" + r, backgrounds), branches = new TreeManager.Branch[2] };
            tree.roots[r].root.transform.position = new Vector3(r - 1f, -1f, 0f);
            for (int b = 0; b < 2; b++)
            {
                // Root 0's first branch gets 18 golds and each of the other five branches gets 10,
                // so the tree holds 68 golds in all.
                GameObject[] golds = new GameObject[r == 0 && b == 0 ? 18 : 10];
                for (int g = 0; g < golds.Length; g++)
                {
                    golds[g] = Obj("TreeGold", tree.roots[r].root.transform, typeof(SpriteRenderer));
                    // Each gold moves 0.05 right and 0.1 up per index from its branch's base; for
                    // example, branch 1's tenth gold (g = 9) sits at (0.95, 1.9) from its root.
                    golds[g].transform.localPosition = new Vector3(b - 0.5f + g * 0.05f, 1f + g * 0.1f, 0f);
                }
                tree.roots[r].branches[b] = new TreeManager.Branch { golds = golds };
            }
        }

        // ---- upgrades: nine rows; a row's lock panel lies over its button and takes the tap ----
        upgrade.mainManager = main;
        upgrade.upgradePro = Assets.Upgrades;
        upgrade.backgrounds = backgrounds;
        upgrade.upgradeList = new UpgradeManager.UpgradeList[9];
        for (int i = 0; i < 9; i++)
        {
            // The copy gives each lambda its own index; capturing i would leave every button
            // calling PurchaseUpgrade(9), the value i holds once the loop ends.
            int num = i;
            Transform row = Obj("UpgradeRow" + i, main.upgradePanel.transform).transform;
            // The lock panel takes the same name as the row's upgrade button and starts hidden.
            GameObject lockPanel = Obj("Upgrade" + i, row, typeof(Image), typeof(Button));
            lockPanel.SetActive(false);
            upgrade.upgradeList[i] = new UpgradeManager.UpgradeList
            {
                titleText = Txt("UpgradeTitle" + i, row),
                explanationText = Txt("UpgradeInfo" + i, row),
                priceText = Txt("UpgradePrice" + i, Btn("Upgrade" + i, () => upgrade.PurchaseUpgrade(num), row).transform),
                unlockPanel = lockPanel,
                unlockPanelText = Txt("UpgradeLockText" + i, lockPanel.transform),
            };
        }
        // A prefab, kept out of the scene as a template for UpgradeManager to copy; it wanders
        // within x of plus or minus 2.5 and y from -1.8 to -1.45.
        GameObject worker = Prefab("PlanetWorker", null, typeof(SpriteRenderer), typeof(PlanetWorkerController));
        PlanetWorkerController workerController = worker.GetComponent<PlanetWorkerController>();
        workerController.workerSpriteRenderer = worker.GetComponent<SpriteRenderer>();
        workerController.minX = -2.5f;
        workerController.maxX = 2.5f;
        workerController.minY = -1.8f;
        workerController.maxY = -1.45f;
        upgrade.planetWorker = worker;

        // ---- cards: the equipped row, the weapon and tower grids, the info panel and the slot purchase ----
        BuildCards(cards, main);

        // ---- supply box ----
        BuildBox(box, main, cards, tutorial, canvas);

        // ---- options ----
        option.optionPanel = Panel("OptionPanel", canvas);
        Transform optionPanel = option.optionPanel.transform;
        Btn("ResumeButton", option.ClickResumeButton, optionPanel);
        // The star object is a child of its toggle button; only the star is stored.
        option.bgmStar = Obj("BgmStar", Btn("BgmButton", option.ClickBGMButton, optionPanel).transform);
        option.sfxStar = Obj("SfxStar", Btn("SfxButton", option.ClickSFXButton, optionPanel).transform);
        Btn("QuitButton", option.QuitGame, optionPanel);

        // ---- main tutorial: each panel's target is where the code closes it ----
        Transform equipped = cards.equippedPanel;
        // Entry i belongs to tutorial panel i; panels 3 and 5 both target the equipped row, and
        // panels 6 and 7 have no target.
        Transform[] targets = { start.transform, boxButton.transform, tabButtons[0].transform, equipped, cards.towerPanel, equipped, null, null, harvest.transform };
        // Only panels 0, 1, 2 and 8 have a button; the rest point at a panel or at nothing.
        Button[] targetButtons = { start, boxButton, tabButtons[0], null, null, null, null, null, harvest };
        // Each panel has one or two lines; en and kr must keep nine entries each in the same order
        // as the targets.
        string[][] en =
        {
            new[] { "Captain! Enemies are coming.", "Press START to defend the planet!" },
            new[] { "You won a supply box!", "Tap the box to open it." },
            new[] { "Let's see the cards you got.", "Tap CARD." },
            new[] { "Tap your weapon and upgrade it." },
            new[] { "Now equip the tower you got." },
            new[] { "Put it into the empty slot." },
            new[] { "Well done! Towers fight beside you.", "Go win the next battle!" },
            new[] { "The planet tree grows gold.", "Let's make it grow fast!" },
            new[] { "The tree is full of gold!", "Tap it to harvest." },
        };
        string[][] kr =
        {
            new[] { "대장! 적이 몰려옵니다.", "START를 눌러 행성을 지키세요!" },
            new[] { "보급품 상자를 얻었습니다!", "상자를 눌러 열어보세요." },
            new[] { "얻은 카드를 확인해봅시다.", "CARD를 누르세요." },
            new[] { "무기를 눌러 강화하세요." },
            new[] { "이제 얻은 타워를 장착하세요." },
            new[] { "빈 칸에 넣으세요." },
            new[] { "잘했습니다! 타워가 함께 싸웁니다.", "다음 전투에서 승리하세요!" },
            new[] { "행성 나무는 골드를 키웁니다.", "빨리 자라게 해봅시다!" },
            new[] { "나무에 골드가 가득합니다!", "눌러서 수확하세요." },
        };
        tutorial.tutorialItems = new Tutorial_Main.TutorialItem[9];
        // The loop reads index i from targets, targetButtons, en and kr, so a shorter array throws
        // IndexOutOfRangeException.
        for (int i = 0; i < 9; i++)
        {
            GameObject panel = Panel("TutorialPanel" + i, canvas);
            tutorial.tutorialItems[i] = new Tutorial_Main.TutorialItem
            {
                tutorialPanel = panel,
                tutorialSentenceButton = Btn("TutorialNext", null, panel.transform),
                tutorialText = Txt("TutorialText", panel.transform),
                text_en = en[i],
                text_kr = kr[i],
                target = targets[i],
                targetButton = targetButtons[i],
            };
        }
    }

    /// <summary>
    /// Fills the card upgrade manager with its three layout groups, card prefabs, info panel and
    /// slot purchase panel, all under MainManager's card upgrade panel.
    /// </summary>
    static void BuildCards(CardUpgradeManager cards, MainManager main)
    {
        Transform panel = main.cardUpgradePanel.transform;
        cards.mainManager = main;
        // The layouts are added as components, and their transforms become the panels that cards
        // are laid into.
        cards.equipHorizontallayout = Add<HorizontalLayoutGroup>("EquippedPanel", panel);
        cards.weaponGridlayout = Add<GridLayoutGroup>("WeaponPanel", panel);
        cards.towerGridlayout = Add<GridLayoutGroup>("TowerPanel", panel);
        cards.equippedPanel = cards.equipHorizontallayout.transform;
        cards.weaponPanel = cards.weaponGridlayout.transform;
        cards.towerPanel = cards.towerGridlayout.transform;
        cards.weaponCard = CardPrefab("WeaponCard");
        cards.towerCard = CardPrefab("TowerCard");
        // The locked and empty slot prefabs each carry a child button; only the empty slot has an
        // Animator.
        cards.towerCard_locked = Prefab("LockedSlot");
        Prefab("LockedSlotButton", cards.towerCard_locked.transform, typeof(Image), typeof(Button));
        cards.towerCard_empty = Prefab("EmptySlot", null, typeof(Animator));
        Prefab("EmptySlotButton", cards.towerCard_empty.transform, typeof(Image), typeof(Button));
        cards.grayMat = new Material { name = "Gray" };

        cards.cardInfoPanel = Panel("CardInfoPanel", panel);
        Transform info = cards.cardInfoPanel.transform;
        Btn("CloseCardInfo", cards.CloseCardInfo, info);
        cards.cardInfo_weaponImageGB = Obj("InfoWeapon", info);
        cards.cardInfo_weaponImage = Img("InfoWeaponImage", cards.cardInfo_weaponImageGB.transform);
        cards.cardInfo_currentWeaponLevelText = Txt("InfoLevel", cards.cardInfo_weaponImageGB.transform);
        cards.cardInfo_currentWeaponPossessCardText = Txt("InfoCards", cards.cardInfo_weaponImageGB.transform);
        cards.cardInfo_currentWeaponPossessCardGuage = Img("InfoCardsGauge", cards.cardInfo_weaponImageGB.transform);
        cards.cardInfo_towerImageGB = Obj("InfoTower", info);
        cards.cardInfo_towerImage = Img("InfoTowerImage", cards.cardInfo_towerImageGB.transform);
        // The weapon and tower info groups use the same child names, told apart only by their
        // parent.
        cards.cardInfo_currentTowerLevelText = Txt("InfoLevel", cards.cardInfo_towerImageGB.transform);
        cards.cardInfo_currentTowerPossessCardText = Txt("InfoCards", cards.cardInfo_towerImageGB.transform);
        cards.cardInfo_currentTowerPossessCardGuage = Img("InfoCardsGauge", cards.cardInfo_towerImageGB.transform);
        cards.cardInfo_titleText = Txt("InfoTitle", info);
        cards.cardInfo_subtitleText = Txt("InfoType", info);
        cards.cardInfo_explanationText = Txt("InfoExplanation", info);
        cards.cardInfo_statLines = new GameObject[5];
        cards.cardInfo_statLines_upgradable = new GameObject[3];
        cards.cardInfo_statInfo = new Text[5];
        cards.cardInfo_statNumber = new Text[5];
        // There are five stat lines; only the first three get an upgrade marker, so i < 3 keeps
        // the writes inside the three-entry array.
        for (int i = 0; i < 5; i++)
        {
            cards.cardInfo_statLines[i] = Obj("StatLine" + i, info);
            cards.cardInfo_statInfo[i] = Txt("StatName" + i, cards.cardInfo_statLines[i].transform);
            cards.cardInfo_statNumber[i] = Txt("StatValue" + i, cards.cardInfo_statLines[i].transform);
            if (i < 3) cards.cardInfo_statLines_upgradable[i] = Obj("StatUp" + i, cards.cardInfo_statLines[i].transform);
        }
        cards.cardInfo_skillLine = Obj("SkillLine", info);
        cards.cardInfo_skillExplanation = Txt("SkillExplanation", cards.cardInfo_skillLine.transform);
        cards.cardInfo_skillTypeText = Txt("SkillType", cards.cardInfo_skillLine.transform);
        cards.cardInfo_coolTimeAmountText = Txt("SkillCoolTime", cards.cardInfo_skillLine.transform);
        // A null handler means Btn adds no listener; this button and the use button have none when
        // built.
        cards.cardInfo_upgradeButton = Btn("InfoUpgradeButton", null, info);
        cards.cardInfo_upgradeButtonImage = cards.cardInfo_upgradeButton.GetComponent<Image>();
        cards.cardInfo_upgradeButtonGoldImage = Img("InfoGoldIcon", cards.cardInfo_upgradeButton.transform);
        cards.cardInfo_levelUpText = Label("InfoLevelUpText", cards.cardInfo_upgradeButton.transform, "LEVEL UP");
        cards.cardInfo_priceText = Txt("InfoPrice", cards.cardInfo_upgradeButton.transform);
        cards.cardInfo_useButton = Btn("InfoUseButton", null, info);
        cards.cardInfo_useButtonText = Label("InfoUseText", cards.cardInfo_useButton.transform, "USE");

        cards.unlockPurchasePanel = Panel("UnlockSlotPanel", panel);
        cards.unlockSlotPriceText = Txt("SlotPriceText", cards.unlockPurchasePanel.transform);
        Btn("BuySlotButton", cards.PurchaseUnlockSlot, cards.unlockPurchasePanel.transform);
        // Closing the panel only hides it.
        Btn("CloseSlotButton", () => cards.unlockPurchasePanel.SetActive(false), cards.unlockPurchasePanel.transform);
        // One price per slot; slot 0 costs nothing, matching the one slot open for a new player.
        cards.unlockSlotPrice = new[] { 0, 50, 100, 200 };
    }

    /// <summary>A card with the named children CardUpgradeManager looks up (its refName list).</summary>
    static GameObject CardPrefab(string name)
    {
        // A card prefab has its Animator at the root, with everything else under CardBG or under
        // CardSetBG.
        GameObject card = Prefab(name, null, typeof(Animator));
        Transform bg = Prefab("CardBG", card.transform, typeof(Image), typeof(Button)).transform;
        Prefab("MainImage", bg, typeof(Image));
        Transform level = Prefab("LevelImage", bg, typeof(Image)).transform;
        Prefab("LevelText", level, typeof(Text));
        Transform gauge = Prefab("CardGuageBG", bg, typeof(Image)).transform;
        Prefab("CardGuageFG", gauge, typeof(Image));
        Prefab("CardNumberText", gauge, typeof(Text));
        // UnlockCard, New and the CardSetBG group all start hidden inside the template.
        Prefab("UnlockCard", bg, typeof(Image)).SetActive(false);
        Prefab("New", bg, typeof(Image)).SetActive(false);
        GameObject setting = Prefab("CardSetBG", card.transform, typeof(Image));
        setting.SetActive(false);
        // PrefabLabel builds the label as part of the prefab and sets its caption.
        PrefabLabel("InfoText", Prefab("InfoButton", setting.transform, typeof(Image), typeof(Button)).transform, "INFO");
        PrefabLabel("UseText", Prefab("UseButton", setting.transform, typeof(Image), typeof(Button)).transform, "USE");
        Prefab("PriceText", Prefab("UpgradeButton", setting.transform, typeof(Image), typeof(Button)).transform, typeof(Text));
        return card;
    }

    /// <summary>
    /// Fills the box manager with its four box visuals, the card display, the result list, the
    /// buttons and the drop tables.
    /// </summary>
    static void BuildBox(BoxOpenManager box, MainManager main, CardUpgradeManager cards, Tutorial_Main tutorial, Transform canvas)
    {
        box.tutorial_main = tutorial;
        box.mainManager = main;
        box.cardUpgradeManager = cards;
        box.boxOpenPanel = Panel("BoxOpenPanel", canvas);
        Transform panel = box.boxOpenPanel.transform;
        box.boxGB = new GameObject[4];
        box.boxAnimator = new Animator[4];
        box.boxTop = new RectTransform[4];
        for (int i = 0; i < 4; i++)
        {
            box.boxGB[i] = Obj("Box" + i, panel, typeof(Animator));
            box.boxAnimator[i] = box.boxGB[i].GetComponent<Animator>();
            box.boxTop[i] = (RectTransform)Obj("BoxTop" + i, box.boxGB[i].transform).transform;
        }
        // The card panel and its Animator come from one object.
        box.cardInfoPanel = Obj("BoxCardPanel", panel, typeof(Animator));
        box.cardInfoPanelAnimator = box.cardInfoPanel.GetComponent<Animator>();
        box.boxCard = Obj("BoxCard", box.cardInfoPanel.transform);
        Transform card = box.boxCard.transform;
        box.weaponCardBGImageGB = Obj("BoxWeaponCard", card);
        box.weaponCardImage = Img("BoxWeaponImage", box.weaponCardBGImageGB.transform);
        box.towerCardBGImageGB = Obj("BoxTowerCard", card);
        box.towerCardImage = Img("BoxTowerImage", box.towerCardBGImageGB.transform);
        box.newIcon = Obj("BoxNew", card);
        box.getCardNumber = Txt("BoxCardCount", card);
        box.cardTitleText = Txt("BoxCardTitle", card);
        box.cardCurrentLevelText = Txt("BoxCardLevel", card);
        box.cardCurrentPossessText = Txt("BoxCardPossess", card);
        box.cardCurrentPossessGuageBG = Img("BoxCardGaugeBG", card);
        box.cardCurrentPossessGuage = Img("BoxCardGauge", box.cardCurrentPossessGuageBG.transform);
        // Full-intensity green and a full red-blue mix, stored as the box's two colours.
        box.green = new Color(0f, 1f, 0f, 1f);
        box.purple = new Color(1f, 0f, 1f, 1f);
        box.resultCardsScrollRect = Obj("BoxResults", panel);
        box.resultCardContent = Obj("BoxResultContent", box.resultCardsScrollRect.transform).transform;
        box.showNextCardButtonGB = Btn("NextCardButton", box.ShowCardInfo, panel).gameObject;
        box.closeBoxPanelButtonGB = Btn("CloseBoxButton", box.CloseBoxPanel, panel).gameObject;
        // The rarities add up to 100: 40 for a weapon card and 60 for a tower card.
        box.chooseWhichCard = new[]
        {
            new BoxOpenManager.ChooseWhichCard { dropRarity = 40, isWeapon = true },
            new BoxOpenManager.ChooseWhichCard { dropRarity = 60, isWeapon = false },
        };
        // The tables differ only in base card count: 10, 15, 30 and 60.
        box.ingameBoxTable = DropTable(10);
        box.lowBoxTable = DropTable(15);
        box.middleBoxTable = DropTable(30);
        box.highBoxTable = DropTable(60);
        // Four values each, the same count as the four drop tables; both rise from the first entry
        // to the last.
        box.gemAppearRatio = new[] { 0.2f, 0.3f, 0.4f, 0.5f };
        box.getGemAverage = new[] { 10, 20, 40, 80 };
    }

    /// <summary>
    /// Three tiers whose rarities add up to 100 (70, 25 and 5), dropping the base, double and
    /// quadruple card counts; for example, DropTable(15) gives 15, 30 and 60.
    /// </summary>
    static BoxOpenManager.DropCard[] DropTable(int cards)
    {
        return new[]
        {
            new BoxOpenManager.DropCard { dropRarity = 70, totalDropCards = cards },
            new BoxOpenManager.DropCard { dropRarity = 25, totalDropCards = cards * 2 },
            new BoxOpenManager.DropCard { dropRarity = 5, totalDropCards = cards * 4 },
        };
    }

    /// <summary>
    /// A text that already has its caption, for labels that never change.
    /// </summary>
    static Text Label(string name, Transform parent, string text)
    {
        Text t = Txt(name, parent);
        t.text = text;
        return t;
    }

    /// <summary>
    /// The prefab counterpart of Label; it returns nothing because the caller only needs the text
    /// set.
    /// </summary>
    static void PrefabLabel(string name, Transform parent, string text)
    {
        Prefab(name, parent, typeof(Text)).GetComponent<Text>().text = text;
    }
}
