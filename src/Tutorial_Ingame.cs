/*
 * Runs in-game tutorial panels that type out localized sentences one tap at a time and then point
 * the player at a UI element. Opening a panel shows its first sentence, and each tap on the
 * sentence button shows the next one. Once the last sentence starts, EndOfSentence gives the close
 * action to the target button, or to the sentence button when there is none. Sentence progress is
 * tracked per panel number, but the borrowed target's old position and the close action live in
 * single shared fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Tutorial_Ingame : MonoBehaviour
{
    /// <summary>
    /// Settings for one panel, filled in the inspector; text_en is read with text_kr's indexes, so
    /// it needs at least as many entries.
    /// </summary>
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

    /// <summary>
    /// Together with prevSiblingIndex, this records where the one currently borrowed target came
    /// from; null and -1 mean nothing is borrowed.
    /// </summary>
    private Transform prevParentTransform;
    public TutorialItem[] tutorialItems;
    // Kept per panel, so panels opened in the same frame each read their own sentences.
    Dictionary<int, int> sentenceMaxCount = new Dictionary<int, int>();
    Dictionary<int, int> sentenceCurrentCount = new Dictionary<int, int>();

    /// <summary>
    /// Kept so that RemoveListener gets the same delegate instance that AddListener received; a new
    /// lambda would not match it.
    /// </summary>
    UnityAction action;

    int prevSiblingIndex = -1;

    public GameObject tutorialTouch;
    public GameObject pauseButton;

    void Start()
    {
        // Order 0 shows the touch overlay, which stays until panel 0 or 4 closes.
        if (DataManager.Instance.tutorialOrder == 0)
        {
            tutorialTouch.SetActive(true);
            pauseButton.SetActive(false);
        }
        
    }


    /// <summary>
    /// Resets this panel's count and shows sentence 0 at once; text_kr must hold at least one
    /// sentence, because index 0 is read before any bound check.
    /// </summary>
    public void SetTutorialValueAndOpenPanel(int tutorialNumber)
    {
        tutorialItems[tutorialNumber].tutorialSentenceButton.onClick.AddListener(()=> ClickNextSentence(tutorialNumber));

        sentenceMaxCount[tutorialNumber] = tutorialItems[tutorialNumber].text_kr.Length;
        sentenceCurrentCount[tutorialNumber] = 0;

        tutorialItems[tutorialNumber].tutorialPanel.SetActive(true);
        ClickNextSentence(tutorialNumber);
    }




    public void ClickNextSentence(int tutorialNumber){
        // Stops a sentence that is still typing, so that two coroutines never append to the same
        // Text.
        StopAllCoroutines();
        // Language 1 selects the Korean array; any other value selects English.
        if (SaveAndLoad.languageNum == 1) 
        {
            StartCoroutine(TypeSentence(tutorialItems[tutorialNumber].tutorialText, tutorialItems[tutorialNumber].text_kr[sentenceCurrentCount[tutorialNumber]]));
        } 
        else 
        {
                StartCoroutine(TypeSentence(tutorialItems[tutorialNumber].tutorialText, tutorialItems[tutorialNumber].text_en[sentenceCurrentCount[tutorialNumber]]));
        }

        // With three sentences, opening shows index 0 (count 1), and taps show indexes 1 and 2; at
        // count 3, EndOfSentence runs while the last sentence is still typing.
        sentenceCurrentCount[tutorialNumber]++;
        if(sentenceCurrentCount[tutorialNumber] >= sentenceMaxCount[tutorialNumber])  EndOfSentence(tutorialNumber);
    }




    /// <summary>
    /// Disables the sentence button until a close action is wired, then shows the pointer and lifts
    /// the target into the panel.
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


        // The sentence button's ClickNextSentence listener is dropped, so its next tap only closes
        // the panel.
        if(tutorialItems[tutorialNumber].targetButton == null){
            tutorialItems[tutorialNumber].tutorialSentenceButton.onClick.RemoveAllListeners();
            tutorialItems[tutorialNumber].tutorialSentenceButton.onClick.AddListener(action);
            tutorialItems[tutorialNumber].tutorialSentenceButton.enabled=true;
        }
    }


 
   public void CloseTutorialPanel(int tutorialNumber)
    {
        tutorialItems[tutorialNumber].tutorialPanel.SetActive(false);

        if(tutorialItems[tutorialNumber].targetButton != null)
            tutorialItems[tutorialNumber].targetButton.onClick.RemoveListener(action);

        if(tutorialItems[tutorialNumber].target!=null)
            ReturnToOriginalPosition(tutorialItems[tutorialNumber].target);

        // Panels 0 to 5 restore the time scale; panels 0 and 4 also hide the touch overlay.
        switch(tutorialNumber){
            case 0:
                SaveAndLoad.Instance.TimeScaleRestoreController();
                tutorialTouch.SetActive(false);
                break;
            case 1:
                SaveAndLoad.Instance.TimeScaleRestoreController();
                break;
            case 2:
                SaveAndLoad.Instance.TimeScaleRestoreController();
                break;
            case 3:
                SaveAndLoad.Instance.TimeScaleRestoreController();
                break;
            case 4:
                SaveAndLoad.Instance.TimeScaleRestoreController();
                tutorialTouch.SetActive(false);
                break;
            case 5:
                SaveAndLoad.Instance.TimeScaleRestoreController();
                break;
        }
    }







    /// <summary>
    /// Records the target's parent and index, then makes it the panel's first child, which draws
    /// over the panel's own graphic but under its other children.
    /// </summary>
    private void MoveToLastSibling(Transform targetButton, GameObject tutorialPanel) 
    {
        prevParentTransform = targetButton.parent;

        prevSiblingIndex = targetButton.GetSiblingIndex();

        targetButton.SetParent(tutorialPanel.transform);

        targetButton.SetAsFirstSibling();

    }


    /// <summary>
    /// Returns at once when nothing is borrowed, so a second call leaves the target where it is.
    /// </summary>
    private void ReturnToOriginalPosition(Transform targetButton)
    {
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
    /// Appends one character, with a typing sound, every 0.03 s of real time, so the time scale
    /// does not change its speed; 20 characters take about 0.6 s.
    /// </summary>
    IEnumerator TypeSentence(Text dialogue, string sentence)
    {
        dialogue.text = string.Empty;

        foreach (char letter in sentence.ToCharArray())
        {
            SoundManager.Instance.TypingSound();
            dialogue.text += letter;
            yield return new WaitForSecondsRealtime(0.03f);  // Adjust the speed as necessary
        }
    }
}
