/*
 * Runs the menus, the in-play coin and star HUD, and the end-of-round and revive panels as a
 * singleton. Static fields survive scene reloads: RestartLavel and PlayNextLevel set
 * isLevelRestarting and reload scene 0, and Awake then skips the menus and reselects the stored
 * round. LevelFailed acts once per failure. If a rewarded video is available and unused, it shows
 * a three-second revive countdown; otherwise it shows the failed panel and a paced interstitial.
 * Tutorial and sound toggles come from PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public static UIManager _instance = null;

    public int selectedLevel;
    public int selectedRound;

    /// <summary>
    /// Static copies of the selection that outlive LoadScene, while the instance fields start fresh
    /// in the reloaded scene.
    /// </summary>
    public static int selectedGlobalLevel;
    public static int selectedGlobalRound;

    /// <summary>
    /// Set just before a reload and cleared by the next Awake, so it affects one scene load only.
    /// </summary>
    public static bool isLevelRestarting;


    [Header("Level selection")]
    public GameObject roundselectionPanel;
    public GameObject levelSelectionPanel;
    public GameObject gamePlayUI;
    public GameObject loadingUI;
    public GameObject mainmenuPanel;
    public GameObject tutorialPanel;
    public GameObject levelCompletedGlow;
    public Button playNextRoundbtn;
    [Header("Stars syetem")]
    public List<GameObject> coinsUI = new List<GameObject>();
    /// <summary>
    /// starGO1-3 are the end-of-round stars animated by ShowStars; uiStarGO1-3 are the in-play HUD
    /// slots that EarnedAStar flies stars into.
    /// </summary>
    public GameObject starGO1, starGO2, starGO3, uiStarGO1, uiStarGO2, uiStarGO3;
    public GameObject sfxOnGO, sfxOffGO, musicOnGO, musicOffGO;
    public Text countdownTimerText;
    public GameObject gameOverPanel;
    public GameObject gameFailedPanel;
    public GameObject lockInstructionPanel;
    public GameObject revivePanel;
    public GameObject watchAdPanel;
    public GameObject rewardPanel;
    /// <summary>
    /// Per scene instance, so the revive offer can be used once per scene load.
    /// </summary>
    private bool hasSeenAds;

    /// <summary>
    /// Static, so the interstitial pacing counts game overs across reloads.
    /// </summary>
    private static int gameOverCount;

    private bool starsAreNotCompleted;
    /// <summary>
    /// Guards LevelFailed so one failure opens the revive flow only once until the countdown or a
    /// rewarded video clears it.
    /// </summary>
    private bool isLevelFailed;
    void Awake()
    {
        _instance = this;

        //if we have restarted then we will start the game
        if(isLevelRestarting == true){
            isLevelRestarting = false;
            // Restores the selection from the statics, and SelectRound then starts play directly.
            selectedLevel = selectedGlobalLevel;
            selectedRound = selectedGlobalRound;
            mainmenuPanel.SetActive(false);
            loadingUI.SetActive(false);
            SelectRound(selectedRound);
        }
        InitialSoundSfxCheck();
        // ChangeBGSoundVol runs 0.1 s later rather than during Awake.
        Invoke("ChangeBGSoundVol",0.1f);
        
    }
    void ChangeBGSoundVol()
    {
        SoundManager._instance.ChangeVolumeTo50("BGMMainmenu");
    }
    /// <summary>
    /// All three stars are hidden first, then 1, 2 or 3 are animated with delays of 0, 0.75 and 1.4
    /// s; counts above 3 show three, and 0 shows none.
    /// </summary>
    public void ShowStars()
    {
        int starCount = GameManager._instance.currentStarcount;
        starGO1.SetActive(false);starGO2.SetActive(false);starGO3.SetActive(false);
        if(starCount == 1)
        {
            TweenStar(starGO1, 0,1);
        }
        else if(starCount == 2)
        {
            TweenStar(starGO1, 0, 1);
            TweenStar(starGO2, 0.75f, 2);
        }
        else if(starCount >= 3)
        {
            TweenStar(starGO1, 0, 1);
            TweenStar(starGO2, 0.75f, 2);
            TweenStar(starGO3, 1.4f,3);
        }
    }

    public void EarnedAStar(Vector3 starWorldPos)
    {
        // The star flies from its screen position to its HUD slot: the slot position is saved, the
        // icon jumps to the star and then moves back over 1 s. A count above 3 animates nothing.
        Vector3 starPos = Camera.main.WorldToScreenPoint(starWorldPos);
        int starCount = GameManager._instance.currentStarcount;
        if (starCount == 1)
        {
            Vector3 slotPos = uiStarGO1.transform.position;
            uiStarGO1.transform.position = starPos;
            uiStarGO1.SetActive(true);
            LeanTween.move(uiStarGO1,slotPos, 1);
        }
        else if (starCount == 2)
        {
            Vector3 slotPos = uiStarGO2.transform.position;
            uiStarGO2.transform.position = starPos;
            uiStarGO2.SetActive(true);
            LeanTween.move(uiStarGO2, slotPos, 1);
        }
        else if (starCount == 3)
        {
            Vector3 slotPos = uiStarGO3.transform.position;
            uiStarGO3.transform.position = starPos;
            uiStarGO3.SetActive(true);
            LeanTween.move(uiStarGO3, slotPos, 1);
        }
    }

    /// <summary>
    /// Scales from 3x down to 0.7x over 0.35 s after the delay, showing the star when the tween
    /// starts, then plays that star's sound and settles at 1x over 0.15 s; the third star also
    /// switches on the glow.
    /// </summary>
    void TweenStar(GameObject str, float delayTime,int starNum)
    {
        str.transform.localScale = Vector3.one * 3f;
        LeanTween.scale(str, Vector3.one * 0.7f, 0.35f).setDelay(delayTime).setOnStart(() =>
        {
            str.SetActive(true);
        }).setOnComplete(() =>
        {
            if (starNum == 1)
            {
                SoundManager._instance.Play("Star1");
            }
            else if (starNum == 2)
            {
                SoundManager._instance.Play("Star2");
            }
            else if (starNum == 3)
            {
                SoundManager._instance.Play("Star3");
                levelCompletedGlow.SetActive(true);
            }
            LeanTween.scale(str, Vector3.one, 0.15f).setOnComplete(()=> {
                if(starNum == 3)
                {
                    levelCompletedGlow.SetActive(true);
                }
            });
        });
    }
    /// <summary>
    /// Everything is hidden and then the first newCoinCount icons are shown, so a count larger than
    /// coinsUI.Count throws.
    /// </summary>
    public void CoinsRemaining(int newCoinCount)
    {
        for (int i = 0; i < coinsUI.Count; i++)
        {
            coinsUI[i].SetActive(false);
        }
        for (int i = 0; i < newCoinCount; i++)
        {
            coinsUI[i].SetActive(true);
        }
    }

    public void StartGame()
    {
        // Aiming is set before the state change, because assigning Intro starts the camera intro
        // at once.
        PlayerController._instance.StartGame();
        GameManager.MyGameState = GameState.Intro;
    }

    public void RestartGame()
    {
        // Leaves isLevelRestarting unset, so the reloaded scene shows the menus.
        SceneManager.LoadScene(0);
    }
    public void PlayNextLevel()
    {
        // starsAreNotCompleted comes from LevelCompleted when the next round is still locked.
        // Otherwise the stored round advances, for example from 4 to 5, before the reload.
        if (starsAreNotCompleted)
        {
            //if player is attempting to move on without completing stars
            lockInstructionPanel.SetActive(true);
        }
        else
        {
            selectedGlobalRound++;
            RestartLavel();
        }
    }

    public void RestartLavel()
    {
        isLevelRestarting = true;
        SceneManager.LoadScene(0);
    }

    public void ShowRevivePanel()
    {
        
        // The revive offer needs an available video and one not already used in this scene.
        if(AdsManager._instance.HasVideoAdAvailable() && hasSeenAds == false)
        {
            revivePanel.SetActive(true);
            watchAdPanel.SetActive(true);
            rewardPanel.SetActive(false);    
            StartCoroutine(CountdownTimerRoutine());
        }
        else
        {
            revivePanel.SetActive(false);
            gameFailedPanel.SetActive(true);
            ShowInterstitialAds();
        }
    }

    public void ShowInterstitialAds()
    {
        gameOverCount++;
        // The counter rises on every call. Rounds below 7 show an interstitial on every second
        // game over, such as the 2nd and 4th; round 7 and later show one every time.
        if (gameOverCount % 2 == 0 && selectedRound < 7)
        {
            AdsManager._instance.ShowInterstitial();
        }
        else if (selectedRound >= 7)
        {
            AdsManager._instance.ShowInterstitial();
        }
    }

    public void SkipedTheRevivePanel()
    {
        // The countdown would otherwise end this game over a second time.
        StopAllCoroutines();
        revivePanel.SetActive(false);
        gameFailedPanel.SetActive(true);
        ShowInterstitialAds(); 
    }

    /// <summary>
    /// Realtime waits are not affected by Time.timeScale. When the countdown ends without a choice,
    /// it falls through to the failed panel, and clearing isLevelFailed lets a later failure be
    /// handled again.
    /// </summary>
    IEnumerator CountdownTimerRoutine()
    {
        countdownTimerText.text = "3";
        yield return new WaitForSecondsRealtime(1);
        countdownTimerText.text = "2";
        SoundManager._instance.Play("CoinWithGlass");
        yield return new WaitForSecondsRealtime(1);
        countdownTimerText.text = "1";
        SoundManager._instance.Play("CoinWithGlass");
        yield return new WaitForSecondsRealtime(1);
        SoundManager._instance.Play("CoinWithGlass");
        isLevelFailed = false;
        revivePanel.SetActive(false);
        gameFailedPanel.SetActive(true);
        ShowInterstitialAds();
    }

    public void ShowRewardedVideo()
    {
        isLevelFailed = false;
        // Stops the countdown so it cannot close the revive panel while the video plays.
        StopAllCoroutines();
        AdsManager._instance.ShowRewardBasedVideo();
    }

    public void RewardThePlayer()
    {
        watchAdPanel.SetActive(false);
        rewardPanel.SetActive(true);
        // Blocks a second revive offer in this scene.
        hasSeenAds = true;
        StartCoroutine(HidePanelAfterRewardingPlayer());
        GameManager._instance.Add2CoinsAsReward();
        // The HUD is set to show two coin icons.
        CoinsRemaining(2);
        GameManager.MyGameState = GameState.GamePlay;
        PlayerController._instance.StartAiming();
    }

    /// <summary>
    /// Uses scaled time, unlike the countdown.
    /// </summary>
    IEnumerator HidePanelAfterRewardingPlayer()
    {
        yield return new WaitForSeconds(2);
        revivePanel.SetActive(false);
    }

    public void LevelCompleted()
    {
        starsAreNotCompleted = false;
        // Round 9 and above are treated as the last round, so the next button is disabled.
        if (selectedRound >= 9)
        {
            playNextRoundbtn.interactable = false;
        }
        // Below that, a next round that is still locked means fewer than three stars, and
        // PlayNextLevel will show the lock instruction.
        if(selectedRound < 9 &&  !GameManager._instance.IsRoundUnlock(selectedLevel, selectedRound+1))
        {
            starsAreNotCompleted = true;
        }
        GameManager.MyGameState = GameState.GameOver;
        gameOverPanel.SetActive(true);
        // The stars appear 0.7 s after the panel opens.
        Invoke("ShowStars",0.7f);
    }
    public void LevelFailed()
    {
        if(isLevelFailed == false)
        {
            isLevelFailed = true;
            ShowRevivePanel();
        }
        
    }
    public void SelectLevel(int levelIndex)
    {
        selectedLevel = levelIndex;
        roundselectionPanel.SetActive(true);
    }

    public void SelectRound(int roundIndex)
    {
        // Kept in the statics so that a restart or next-round reload can return to this selection.
        selectedGlobalLevel = selectedLevel;
        selectedGlobalRound = roundIndex;
        selectedRound = roundIndex;
        // The round must be selected before StartGame, because the intro reads the selected
        // round's camera values.
        GameManager._instance.SelectLevelAndRound(selectedLevel,selectedRound);
        StartGame();
        levelSelectionPanel.SetActive(false);
        roundselectionPanel.SetActive(false);
        gamePlayUI.SetActive(true);
        // The tutorial reappears on every round start until SeenTheTutorial stores its flag.
        if(PlayerPrefs.GetInt("SeenTutorial",0) == 0)
        {
            tutorialPanel.SetActive(true);
        }
    }

    public void SeenTheTutorial()
    {
        PlayerPrefs.SetInt("SeenTutorial",1);
    }

    public void InitialSoundSfxCheck()
    {
        // Both toggle pairs are hidden, then one icon of each is shown; a missing key defaults to
        // 1 and reads as on.
        sfxOffGO.SetActive(false); sfxOnGO.SetActive(false); musicOffGO.SetActive(false);musicOnGO.SetActive(false);
        if (PlayerPrefs.GetInt("IsSfxOn", 1) == 1)
        {
            //if sound is turned on
            sfxOnGO.SetActive(true);
        }
        else
        {
            sfxOffGO.SetActive(true);
        }
        if (PlayerPrefs.GetInt("IsMusicOn", 1) == 1)
        {
            //if sound is turned on
            musicOnGO.SetActive(true);
        }
        else
        {
            musicOffGO.SetActive(true);
        }
    }

    public void RemoveAdBought()
    {
        PlayerPrefs.SetInt("isAdsRemoved", 1);
    }

    public void RateUsLink()
    {
        // Opens the fixed store page for the game.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game");
    }
}
