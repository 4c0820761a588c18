/*
 * Builds and runs the card collection screen: one UI card per weapon and tower entry in
 * DataManager, an equipped row, a card info panel and a panel for buying tower slots. Start
 * creates every card, binds its child widgets by name through FindDescendentTransform, fills in
 * level, card count and price from DataManager and CardInfoManager, wires the button listeners and
 * moves equipped cards into the equipped row. Tapping a card opens its setting panel. From there
 * OpenCardInfo fills the info panel, PurchaseUpgradeCard spends gold and cards, and
 * ReadyToChangeEquippedCard followed by ChangeEquippedCard swaps an equipped card in two steps.
 * The calls share state: prevSiblingIndex and prevCardSetting record the open setting panel,
 * changingState and the changing*Num fields mark a swap in progress, and two arrays hold the empty
 * and locked placeholders for each slot.
 */
using UnityEngine;
using UnityEngine.UI;
using Lanvabex;

public class CardUpgradeManager : MonoBehaviour
{
    /// <summary>
    /// After each upgrade purchase and each slot purchase, ResetText is called on this object so
    /// the rest of the screen shows the new gold and gem amounts.
    /// </summary>
    public MainManager mainManager;

    /// <summary>
    /// OpenCardSettingPanel turns these three layout groups off so that a card can be moved to the
    /// end of its sibling order, which draws it on top, without the layout moving it. Every path
    /// that closes the panel or finishes a swap turns them back on.
    /// </summary>
    public HorizontalLayoutGroup equipHorizontallayout;
    public GridLayoutGroup weaponGridlayout;
    public GridLayoutGroup towerGridlayout;
    /// <summary>
    /// The setting panel of the card that is open now, or null when none is open. Its parent is the
    /// card root, so restoring the card means restoring prevSiblingIndex on that parent.
    /// </summary>
    GameObject prevCardSetting;
    /// <summary>
    /// Card prefabs for the collection panels. towerCard_empty and towerCard_locked are the
    /// placeholders put in the equipped row for a free tower slot and for a slot that has not been
    /// bought yet.
    /// </summary>
    public GameObject weaponCard;
    public GameObject towerCard;
    public GameObject towerCard_locked;
    public GameObject towerCard_empty;
    /// <summary>
    /// equippedPanel holds the equipped weapon and towers in this sibling order: tower slot 0,
    /// tower slot 1, the weapon, tower slot 2, tower slot 3. The sibling index sums used elsewhere
    /// assume that order.
    /// </summary>
    public Transform equippedPanel;
    public Transform weaponPanel;
    public Transform towerPanel;

    // reference
    [System.Serializable]
    public class UpgradableCardReferences
    {
        /// <summary>
        /// One entry per card, with the same index as the DataManager and CardInfoManager arrays.
        /// For an owned card the widget fields down to upgradeButton and newCard are bound. For a
        /// card that is not owned only the three lock visuals are bound and cardImage stays null,
        /// and the rest of the class uses that null to skip the card.
        /// </summary>
        public bool weapon;
        public UpgradableCard cardInfo;
        public GameObject cardGameObject;
        public Button cardButton;
        public Image cardImage;
        public Text cardLevelText;
        public Text cardPossessText;
        public Image cardPossessGuage;
        public Text infoText;
        public Text useText;
        public Text priceText;

        /// <summary>
        /// cardSetting is the pop-up of Info, Use and Upgrade buttons that is a direct child of the
        /// card root. OpenCardSettingPanel relies on that parent-child relation.
        /// </summary>
        public Transform cardSetting;
        public Button infoButton;
        public Button useButton;
        public Button upgradeButton;
        /// <summary>
        /// These three objects switch between the locked look and the owned look. InitCreateCard
        /// binds them only for cards that are not owned, and AddCreateCard binds them when a card
        /// becomes owned.
        /// </summary>
        public GameObject unlockCardGB;
        public GameObject levelImageGB;
        public GameObject cardGuageBG;

        /// <summary>
        /// OpenCardSettingPanel sets this flag to whether the owned count reaches the count needed
        /// for the current level. OpenCardInfo reads it, so the flag is only up to date after the
        /// setting panel has been opened for that card.
        /// </summary>
        public bool upgradable;
        public GameObject newCard;
    }
    public UpgradableCardReferences[] weaponCardRef;
    public UpgradableCardReferences[] towerCardRef;
    /// <summary>
    /// Child object names looked up under each card instance. Indices 0 to 11 and 15 are the
    /// widgets of an owned card, and 12 to 14 are the lock visuals. Every name must exist under the
    /// card prefab, because each lookup result is used without a null check.
    /// </summary>
    private string[] refName = new string[16] { "CardBG", "MainImage", "LevelText", "CardNumberText", "CardGuageFG", "InfoText", "UseText", "PriceText"
        , "CardSetBG", "InfoButton", "UseButton", "UpgradeButton", "UnlockCard", "LevelImage", "CardGuageBG", "New" };
    /// <summary>
    /// The sibling index the open card had before it was moved to the end of its panel. -1 means no
    /// setting panel is open. A swap also uses it to put the card it sends back into the slot freed
    /// by the newly chosen card.
    /// </summary>
    int prevSiblingIndex = -1;
    /// <summary>
    /// The index of the card chosen to be equipped while a swap is in progress, or -1 between
    /// swaps. ChangeEquippedCard reads it and then resets it.
    /// </summary>
    int changingWeaponNum = -1;
    int changingTowerNum = -1;
    public Material grayMat;

    // info panel
    [Header("Card Info Panel")]
    public GameObject cardInfoPanel;
    public GameObject cardInfo_weaponImageGB;
    public GameObject cardInfo_towerImageGB;
    public Image cardInfo_weaponImage;
    public Image cardInfo_towerImage;

    public Text cardInfo_titleText;
    public Text cardInfo_subtitleText;
    public Text cardInfo_explanationText;

    public Text cardInfo_currentWeaponLevelText;
    public Text cardInfo_currentWeaponPossessCardText;
    public Image cardInfo_currentWeaponPossessCardGuage;

    public Text cardInfo_currentTowerLevelText;
    public Text cardInfo_currentTowerPossessCardText;
    public Image cardInfo_currentTowerPossessCardGuage;

    /// <summary>
    /// Weapons show every line in cardInfo_statLines, towers show the first three. The matching
    /// entries of cardInfo_statLines_upgradable (indices 0 to 2) hold the highlight for a stat that
    /// will grow on the next upgrade. statInfo and statNumber are the name and value texts of each
    /// line.
    /// </summary>
    public GameObject[] cardInfo_statLines;
    public GameObject[] cardInfo_statLines_upgradable;
    public Text[] cardInfo_statInfo;
    public Text[] cardInfo_statNumber;

    public GameObject cardInfo_skillLine;
    public Text cardInfo_skillExplanation;
    public Text cardInfo_skillTypeText;
    public Text cardInfo_coolTimeAmountText;

    public Image cardInfo_upgradeButtonImage;
    public Text cardInfo_levelUpText;
    public Image cardInfo_upgradeButtonGoldImage;
    public Text cardInfo_priceText;

    public Text cardInfo_useButtonText;
    public Button cardInfo_upgradeButton;
    public Button cardInfo_useButton;

    /// <summary>
    /// The upgrade cost of each card at its current level, one entry per card. SetCardInfo writes
    /// them for owned cards and OpenCardInfo and PurchaseUpgradeCard read them, so SetCardInfo must
    /// run after each level change.
    /// </summary>
    private Money[] weaponUpgradePrice;
    private Money[] towerUpgradePrice;

    /// <summary>
    /// True from ReadyToChangeEquippedCard until ChangeEquippedCard ends. While it is set,
    /// OpenCardSettingPanel and OpenUnlockSlotPurchasePanel do nothing.
    /// </summary>
    [HideInInspector]
    public bool changingState = false;

    // unlock slot
    public GameObject unlockPurchasePanel;
    public Text unlockSlotPriceText;
    /// <summary>
    /// Gem price of the next slot, indexed by how many slots are already usable. It needs at least
    /// one more entry than the largest usable count at which a locked slot can still be tapped.
    /// </summary>
    public int[] unlockSlotPrice;
    /// <summary>
    /// OpenUnlockSlotPurchasePanel sets these two fields and PurchaseUnlockSlot reads them, so the
    /// purchase always refers to the slot whose panel was opened last.
    /// </summary>
    int howManySlotUnlock = 0;
    int whichSlotWannaUnlock = 0;
    /// <summary>
    /// The placeholders in the equipped row, one entry per tower slot (four slots). An entry is
    /// null when the slot holds a tower or when it was never created. After a placeholder is
    /// destroyed, Unity's null check on the entry reports null.
    /// </summary>
    GameObject[] lockedTowerCards = new GameObject[4];
    GameObject[] emptyTowerCards = new GameObject[4];

