/*
 * Runs the main-screen tutorial, opening panel 0, 1 or 7 one second after start, depending on the
 * saved tutorialOrder. Each panel types its sentences one tap at a time, then hands closing to a
 * target button or to the sentence button. Unlike the in-game version, one pair of counters serves
 * all panels. When a panel has no target, order 1 ends by advancing the order to 2, while order 2
 * boosts tree gold collection until it is full and then moves from panel 7 to panel 8.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Tutorial_Main : MonoBehaviour
{
    [System.Serializable]
    public class TutorialItem 
    {
        public GameObject tutorialPanel;
        public GameObject tutorialPointer;
        public Button tutorialSentenceButton;
        public Text tutorialText;
        [TextArea]
        public string[] text_kr;
        [TextArea]
        public string[] text_en;
        public Transform target;
        public Button targetButton;

    }
    private Transform prevParentTransform;
    public TutorialItem[] tutorialItems;
    /// <summary>
    /// Shared by every panel; opening any panel resets them, and the taps of any open panel then
    /// use the new count.
    /// </summary>
    int sentenceMaxCount;
    int sentenceCurrentCount;

    /// <summary>
    /// Kept so that RemoveListener gets the same delegate instance that AddListener received.
    /// </summary>
    UnityAction action;

    int prevSiblingIndex = -1;

    private void Start()
    {
        // Invoke counts scaled time, so this delay stretches when the game is slowed.
        Invoke("TutorialStart", 1f);

    }

   /// <summary>
   /// Order 2 opens panel 7 only once treeLevel is at least 1; any other state opens nothing.
   /// </summary>
   private void TutorialStart()
   {
       if (DataManager.Instance.tutorialOrder == 0)
       {
            SetTutorialValueAndOpenPanel(0);
       }
       else if (DataManager.Instance.tutorialOrder == 1)
       {
            SetTutorialValueAndOpenPanel(1);
       }
       else if (DataManager.Instance.tutorialOrder == 2 && DataManager.Instance.treeLevel>=1)
       {
            SetTutorialValueAndOpenPanel(7);
       }

   }

    

    /// <summary>
    /// Resets the shared count and shows sentence 0 at once; text_kr must hold at least one
    /// sentence.
    /// </summary>
    public void SetTutorialValueAndOpenPanel(int tutorialNumber)
    {
        tutorialItems[tutorialNumber].tutorialSentenceButton.onClick.AddListener(()=> ClickNextSentence(tutorialNumber));

        sentenceMaxCount = tutorialItems[tutorialNumber].text_kr.Length;
        sentenceCurrentCount = 0;

        tutorialItems[tutorialNumber].tutorialPanel.SetActive(true);
        ClickNextSentence(tutorialNumber);
    }




    public void ClickNextSentence(int tutorialNumber){
        // Stops a sentence still typing, so that two coroutines never append to one Text.
        StopAllCoroutines();
        if (SaveAndLoad.languageNum == 1) 
        {
            StartCoroutine(TypeSentence(tutorialItems[tutorialNumber].tutorialText, tutorialItems[tutorialNumber].text_kr[sentenceCurrentCount]));
        } 
        else 
        {
                StartCoroutine(TypeSentence(tutorialItems[tutorialNumber].tutorialText, tutorialItems[tutorialNumber].text_en[sentenceCurrentCount]));
        }

        sentenceCurrentCount++;
        // With two sentences, opening shows index 0 and one tap shows index 1; count 2 then
        // triggers EndOfSentence.
        if(sentenceCurrentCount >= sentenceMaxCount)  EndOfSentence(tutorialNumber);
    }




    /// <summary>
    /// A target button, if set, becomes the close control; without a target, the tutorial order
    /// chooses what happens.
    /// </summary>
    public void EndOfSentence(int tutorialNumber)
    {
        tutorialItems[tutorialNumber].tutorialSentenceButton.enabled=false;
        if(tutorialItems[tutorialNumber].tutorialPointer!=null)
            tutorialItems[tutorialNumber].tutorialPointer.SetActive(true);
        if(tutorialItems[tutorialNumber].target!=null)
            MoveToLastSibling(tutorialItems[tutorialNumber].target, tutorialItems[tutorialNumber].tutorialPanel);


        action = () => CloseTutorialPanel(tutorialNumber);

        if(tutorialItems[tutorialNumber].targetButton != null)
            tutorialItems[tutorialNumber].targetButton.onClick.AddListener(action);


        // The sentence button becomes the close button, and the order moves to 2 at once, before
        // the player taps.
        if((tutorialItems[tutorialNumber].target == null) && DataManager.Instance.tutorialOrder == 1)
        {
            tutorialItems[tutorialNumber].tutorialSentenceButton.onClick.RemoveAllListeners();
            tutorialItems[tutorialNumber].tutorialSentenceButton.onClick.AddListener(action);
            tutorialItems[tutorialNumber].tutorialSentenceButton.enabled=true;
            EndFlagOfSecondTutorial();
        } 
        else if((tutorialItems[tutorialNumber].target == null) && DataManager.Instance.tutorialOrder == 2)
        {
            // The sentence button stays disabled; the coroutine closes the panel itself.
            StartCoroutine(TreeCollectSpeedUpForTutorial());
        }
    }


 
   /// <summary>
   /// Unlike the in-game version, closing here leaves the time scale alone.
   /// </summary>
   public void CloseTutorialPanel(int tutorialNumber)
    {
        tutorialItems[tutorialNumber].tutorialPanel.SetActive(false);

        if(tutorialItems[tutorialNumber].targetButton != null)
            tutorialItems[tutorialNumber].targetButton.onClick.RemoveListener(action);

        if(tutorialItems[tutorialNumber].target!=null)
            ReturnToOriginalPosition(tutorialItems[tutorialNumber].target);
    }

    private void EndFlagOfSecondTutorial()
    {
        DataManager.Instance.tutorialOrder = 2;
    }





    /// <summary>
    /// Sets treeCollectGoldBoost to 2000 and polls every 0.1 s of scaled time until the current
    /// harvestable gold reaches the maximum. It then restores the boost to 1 and moves from panel 7
    /// to panel 8.
    /// </summary>
    IEnumerator TreeCollectSpeedUpForTutorial()
    {
        
        yield return new WaitForSeconds(1f);
        // Found by object name, so the scene needs an object called TreeManager that holds this
        // component.
        TreeManager treeManager = GameObject.Find("TreeManager").GetComponent<TreeManager>();
        treeManager.treeCollectGoldBoost = 2000;
        
        while(treeManager.maxHarvestableGoldAmount > treeManager.currentHarvestableGoldAmount)
        {
            yield return new WaitForSeconds(0.1f);
        }
        treeManager.treeCollectGoldBoost = 1;
        CloseTutorialPanel(7);
        SetTutorialValueAndOpenPanel(8);
    }




    /// <summary>
    /// Records the target's parent and index, then makes it the panel's first child, drawn above
    /// the panel's own graphic.
    /// </summary>
    private void MoveToLastSibling(Transform targetButton, GameObject tutorialPanel) 
    {
        prevParentTransform = targetButton.parent;

        prevSiblingIndex = targetButton.GetSiblingIndex();

        targetButton.SetParent(tutorialPanel.transform);

        targetButton.SetAsFirstSibling();

    }


    private void ReturnToOriginalPosition(Transform targetButton)
    {
        // With nothing borrowed, it returns and leaves the target as it is.
        if (prevParentTransform == null) 
        {
            return; 
        }

        targetButton.SetParent(prevParentTransform);
        targetButton.SetSiblingIndex(prevSiblingIndex);

        prevParentTransform = null;
        prevSiblingIndex = -1;
    }

    /// <summary>
    /// Uses scaled WaitForSeconds, so, unlike the in-game version, typing stalls while the time
    /// scale is 0.
    /// </summary>
    IEnumerator TypeSentence(Text dialogue, string sentence)
    {
        dialogue.text = string.Empty;

        foreach (char letter in sentence.ToCharArray())
        {
            SoundManager.Instance.TypingSound();
            dialogue.text += letter;
            yield return new WaitForSeconds(0.03f);  // Adjust the speed as necessary
        }
    }
}
