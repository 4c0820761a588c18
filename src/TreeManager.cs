/*
 * Drives a gold-growing tree. A stored amount rises toward a maximum set by tree level, both from
 * elapsed offline time at start and every 0.1 s of real time. The fill ratio in
 * DataManager.treeFlourishedAmount decides how many gold objects are shown. Start's order matters:
 * the catch-up runs before currentMaxGoldNumber is set, so it activates no gold, and
 * InitHowManyGoldHaveToCreate later shows gold for the saved ratio. A cursor of root, branch and
 * gold indices walks the tree as gold appears. A harvest animates the shown gold, pays the amount
 * into currentGold and resets the cursor, counters and ratio.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TreeManager : MonoBehaviour
{
    /// <summary>
    /// One tree stage: a root object whose branches hold the gold objects the cursor walks.
    /// </summary>
    [System.Serializable]
    public class Root
    {
        public GameObject root;
        public Branch[] branches;
    }
    [System.Serializable]
    public class Branch
    {
        public GameObject[] golds;
    }

    /// <summary>
    /// Tree stages in order. roots[0] is scaled at low levels, and higher levels reveal more roots.
    /// </summary>
    public Root[] roots;

    /// <summary>
    /// Number of gold objects that represent a full tree; SetMaxTreeGoldNumber sets it.
    /// </summary>
    private int currentMaxGoldNumber;

    public MainManager mainManager;

    public GameObject harvestUI;
    public Image harvestFGImage;
    public Text harvestText;

    /// <summary>
    /// Cap for currentHarvestableGoldAmount, computed from tree level in SetHarvestableGoldAmount.
    /// </summary>
    [HideInInspector]
    public Lanvabex.Money maxHarvestableGoldAmount;
    /// <summary>
    /// Gold waiting on the tree. A harvest adds it to currentGold and sets it to zero.
    /// </summary>
    [HideInInspector]
    public Lanvabex.Money currentHarvestableGoldAmount;
    public Lanvabex.Money standardHarvestableGoldAmount = 100;
    /// <summary>
    /// Growth per second before the upgrade bonus: the standard rate × tree level.
    /// </summary>
    private Lanvabex.Money currentHarvestSpeed;
    public Lanvabex.Money standardHavestSpeedPerSecond = 1;

    /// <summary>
    /// Levels up to this value scale roots[0], and each level above it reveals another root.
    /// </summary>
    public int sizeUpLimitLevel = 5;
    private int treeAppearanceLevel;

    public Animator goldUIAnimator;

    /// <summary>
    /// True while the harvest animation runs. It blocks new harvests and new gold activation.
    /// </summary>
    private bool isCollecting = false;

    private System.Collections.Generic.List<GameObject> floushiedGoldSets = new System.Collections.Generic.List<GameObject>(); // 꽃이 피어있는 골드들 -> 모아졌다가 사라짐
    private System.Collections.Generic.List<Vector3> prevGoldPos = new System.Collections.Generic.List<Vector3>(); // 골드들 이전 위치 (골드를 캐는 에니메이션시 필요)
    private Vector3 destPos = new Vector3(0.56f, 4.59f, 0f); // 골드가 날라갈 목표 위치
    public float collectingGoldSpeed = 2f;

    /// <summary>
    /// Multiplier applied only to live growth; the offline catch-up does not use it.
    /// </summary>
    public float treeCollectGoldBoost = 1f;

    private void Start()
    {
        SetHarvestableGoldAmount();
        CalculateHowManyTimesChangedAndSetTreeGoldAmount();
        // Cleared after the catch-up, which reads it to choose the growth rate.
        SaveAndLoad.Instance.moveUpStage = false;
        SetTreeRoot();
        SetMaxTreeGoldNumber();
        InitHowManyGoldHaveToCreate();
        SetHarvestGuageAndText();
    }

    /// <summary>
    /// For tree level L, max = standard × L × 5 × (1 + L); with L = 2 and standard 100 this is
    /// 3000. The current amount is rebuilt from the saved ratio, so this must run before the
    /// catch-up.
    /// </summary>
    private void SetHarvestableGoldAmount()
    {
        maxHarvestableGoldAmount = standardHarvestableGoldAmount * DataManager.Instance.treeLevel * 5 * (1 + DataManager.Instance.treeLevel);
        currentHarvestableGoldAmount = maxHarvestableGoldAmount * DataManager.Instance.treeFlourishedAmount;

        currentHarvestSpeed = standardHavestSpeedPerSecond * DataManager.Instance.treeLevel;
    }

    /// <summary>
    /// Adds growth for the elapsed time from SaveAndLoad, clamps to the max and stores the new
    /// ratio. After a stage move the rate uses treeLevel − 1. A zero max sets the ratio to 0
    /// instead of dividing.
    /// </summary>
    public void CalculateHowManyTimesChangedAndSetTreeGoldAmount()
    {
        Lanvabex.Money currentIncreaseSpeed;

        if (SaveAndLoad.Instance.moveUpStage)
            currentIncreaseSpeed = standardHavestSpeedPerSecond * (DataManager.Instance.treeLevel - 1);
        else
            currentIncreaseSpeed = currentHarvestSpeed;

        float time = SaveAndLoad.Instance.CalculateDifferenceTime();   

        // For example, a rate of 2/s with a 0.5 upgrade bonus over 60 s adds 2 × 1.5 × 60 = 180
        // before clamping.
        currentHarvestableGoldAmount += currentIncreaseSpeed * (1 + UpgradeManager.upgrade_increaseTreeGetGoldSpeed) * time;

        if (currentHarvestableGoldAmount >= maxHarvestableGoldAmount)
            currentHarvestableGoldAmount = maxHarvestableGoldAmount;

        if (maxHarvestableGoldAmount == 0) DataManager.Instance.treeFlourishedAmount = 0;
        else DataManager.Instance.treeFlourishedAmount = (float)(currentHarvestableGoldAmount / maxHarvestableGoldAmount);


        CheckAndCreateTreeGold();
        SetHarvestGuageAndText();
    }

    /// <summary>
    /// Restarts the growth coroutine, then picks what to show. Level 0 hides the UI and stops
    /// growth. Levels up to the limit show roots[0] scaled by √(level / limit), about 0.447 for
    /// level 1 of 5. Higher levels show the first treeAppearanceLevel roots at full size.
    /// </summary>
    private void SetTreeRoot()
    {
        StopAllCoroutines();
        StartCoroutine(GoldFlourishing());

        harvestUI.SetActive(true);

        // Computes level − limit + 1, capped at roots.Length. With a limit of 5, level 6 shows 2
        // roots and level 7 shows 3.
        treeAppearanceLevel = Mathf.Min(DataManager.Instance.treeLevel - sizeUpLimitLevel + 1, roots.Length);
        for (int i = 0; i < roots.Length; i++)
        {
            roots[i].root.SetActive(false);
        }

        if (DataManager.Instance.treeLevel <= sizeUpLimitLevel)
        {
            if (DataManager.Instance.treeLevel == 0)
            {
                harvestUI.SetActive(false);
                StopAllCoroutines();
            }
            else
            {
                roots[0].root.SetActive(true);
                roots[0].root.transform.localScale = new Vector3(Mathf.Sqrt(DataManager.Instance.treeLevel / (float)sizeUpLimitLevel), Mathf.Sqrt(DataManager.Instance.treeLevel / (float)sizeUpLimitLevel), 1);
            }
        }
        else
        {
            roots[0].root.transform.localScale = Vector3.one;
            for (int i = 0; i < treeAppearanceLevel; i++)
            {
                roots[i].root.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Level 0 has no gold. Small trees count only the gold on roots[0]'s first branch, and larger
    /// trees count every gold on every shown root.
    /// </summary>
    private void SetMaxTreeGoldNumber()
    {
        currentMaxGoldNumber = 0;

        if (DataManager.Instance.treeLevel <= sizeUpLimitLevel)
        {
            if (DataManager.Instance.treeLevel == 0)
            {
                currentMaxGoldNumber = 0;
            }
            else
            {
                currentMaxGoldNumber = roots[0].branches[0].golds.Length;
            }
        }
        else
        {
            for (int i = 0; i < treeAppearanceLevel; i++)
            {
                if (i < roots.Length)
                {
                    for (int j = 0; j < roots[i].branches.Length; j++)
                    {
                        for (int k = 0; k < roots[i].branches[j].golds.Length; k++)
                        {
                            currentMaxGoldNumber++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cursor for the next gold to show: j is the root, k the branch, q the gold index, and
    /// extraGoldCount alternates the extra gold on branch 0. It is kept across calls and reset only
    /// by a harvest.
    /// </summary>
    private int j = 0;
    private int k = 0;
    private int q = 0;
    private int extraGoldCount = 0;

    private int prevHowManyGoldHaveToCreate = 0;
    private int currentHowManyGoldHaveToCreate = 0;
    private int additionalHowManyGoldHaveToCreate = 0;

    /// <summary>
    /// Hides all gold, then shows gold for the saved ratio starting from the first position. The
    /// loop's j and k are locals that hide the cursor fields, which are reset after the loop.
    /// </summary>
    private void InitHowManyGoldHaveToCreate()
    {
        // 일단 골드들 모두 비활성화
        for (int i = 0; i < roots.Length; i++)
        {
            for (int j = 0; j < roots[i].branches.Length; j++)
            {
                for (int k = 0; k < roots[i].branches[j].golds.Length; k++)
                {
                    roots[i].branches[j].golds[k].SetActive(false);
                }
            }
        }

        j = 0;
        k = 0;
        q = 0;

        // The cast truncates, so a ratio of 0.5 with 21 gold shows 10.
        prevHowManyGoldHaveToCreate = (int)(DataManager.Instance.treeFlourishedAmount * currentMaxGoldNumber);
        ActiveTreeGold(prevHowManyGoldHaveToCreate);
    }

    /// <summary>
    /// Every 0.1 s of real time, unaffected by timeScale, adds a tenth of the per-second rate times
    /// the upgrade bonus and treeCollectGoldBoost. It then clamps and refreshes the ratio, the gold
    /// and the gauge, and loops until SetTreeRoot stops it.
    /// </summary>
    private IEnumerator GoldFlourishing()
    {
        while (true)
        {
            yield return new WaitForSecondsRealtime(.1f);

            currentHarvestableGoldAmount += currentHarvestSpeed * (1 + UpgradeManager.upgrade_increaseTreeGetGoldSpeed) * 0.1f * treeCollectGoldBoost;

            if (currentHarvestableGoldAmount >= maxHarvestableGoldAmount)
                currentHarvestableGoldAmount = maxHarvestableGoldAmount;



            if (maxHarvestableGoldAmount == 0) DataManager.Instance.treeFlourishedAmount = 0;
            else DataManager.Instance.treeFlourishedAmount = (float)(currentHarvestableGoldAmount / maxHarvestableGoldAmount);

            CheckAndCreateTreeGold();
            SetHarvestGuageAndText();
        }
    }

    private void SetHarvestGuageAndText()
    {
        harvestFGImage.fillAmount = DataManager.Instance.treeFlourishedAmount / 1;
        // Uses Money's default format, so 1200 and 3000 show as "1.2 A/3.0 A".
        harvestText.text = currentHarvestableGoldAmount.ToString() + "/" + maxHarvestableGoldAmount.ToString();
    }

    /// <summary>
    /// Only a change in the target count triggers activation. The difference is taken as an
    /// absolute value, and ActiveTreeGold only ever turns gold on.
    /// </summary>
    private void CheckAndCreateTreeGold()
    {
        currentHowManyGoldHaveToCreate = (int)(DataManager.Instance.treeFlourishedAmount * currentMaxGoldNumber);

        if (currentHowManyGoldHaveToCreate != prevHowManyGoldHaveToCreate)
        {
            additionalHowManyGoldHaveToCreate = Mathf.Abs(currentHowManyGoldHaveToCreate - prevHowManyGoldHaveToCreate);
            prevHowManyGoldHaveToCreate = currentHowManyGoldHaveToCreate;
            ActiveTreeGold(additionalHowManyGoldHaveToCreate);
            additionalHowManyGoldHaveToCreate = 0;
        }
    }

    /// <summary> 골드를 생성 함수 </summary>
    private void ActiveTreeGold(int howManyGoldHaveToCreate) // 0에서 부터 활성화
    {
        // Requests made during a harvest are dropped. The harvest resets the counts when it
        // finishes.
        if (isCollecting) return;

        for (int i = 0; i < howManyGoldHaveToCreate; i++)
        {
            if (howManyGoldHaveToCreate == 0)
            {
                return;
            }
            else
            {
                roots[j].branches[k].golds[q].SetActive(true);
                floushiedGoldSets.Add(roots[j].branches[k].golds[q]);

                if (DataManager.Instance.treeLevel > sizeUpLimitLevel)
                {
                    if (k > 0)
                    {
                        if (roots[j].branches.Length > k + 1)
                        {
                            k++;
                        }
                        else
                        {
                            k = 0;

                            if (treeAppearanceLevel > j + 1)
                            {
                                j++;
                            }
                            else if (roots[j].branches[k].golds.Length > q + 1)
                            {
                                q++;
                                j = 0;
                            }
                        }

                    }
                    else
                    {
                        if (j == 0 && extraGoldCount == 0)
                        {
                            roots[j].branches[k].golds[q + 8].SetActive(true);
                            floushiedGoldSets.Add(roots[j].branches[k].golds[q + 8]);
                            extraGoldCount++;
                        }
                        else
                        {
                            if (roots[j].branches.Length > k + 1)
                            {
                                k++;
                            }
                            else if (treeAppearanceLevel > j + 1)
                            {
                                j++;
                            }
                            else if (roots[j].branches[k].golds.Length > q + 1)
                            {
                                q++;
                                k = 0;
                                j = 0;
                            }

                            extraGoldCount = 0;
                        }
                    }
                }
                else
                {
                    q++;
                }
            }
        }
    }

    /// <summary>
    /// Ignored while a harvest runs; otherwise it plays the sound and starts the harvest.
    /// </summary>
    public void CollectTreeGold()
    {
        if (isCollecting) return;

        SoundManager.Instance.TreeGoldCollectSound();

        StartCoroutine(CollectTreeGoldAnimation());
    }

    /// <summary>
    /// When gold is shown, records each start position and pushes each gold out to 1.5× its
    /// position, fast then slow. It then pulls all of them to destPos, slow then fast. Payout and
    /// reset run even when no gold is shown.
    /// </summary>
    private IEnumerator CollectTreeGoldAnimation()
    {
        if (floushiedGoldSets.Count > 0)
        {
            isCollecting = true;

            for (int i = 0; i < floushiedGoldSets.Count; i++)
            {
                prevGoldPos.Add(floushiedGoldSets[i].transform.position);
            }



            float lerpVal = 0;
            while (lerpVal <= 1f)
            {
                // This phase runs at twice the speed of the next one. With collectingGoldSpeed 2,
                // it lasts about 0.25 s and the next about 0.5 s.
                lerpVal = lerpVal + Time.deltaTime * collectingGoldSpeed * 2f;
                float interpolation = Mathf.Pow(lerpVal, 0.5f); // Fast to Slow

                for (int i = 0; i < floushiedGoldSets.Count; i++)
                {
                    // Multiplying the position by 1.5 moves each gold away from the world origin.
                    floushiedGoldSets[i].transform.position = Vector3.Lerp(prevGoldPos[i], prevGoldPos[i] * 1.5f, interpolation);
                }

                yield return null;
            }

            lerpVal = 0;
            while (lerpVal <= 1f)
            {
                lerpVal = lerpVal + Time.deltaTime * collectingGoldSpeed;
                float interpolation = Mathf.Pow(lerpVal, 2f); // Slow to Fast

                for (int i = 0; i < floushiedGoldSets.Count; i++)
                {
                    floushiedGoldSets[i].transform.position = Vector3.Lerp(prevGoldPos[i] * 1.5f, destPos, interpolation);
                }

                yield return null;
            }

            SoundManager.Instance.TreeGoldArriveAtUISound();
            isCollecting = false;
        }
        

        goldUIAnimator.SetTrigger("Earn");

        // Restarting the cursor and counters makes the next growth fill the tree from its first
        // gold again.
        j = 0;
        k = 0;
        q = 0;
        extraGoldCount = 0;

        prevHowManyGoldHaveToCreate = 0;
        currentHowManyGoldHaveToCreate = 0;
        additionalHowManyGoldHaveToCreate = 0;

        // The whole amount goes to the player's gold, then the tree amount and its ratio return to
        // zero.
        DataManager.Instance.currentGold += currentHarvestableGoldAmount;
        currentHarvestableGoldAmount = new Lanvabex.Money(0);
        DataManager.Instance.treeFlourishedAmount = 0;

        
        SetHarvestGuageAndText();
        mainManager.ResetText();

        // Indices match because prevGoldPos was filled from floushiedGoldSets in the same order.
        for(int i=0; i<floushiedGoldSets.Count; i++)
        {
            floushiedGoldSets[i].transform.position = prevGoldPos[i];
            floushiedGoldSets[i].SetActive(false);
        }

        floushiedGoldSets.Clear();
        prevGoldPos.Clear();

        // A harvest advances the tutorial from step 2 to step 3.
        if(DataManager.Instance.tutorialOrder == 2)
            DataManager.Instance.tutorialOrder = 3;
    }
}