    void Start()
    {
        InitCreateAndSetUpgradableCards();
    }

    /// <summary>
    /// The order of these steps matters. The price arrays must exist before SetCardInfo writes into
    /// them. The cards must exist before their info is set and their listeners are wired. Equipped
    /// cards move into equippedPanel last, so during this first SetCardInfo every owned card is
    /// still in a collection panel and is moved to the front of it.
    /// </summary>
    void InitCreateAndSetUpgradableCards()
    {
        InitCreatePriceObject();
        InitCreateCard(ref weaponCardRef, ref DataManager.Instance.weaponCardCurrentPossessNumber, weaponCard, weaponPanel,
            ref DataManager.Instance.weaponCardLevel, ref CardInfoManager.Instance.weapons, true);
        InitCreateCard(ref towerCardRef, ref DataManager.Instance.towerCardCurrentPossessNumber, towerCard, towerPanel,
            ref DataManager.Instance.towerCardLevel, ref CardInfoManager.Instance.towers, false);
        SetCardInfo(ref weaponCardRef, ref DataManager.Instance.weaponCardCurrentPossessNumber, ref DataManager.Instance.weaponCardLevel);
        SetCardInfo(ref towerCardRef, ref DataManager.Instance.towerCardCurrentPossessNumber, ref DataManager.Instance.towerCardLevel);
        InitAddButtonListener();
        InitSetEquippedCard();
    }

    /// <summary>
    /// Turns a card that is already in the list but locked into an owned card in place. It binds
    /// all of the card's widgets, refreshes every card of the same kind (which also moves this one
    /// to the front of its panel), wires the card's buttons and closes any open setting panel.
    /// </summary>
    public void AddCard(int cardNum, ref UpgradableCardReferences[] cardRef)
    {
        AddCreateCard(cardNum, ref cardRef);
        if (cardRef[cardNum].weapon)
            SetCardInfo(ref cardRef, ref DataManager.Instance.weaponCardCurrentPossessNumber, ref DataManager.Instance.weaponCardLevel);
        else
            SetCardInfo(ref cardRef, ref DataManager.Instance.towerCardCurrentPossessNumber, ref DataManager.Instance.towerCardLevel);
        AddButtonListener(cardRef[cardNum].weapon, cardNum);
        ResetCardInfoPanel();
    }

