/*
 * Holds the level and round data and decides each round's outcome. LevelManager, SingleLevel and
 * SingleRound are serialized lists of scene objects: selecting a level hides every environment and
 * round, then shows the chosen one. SingleRound stores unlock state and best star count in
 * PlayerPrefs. The GameManager singleton runs the camera intro when the state becomes Intro and
 * does the coin and pot bookkeeping after each shot. A level and round must be selected first,
 * because almost every method reads levelManager.currentLevel.selectedRound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum GameState
{
    MainMenu =0,
    GamePlay =1,
    GameOver =2,
    Intro =3
}

[Serializable]
public class LevelManager
{
    public SingleLevel currentLevel;
    public List<SingleLevel> myLevels = new List<SingleLevel>();

    /// <summary>
    /// The reset must come first so that only one level environment and one round stay active. For
    /// example, (1, 2) hides everything and then shows level 1's environment and its round 2.
    /// </summary>
    public void SelectLevelAndRound(int levelIndex, int roundIndex)
    {
        ResetLevels();
        SelectLevel(levelIndex);
        SelectRound(roundIndex);
    }

    public void ResetLevels()
    {
        for (int i = 0; i < myLevels.Count; i++)
        {
            for (int j = 0; j < myLevels[i].myRounds.Count; j++)
            {
                myLevels[i].myRounds[j].myRound.SetActive(false);
            }
            myLevels[i].levelEnv.SetActive(false);

            
        }

    }

    void SelectLevel(int levelIndex)
    {
        // An index outside myLevels throws from the list indexer.
        currentLevel = myLevels[levelIndex];
        currentLevel.levelEnv.SetActive(true);
    }

    void SelectRound(int roundIndex)
    {
        currentLevel.SelectRound(roundIndex);
    }
    
}

[Serializable]
public class SingleLevel
{
    public GameObject levelEnv;
    public List<SingleRound> myRounds = new List<SingleRound>();

    public SingleRound selectedRound;

    public void SelectRound(int roundIndex)
    {
        selectedRound = myRounds[roundIndex];
        selectedRound.myRound.SetActive(true);
    }
}

[Serializable]
public class SingleRound
{
    public GameObject myRound;
    /// <summary>
    /// levelIndex and roundIndex build the PlayerPrefs keys; level 1 round 2, for instance, uses
    /// "Level1Round2IsUnlocked" and "Level1Round2StarsEarned", so each pair must be unique.
    /// </summary>
    public int roundIndex;
    public int levelIndex;

    [Header("Intro Information")]
    public bool hasIntro;
    /// <summary>
    /// Camera x positions for the intro: it pans from introStartPosX to introEndPosX, then on to
    /// finalPosX.
    /// </summary>
    public float introStartPosX;
    public float introEndPosX;
    public float finalPosX;

    /// <summary>
    /// Lowered by CoinShot and raised by 2 with each ad reward.
    /// </summary>
    public int totalCoinsAvailable = 2;
    /// <summary>
    /// Lowered by each pot; the round is complete when it reaches zero.
    /// </summary>
    public int totalPotables = 1;

    public float startingCameraSize = 8;
    public float endingCameraSize = 12;

    public bool IsUnlocked()
    {
        // The first round of every level is unlocked as a side effect of checking it.
        if(roundIndex == 0)
        {
            UnlockRound();
        }
        return PlayerPrefs.GetInt("Level"+levelIndex+"Round"+roundIndex+"IsUnlocked", 0) == 1;
    }

    public void UnlockRound()
    {
        PlayerPrefs.SetInt("Level" + levelIndex + "Round" + roundIndex + "IsUnlocked", 1);
    }

    public int GetStarsEarned()
    {
        return PlayerPrefs.GetInt("Level" + levelIndex + "Round" + roundIndex + "StarsEarned", 0);
    }

    public void SetStarsEarned(int starCount)
    {
        // Only a better result is stored. The comparison runs before the cap: with 2 stored, 5 is
        // capped and saved as 3; with 3 stored, 5 rewrites 3; and 1 returns without writing.
        if(starCount <= GetStarsEarned())
        {
            return;
        }

        if(starCount >=3)
        {
            starCount = 3;
        }

        PlayerPrefs.SetInt("Level" + levelIndex + "Round" + roundIndex + "StarsEarned", starCount);
    }

}

public class GameManager : MonoBehaviour
{
    public static GameManager _instance;
    public LevelManager levelManager = new LevelManager();

    public int currentStarcount;
    private GameState myGameState;
    /// <summary>
    /// Static access goes through _instance, so it only works after Awake. Assigning Intro starts
    /// the camera intro, and any other value only stores the state.
    /// </summary>
    public static GameState MyGameState
    {
        get { return _instance.myGameState; }
        set
        {
            _instance.myGameState = value;

            if (value == GameState.Intro)
            {
                _instance.StartIntroOfRound();
            }
        }
    }
    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// The camera is snapped to the starting size and x first. After a 1 s delay it pans for 2 s to
    /// introEndPosX. Then, after 0.5 s, the pan to finalPosX and the zoom to endingCameraSize run
    /// together for 1 s each, and the zoom's completion switches the state to GamePlay.
    /// </summary>
    public void StartIntroOfRound()
    {
        
        CameraController._instance.ChangeCameraSize(levelManager.currentLevel.selectedRound.startingCameraSize);
        CameraController._instance.ChangeCameraXPos(levelManager.currentLevel.selectedRound.introStartPosX);
        LeanTween.value(levelManager.currentLevel.selectedRound.introStartPosX, levelManager.currentLevel.selectedRound.introEndPosX, 2f).setDelay(1f).setOnUpdate((float val) =>
        {
            CameraController._instance.ChangeCameraXPos(val);
        }).setOnComplete(() =>{
            LeanTween.value(levelManager.currentLevel.selectedRound.introEndPosX, levelManager.currentLevel.selectedRound.finalPosX, 1f).setDelay(0.5f).setOnUpdate((float val) =>
            {
                CameraController._instance.ChangeCameraXPos(val);
            });
            LeanTween.value(levelManager.currentLevel.selectedRound.startingCameraSize, levelManager.currentLevel.selectedRound.endingCameraSize, 1f).setDelay(0.5f).setOnUpdate((float val) =>
            {
                CameraController._instance.ChangeCameraSize(val);
            }).setOnComplete(()=>
            {
                MyGameState = GameState.GamePlay;
            }) ;
        });
    }

    /// <summary>
    /// Only the counter changes here; UIManager.RewardThePlayer updates the coin icons.
    /// </summary>
    public void Add2CoinsAsReward()
    {
        levelManager.currentLevel.selectedRound.totalCoinsAvailable += 2;
    }

    public void AddStar()
    {
        Debug.Log("Star added");
        currentStarcount++;
    }

    public bool IsRoundUnlock(int levelNum, int roundNum)
    {
        return levelManager.myLevels[levelNum].myRounds[roundNum].IsUnlocked();
    }

    public void VelocityToApply(Vector3 velocity)
    {
        // With no coins left the shot is dropped without any feedback.
        if (levelManager.currentLevel.selectedRound.totalCoinsAvailable > 0)
        {
            GameController._instance.ShotCoin(velocity);
        }
    }
    
    public void SelectLevelAndRound(int selectedLevelIndex, int selectedRoundIndex)
    {
        levelManager.SelectLevelAndRound(selectedLevelIndex,selectedRoundIndex);
    }

    public void CoinShot()
    {
        // Counts coins still in flight; a pot or a miss decrements it, so game over waits until every
        // flown coin has settled.
        coinCountForFailed++;
        Debug.Log("CoinShot");
        levelManager.currentLevel.selectedRound.totalCoinsAvailable--;
        UIManager._instance.CoinsRemaining(this.levelManager.currentLevel.selectedRound.totalCoinsAvailable);
    }

    public void SuccessfullyPotted()
    {
        Debug.Log("SuccessfullyPotted");
        // Each potted coin takes one potable; the round is complete at zero. With targets left but
        // no coins, the round fails.
        coinCountForFailed--;
        levelManager.currentLevel.selectedRound.totalPotables--;
        if (levelManager.currentLevel.selectedRound.totalPotables <= 0)
        {
            // SetStarsEarned keeps the best result, and only three stars unlock the next round,
            // which UIManager.LevelCompleted checks to block the next-round button.
            levelManager.currentLevel.selectedRound.SetStarsEarned(currentStarcount);
            if(currentStarcount >= 3)
            {
                UnlockNextRoundOfLevel();
            }
            UIManager._instance.LevelCompleted();
        }
        else if (levelManager.currentLevel.selectedRound.totalCoinsAvailable > 0)
        {
            // Targets remain and coins remain, so the player aims again.
            PlayerController._instance.StartAiming();
        }
        else
        {
            UIManager._instance.LevelFailed();
            MyGameState = GameState.GameOver;
        }
    }

    public void UnlockNextRoundOfLevel()
    {
        // Uses UIManager's selectedRound as the index. With 10 rounds, round 8 unlocks round 9 and
        // round 9 unlocks nothing.
        if(UIManager._instance.selectedRound < levelManager.currentLevel.myRounds.Count - 1)
        {
            Debug.Log("dfdf");
            levelManager.currentLevel.myRounds[UIManager._instance.selectedRound + 1].UnlockRound();
        }
        
    }
    /// <summary>
    /// Incremented per shot and decremented per pot or miss.
    /// </summary>
    private int coinCountForFailed;
    public void FailedToPot()
    {
        Debug.Log("FailedToPot");
        coinCountForFailed--;
        // The round fails only when no coins are left and no launched coin is still counted. With
        // two coins shot back to back, the first miss leaves the count at 1 and goes back to
        // aiming; the second brings it to 0 and fails.
        if (levelManager.currentLevel.selectedRound.totalCoinsAvailable == 0 && coinCountForFailed == 0)
        {

            UIManager._instance.LevelFailed();
            MyGameState = GameState.GameOver;
        }
        else
        {
            PlayerController._instance.StartAiming();
        }
    }

    public void MakeRigidBodyDynamic(Rigidbody2D rb)
    {
        rb.bodyType = RigidbodyType2D.Dynamic;
    }

    public void MakeRigidBodyStatic(Rigidbody2D rb)
    {
        rb.bodyType = RigidbodyType2D.Static;
    }

    public SingleLevel GetSelectedLevel()
    {
        // Indexes by the level chosen in UIManager rather than by levelManager.currentLevel.
        return levelManager.myLevels[UIManager._instance.selectedLevel];
    }
}
