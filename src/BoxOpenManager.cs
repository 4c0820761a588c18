/*
 * Runs the box-opening sequence. BoxOpen decides how many slots a box has, whether a gem takes the
 * first slot, how many copies each slot gets and whether each slot is a weapon or a tower card. It
 * keeps this in per-slot arrays and two queues of distinct card indices. Each ShowCardInfo call
 * reveals one slot, credits its copies or gems to DataManager, registers the card with
 * CardUpgradeManager and clones the shown card into the result list; the press after the last slot
 * switches to that list. CloseBoxPanel destroys the clones and clears the opening flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoxOpenManager : MonoBehaviour
{
    public Tutorial_Main tutorial_main;
    public MainManager mainManager;
    public CardUpgradeManager cardUpgradeManager;

    public GameObject boxOpenPanel;

    //카드정보 패널
    public GameObject cardInfoPanel;
    //결과 카드 패널
    public GameObject resultCardsScrollRect;

    public Transform resultCardContent;
    public GameObject showNextCardButtonGB;
    public GameObject closeBoxPanelButtonGB;

    public GameObject boxCard;
    public GameObject weaponCardBGImageGB;
    public GameObject towerCardBGImageGB;
    public Image weaponCardImage;
    public Image towerCardImage;
    public Text getCardNumber;
    public Text cardTitleText;
    public Text cardCurrentLevelText;
    public Text cardCurrentPossessText;
    public Image cardCurrentPossessGuageBG;
    public Image cardCurrentPossessGuage;
    public Color green;
    public Color purple;
    public Sprite weaponPossessGuageBGSprite;
    public Sprite weaponPossessGuageFGSprite;
    public Sprite towerPossessGuageBGSprite;
    public Sprite towerPossessGuageFGSprite;
    public Sprite gemSprite;

    /// <summary>
    /// Sizes the per-slot arrays in Start; it must be at least the largest slot count any box can
    /// draw, which is 10 for the high box, or slot indexing runs past the arrays.
    /// </summary>
    public int maxCardCount = 10;
    public ChooseWhichCard[] chooseWhichCard;
    public DropCard[] ingameBoxTable;
    public DropCard[] lowBoxTable;
    public DropCard[] middleBoxTable;
    public DropCard[] highBoxTable;
    /// <summary>
    /// Copy of ingameBoxTable with the upgrade bonus added, rebuilt on each in-game box so the
    /// bonus never builds up in the source table.
    /// </summary>
    DropCard[] finalIngameBoxTable;

    /// <summary>
    /// Indexed by box kind 0 to 3: the chance, from 0 to 1, that slot 0 becomes a gem.
    /// </summary>
    public float[] gemAppearRatio;
    /// <summary>
    /// Indexed by box kind: the centre of the range a gem amount is drawn from.
    /// </summary>
    public int[] getGemAverage;

    /// <summary>
    /// Slots in the current box, gem slot included; ShowCardInfo compares currentShowingCardCount
    /// with it to know when to switch to the result list.
    /// </summary>
    private int cardCount;
    private int currentShowingCardCount;
    private bool gemAppear;
    /// <summary>
    /// Box kind from the last BoxOpen, used to pick the animator and gem average while revealing.
    /// </summary>
    private int kindOfBoxNumber;

    //카드10장 열때 카드 하나 하나 얻은 갯수
    private int[] eachDropCardCount;
    //카드 하나 하나 무기카드인지 아닌지
    private static bool isWeaponCard;
    //각 카드위치에 무기카드가 나오는가?
    bool[] whichCardWillBeShowArray;
    /// <summary>
    /// Number of weapon slots, which is also how many distinct weapon indices get queued.
    /// </summary>
    private int weaponCardNumbers;

    /// <summary>
    /// Clones of each revealed card, kept so CloseBoxPanel can destroy them.
    /// </summary>
    Queue<GameObject> resultCards = new Queue<GameObject>();
    /// <summary>
    /// Distinct weapon and tower indices, dequeued one per slot in reveal order.
    /// </summary>
    Queue<int> whichWeaponNumbers = new Queue<int>();
    Queue<int> whichTowerNumbers = new Queue<int>();

    public Animator cardInfoPanelAnimator;
    public GameObject[] boxGB;
    public Animator[] boxAnimator;
    public RectTransform[] boxTop;

    public GameObject newIcon;
    /// <summary>
    /// Static, so other code can tell a box is open; BoxOpen sets it and CloseBoxPanel clears it.
    /// </summary>
    public static bool boxOpening;

    

    /// <summary>
    /// The per-slot arrays are allocated only here, so BoxOpen must not run before Start.
    /// </summary>
    private void Start()
    {
       
        finalIngameBoxTable = new DropCard[ingameBoxTable.Length];
        eachDropCardCount = new int[maxCardCount];
        whichCardWillBeShowArray = new bool[maxCardCount];
    }
    
    /// <summary>
    /// kindOfBox indexes boxGB and the per-kind arrays, and only values 0 to 3 lead to a new draw.
    /// </summary>
    public void BoxOpen(int kindOfBox)
    {
        boxOpening = true;

        boxOpenPanel.SetActive(true);
        cardInfoPanel.SetActive(true);
        resultCardsScrollRect.SetActive(false);
        showNextCardButtonGB.SetActive(true);
        closeBoxPanelButtonGB.SetActive(false);

        //상자 변경
        for(int i=0;i<boxGB.Length;i++)
        {
            boxGB[i].SetActive(false);
        }
        // Lids go back to fixed local heights on every opening, one per box kind, so boxTop needs
        // at least four entries.
        boxTop[0].localPosition = new Vector3(boxTop[0].localPosition.x, 208.483f, 0);
        boxTop[1].localPosition = new Vector3(boxTop[1].localPosition.x, 192.127f, 0);
        boxTop[2].localPosition = new Vector3(boxTop[2].localPosition.x, 150.0f, 0);
        boxTop[3].localPosition = new Vector3(boxTop[3].localPosition.x, 186.0f, 0);

        boxGB[kindOfBox].SetActive(true);
        kindOfBoxNumber = kindOfBox;

        switch (kindOfBox)
        {
            case 0:
                //튜토리얼 상자에서는 카드를 약속된 순서대로 알려준다.
                if(DataManager.Instance.tutorialOrder == 1)
                {
                    // The tutorial path returns before any random draw, so the first tutorial box
                    // always gives the same two slots.
                    SetWhichCardAndHowManyForTutorial();
                    return;
                }
                
                finalIngameBoxTable = new DropCard[ingameBoxTable.Length];
                for(int i = 0; i < finalIngameBoxTable.Length; i++)
                {
                    //업그레이드에 의해 카드 증가시킴
                    finalIngameBoxTable[i] = new DropCard();
                    finalIngameBoxTable[i].dropRarity = ingameBoxTable[i].dropRarity;
                    // For example, an entry of 20 cards with an upgrade bonus of 3 becomes 23.
                    finalIngameBoxTable[i].totalDropCards = ingameBoxTable[i].totalDropCards + UpgradeManager.upgrade_increaseGetBoxCardAmount;
                }
                // The two numbers are the inclusive range of slot counts, so an in-game box has 2
                // or 3 slots and a high box 9 or 10.
                SetWhichCardAndHowMany(2, 3, gemAppearRatio[kindOfBox], ref finalIngameBoxTable);
                break;
            case 1:
                SetWhichCardAndHowMany(3, 4, gemAppearRatio[kindOfBox], ref lowBoxTable);
                break;
            case 2:
                SetWhichCardAndHowMany(6, 7, gemAppearRatio[kindOfBox], ref middleBoxTable);
                break;
            case 3:
                SetWhichCardAndHowMany(9, 10, gemAppearRatio[kindOfBox], ref highBoxTable);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Sets up a fixed two-slot box with no gem: slot 0 is weapon 0 with 4 copies and slot 1 is
    /// tower 0 with 2 copies.
    /// </summary>
    void SetWhichCardAndHowManyForTutorial()
    {
        cardCount = 2;
        gemAppear = false;

        whichCardWillBeShowArray[0] = true;
        whichCardWillBeShowArray[1] = false;

        eachDropCardCount[0] = 4;
        eachDropCardCount[1] = 2;

        whichWeaponNumbers.Enqueue(0);
        whichTowerNumbers.Enqueue(0);
    }

    /// <summary>
    /// Fills cardCount, gemAppear, eachDropCardCount, whichCardWillBeShowArray and both index
    /// queues for one box, which ShowCardInfo then reads slot by slot. The maxCardCount parameter
    /// hides the field of the same name.
    /// </summary>
    void SetWhichCardAndHowMany(int minCardCount, int maxCardCount, float gemProbability, ref DropCard[] table)
    {
        //초기화
        for (int i = 0; i < eachDropCardCount.Length; i++)
        {
            eachDropCardCount[i] = 0;
        }
        for (int i = 0; i < whichCardWillBeShowArray.Length; i++)
        {
            whichCardWillBeShowArray[i] = false;
        }

        // The int overload of Random.Range excludes its upper bound, hence the +1.
        cardCount = Random.Range(minCardCount, maxCardCount + 1);

        int j = 0;

        //만약 보석이 나올 확률이 있으면 카드 하나 줄임
        gemAppear = Random.Range(0.0f, 1f) < gemProbability;
        // j is the first card slot: with a gem, slot 0 is left for it and the copy and type loops
        // start at 1.
        if (gemAppear)
            j = 1;
        else
            j = 0;

        // The chosen DropCard's Function writes the static totalDropCardCount, so this call must
        // come before total is read.
        DecideProbability(table);
        int total = totalDropCardCount;

         for(int i = j; i < cardCount; i++)
        {
            if(i == cardCount-1)
            {
                // The last slot takes whatever is left, so the slot counts always add up to the
                // drawn total.
                eachDropCardCount[i] = total;
            }
            else
            {
                // Each slot gets the average share scaled by 0.5 to 1.5, truncated to int and
                // capped so copies stay for the later slots. Example: total 20 over 3 slots,
                // factor 1.2 gives 8; then factor 0.9 gives 6 (cap 12-2=10); the last slot gets 6.
                eachDropCardCount[i] = (int)Mathf.Min(((float)totalDropCardCount / (cardCount - j)) * Random.Range(0.5f, 1.5f), total - (cardCount-i));
                total -= eachDropCardCount[i];
            }
        }

        //각각 무기카드인지 방어막 카드인지 판별
        for (int i = j; i < cardCount; i++)
        {
            // Sets the static isWeaponCard for this slot.
            DecideProbability(chooseWhichCard);
            whichCardWillBeShowArray[i] = isWeaponCard;

            //무기카드 4장 초과일때는 따로 처리
            int weaponCardCount = 0;
            // Counts weapon slots across the whole array, this one included; past 4 this slot
            // becomes a tower, so a box has at most 4 weapon slots.
            for (int p = 0; p < whichCardWillBeShowArray.Length; p++)
            {
                if (whichCardWillBeShowArray[p])
                    weaponCardCount++;
            }
            if (weaponCardCount > 4)
            {
                whichCardWillBeShowArray[i] = false;
            }
        }

        weaponCardNumbers = 0;
        // Counting starts at j, so a gem slot, which stays false, is skipped.
        for(int i = j; i < whichCardWillBeShowArray.Length; i++)
        {
            if (whichCardWillBeShowArray[i])
                weaponCardNumbers++;
        }

        MakeDifferentNumberQueue(0, CardInfoManager.Instance.weapons.Length, weaponCardNumbers, ref whichWeaponNumbers);
        // Tower indices are drawn for every array entry not counted as a weapon, including entries
        // past cardCount, so the queue can hold more indices than get revealed. The tower
        // catalogue must be at least that long for the distinct draw to finish.
        MakeDifferentNumberQueue(0, CardInfoManager.Instance.towers.Length, whichCardWillBeShowArray.Length - weaponCardNumbers, ref whichTowerNumbers);

    }

    //상자 카드 정보창띄우기-> 카드 넘기기
    public void ShowCardInfo()
    {
        // Reached on the press after the last slot; the counter goes back to 0 so the next box
        // starts at slot 0.
        if (cardCount == currentShowingCardCount)
        {
            //마지막 카드 창인경우
            Debug.Log("showing result");
            cardInfoPanel.SetActive(false);
            resultCardsScrollRect.SetActive(true);
            showNextCardButtonGB.SetActive(false);
            closeBoxPanelButtonGB.SetActive(true);

            currentShowingCardCount = 0;
            boxAnimator[kindOfBoxNumber].SetTrigger("wait");

        }
        else
        {
            SoundManager.Instance.OpenBoxSound();
            // Hides the next button for one second, so presses are blocked while the box and panel
            // animations play.
            StartCoroutine(ControlshowNextCardButtonGB());

            boxAnimator[kindOfBoxNumber].SetTrigger("open");
            cardInfoPanelAnimator.SetTrigger("spread");

            // Only slot 0 can be a gem, matching the j offset used when the slots were filled.
            if (currentShowingCardCount == 0 && gemAppear)
            {
                //보석 얻음
                // Gem amount is drawn from 60% up to just under 140% of the box average, since the
                // int upper bound is excluded.
                int gem = Random.Range((int)(getGemAverage[kindOfBoxNumber] * 0.6f), (int)(getGemAverage[kindOfBoxNumber] * 1.4f));

                newIcon.SetActive(false);
                weaponCardBGImageGB.SetActive(true);
                towerCardBGImageGB.SetActive(false);

                weaponCardImage.sprite = gemSprite;
                weaponCardImage.transform.localScale = Vector3.one;
                weaponCardImage.SetNativeSize();
                getCardNumber.text = "X" + gem;
                DataManager.Instance.currentGem += gem;

                if (SaveAndLoad.languageNum == 1)
                    cardTitleText.text = "보석";
                else
                    cardTitleText.text = "GEM";

                cardCurrentLevelText.text = string.Empty;
                cardCurrentPossessText.text = string.Empty + DataManager.Instance.currentGem;
                // A gem has no level gauge, so the gauge is emptied.
                cardCurrentPossessGuage.fillAmount = 0;
            }
            else
            {
                //필드카드(무기)인지 타워카드인지 판단
                weaponCardImage.transform.localScale = new Vector3(0.85f, 0.85f, 1f);

                // Each weapon or tower slot dequeues exactly one index, so the queue order follows
                // slot order.
                if (whichCardWillBeShowArray[currentShowingCardCount])
                {
                    int weaponNumber = whichWeaponNumbers.Dequeue();

                    // The new icon shows while the weapon is not yet flagged as seen.
                    newIcon.SetActive(!DataManager.Instance.notNewWeaponcard[weaponNumber]);

                    weaponCardBGImageGB.SetActive(true);
                    towerCardBGImageGB.SetActive(false);
                    weaponCardImage.sprite = CardInfoManager.Instance.weapons[weaponNumber].sprite;
                    weaponCardImage.SetNativeSize();

                    getCardNumber.text = "X" + eachDropCardCount[currentShowingCardCount];

                    DataManager.Instance.weaponCardCurrentPossessNumber[weaponNumber] += eachDropCardCount[currentShowingCardCount];
                    if (SaveAndLoad.languageNum == 1)
                        cardTitleText.text = CardInfoManager.Instance.weapons[weaponNumber].title_kr;
                    else
                        cardTitleText.text = CardInfoManager.Instance.weapons[weaponNumber].title_en;
                    cardTitleText.color = green;
                    // Stored levels start at 0, so level 0 shows as LV.1; the same level indexes
                    // needCardNumber for the cost of the next upgrade.
                    cardCurrentLevelText.text = "LV." + (DataManager.Instance.weaponCardLevel[weaponNumber] + 1);
                    cardCurrentPossessText.text = string.Empty + DataManager.Instance.weaponCardCurrentPossessNumber[weaponNumber] + "/" + CardInfoManager.Instance.needCardNumber[DataManager.Instance.weaponCardLevel[weaponNumber]];
                    // Float division, so for example 6 owned of 10 needed fills 0.6;
                    // Image.fillAmount is clamped to 0..1, so a surplus shows as full.
                    cardCurrentPossessGuage.fillAmount =
                        (float)DataManager.Instance.weaponCardCurrentPossessNumber[weaponNumber] / CardInfoManager.Instance.needCardNumber[DataManager.Instance.weaponCardLevel[weaponNumber]];

                    cardCurrentPossessGuageBG.sprite = weaponPossessGuageBGSprite;
                    cardCurrentPossessGuage.sprite = weaponPossessGuageFGSprite;

                    cardUpgradeManager.AddCard(weaponNumber, ref cardUpgradeManager.weaponCardRef);
                }
                else
                {
                    int towerNumber = whichTowerNumbers.Dequeue();

                    // Same as the weapon branch, but with the tower flags and
                    // needCardNumberForTower.
                    newIcon.SetActive(!DataManager.Instance.notNewTowercard[towerNumber]);

                    weaponCardBGImageGB.SetActive(false);
                    towerCardBGImageGB.SetActive(true);
                    towerCardImage.sprite = CardInfoManager.Instance.towers[towerNumber].sprite;
                    towerCardImage.SetNativeSize();

                    getCardNumber.text = "X" + eachDropCardCount[currentShowingCardCount];

                    DataManager.Instance.towerCardCurrentPossessNumber[towerNumber] += eachDropCardCount[currentShowingCardCount];
                    if (SaveAndLoad.languageNum == 1)
                        cardTitleText.text = CardInfoManager.Instance.towers[towerNumber].title_kr;
                    else
                        cardTitleText.text = CardInfoManager.Instance.towers[towerNumber].title_en;
                    cardTitleText.color = purple;
                    cardCurrentLevelText.text = "LV." + (DataManager.Instance.towerCardLevel[towerNumber] + 1);
                    cardCurrentPossessText.text = string.Empty + DataManager.Instance.towerCardCurrentPossessNumber[towerNumber] + "/" +
                        CardInfoManager.Instance.needCardNumberForTower[DataManager.Instance.towerCardLevel[towerNumber]];
                    cardCurrentPossessGuage.fillAmount =
                        (float)DataManager.Instance.towerCardCurrentPossessNumber[towerNumber] / CardInfoManager.Instance.needCardNumberForTower[DataManager.Instance.towerCardLevel[towerNumber]];

                    cardCurrentPossessGuageBG.sprite = towerPossessGuageBGSprite;
                    cardCurrentPossessGuage.sprite = towerPossessGuageFGSprite;

                    cardUpgradeManager.AddCard(towerNumber, ref cardUpgradeManager.towerCardRef);
                }
            }

            
            //카드 보여줌

            SaveCardInfo(boxCard);

            // Advanced only after the card is cloned, so the clone shows this slot's filled-in
            // card.
            currentShowingCardCount++;
        }
    }

    IEnumerator ControlshowNextCardButtonGB()
    {
        showNextCardButtonGB.SetActive(false);
        yield return new WaitForSeconds(1f);
        showNextCardButtonGB.SetActive(true);
    }

    //상자 자세한 내용보고 닫기
    public void CloseBoxPanel()
    {
        SoundManager.Instance.ClickSound();
        //얻었던 카드창 지움
        int size = resultCards.Count;
        // size is taken before the loop because each Dequeue shrinks Count.
        for (int i = 0; i < size; i++)
        {
            Destroy(resultCards.Dequeue());
        }
        resultCards.Clear();
        boxOpenPanel.SetActive(false);
        mainManager.ResetText();
        boxOpening = false;
        //튜토리얼에서 이후로 넘김
        if (DataManager.Instance.tutorialOrder == 1)
        {
            // Closing the tutorial box moves the tutorial on to step 2.
            tutorial_main.SetTutorialValueAndOpenPanel(2);
        }
        
    }

    //카드 모두 열어준거 보여주는 페이지 -> 다시 상자 누르기에 저장됨
    void SaveCardInfo(GameObject info)
    {
        // Clones the card panel as ShowCardInfo has just filled it, placing the clone under
        // resultCardContent.
        GameObject resultCard = Instantiate(info, resultCardContent);
        resultCards.Enqueue(resultCard);
    }

    //범위내에서 겹치지 않는 count개의 난수 생성
    void MakeDifferentNumberQueue(int minRange, int maxRange, int count, ref Queue<int> differentNumbers)
    {
        // Clearing drops indices left from the previous box.
        differentNumbers.Clear();
        int randomNumber = 0;
        for (int i = 0; i < count; i++)
        {
            // Draws from [minRange, maxRange) and redraws until the value is new, so count must
            // not exceed maxRange - minRange or the loop never ends; a count of 0 leaves the queue
            // empty.
            randomNumber = Random.Range(minRange, maxRange);
            while (differentNumbers.Contains(randomNumber))
            {
                randomNumber = Random.Range(minRange, maxRange);
            }
            differentNumbers.Enqueue(randomNumber);
        }
    }

    //얻은 카드개수 정하는 알고리즘
    static int totalDropCardCount = 0;
    /// <summary>
    /// Weighted entry for DecideProbability; when picked it writes its totalDropCards into the
    /// static totalDropCardCount that SetWhichCardAndHowMany reads right after.
    /// </summary>
    [System.Serializable]
    public class DropCard : DecideRarity
    {
        //버리는 카드의 수
        public int totalDropCards;
        public override void Function()
        {
            totalDropCardCount = totalDropCards;
        }
    }

    //무기카드인지 방어막 카드인지 정하는 알고리즘
    [System.Serializable]
    public class ChooseWhichCard : DecideRarity
    {
        /// <summary>
        /// The picked entry copies this into the static isWeaponCard, which SetWhichCardAndHowMany
        /// reads for the current slot.
        /// </summary>
        public bool isWeapon;
        public override void Function()
        {
            isWeaponCard = isWeapon;
        }
    }

    //확률에 따라 무기 고르는 알고리즘
    void DecideProbability(DecideRarity[] lootTable)
    {
        // Weighted pick: the draw falls in [0, sum of weights) and each entry's weight is
        // subtracted until the draw is below one. Example: weights 5, 3, 2 and draw 6: 6 is not
        // below 5, leaving 1, which is below 3, so the second entry's Function runs. With all
        // weights at zero no entry is picked.
        int totalPossibility = 0;
        for (int i = 0; i < lootTable.Length; i++)
        {
            totalPossibility += lootTable[i].dropRarity;
        }

        int dropRarity = Random.Range(0, totalPossibility);
        for (int i = 0; i < lootTable.Length; i++)
        {
            if(dropRarity < lootTable[i].dropRarity)
            {
                lootTable[i].Function();
                break;
            }
            dropRarity -= lootTable[i].dropRarity;
        }
    }
    /// <summary>
    /// Base for weighted entries: dropRarity is the weight, and Function is the hook the picked
    /// entry runs; the base hook does nothing.
    /// </summary>
    public class DecideRarity
    {
        public int dropRarity;
        public virtual void Function()
        {

        }
    }

}