    /// <summary>
    /// Replaces cardRef with a new array sized from the owned-count array and creates one prefab
    /// instance per entry under parentPanel. cardInfo is read at the same index, so it needs at
    /// least as many entries. A card counts as owned when its count or its level is above zero.
    /// Example: count 0 at level 2 is still owned, because upgrades consume cards.
    /// </summary>
    void InitCreateCard(ref UpgradableCardReferences[] cardRef, ref int[] cardCurrentPossessNumber, GameObject card, Transform parentPanel, 
        ref int[] cardLevel, ref UpgradableCard[] cardInfo, bool weapon)
    {
        cardRef = new UpgradableCardReferences[cardCurrentPossessNumber.Length];
        for (int i = 0; i < cardCurrentPossessNumber.Length; i++)
        {
            cardRef[i] = new UpgradableCardReferences();
            GameObject cardInst = Instantiate(card, parentPanel);
            Transform cardInstTransform = cardInst.transform;
            cardRef[i].weapon = weapon;
            cardRef[i].cardInfo = cardInfo[i];
            cardRef[i].cardGameObject = cardInst;
            // Owned cards get their widget references. The lock visuals are not bound here and
            // keep whatever state the prefab gives them.
            if (cardCurrentPossessNumber[i] > 0 || cardLevel[i] > 0)
            {
                cardRef[i].cardButton = FindDescendentTransform(cardInstTransform, refName[0]).GetComponent<Button>();
                cardRef[i].cardImage = FindDescendentTransform(cardInstTransform, refName[1]).GetComponent<Image>();
                cardRef[i].cardLevelText = FindDescendentTransform(cardInstTransform, refName[2]).GetComponent<Text>();
                cardRef[i].cardPossessText = FindDescendentTransform(cardInstTransform, refName[3]).GetComponent<Text>();
                cardRef[i].cardPossessGuage = FindDescendentTransform(cardInstTransform, refName[4]).GetComponent<Image>();
                cardRef[i].infoText = FindDescendentTransform(cardInstTransform, refName[5]).GetComponent<Text>();
                cardRef[i].useText = FindDescendentTransform(cardInstTransform, refName[6]).GetComponent<Text>();
                cardRef[i].priceText = FindDescendentTransform(cardInstTransform, refName[7]).GetComponent<Text>();
                cardRef[i].cardSetting = FindDescendentTransform(cardInstTransform, refName[8]).GetComponent<Transform>();
                cardRef[i].infoButton = FindDescendentTransform(cardInstTransform, refName[9]).GetComponent<Button>();
                cardRef[i].useButton = FindDescendentTransform(cardInstTransform, refName[10]).GetComponent<Button>();
                cardRef[i].upgradeButton = FindDescendentTransform(cardInstTransform, refName[11]).GetComponent<Button>();
                cardRef[i].newCard = FindDescendentTransform(cardInstTransform, refName[15]).gameObject;
                // The weapon sprite is drawn at 90% scale inside the card frame. AddCreateCard
                // applies the same scale when a weapon card is unlocked later.
                if (weapon)
                    cardRef[i].cardImage.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
            }
            else
            {
                // Cards that are not owned show only the lock overlay. The level badge and count
                // gauge are hidden, and cardImage and cardButton stay null.
                cardRef[i].unlockCardGB = FindDescendentTransform(cardInstTransform, refName[12]).gameObject;
                cardRef[i].levelImageGB = FindDescendentTransform(cardInstTransform, refName[13]).gameObject;
                cardRef[i].cardGuageBG = FindDescendentTransform(cardInstTransform, refName[14]).gameObject;
                cardRef[i].unlockCardGB.SetActive(true);
                cardRef[i].levelImageGB.SetActive(false);
                cardRef[i].cardGuageBG.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Binds every widget of a card that becomes owned, lock visuals included, then switches it
    /// from the locked look to the owned look. The card object already exists because
    /// InitCreateCard made it, so only references and visibility change.
    /// </summary>
    void AddCreateCard(int cardNum, ref UpgradableCardReferences[] cardRef)
    {
        Transform cardInstTransform = cardRef[cardNum].cardGameObject.transform;
        cardRef[cardNum].cardButton = FindDescendentTransform(cardInstTransform, refName[0]).GetComponent<Button>();
        cardRef[cardNum].cardImage = FindDescendentTransform(cardInstTransform, refName[1]).GetComponent<Image>();
        cardRef[cardNum].cardLevelText = FindDescendentTransform(cardInstTransform, refName[2]).GetComponent<Text>();
        cardRef[cardNum].cardPossessText = FindDescendentTransform(cardInstTransform, refName[3]).GetComponent<Text>();
        cardRef[cardNum].cardPossessGuage = FindDescendentTransform(cardInstTransform, refName[4]).GetComponent<Image>();
        cardRef[cardNum].infoText = FindDescendentTransform(cardInstTransform, refName[5]).GetComponent<Text>();
        cardRef[cardNum].useText = FindDescendentTransform(cardInstTransform, refName[6]).GetComponent<Text>();
        cardRef[cardNum].priceText = FindDescendentTransform(cardInstTransform, refName[7]).GetComponent<Text>();
        cardRef[cardNum].cardSetting = FindDescendentTransform(cardInstTransform, refName[8]).GetComponent<Transform>();
        cardRef[cardNum].infoButton = FindDescendentTransform(cardInstTransform, refName[9]).GetComponent<Button>();
        cardRef[cardNum].useButton = FindDescendentTransform(cardInstTransform, refName[10]).GetComponent<Button>();
        cardRef[cardNum].upgradeButton = FindDescendentTransform(cardInstTransform, refName[11]).GetComponent<Button>();
        cardRef[cardNum].unlockCardGB = FindDescendentTransform(cardInstTransform, refName[12]).gameObject;
        cardRef[cardNum].levelImageGB = FindDescendentTransform(cardInstTransform, refName[13]).gameObject;
        cardRef[cardNum].cardGuageBG = FindDescendentTransform(cardInstTransform, refName[14]).gameObject;
        cardRef[cardNum].newCard = FindDescendentTransform(cardInstTransform, refName[15]).gameObject;
        cardRef[cardNum].unlockCardGB.SetActive(false);
        cardRef[cardNum].levelImageGB.SetActive(true);
        cardRef[cardNum].cardGuageBG.SetActive(true);
        if (cardRef[cardNum].weapon)
            cardRef[cardNum].cardImage.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
    }

    /// <summary>
    /// Refreshes every owned card of one kind from its level and count. Locked cards are found by
    /// their null cardImage and skipped. The level shown is one more than the stored level, so
    /// stored level 0 reads "1". The cost and the needed card count come from the CardInfoManager
    /// tables indexed by the current level.
    /// </summary>
    void SetCardInfo(ref UpgradableCardReferences[] cardRef, ref int[] cardCurrentPossessNumber, ref int[] cardLevel)
    {
        for (int i = 0; i < cardCurrentPossessNumber.Length; i++)
        {
            if (cardRef[i].cardImage != null)
            {
                cardRef[i].cardLevelText.text = string.Empty + (cardLevel[i] + 1);
                if (cardRef[i].weapon)
                {
                    // Also stores the cost in weaponUpgradePrice, which OpenCardInfo and
                    // PurchaseUpgradeCard use later.
                    weaponUpgradePrice[i] = CardInfoManager.Instance.needGoldAmount[cardLevel[i]];
                    cardRef[i].priceText.text = weaponUpgradePrice[i].ToString();
                    cardRef[i].cardPossessText.text = string.Empty + cardCurrentPossessNumber[i] + "/" + CardInfoManager.Instance.needCardNumber[cardLevel[i]];
                    // Example: 3 cards owned with 5 needed gives the text "3/5" and a fill of 0.6.
                    // Unity clamps fillAmount to the 0 to 1 range, so a count above the need shows
                    // as a full gauge.
                    cardRef[i].cardPossessGuage.fillAmount = (float)cardCurrentPossessNumber[i] / CardInfoManager.Instance.needCardNumber[cardLevel[i]];
                    // The New badge shows until OpenCardInfo marks the card as seen.
                    cardRef[i].newCard.SetActive(!DataManager.Instance.notNewWeaponcard[i]);
                }
                else
                {
                    // Towers use their own tables for cost and needed count, and fill
                    // towerUpgradePrice in the same way as the weapon branch.
                    towerUpgradePrice[i] = CardInfoManager.Instance.needGoldAmountForTower[cardLevel[i]];
                    cardRef[i].priceText.text = towerUpgradePrice[i].ToString();
                    cardRef[i].cardPossessText.text = string.Empty + cardCurrentPossessNumber[i] + "/" + CardInfoManager.Instance.needCardNumberForTower[cardLevel[i]];
                    cardRef[i].cardPossessGuage.fillAmount = (float)cardCurrentPossessNumber[i] / CardInfoManager.Instance.needCardNumberForTower[cardLevel[i]];
                    cardRef[i].newCard.SetActive(!DataManager.Instance.notNewTowercard[i]);
                }
                cardRef[i].cardImage.sprite = cardRef[i].cardInfo.sprite;
                cardRef[i].cardImage.SetNativeSize();

                // Each owned card in turn is moved to the front of its collection panel, which
                // puts owned cards ahead of locked ones in reverse index order. Example: owned 0
                // and 2 with 1 locked ends up as 2, 0, 1. Cards in the equipped row keep their
                // slot position.
                if (cardRef[i].cardGameObject.transform.parent != equippedPanel)
                    cardRef[i].cardGameObject.transform.SetAsFirstSibling();
            }
        }
    }

    /// <summary>
    /// Fills both price arrays with default Money objects, one per card, so that cards with no cost
    /// computed by SetCardInfo still have a value.
    /// </summary>
    void InitCreatePriceObject()
    {
        weaponUpgradePrice = new Money[DataManager.Instance.weaponCardLevel.Length];
        towerUpgradePrice = new Money[DataManager.Instance.towerCardLevel.Length];
        for (int i = 0; i < weaponUpgradePrice.Length; i++)
        {
            weaponUpgradePrice[i] = new Money();
        }
        for (int i = 0; i < towerUpgradePrice.Length; i++)
        {
            towerUpgradePrice[i] = new Money();
        }
    }

    /// <summary>
    /// Wires the buttons of every owned card. The card button opens the setting panel. Info and
    /// Upgrade both open the info panel, and Use starts a swap. Only the card button is cleared
    /// first, because swaps rebind it temporarily.
    /// </summary>
    void InitAddButtonListener()
    {
        for (int i = 0; i < weaponCardRef.Length; i++)
        {
            // The loop index is copied into a new variable so that each lambda captures its own
            // card index and not the shared loop variable, which would hold the final count when
            // clicked.
            int cardIndex = i;
            if (weaponCardRef[i].cardButton != null)
            {
                weaponCardRef[i].cardButton.onClick.RemoveAllListeners();
                weaponCardRef[i].cardButton.onClick.AddListener(() => OpenCardSettingPanel(weaponCardRef[cardIndex].cardSetting, cardIndex, true));
                weaponCardRef[i].infoButton.onClick.AddListener(() => OpenCardInfo(true, cardIndex));
                weaponCardRef[i].upgradeButton.onClick.AddListener(() => OpenCardInfo(true, cardIndex));
                weaponCardRef[i].useButton.onClick.AddListener(() => ReadyToChangeEquippedCard(true, cardIndex));
            }
        }
        for (int i = 0; i < towerCardRef.Length; i++)
        {
            int cardIndex = i;
            if (towerCardRef[i].cardButton != null)
            {
                towerCardRef[i].cardButton.onClick.RemoveAllListeners();
                towerCardRef[i].cardButton.onClick.AddListener(() => OpenCardSettingPanel(towerCardRef[cardIndex].cardSetting, cardIndex, false));
                towerCardRef[i].infoButton.onClick.AddListener(() => OpenCardInfo(false, cardIndex));
                towerCardRef[i].upgradeButton.onClick.AddListener(() => OpenCardInfo(false, cardIndex));
                towerCardRef[i].useButton.onClick.AddListener(() => ReadyToChangeEquippedCard(false, cardIndex));
            }
        }
    }

    /// <summary>
    /// Does the same wiring as InitAddButtonListener for one card that has just been unlocked.
    /// cardNum is a parameter, so each lambda already captures its own value and no copy is needed.
    /// </summary>
    void AddButtonListener(bool weapon, int cardNum)
    {
        if (weapon)
        {
            if (weaponCardRef[cardNum].cardButton != null)
            {
                weaponCardRef[cardNum].cardButton.onClick.RemoveAllListeners();
                weaponCardRef[cardNum].cardButton.onClick.AddListener(() => OpenCardSettingPanel(weaponCardRef[cardNum].cardSetting, cardNum, true));
                weaponCardRef[cardNum].infoButton.onClick.AddListener(() => OpenCardInfo(true, cardNum));
                weaponCardRef[cardNum].upgradeButton.onClick.AddListener(() => OpenCardInfo(true, cardNum));
                weaponCardRef[cardNum].useButton.onClick.AddListener(() => ReadyToChangeEquippedCard(true, cardNum));
            }
        }
        else
        {
            if (towerCardRef[cardNum].cardButton != null)
            {
                towerCardRef[cardNum].cardButton.onClick.RemoveAllListeners();
                towerCardRef[cardNum].cardButton.onClick.AddListener(() => OpenCardSettingPanel(towerCardRef[cardNum].cardSetting, cardNum, false));
                towerCardRef[cardNum].infoButton.onClick.AddListener(() => OpenCardInfo(false, cardNum));
                towerCardRef[cardNum].upgradeButton.onClick.AddListener(() => OpenCardInfo(false, cardNum));
                towerCardRef[cardNum].useButton.onClick.AddListener(() => ReadyToChangeEquippedCard(false, cardNum));
            }
        }
    }

    /// <summary>
    /// First step of a swap, started by a Use button. It closes the info panel, sets changingState
    /// and disables every card button except the equipped cards of the same kind. Because
    /// &amp;&amp; binds tighter than ||, the tower condition reads "not equipped, or a weapon
    /// swap", so a weapon swap disables every tower button.
    /// </summary>
    void ReadyToChangeEquippedCard(bool weapon, int changingCardNum)
    {
        SoundManager.Instance.ClickSound();
        cardInfoPanel.SetActive(false);
        changingState = true;
        for (int i = 0; i < weaponCardRef.Length; i++)
        {
            if (weaponCardRef[i].cardButton != null)
                if (i != DataManager.Instance.selectedWeaponNum || weapon == false)
                    weaponCardRef[i].cardButton.enabled = false;
        }
        for (int i = 0; i < towerCardRef.Length; i++)
        {
            if (towerCardRef[i].cardButton != null)
                if (i != DataManager.Instance.selectedTowerNum[0] && i != DataManager.Instance.selectedTowerNum[1]
                    && i != DataManager.Instance.selectedTowerNum[2] && i != DataManager.Instance.selectedTowerNum[3] || weapon == true)
                    towerCardRef[i].cardButton.enabled = false;
        }
        
        // There is only one weapon slot, so no second tap is needed. The selected weapon's button
        // is pointed at the swap for the moment, and the swap then runs at once.
        // ChangeEquippedCard sets that button back to opening the setting panel.
        if (weapon)
        {
            changingWeaponNum = changingCardNum;
            weaponCardRef[changingWeaponNum].cardSetting.gameObject.SetActive(false);
            weaponCardRef[DataManager.Instance.selectedWeaponNum].cardButton.onClick.RemoveAllListeners();
            weaponCardRef[DataManager.Instance.selectedWeaponNum].cardButton.onClick.AddListener(() => ChangeEquippedCard(true, -1, false));
            ChangeEquippedCard(true, -1, false);
        }
        else
        {
            // During tutorial step 1 this moves the tutorial from panel 4 to panel 5.
            if (DataManager.Instance.tutorialOrder == 1)
            {
                GameObject.Find("Tutorial_Main").GetComponent<Tutorial_Main>().CloseTutorialPanel(4);
                GameObject.Find("Tutorial_Main").GetComponent<Tutorial_Main>().SetTutorialValueAndOpenPanel(5);
            }
            changingTowerNum = changingCardNum;
            towerCardRef[changingTowerNum].cardSetting.gameObject.SetActive(false);
            // For a tower swap, each filled slot's card button is rebound to replace that slot,
            // and each usable empty slot whose placeholder still exists is rebound to fill it.
            // "Changable" animates the slots the player can pick. Locked slots are not offered.
            for (int i = 0; i < DataManager.Instance.selectedTowerNum.Length; i++)
            {
                if (DataManager.Instance.selectedTowerNum[i] >= 0)
                {
                    // slotIndex is a copy for each iteration so that every listener captures its
                    // own slot number.
                    int slotIndex = i;
                    towerCardRef[DataManager.Instance.selectedTowerNum[i]].cardButton.onClick.RemoveAllListeners();
                    towerCardRef[DataManager.Instance.selectedTowerNum[i]].cardButton.onClick.AddListener(() => ChangeEquippedCard(false, slotIndex, false));
                    towerCardRef[DataManager.Instance.selectedTowerNum[i]].cardGameObject.GetComponent<Animator>().SetBool("Changable", true);
                }
                else if (DataManager.Instance.selectedTowerNum[i] < 0 && DataManager.Instance.towerEquipable[i] && emptyTowerCards[i] != null)
                {
                    int slotIndex = i;
                    Button emptySlotButton = emptyTowerCards[i].GetComponentInChildren<Button>();
                    emptySlotButton.onClick.RemoveAllListeners();
                    emptySlotButton.onClick.AddListener(() => ChangeEquippedCard(false, slotIndex, true));
                    emptyTowerCards[i].GetComponent<Animator>().SetBool("Changable", true);
                }
            }
        }
    }

    /// <summary>
    /// Second step of a swap. It puts the newly chosen card into the equipped row and records it in
    /// DataManager. For a tower, towerSlotNum picks the slot and emptyCard says whether that slot
    /// held a placeholder or a tower. It needs changingWeaponNum or changingTowerNum from
    /// ReadyToChangeEquippedCard, and it ends by clearing changingState and enabling every card
    /// button again.
    /// </summary>
    void ChangeEquippedCard(bool weapon, int towerSlotNum, bool emptyCard)
    {
        equipHorizontallayout.enabled = true;
        weaponGridlayout.enabled = true;
        towerGridlayout.enabled = true;

        if (weapon)
        {
            // The old index is copied into a local so the restored listener keeps opening this
            // card's panel after selectedWeaponNum is overwritten below.
            int previousWeaponNum = DataManager.Instance.selectedWeaponNum;
            weaponCardRef[DataManager.Instance.selectedWeaponNum].cardButton.onClick.RemoveAllListeners();
            weaponCardRef[DataManager.Instance.selectedWeaponNum].cardButton.onClick.AddListener(() => OpenCardSettingPanel(weaponCardRef[previousWeaponNum].cardSetting, previousWeaponNum, true));
            weaponCardRef[DataManager.Instance.selectedWeaponNum].cardGameObject.transform.SetParent(weaponPanel);
            // The replaced weapon goes back to the collection panel at the sibling index recorded
            // when its setting panel was opened. Only after that is prevSiblingIndex cleared.
            weaponCardRef[DataManager.Instance.selectedWeaponNum].cardGameObject.transform.SetSiblingIndex(prevSiblingIndex);
            weaponCardRef[DataManager.Instance.selectedWeaponNum].useButton.enabled = true;
            weaponCardRef[DataManager.Instance.selectedWeaponNum].useButton.GetComponent<Image>().material = null;
            weaponCardRef[DataManager.Instance.selectedWeaponNum].useText.material = null;
            weaponCardRef[changingWeaponNum].cardSetting.gameObject.SetActive(false);
            prevSiblingIndex = -1;
            prevCardSetting = null;

            weaponCardRef[changingWeaponNum].cardGameObject.transform.SetParent(equippedPanel);
            // Sibling index 2 is the middle of the equipped row, between tower slots 1 and 2.
            weaponCardRef[changingWeaponNum].cardGameObject.transform.SetSiblingIndex(2);
            weaponCardRef[changingWeaponNum].useButton.enabled = false;
            weaponCardRef[changingWeaponNum].useButton.GetComponent<Image>().material = grayMat;
            weaponCardRef[changingWeaponNum].useText.material = grayMat;
            DataManager.Instance.selectedWeaponNum = changingWeaponNum;
            changingWeaponNum = -1;
            weaponCardRef[DataManager.Instance.selectedWeaponNum].cardGameObject.GetComponent<Animator>().SetTrigger("Change");
        }
        else
        {
            SoundManager.Instance.ClickSound();
            // Replacing a tower: every equipped tower gets its setting panel listener back, the
            // placeholder buttons are cleared, and the tower now in the slot returns to the
            // collection panel with its Use button working again.
            if (!emptyCard)
            {
                for (int i = 0; i < DataManager.Instance.selectedTowerNum.Length; i++)
                {
                    if (DataManager.Instance.selectedTowerNum[i] >= 0)
                    {
                        int towerNum = DataManager.Instance.selectedTowerNum[i];
                        towerCardRef[towerNum].cardButton.onClick.RemoveAllListeners();
                        towerCardRef[towerNum].cardButton.onClick.AddListener(() => OpenCardSettingPanel(towerCardRef[towerNum].cardSetting, towerNum, false));
                    }
                }
                for (int i = 0; i < emptyTowerCards.Length; i++)
                {
                    if (emptyTowerCards[i] != null)
                    {
                        emptyTowerCards[i].GetComponentInChildren<Button>().onClick.RemoveAllListeners();
                        emptyTowerCards[i].GetComponent<Animator>().SetBool("Changable", false);
                    }
                }

                towerCardRef[DataManager.Instance.selectedTowerNum[towerSlotNum]].cardGameObject.transform.SetParent(towerPanel);
                towerCardRef[DataManager.Instance.selectedTowerNum[towerSlotNum]].cardGameObject.transform.SetSiblingIndex(prevSiblingIndex);
                towerCardRef[DataManager.Instance.selectedTowerNum[towerSlotNum]].useButton.enabled = true;
                towerCardRef[DataManager.Instance.selectedTowerNum[towerSlotNum]].useButton.GetComponent<Image>().material = null;
                towerCardRef[DataManager.Instance.selectedTowerNum[towerSlotNum]].useText.material = null;
                for (int i = 0; i < DataManager.Instance.selectedTowerNum.Length; i++)
                {
                    if (DataManager.Instance.selectedTowerNum[i] >= 0)
                    {
                        towerCardRef[DataManager.Instance.selectedTowerNum[i]].cardGameObject.GetComponent<Animator>().SetBool("Changable", false);
                    }
                }
            }
            else
            {
                // Filling an empty slot: during tutorial step 1 the tutorial moves from panel 5 to
                // panel 6. The placeholder for that slot is then destroyed after the listeners are
                // restored.
                if (DataManager.Instance.tutorialOrder == 1)
                {
                    GameObject.Find("Tutorial_Main").GetComponent<Tutorial_Main>().CloseTutorialPanel(5);
                    GameObject.Find("Tutorial_Main").GetComponent<Tutorial_Main>().SetTutorialValueAndOpenPanel(6);
                }
                for (int i = 0; i < emptyTowerCards.Length; i++)
                {
                    if (emptyTowerCards[i] != null)
                    {
                        emptyTowerCards[i].GetComponentInChildren<Button>().onClick.RemoveAllListeners();
                        emptyTowerCards[i].GetComponent<Animator>().SetBool("Changable", false);
                    }
                }
                for (int i = 0; i < DataManager.Instance.selectedTowerNum.Length; i++)
                {
                    if (DataManager.Instance.selectedTowerNum[i] >= 0)
                    {
                        int towerNum = DataManager.Instance.selectedTowerNum[i];
                        towerCardRef[towerNum].cardButton.onClick.RemoveAllListeners();
                        towerCardRef[towerNum].cardButton.onClick.AddListener(() => OpenCardSettingPanel(towerCardRef[towerNum].cardSetting, towerNum, false));
                    }
                }
                Destroy(emptyTowerCards[towerSlotNum]);
                for (int i = 0; i < DataManager.Instance.selectedTowerNum.Length; i++)
                {
                    if (DataManager.Instance.selectedTowerNum[i] >= 0)
                    {
                        towerCardRef[DataManager.Instance.selectedTowerNum[i]].cardGameObject.GetComponent<Animator>().SetBool("Changable", false);
                    }
                }
            }
            towerCardRef[changingTowerNum].cardSetting.gameObject.SetActive(false);
            prevSiblingIndex = -1;
            prevCardSetting = null;

            towerCardRef[changingTowerNum].cardGameObject.transform.SetParent(equippedPanel);
            // Maps the slot to its place in the equipped row by skipping the weapon at index 2.
            // Example: slot 1 becomes sibling 1, slot 3 becomes sibling 4.
            int siblingIndex = 0;
            if (towerSlotNum < 2)
                siblingIndex = towerSlotNum;
            else
                siblingIndex = towerSlotNum + 1;
            towerCardRef[changingTowerNum].cardGameObject.transform.SetSiblingIndex(siblingIndex);
            towerCardRef[changingTowerNum].useButton.enabled = false;
            towerCardRef[changingTowerNum].useButton.GetComponent<Image>().material = grayMat;
            towerCardRef[changingTowerNum].useText.material = grayMat;
            // The slot is written only after the old tower has been moved, because the branches
            // above read the old value of selectedTowerNum[towerSlotNum] to find it.
            DataManager.Instance.selectedTowerNum[towerSlotNum] = changingTowerNum;
            changingTowerNum = -1;
        }
        changingState = false;
        for (int i = 0; i < weaponCardRef.Length; i++)
        {
            if (weaponCardRef[i].cardButton != null)
                weaponCardRef[i].cardButton.enabled = true;
        }
        for (int i = 0; i < towerCardRef.Length; i++)
        {
            if (towerCardRef[i].cardButton != null)
                towerCardRef[i].cardButton.enabled = true;
        }
    }

    /// <summary>
    /// Toggles the pop-up of buttons on one card. It first works out whether the card can be
    /// upgraded and shows Upgrade in place of Info when it can. It then closes any other open
    /// pop-up by putting that card back at its recorded sibling index. Finally it either closes
    /// this one or moves this card to the end of its panel so it draws on top.
    /// </summary>
    private void OpenCardSettingPanel(Transform settingPanel, int cardNum, bool weapon)
    {
        if (changingState == true)
            return;

        SoundManager.Instance.ClickSound();

        if (weapon)
        {
            // The card can be upgraded when the owned count is at least the count needed at the
            // current level. Example: 5 owned with 5 needed is upgradable, 4 owned is not. The
            // result is stored for OpenCardInfo.
            if(DataManager.Instance.weaponCardCurrentPossessNumber[cardNum] >= CardInfoManager.Instance.needCardNumber[DataManager.Instance.weaponCardLevel[cardNum]])
            {
                weaponCardRef[cardNum].upgradable = true;
                weaponCardRef[cardNum].upgradeButton.gameObject.SetActive(true);
                weaponCardRef[cardNum].infoButton.gameObject.SetActive(false);
            }
            else
            {
                weaponCardRef[cardNum].upgradable = false;
                weaponCardRef[cardNum].upgradeButton.gameObject.SetActive(false);
                weaponCardRef[cardNum].infoButton.gameObject.SetActive(true);
            }
        }
        else
        {
            if (DataManager.Instance.towerCardCurrentPossessNumber[cardNum] >= CardInfoManager.Instance.needCardNumberForTower[DataManager.Instance.towerCardLevel[cardNum]])
            {
                towerCardRef[cardNum].upgradable = true;
                towerCardRef[cardNum].upgradeButton.gameObject.SetActive(true);
                towerCardRef[cardNum].infoButton.gameObject.SetActive(false);
            }
            else
            {
                towerCardRef[cardNum].upgradable = false;
                towerCardRef[cardNum].upgradeButton.gameObject.SetActive(false);
                towerCardRef[cardNum].infoButton.gameObject.SetActive(true);
            }
        }

        equipHorizontallayout.enabled = false;
        weaponGridlayout.enabled = false;
        towerGridlayout.enabled = false;

        // Puts the previously open card back at its position before anything else is compared, so
        // sibling indices below are the ones the cards had without the pop-up.
        if (prevSiblingIndex >= 0)
        {
            prevCardSetting.transform.parent.SetSiblingIndex(prevSiblingIndex);
            prevCardSetting.SetActive(false);
        }

        // Tapping the card whose pop-up is open closes it. Its restored index equals
        // prevSiblingIndex, and the grandparent check makes sure it is the same panel. Example: a
        // card at index 3 is opened (prevSiblingIndex 3, moved to last). On the second tap it is
        // restored to 3, the indices match, and the panel closes.
        if ((prevSiblingIndex == settingPanel.parent.GetSiblingIndex() && prevCardSetting.transform.parent.parent == settingPanel.parent.parent)
            || changingState == true)
        {
            prevSiblingIndex = -1;
            prevCardSetting = null;
            equipHorizontallayout.enabled = true;
            weaponGridlayout.enabled = true;
            towerGridlayout.enabled = true;
            return;
        }
        // Records where the card sits so that closing, the info panel or a swap can return it
        // there, then moves the card to the end of its panel so its pop-up draws above its
        // neighbours.
        prevSiblingIndex = settingPanel.parent.GetSiblingIndex();
        prevCardSetting = settingPanel.gameObject;
        settingPanel.parent.SetAsLastSibling();
        settingPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Fills the equipped row from DataManager at start. Items are added in slot order: an equipped
    /// tower, an empty placeholder for a usable slot, or a locked placeholder for one that is not
    /// bought. The selected weapon and every selected tower must be owned cards, because their Use
    /// buttons are read directly.
    /// </summary>
    void InitSetEquippedCard()
    {
        for (int i = 0; i < DataManager.Instance.selectedTowerNum.Length; i++)
        {
            if (DataManager.Instance.selectedTowerNum[i] >= 0)
            {
                towerCardRef[DataManager.Instance.selectedTowerNum[i]].cardGameObject.transform.SetParent(equippedPanel);
                towerCardRef[DataManager.Instance.selectedTowerNum[i]].useButton.enabled = false;
                towerCardRef[DataManager.Instance.selectedTowerNum[i]].useButton.GetComponent<Image>().material = grayMat;
                towerCardRef[DataManager.Instance.selectedTowerNum[i]].useText.material = grayMat;
            }
            else
            {
                if (DataManager.Instance.towerEquipable[i] == true)
                {
                    emptyTowerCards[i] = Instantiate(towerCard_empty, equippedPanel);
                }
                else // 못 쓰는 칸
                {
                    int slotIndex = i;
                    // Only locked placeholders get a listener. Tapping one opens the slot purchase
                    // panel for that slot.
                    lockedTowerCards[i] = Instantiate(towerCard_locked, equippedPanel);
                    lockedTowerCards[i].GetComponentInChildren<Button>().onClick.RemoveAllListeners();
                    lockedTowerCards[i].GetComponentInChildren<Button>().onClick.AddListener(() => OpenUnlockSlotPurchasePanel(slotIndex));
                }
            }
        }
        // The weapon is added after the four slot items and then moved to index 2. Example: slots
        // take 0 to 3, the weapon is added at 4 and moved to 2, which gives slot 0, slot 1,
        // weapon, slot 2, slot 3.
        weaponCardRef[DataManager.Instance.selectedWeaponNum].cardGameObject.transform.SetParent(equippedPanel);
        weaponCardRef[DataManager.Instance.selectedWeaponNum].useButton.enabled = false;
        weaponCardRef[DataManager.Instance.selectedWeaponNum].useButton.GetComponent<Image>().material = grayMat;
        weaponCardRef[DataManager.Instance.selectedWeaponNum].useText.material = grayMat;
        weaponCardRef[DataManager.Instance.selectedWeaponNum].cardGameObject.transform.SetSiblingIndex(2);
    }

    /// <summary>
    /// Fills and shows the info panel for one card. It marks the card as seen, closes its pop-up
    /// and puts it back at its recorded index, shows the stat lines for its kind in the current
    /// language, and enables the upgrade and use buttons depending on state. It reads the
    /// upgradable flag and the cached price, so it expects OpenCardSettingPanel and SetCardInfo to
    /// have run for this card.
    /// </summary>
    void OpenCardInfo(bool weapon, int cardNumber)
    {
        if (weapon)
        {
            // During tutorial step 1 a weapon's info closes tutorial panel 3, and a tower's info
            // does nothing at all, so the tower is not marked as seen.
            if (DataManager.Instance.tutorialOrder == 1)
            {
                GameObject.Find("Tutorial_Main").GetComponent<Tutorial_Main>().CloseTutorialPanel(3);
            }
            DataManager.Instance.notNewWeaponcard[cardNumber] = true;
            weaponCardRef[cardNumber].newCard.SetActive(!DataManager.Instance.notNewWeaponcard[cardNumber]);
        }
        else
        {
            if (DataManager.Instance.tutorialOrder == 1)
            {
                return;
            }
            DataManager.Instance.notNewTowercard[cardNumber] = true;
            towerCardRef[cardNumber].newCard.SetActive(!DataManager.Instance.notNewTowercard[cardNumber]);
        }

        SoundManager.Instance.ClickSound();

        equipHorizontallayout.enabled = true;
        weaponGridlayout.enabled = true;
        towerGridlayout.enabled = true;

        cardInfoPanel.SetActive(true);

        // The Use button is reset to active first, then grayed and disabled if the card is already
        // equipped in any slot.
        cardInfo_useButton.enabled = true;
        cardInfo_useButton.GetComponent<Image>().material = null;
        cardInfo_useButtonText.material = null;

        for (int i = 0; i < cardInfo_statLines_upgradable.Length; i++)
        {
            cardInfo_statLines_upgradable[i].SetActive(false);
        }
        if (weapon)
        {
            if (DataManager.Instance.selectedWeaponNum == cardNumber)
            {
                cardInfo_useButton.enabled = false;
                cardInfo_useButton.GetComponent<Image>().material = grayMat;
                cardInfo_useButtonText.material = grayMat;
            }
        }
        else
        {
            if (DataManager.Instance.selectedTowerNum[0] == cardNumber || DataManager.Instance.selectedTowerNum[1] == cardNumber
                || DataManager.Instance.selectedTowerNum[2] == cardNumber || DataManager.Instance.selectedTowerNum[3] == cardNumber)
            {
                cardInfo_useButton.enabled = false;
                cardInfo_useButton.GetComponent<Image>().material = grayMat;
                cardInfo_useButtonText.material = grayMat;
            }
        }

            // Every stat line, the skill line and the upgrade highlights are hidden here. Each
            // kind then turns on only the lines it uses, so lines from the card shown before do
            // not stay visible.
            cardInfo_skillLine.SetActive(false);
        for (int i = 0; i < cardInfo_statLines.Length; i++)
        {
            cardInfo_statLines[i].SetActive(false);
        }

        if (weapon)
        {
            weaponCardRef[cardNumber].cardSetting.gameObject.SetActive(false);
            // The card goes back to its recorded position, but prevSiblingIndex is not cleared
            // here. CloseCardInfo, PurchaseUpgradeCard and the swap clear it later.
            weaponCardRef[cardNumber].cardGameObject.transform.SetSiblingIndex(prevSiblingIndex);

            cardInfo_weaponImageGB.SetActive(true);
            cardInfo_towerImageGB.SetActive(false);
            for (int i = 0; i < cardInfo_statLines.Length; i++)
            {
                cardInfo_statLines[i].SetActive(true);
            }
            PlayerWeapon currentWeapon = (PlayerWeapon)weaponCardRef[cardNumber].cardInfo;
            cardInfo_weaponImage.sprite = currentWeapon.sprite;
            cardInfo_weaponImage.SetNativeSize();

            // languageNum 1 selects the fields ending in _kr, and any other value selects the _en
            // fields.
            if (SaveAndLoad.languageNum == 1)
            {
                cardInfo_titleText.text = currentWeapon.title_kr;
                cardInfo_subtitleText.text = "TYPE: " + currentWeapon.type_kr;
                cardInfo_explanationText.text = currentWeapon.explanation_kr;
            }
            else
            {
                cardInfo_titleText.text = currentWeapon.title_en;
                cardInfo_subtitleText.text = "TYPE: " + currentWeapon.type_en;
                cardInfo_explanationText.text = currentWeapon.explanation_en;
            }

            cardInfo_currentWeaponLevelText.text = string.Empty + (DataManager.Instance.weaponCardLevel[cardNumber] + 1);
            cardInfo_currentWeaponPossessCardText.text = string.Empty + DataManager.Instance.weaponCardCurrentPossessNumber[cardNumber] + "/" +
                CardInfoManager.Instance.needCardNumber[DataManager.Instance.weaponCardLevel[cardNumber]];
            cardInfo_currentWeaponPossessCardGuage.fillAmount =
                (float)DataManager.Instance.weaponCardCurrentPossessNumber[cardNumber] / CardInfoManager.Instance.needCardNumber[DataManager.Instance.weaponCardLevel[cardNumber]];
            if (SaveAndLoad.languageNum == 1)
            {
                for (int i = 0; i < cardInfo_statLines.Length; i++)
                {
                    cardInfo_statInfo[i].text = currentWeapon.statName_kr[i];
                }
            }
            else
            {
                for (int i = 0; i < cardInfo_statLines.Length; i++)
                {
                    cardInfo_statInfo[i].text = currentWeapon.statName_en[i];
                }
            }
            // Index 0 is damage and is filled below, because its text depends on whether an
            // upgrade is offered. "0.#" prints at most one decimal place, so 2 prints as "2" and
            // 0.5 as "0.5".
            cardInfo_statNumber[1].text = currentWeapon.shootDelay.ToString("0.#") + "/s";
            cardInfo_statNumber[2].text = currentWeapon.maxBulletNumber.ToString("0");
            cardInfo_statNumber[3].text = currentWeapon.oneShotBulletNumber.ToString("0");
            cardInfo_statNumber[4].text = currentWeapon.reloadDelay.ToString("0.#") + "/s";
            cardInfo_priceText.text = weaponUpgradePrice[cardNumber].ToString();
            // Upgrade is offered only when the gold covers the cached price and the owned count
            // met the need. The damage line then shows the gain from the next level in a colored
            // rich text tag.
            if (DataManager.Instance.currentGold >= weaponUpgradePrice[cardNumber] && weaponCardRef[cardNumber].upgradable)
            {
                cardInfo_statLines_upgradable[0].SetActive(true);
                cardInfo_statNumber[0].text = CardInfoManager.Instance.CurrentWeaponDamage(cardNumber).ToString("0.#") + "<color=#F00085FF> +"
                    + CardInfoManager.Instance.NextLevelUpIncreaseWeaponDamage(cardNumber).ToString("0.#") + "</color>";
                cardInfo_upgradeButtonGoldImage.material = null;
                cardInfo_upgradeButtonImage.material = null;
                cardInfo_levelUpText.material = null;
                cardInfo_priceText.material = null;
                cardInfo_upgradeButton.enabled = true;
            }
            else
            {
                cardInfo_statNumber[0].text = CardInfoManager.Instance.CurrentWeaponDamage(cardNumber).ToString("0.#");
                cardInfo_upgradeButtonGoldImage.material = grayMat;
                cardInfo_upgradeButtonImage.material = grayMat;
                cardInfo_levelUpText.material = grayMat;
                cardInfo_priceText.material = grayMat;
                cardInfo_upgradeButton.enabled = false;
            }
        }
        else
        {
            towerCardRef[cardNumber].cardSetting.gameObject.SetActive(false);
            towerCardRef[cardNumber].cardGameObject.transform.SetSiblingIndex(prevSiblingIndex);

            cardInfo_weaponImageGB.SetActive(false);
            cardInfo_towerImageGB.SetActive(true);
            cardInfo_skillLine.SetActive(true);
            // Towers use the first three stat lines and the skill line. An active skill shows its
            // cooldown, and a passive one shows "-".
            for (int i = 0; i < 3; i++)
            {
                cardInfo_statLines[i].SetActive(true);
            }
            Tower currentTower = (Tower)towerCardRef[cardNumber].cardInfo;
            cardInfo_towerImage.sprite = currentTower.sprite;
            cardInfo_towerImage.SetNativeSize();

            if (SaveAndLoad.languageNum == 1)
            {
                cardInfo_titleText.text = currentTower.title_kr;
                cardInfo_subtitleText.text = "TYPE: " + currentTower.type_kr;
                cardInfo_explanationText.text = currentTower.explanation_kr;
            }
            else
            {
                cardInfo_titleText.text = currentTower.title_en;
                cardInfo_subtitleText.text = "TYPE: " + currentTower.type_en;
                cardInfo_explanationText.text = currentTower.explanation_en;
            }

            cardInfo_currentTowerLevelText.text = string.Empty + (DataManager.Instance.towerCardLevel[cardNumber] + 1);
            cardInfo_currentTowerPossessCardText.text = string.Empty + DataManager.Instance.towerCardCurrentPossessNumber[cardNumber] + "/" +
                CardInfoManager.Instance.needCardNumberForTower[DataManager.Instance.towerCardLevel[cardNumber]];
            cardInfo_currentTowerPossessCardGuage.fillAmount =
                (float)DataManager.Instance.towerCardCurrentPossessNumber[cardNumber] / CardInfoManager.Instance.needCardNumberForTower[DataManager.Instance.towerCardLevel[cardNumber]];
            if (SaveAndLoad.languageNum == 1)
            {
                for (int i = 0; i < 3; i++)
                {
                    cardInfo_statInfo[i].text = currentTower.statName_kr[i];
                }
                cardInfo_skillExplanation.text = currentTower.skillExplanation_kr;
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    cardInfo_statInfo[i].text = currentTower.statName_en[i];
                }
                cardInfo_skillExplanation.text = currentTower.skillExplanation_en;
            }
            if (currentTower.isActive)
            {
                cardInfo_skillTypeText.text = "ACTIVE";
                cardInfo_coolTimeAmountText.text = currentTower.coolTime.ToString("0.#") + "s";
            }
            else
            {
                cardInfo_skillTypeText.text = "PASSIVE";
                cardInfo_coolTimeAmountText.text = "-";
            }
            cardInfo_priceText.text = towerUpgradePrice[cardNumber].ToString();
            if (DataManager.Instance.currentGold >= towerUpgradePrice[cardNumber] && towerCardRef[cardNumber].upgradable)
            {
                // Attackable towers show damage, shot delay and shot type. shootType 0, 1 and 2
                // map to the same labels in both languages. Any other value leaves the text shown
                // for the previous card.
                if (currentTower.isAttackable)
                {
                    cardInfo_statLines_upgradable[0].SetActive(true);
                    cardInfo_statNumber[0].text = CardInfoManager.Instance.CurrentTowerDamage(cardNumber).ToString("0.#") + "<color=#F00085FF> +"
                    + CardInfoManager.Instance.NextLevelUpIncreaseTowerDamage(cardNumber).ToString("0.#") + "</color>";
                    cardInfo_statNumber[1].text = currentTower.shootDelay.ToString("0.#");
                    if (SaveAndLoad.languageNum == 1)
                    {
                        if (currentTower.shootType == 0)
                        {
                            cardInfo_statNumber[2].text = "조준";
                        }
                        else if (currentTower.shootType == 1)
                        {
                            cardInfo_statNumber[2].text = "회전";
                        }
                        else if (currentTower.shootType == 2)
                        {
                            cardInfo_statNumber[2].text = "유도";
                        }
                    }
                    else
                    {
                        if (currentTower.shootType == 0)
                        {
                            cardInfo_statNumber[2].text = "Aim";
                        }
                        else if (currentTower.shootType == 1)
                        {
                            cardInfo_statNumber[2].text = "Rotation";
                        }
                        else if (currentTower.shootType == 2)
                        {
                            cardInfo_statNumber[2].text = "Guided";
                        }
                    }
                }
                else
                {
                    // Support towers show bonuses stored as fractions and multiplied by 100, so
                    // 0.15 prints as "15%". Each bonus with a positive base value then gets its
                    // highlight line and next-level gain.
                    cardInfo_statNumber[0].text = (CardInfoManager.Instance.CurrentTowerIncreaseHP(cardNumber) * 100).ToString("0.#") + "%";
                    cardInfo_statNumber[1].text = (CardInfoManager.Instance.CurrentTowerIncreaseDP(cardNumber) * 100).ToString("0.#") + "%";
                    cardInfo_statNumber[2].text = (CardInfoManager.Instance.CurrentTowerIncreaseRegeneration(cardNumber) * 100).ToString("0.#") + "%/s";
                    if (currentTower.increaseHP > 0)
                    {
                        cardInfo_statLines_upgradable[0].SetActive(true);
                        cardInfo_statNumber[0].text = (CardInfoManager.Instance.CurrentTowerIncreaseHP(cardNumber) * 100).ToString("0.#") + "%<color=#F00085FF> +"
                        + CardInfoManager.Instance.NextLevelUpIncreaseTowerHP(cardNumber).ToString("0.#") + "%</color>";
                    }
                    if (currentTower.increaseDP > 0)
                    {
                        cardInfo_statLines_upgradable[1].SetActive(true);
                        cardInfo_statNumber[1].text = (CardInfoManager.Instance.CurrentTowerIncreaseDP(cardNumber) * 100).ToString("0.#") + "%<color=#F00085FF> +"
                        + CardInfoManager.Instance.NextLevelUpIncreaseTowerDP(cardNumber).ToString("0.#") + "%</color>";
                    }
                    if (currentTower.regeneration > 0)
                    {
                        cardInfo_statLines_upgradable[2].SetActive(true);
                        cardInfo_statNumber[2].text = (CardInfoManager.Instance.CurrentTowerIncreaseRegeneration(cardNumber) * 100).ToString("0.#") + "%<color=#F00085FF> +"
                        + CardInfoManager.Instance.NextLevelUpIncreaseTowerRegeneration(cardNumber).ToString("0.#") + "%</color>";
                    }
                }
                cardInfo_upgradeButtonGoldImage.material = null;
                cardInfo_upgradeButtonImage.material = null;
                cardInfo_levelUpText.material = null;
                cardInfo_priceText.material = null;
                cardInfo_upgradeButton.enabled = true;
            }
            else
            {
                // With no upgrade offered, the same stats are shown without the next-level gain
                // and the upgrade button is grayed and disabled.
                if (currentTower.isAttackable)
                {
                    cardInfo_statNumber[0].text = CardInfoManager.Instance.CurrentTowerDamage(cardNumber).ToString("0.#");
                    cardInfo_statNumber[1].text = currentTower.shootDelay.ToString("0.#") + "/s";
                    if (SaveAndLoad.languageNum == 1)
                    {
                        if (currentTower.shootType == 0)
                        {
                            cardInfo_statNumber[2].text = "조준";
                        }
                        else if (currentTower.shootType == 1)
                        {
                            cardInfo_statNumber[2].text = "회전";
                        }
                        else if (currentTower.shootType == 2)
                        {
                            cardInfo_statNumber[2].text = "유도";
                        }
                    }
                    else
                    {
                        if (currentTower.shootType == 0)
                        {
                            cardInfo_statNumber[2].text = "Aim";
                        }
                        else if (currentTower.shootType == 1)
                        {
                            cardInfo_statNumber[2].text = "Rotation";
                        }
                        else if (currentTower.shootType == 2)
                        {
                            cardInfo_statNumber[2].text = "Guided";
                        }
                    }
                }
                else
                {
                    cardInfo_statNumber[0].text = (CardInfoManager.Instance.CurrentTowerIncreaseHP(cardNumber) * 100).ToString("0.#") + "%";
                    cardInfo_statNumber[1].text = (CardInfoManager.Instance.CurrentTowerIncreaseDP(cardNumber) * 100).ToString("0.#") + "%";
                    cardInfo_statNumber[2].text = (CardInfoManager.Instance.CurrentTowerIncreaseRegeneration(cardNumber) * 100).ToString("0.#") + "%/s";
                }

                cardInfo_upgradeButtonGoldImage.material = grayMat;
                cardInfo_upgradeButtonImage.material = grayMat;
                cardInfo_levelUpText.material = grayMat;
                cardInfo_priceText.material = grayMat;
                cardInfo_upgradeButton.enabled = false;
            }
        }

        // Both panel buttons are rebound on every open, so each one acts only on the card shown
        // now.
        cardInfo_upgradeButton.onClick.RemoveAllListeners();
        cardInfo_upgradeButton.onClick.AddListener(() => PurchaseUpgradeCard(weapon, cardNumber));

        cardInfo_useButton.onClick.RemoveAllListeners();
        cardInfo_useButton.onClick.AddListener(() => ReadyToChangeEquippedCard(weapon, cardNumber));
    }

    /// <summary>
    /// Spends gold and cards to raise one card by a level. Gold is checked again here, and an error
    /// sound plays if it falls short. The needed count is read before the level goes up, so the
    /// cards spent are those for the old level. Example: level 0, 7 owned, need 5 leaves 2 owned at
    /// level 1. The price and gauge are then refreshed by SetCardInfo, which also moves the card to
    /// the front of its panel.
    /// </summary>
    void PurchaseUpgradeCard(bool weapon, int cardNumber)
    {
        if (weapon)
        {
            if (DataManager.Instance.currentGold >= weaponUpgradePrice[cardNumber])
            {
                SoundManager.Instance.BuySound();
                DataManager.Instance.currentGold -= weaponUpgradePrice[cardNumber];
                DataManager.Instance.weaponCardCurrentPossessNumber[cardNumber] 
                    -= CardInfoManager.Instance.needCardNumber[DataManager.Instance.weaponCardLevel[cardNumber]];
                DataManager.Instance.weaponCardLevel[cardNumber]++;
                SetCardInfo(ref weaponCardRef, ref DataManager.Instance.weaponCardCurrentPossessNumber, ref DataManager.Instance.weaponCardLevel);
                cardInfoPanel.SetActive(false);
                // The card was already put back by OpenCardInfo, so only the open pop-up record is
                // cleared.
                prevSiblingIndex = -1;
                prevCardSetting = null;
                // During tutorial step 1 a weapon upgrade opens tutorial panel 4.
                if (DataManager.Instance.tutorialOrder == 1)
                {
                    GameObject.Find("Tutorial_Main").GetComponent<Tutorial_Main>().SetTutorialValueAndOpenPanel(4);
                }
            }
            else
                SoundManager.Instance.ErrorSound();
        }
        else
        {
            if (DataManager.Instance.currentGold >= towerUpgradePrice[cardNumber])
            {
                SoundManager.Instance.BuySound();
                DataManager.Instance.currentGold -= towerUpgradePrice[cardNumber];
                DataManager.Instance.towerCardCurrentPossessNumber[cardNumber] 
                    -= CardInfoManager.Instance.needCardNumberForTower[DataManager.Instance.towerCardLevel[cardNumber]];
                DataManager.Instance.towerCardLevel[cardNumber]++;
                SetCardInfo(ref towerCardRef, ref DataManager.Instance.towerCardCurrentPossessNumber, ref DataManager.Instance.towerCardLevel);
                cardInfoPanel.SetActive(false);
                prevSiblingIndex = -1;
                prevCardSetting = null;
            }
            else
                SoundManager.Instance.ErrorSound();
        }
        // Runs whether or not the purchase went through.
        mainManager.ResetText();
    }

    /// <summary>
    /// Hides the info panel and clears the open pop-up record. It is ignored during tutorial step
    /// 1, so the tutorial keeps the panel open.
    /// </summary>
    public void CloseCardInfo()
    {
        if (DataManager.Instance.tutorialOrder == 1)
        {
            return;
        }
        SoundManager.Instance.ClickSound();
        prevSiblingIndex = -1;
        prevCardSetting = null;
        cardInfoPanel.SetActive(false);
    }

    /// <summary>
    /// Closes any open pop-up by putting its card back at the recorded index, then turns all three
    /// layout groups back on. AddCard calls it after a card is unlocked.
    /// </summary>
    public void ResetCardInfoPanel()
    {
        if (prevCardSetting != null)
        {
            prevCardSetting.transform.parent.SetSiblingIndex(prevSiblingIndex);
            prevCardSetting.SetActive(false);
            prevSiblingIndex = -1;
            prevCardSetting = null;
        }
        towerGridlayout.enabled = true;
        weaponGridlayout.enabled = true;
        equipHorizontallayout.enabled = true;
    }

    /// <summary>
    /// Opens the slot purchase panel for a locked slot. It is ignored during a swap, while a card
    /// pop-up is open, or during tutorial step 1. The price is indexed by how many slots are usable
    /// now. Example: usable slots true, true, false, false give a count of 2, so unlockSlotPrice[2]
    /// is shown.
    /// </summary>
    void OpenUnlockSlotPurchasePanel(int slotNum)
    {
        if (changingState == true || prevCardSetting != null || DataManager.Instance.tutorialOrder == 1)
            return;
        SoundManager.Instance.ClickSound();
        unlockPurchasePanel.SetActive(true);
        howManySlotUnlock = 0;
        whichSlotWannaUnlock = slotNum;
        for (int i = 0; i < DataManager.Instance.towerEquipable.Length; i++)
        {
            if (DataManager.Instance.towerEquipable[i] == true)
                howManySlotUnlock++;
        }
        unlockSlotPriceText.text = string.Empty + unlockSlotPrice[howManySlotUnlock];
    }

    /// <summary>
    /// Buys the slot chosen in OpenUnlockSlotPurchasePanel with gems, at the price index counted
    /// there. The locked placeholder is replaced by an empty one at the same place in the equipped
    /// row. The new empty slot can then be filled by the next tower swap.
    /// </summary>
    public void PurchaseUnlockSlot()
    {
        if(DataManager.Instance.currentGem >= unlockSlotPrice[howManySlotUnlock])
        {
            SoundManager.Instance.BuySound();
            DataManager.Instance.currentGem -= unlockSlotPrice[howManySlotUnlock];
            mainManager.ResetText();
            DataManager.Instance.towerEquipable[whichSlotWannaUnlock] = true;
            lockedTowerCards[whichSlotWannaUnlock].GetComponentInChildren<Button>().onClick.RemoveAllListeners();
            Destroy(lockedTowerCards[whichSlotWannaUnlock]);
            emptyTowerCards[whichSlotWannaUnlock] = Instantiate(towerCard_empty, equippedPanel);
            // Uses the same mapping as a tower swap, skipping the weapon at index 2. Example: slot
            // 2 becomes sibling 3.
            int siblingIndex = 0;
            if (whichSlotWannaUnlock < 2)
                siblingIndex = whichSlotWannaUnlock;
            else
                siblingIndex = whichSlotWannaUnlock + 1;
            emptyTowerCards[whichSlotWannaUnlock].transform.SetSiblingIndex(siblingIndex);
            unlockPurchasePanel.SetActive(false);
        }
        else
            SoundManager.Instance.ErrorSound();
    }

    /// <summary>
    /// Depth-first search through the children in order, returning the first match or null if none
    /// is found. A child with the searched name is returned without searching inside it. A child
    /// with another name is searched into only if it has children of its own.
    /// </summary>
    public Transform FindDescendentTransform(Transform searchTransform, string descendantName)
    {
        Transform descendant = null;
        int nChildren = searchTransform.childCount;

        // 모든 자식들을 순회하면서 찾는다.
        for (int i = 0; i < nChildren; i++)
        {
            // 순회중인 아이템 트랜스폼조사
            Transform childTrans = searchTransform.GetChild(i);
            // 못찾았으면서, 자식이 더 있는 경우 재귀호출로 찾는다.
            if (childTrans.name != descendantName && childTrans.childCount > 0)
            {
                //현재 순회중 아이템에서 찾아본다.
                Transform result = FindDescendentTransform(childTrans, descendantName);

                // 재귀호출에도 못찾았으면 다음 순회로
                if (result == null)
                {
                    continue;
                }
                // 재귀호출로 찾았으면 result를 descendant에 넘겨줌
                else
                {
                    descendant = result;
                    break;
                }
            }
            // 이름이 일치하면 찾은 것
            else if (childTrans.name == descendantName)
            {
                //차일드 트랜스폼 반환
                descendant = childTrans;
                break;
            }
        }

        return descendant;
    }
}
