/*
 * Handles the pause and options panel. Update turns the Escape key into opening the panel, closing
 * it, or closing the main shop panel. Opening stops time through SaveAndLoad, and resuming or
 * going back to the main menu restores it. The BGM and SFX buttons flip the flags stored in
 * DataManager, set the matching SoundManager source volume to 0 or 1, and show a star while that
 * sound is on.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OptionManager : MonoBehaviour
{
    public GameObject optionPanel;
    [HideInInspector]
    public bool cantOpenOptionPanel;

    public GameObject sfxStar;
    public GameObject bgmStar;

    /// <summary>
    /// True while this manager has the panel open. Update uses it to tell its own pause apart from
    /// time stopped by something else.
    /// </summary>
    bool openOptionPanel;

    void Update()
    {
        if (Input.GetKeyDown("escape"))
        {
            // Because && binds tighter than ||, the first clause means time is stopped but not by
            // this panel. Escape is also ignored while other code sets cantOpenOptionPanel, during
            // tutorial steps 0 and 1, and while a box is opening.
            if ((Time.timeScale == 0 && openOptionPanel == false || cantOpenOptionPanel || DataManager.Instance.tutorialOrder == 0
                || BoxOpenManager.boxOpening || DataManager.Instance.tutorialOrder == 1))
            {
                return;
            }
            else
            {
                GameObject mainManagerObject = GameObject.Find("MainManager");
                // While the main shop panel is open, Escape closes the shop and does not open the
                // options.
                if (mainManagerObject != null && mainManagerObject.GetComponent<MainManager>().mainShopPanel.activeSelf && openOptionPanel == false)
                {
                    mainManagerObject.GetComponent<MainManager>().CloseMainShopPanel();
                    return;
                }

                if (openOptionPanel == false)
                {
                    ClickOption();
                }
                else
                {
                    ClickResumeButton();
                }
            }
        }
    }


    public void ClickOption()
    {
        // Blocks opening the panel during tutorial step 0 even when it is opened by a button click
        // rather than by Escape.
        if (DataManager.Instance.tutorialOrder == 0)
        {
            return;
        }

        openOptionPanel = true;
        SaveAndLoad.Instance.TimeScaleStopController();

        SoundManager.Instance.ClickSound();
        optionPanel.SetActive(true);
        // Sets the stars from the stored flags each time the panel opens, so they match even if
        // the flags were changed elsewhere.
        SetSoundButton();
    }

    public void ClickResumeButton()
    {
        openOptionPanel = false;

        SoundManager.Instance.ClickSound();
        optionPanel.SetActive(false);
        SaveAndLoad.Instance.TimeScaleRestoreController();
    }

    public void ClickBackToMainButton()
    {
        // Time is restored before the game ends, so the end sequence does not run while time is
        // stopped.
        SaveAndLoad.Instance.TimeScaleRestoreController();
        optionPanel.SetActive(false);
        GameManager gm = GameObject.Find("GameManager").GetComponent<GameManager>();

        // Which end method runs depends on GameManager's continueActivated flag.
        if (gm.continueActivated == false)
        {
            gm.GameEnd(false);
        }
        else
        {
            gm.PlayerDeadWhenClickContinueButton();
        }
    }

    void SetSoundButton()
    {
        if (DataManager.Instance.bgmOff == false)
        {
            bgmStar.SetActive(true);
        }
        else
        {
            bgmStar.SetActive(false);
        }

        if (DataManager.Instance.sfxOff == false)
        {
            sfxStar.SetActive(true);
        }
        else
        {
            sfxStar.SetActive(false);
        }
    }

    public void ClickSFXButton()
    {
        if (DataManager.Instance.sfxOff == false)
        {
            DataManager.Instance.sfxOff = true;
            // The volume is only set to 0 or 1, so any other level on the source is replaced on
            // each toggle.
            SoundManager.Instance.SFXSource.volume = 0;
            sfxStar.SetActive(false);
        }
        else
        {
            DataManager.Instance.sfxOff = false;
            SoundManager.Instance.SFXSource.volume = 1;
            sfxStar.SetActive(true);
        }
    }

    public void ClickBGMButton()
    {
        if (DataManager.Instance.bgmOff == false)
        {
            DataManager.Instance.bgmOff = true;
            SoundManager.Instance.BGMSource.volume = 0;
            bgmStar.SetActive(false);
        }
        else
        {
            DataManager.Instance.bgmOff = false;
            SoundManager.Instance.BGMSource.volume = 1;
            bgmStar.SetActive(true);
        }
    }

    public void QuitGame()
    {
        SaveAndLoad.Instance.ExitGame();
    }
}
