/*
 * Runs the main lobby screen. It fills the gold, gem, stage and base-stat texts from DataManager
 * and CardInfoManager, switches between the card, upgrade and shop tabs, and counts down the timer
 * that unlocks the free-gem ad button. isGameStart is the shared switch: once the start button
 * sets it, the other buttons return early and the fish and worker controllers stop wandering,
 * while a coroutine scrolls the backgrounds, saves data and loads scene 1 behind a segmented
 * gauge. On Start it may also open a one-time review panel and enable the fish from stage 3, and
 * it delays touch input and the option panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class MainManager : MonoBehaviour
{
    public GameObject mainShopPanel;
    public GameObject cardUpgradePanel, upgradePanel, shopPanel;
    public Text goldText, gemText, stageText, bulletText, hpdpText;
    [Header("Main Shop Buttons")]
    public Image[] shopButtonBGImage;
    public Image[] shopButtonImage;
    public Text[] shopText;
    public Color shopClickedColor, shopUnclickedColor;
    public Sprite shopClickedButtonBGImage, shopUnclickedButtonBGImage;
    public Sprite[] shopClickedButtonImage, shopUnclickedButtonImage;
    public CardUpgradeManager cardUpgradeManager;
    public SpriteRenderer topWeaponImage;
    public SpriteRenderer[] topTowerImage;
    public GameObject[] towerLockImage;
    public SpriteRenderer weaponCharacterSpriteRenderer;
    public Sprite[] weaponCharacterSprite;
    public BoxOpenManager boxOpenManager;
    public GameObject rainbowBox;
    public Text rainbowBoxPossessNumberText;
    public GameObject treeguageGB;
    public Animator canvasAnimator;
    public GameObject loadingPanel;
    public Transform backgroundsTransform;
    public float backgroundMoveSpeed = 5f;
    [HideInInspector]
    public bool isGameStart = false;
    public GameObject[] loadingGuage;
    public Animator charactorAnimator;

    public GameObject reviewPanel;
    public Text reviewText, reviewYesText, reviewNoText;
    public OptionManager optionManager;

    [Header("Ads Gem")]
    public Text gemAdsTimerText;
    public Text gemAdsFreeText;
    public Button gemAdsButton;
    public float adsWaitTime;
    [Header("Fish")]
    public GameObject fishAdsPanel;
    public GameObject touchInput;
    public FishController fishController;
    public Text fishAdsText;
    public Text fishYesText, fishNoText;
    /// <summary>
    /// Stops repeat taps on the fish ad button; it is cleared six real-time seconds after a tap.
    /// </summary>
    bool clickShowFishAds = false;

    PlayerWeapon[] weapons;
    Tower[] towers;
    /// <summary>
    /// Stops repeat taps on the free-gem ad button in the same way.
    /// </summary>
    bool clickedAds = false;
    int minutes, seconds;
    /// <summary>
    /// Summed increase ratios of the selected non-attacking towers. SumDefenseTowerAbility
    /// refreshes them and the two GetFinal methods read them.
    /// </summary>
    float sumOfTowerHP = 0, sumOfTowerDP = 0, sumOfTowerRegeneration = 0;

    void Awake()
    {
        SaveAndLoad.Instance.ResetTimeScale();
        // Runs before InitSetInfoReference and before anything in Start reads shop_upgradeUnlock
        // or the cached weapon and tower arrays.
        CheckUnlock();
        InitSetInfoReference();

        // A save that is past stage 0 but still has tutorialOrder 0 is moved to tutorialOrder 3.
        if (DataManager.Instance.tutorialOrder == 0 && DataManager.Instance.currentStage != 0)
        {
            DataManager.Instance.tutorialOrder = 3;
        }
    }

    void Start()
    {
        SoundManager.Instance.MainCanvasAnimationSound();
        SetTopWeaponAndTowerState();
        ResetText();
        ResetWeaponAndBaseInfo();

        // The first call shows the stored time. InitReduceTimerForAdsGem then subtracts the time
        // that passed since the last save, and the coroutine redraws the text right away.
        ChangeAdsTimeText();
        InitReduceTimerForAdsGem();
        StartCoroutine(ReduceTimerForGemAds());

        // The flag lives in DataManager, so the panel opens once per save, the first time the
        // stage is above 10.
        if (DataManager.Instance.reviewPanelOpen == false && DataManager.Instance.currentStage > 10)
        {
            DataManager.Instance.reviewPanelOpen = true;
            reviewPanel.SetActive(true);

            if(SaveAndLoad.languageNum == 1){
                reviewText.text = "대장! 전 우주가 우리의 전쟁을 지지할 수 있도록 앱을 평가해주세요!";
                reviewYesText.text = "네!";
                reviewNoText.text = "아니오";
            }else{
                reviewText.text = "Captain! Please rate the app to support this war!";
                reviewYesText.text = "Yes!";
                reviewNoText.text = "No";
            }
        }

        // The option panel stays locked for 1.5 seconds. Touch input turns on after 2 seconds
        // unless the game has started by then.
        optionManager.cantOpenOptionPanel = true;
        Invoke("CantOpenOptionController", 1.5f);

        Invoke("ActiveInputPanel", 2f);

        // The fish is only enabled from stage index 3 on.
        if (DataManager.Instance.currentStage >= 3)
        {
            fishController.gameObject.SetActive(true);
            SetFishAdsText();
        }
    }

    void SetFishAdsText(){
        if(SaveAndLoad.languageNum == 1){
            fishAdsText.text = "대장님! 광고를 시청하고 행성에 성장 촉진제를 투여하시겠습니까?";
            fishYesText.text = "네!";
            fishNoText.text = "아니오";
        }else{
            fishAdsText.text = "Captain! Would you like to watch an advert and receive development boost?";
            fishYesText.text = "Yes!";
            fishNoText.text = "No";
        }
    }

    void CantOpenOptionController()
    {
        optionManager.cantOpenOptionPanel = false;
    }

    void ActiveInputPanel()
    {
        if (isGameStart == false)
            touchInput.SetActive(true);
    }

    public void CloseFishAdsPanel()
    {
        SoundManager.Instance.ClickSound();
        fishAdsPanel.SetActive(false);
    }

    public void ShowFishAds()
    {
        // Taps inside the six-second window are ignored, so one tap sends only one reward ad
        // request.
        if (clickShowFishAds == false)
        {
            clickShowFishAds = true;
            SoundManager.Instance.ClickSound();
            AdsManager.Instance.ShowRewardAds(2);
            fishAdsPanel.SetActive(false);
            StartCoroutine(ResetShowFishAdsFlag());
        }
    }

    IEnumerator ResetShowFishAdsFlag()
    {
        // A real-time wait, so it still ends when the time scale is 0.
        yield return new WaitForSecondsRealtime(6f);
        clickShowFishAds = false;
    }

    public void ActiveFishFountain()
    {
        // Starts the fish's move-to-center and fountain sequence, which also raises the tree gold
        // boost for seven seconds.
        fishController.GoToCenter();
    }

    public void YesReview()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.Quatavia.SpaceDefense");
        SoundManager.Instance.ClickSound();
        reviewPanel.SetActive(false);
    }

    public void NoReview()
    {
        SoundManager.Instance.ClickSound();
        reviewPanel.SetActive(false);
    }

    void CheckUnlock()
    {
        // Both checks can run. A stage of 9 or more ends at 2, stages 4 to 8 end at 1, and lower
        // stages leave the value as it was.
        if (DataManager.Instance.currentStage >= 4)
        {
            DataManager.Instance.shop_upgradeUnlock = 1;
        }
        if (DataManager.Instance.currentStage >= 9)
        {
            DataManager.Instance.shop_upgradeUnlock = 2;
        }
    }

    void InitSetInfoReference()
    {
        // Caches typed copies of CardInfoManager's entries; the explicit casts throw
        // InvalidCastException for any element of another type.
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

    public void ResetText()
    {
        goldText.text = DataManager.Instance.currentGold.ToString();
        gemText.text = "" + DataManager.Instance.currentGem;
        // The label adds one, so currentStage 0 shows as LV.1.
        stageText.text = "LV." + (DataManager.Instance.currentStage + 1);

        // The box button is hidden when the player owns none.
        if (DataManager.Instance.currentPossessRainbowBoxNumber > 0)
        {
            rainbowBox.SetActive(true);
            rainbowBoxPossessNumberText.text = "" + DataManager.Instance.currentPossessRainbowBoxNumber;
        }
        else
        {
            rainbowBox.SetActive(false);
        }
    }

    public void ResetWeaponAndBaseInfo()
    {
        // This must run first, because the HP and AP texts below read the sums it recomputes.
        SumDefenseTowerAbility();

        bulletText.text = "" + weapons[DataManager.Instance.selectedWeaponNum].maxBulletNumber;
        // HP shows no decimals and AP at most one, so an AP of 12.5 shows as 12.5 and 12.0 shows
        // as 12.
        hpdpText.text = "HP " + GetFinalBaseMaxHPWithoutInstantCard().ToString("0") + " / <color=#2AA8FFFF>" +
            "AP " + GetFinalBaseDPWithoutInstantCard().ToString("0.#") + "</color>";
    }

    public void ClickGameStartButton()
    {
        // Stops a second tap from starting the departure sequence twice.
        if (isGameStart)
            return;
        touchInput.SetActive(false);
        SoundManager.Instance.ClickSound();
        isGameStart = true;
        canvasAnimator.SetTrigger("GameStart");
        charactorAnimator.SetTrigger("Boarding");

        // Lock icons are hidden for the departure animation.
        for (int i = 0; i < towerLockImage.Length; i++)
            towerLockImage[i].SetActive(false);
        treeguageGB.SetActive(false);

        StartCoroutine(PlanetAnimationAndGotoIngameScene());
    }

    IEnumerator PlanetAnimationAndGotoIngameScene()
    {
        GameObject.Find("OptionManager")
            .GetComponent<OptionManager>().cantOpenOptionPanel = true;
        // The 0.7 and 0.8 second pauses let the canvas and boarding animations play before the
        // loading panel appears.
        yield return new WaitForSeconds(0.7f);
        SoundManager.Instance.GameStartSound();
        yield return new WaitForSeconds(0.8f);

        loadingPanel.SetActive(true);

        // Scrolls down at backgroundMoveSpeed units per second until y reaches −7.12, then snaps
        // to exactly −7.12 because the last frame can overshoot.
        while (backgroundsTransform.position.y > -7.12f)
        {
            backgroundsTransform.Translate(Vector3.down * Time.deltaTime * backgroundMoveSpeed);
            yield return null;
        }
        backgroundsTransform.position = new Vector3(0f, -7.12f, 0f);

        // Time and game data are saved before the scene load starts.
        SaveAndLoad.Instance.SaveTimeData();
        SaveAndLoad.Instance.SaveData();
        SoundManager.Instance.FadeOutAndPlayMusic(false);

        // The scene at build index 1 loads asynchronously, and TimeScaleStopController is called
        // only after the load request is made.
        AsyncOperation operation = SceneManager.LoadSceneAsync(1);
        SaveAndLoad.Instance.TimeScaleStopController();

        while (!operation.isDone)
        {
            // Async load progress stops at 0.9 until activation, so dividing by 0.9 maps it to
            // 0..1. With ten gauge pieces, a progress of 0.45 becomes 0.5 and lights five pieces.
            // Pieces are only turned on, never off.
            float progress = Mathf.Clamp01(operation.progress / 0.9f);
            int litPieces = (int)(loadingGuage.Length * progress);

            for (int i = 0; i < litPieces; i++)
            {
                loadingGuage[i].SetActive(true);
            }

            yield return null;
        }
    }

    public void WatchFreeGemAds()
    {
        // Blocked once the game has started and for six real-time seconds after a tap.
        if (isGameStart || clickedAds)
            return;
        clickedAds = true;
        SoundManager.Instance.ClickSound();

        AdsManager.Instance.ShowRewardAds(0); // gem

        StartCoroutine(ResetClickedAds());
    }

    IEnumerator ResetClickedAds()
    {
        yield return new WaitForSecondsRealtime(6f);
        clickedAds = false;
    }

    public void InitReduceTimerForAdsGem()
    {
        // Subtracts the time SaveAndLoad reports since the last save, then clamps at zero so a
        // long absence cannot push the timer below zero.
        DataManager.Instance.adsLeftTime -= SaveAndLoad.Instance.CalculateDifferenceTime();
        if (DataManager.Instance.adsLeftTime < 0f)
            DataManager.Instance.adsLeftTime = 0f;
    }

    IEnumerator ReduceTimerForGemAds()
    {
        ChangeAdsTimeText();
        while (true)
        {
            // Real-time ticks keep counting even when the time scale is 0. Each tick removes one
            // second and clamps at zero.
            yield return new WaitForSecondsRealtime(1f);
            DataManager.Instance.adsLeftTime -= 1;
            if (DataManager.Instance.adsLeftTime < 0f)
                DataManager.Instance.adsLeftTime = 0f;
            ChangeAdsTimeText();
        }
    }

    public void ChangeAdsTimeText()
    {
        // While time remains, the button is disabled and shows the countdown. At zero it shows the
        // free label and becomes clickable.
        if (DataManager.Instance.adsLeftTime > 0f)
        {
            SetMinutesAndSeconds(DataManager.Instance.adsLeftTime);
            gemAdsTimerText.text = "" + minutes + ":" + seconds.ToString("D2");
            gemAdsTimerText.enabled = true;
            gemAdsFreeText.enabled = false;
            gemAdsButton.interactable = false;
        }
        else
        {
            gemAdsTimerText.enabled = false;
            gemAdsFreeText.enabled = true;
            gemAdsButton.interactable = true;
        }
    }

    void SetMinutesAndSeconds(float restTime)
    {
        // Hours are dropped: 3725 seconds gives 3725 % 3600 = 125, which is 2 minutes and 5
        // seconds, shown as 2:05.
        minutes = ((int)restTime % 3600) / 60;
        seconds = ((int)restTime % 3600) % 60;
    }

    public void ClickRainbowBoxButton()
    {
        if (isGameStart)
            return;
        SoundManager.Instance.ClickSound();

        if (DataManager.Instance.currentPossessRainbowBoxNumber > 0)
        {
            SoundManager.Instance.ClickSound();
            // The count goes down before the box opens. With no boxes owned, the tap only plays
            // the click.
            DataManager.Instance.currentPossessRainbowBoxNumber--;
            boxOpenManager.BoxOpen(0);
        }
    }

    public void ClickCardButton()
    {
        if (isGameStart)
            return;
        // The tab buttons do nothing while cardUpgradeManager reports a state change in progress.
        if (cardUpgradeManager.changingState)
            return;

        // At tutorial step 1, opening the card tab grants 300 gold and moves the tutorial to step
        // 3.
        if (DataManager.Instance.tutorialOrder == 1)
        {
            StartCoroutine(DelaySetTutorialValueAndOpenPanel(3));
            DataManager.Instance.currentGold += 300;
            ResetText();
        }

        OpenMainShopPanel();
        cardUpgradePanel.SetActive(true);
        ChangeMainShopButtonState(0);
    }

    IEnumerator DelaySetTutorialValueAndOpenPanel(int number)
    {
        // Waits one frame so the panels the caller opens in the same call are active before the
        // tutorial object opens its own panel.
        yield return null;
        GameObject.Find("Tutorial_Main").GetComponent<Tutorial_Main>().SetTutorialValueAndOpenPanel(number);
    }

    public void ClickUpgradeButton()
    {
        if (isGameStart)
            return;
        if (cardUpgradeManager.changingState)
            return;

        OpenMainShopPanel();
        upgradePanel.SetActive(true);
        ChangeMainShopButtonState(1);
    }

    public void ClickShopButton()
    {
        if (isGameStart)
            return;
        if (cardUpgradeManager.changingState)
            return;

        OpenMainShopPanel();
        shopPanel.SetActive(true);
        ChangeMainShopButtonState(2);
    }

    public void CloseMainShopPanel()
    {
        if (cardUpgradeManager.changingState)
            return;

        SoundManager.Instance.ClickSound();
        // Closing refreshes the top images, texts and base stats, because changes made in the shop
        // can affect them.
        mainShopPanel.SetActive(false);
        cardUpgradeManager.ResetCardInfoPanel();
        SetTopWeaponAndTowerState();
        ResetText();
        ResetWeaponAndBaseInfo();
    }

    void OpenMainShopPanel()
    {
        SoundManager.Instance.ClickSound();
        mainShopPanel.SetActive(true);
        // All three sub-panels are hidden here; the caller then turns one on and highlights its
        // tab.
        cardUpgradePanel.SetActive(false);
        upgradePanel.SetActive(false);
        shopPanel.SetActive(false);
    }

    public void ClickRankButton()
    {
        GPGSManager.Instance.PostRankScoreToLeaderBoard();
    }

    void ChangeMainShopButtonState(int tabIndex)
    {
        // Every tab first gets its unclicked look. The loop uses the background array's length to
        // index the other arrays, so they must be at least as long. Only indices 0, 1 and 2 get
        // highlighted; any other index leaves every tab unclicked.
        for (int i = 0; i < shopButtonBGImage.Length; i++)
        {
            shopButtonBGImage[i].sprite = shopUnclickedButtonBGImage;
            shopButtonImage[i].sprite = shopUnclickedButtonImage[i];
            shopText[i].color = shopUnclickedColor;
        }

        switch (tabIndex)
        {
            case 0:
                shopButtonBGImage[tabIndex].sprite = shopClickedButtonBGImage;
                shopButtonImage[tabIndex].sprite = shopClickedButtonImage[tabIndex];
                shopText[tabIndex].color = shopClickedColor;
                break;
            case 1:
                shopButtonBGImage[tabIndex].sprite = shopClickedButtonBGImage;
                shopButtonImage[tabIndex].sprite = shopClickedButtonImage[tabIndex];
                shopText[tabIndex].color = shopClickedColor;
                break;
            case 2:
                shopButtonBGImage[tabIndex].sprite = shopClickedButtonBGImage;
                shopButtonImage[tabIndex].sprite = shopClickedButtonImage[tabIndex];
                shopText[tabIndex].color = shopClickedColor;
                break;
        }
    }

    void SetTopWeaponAndTowerState()
    {
        topWeaponImage.sprite = CardInfoManager.Instance.weapons[DataManager.Instance.selectedWeaponNum].sprite;
        weaponCharacterSpriteRenderer.sprite = weaponCharacterSprite[DataManager.Instance.selectedWeaponNum];
        for (int i = 0; i < topTowerImage.Length; i++)
        {
            // A negative index marks an empty slot, which is drawn transparent with no sprite.
            if (DataManager.Instance.selectedTowerNum[i] < 0)
            {
                topTowerImage[i].color = Color.clear;
                topTowerImage[i].sprite = null;
            }
            else
            {
                topTowerImage[i].color = Color.white;
                topTowerImage[i].sprite = CardInfoManager.Instance.towers[DataManager.Instance.selectedTowerNum[i]].sprite;
            }
            // The lock icon shows on each slot that is not equipable.
            if (DataManager.Instance.towerEquipable[i])
            {
                towerLockImage[i].SetActive(false);
            }
            else
            {
                towerLockImage[i].SetActive(true);
            }
        }
    }

    public void ClickSound()
    {
        SoundManager.Instance.ClickSound();
    }

    void SumDefenseTowerAbility()
    {
        sumOfTowerHP = 0;
        sumOfTowerDP = 0;
        sumOfTowerRegeneration = 0;

        for (int i = 0; i < DataManager.Instance.selectedTowerNum.Length; i++)
        {
            // Only filled slots whose towers are not attackable add to the sums.
            if (DataManager.Instance.selectedTowerNum[i] >= 0 && !towers[DataManager.Instance.selectedTowerNum[i]].isAttackable)
            {
                sumOfTowerHP += CardInfoManager.Instance.CurrentTowerIncreaseHP(DataManager.Instance.selectedTowerNum[i]);
                sumOfTowerDP += CardInfoManager.Instance.CurrentTowerIncreaseDP(DataManager.Instance.selectedTowerNum[i]);
                sumOfTowerRegeneration += CardInfoManager.Instance.CurrentTowerIncreaseRegeneration(DataManager.Instance.selectedTowerNum[i]);
            }
        }
    }

    public float GetFinalBaseMaxHPWithoutInstantCard()
    {
        // The sum is a ratio added on top of the base, so a baseHP of 100 with a total of 0.25
        // gives 125.
        return ((UpgradeManager.baseHP) * (1 + sumOfTowerHP)); // ratio
    }

    public float GetFinalBaseDPWithoutInstantCard()
    {
        return ((UpgradeManager.baseDP) * (1 + sumOfTowerDP)); // ratio
    }
}
