/*
 * Plays the game through text commands (click, flick, wait) passed to Commands.Run and checks what
 * results on the shared singletons, the main camera, saved prefs and the console text that sounds,
 * ads and links print. The constructor gives every test a fresh start: a new prefs file, a
 * captured console, a zeroed game-over counter and a newly loaded scene 0 stepped once. Because
 * all of this is static, process-wide state, the assembly attribute makes the tests run one at a
 * time. Later tests pin the numbers behind flicks, stars, coins, revives and interstitials.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of ../shared/JOBS.md, played through the start's scene and commands as a player would,
/// then the rules the jobs rest on. Each test starts from empty prefs and a freshly loaded scene 0.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Holds every console line written during one test; xUnit builds a new instance per test, so
    /// the buffer always starts empty.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    public JobTests()
    {
        // A fresh temp file each time, so stars and unlocks saved by an earlier test can't leak
        // into this one.
        PlayerPrefs.path = Path.GetTempFileName();
        // Sound, ad and link calls print marker lines such as "[sound] CoinFlick", which Printed
        // counts.
        System.Console.SetOut(output);
        // A private static field outlives scene reloads and test instances, so without this reset
        // the interstitial count would depend on which tests ran before.
        typeof(UIManager).GetField("gameOverCount", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
        // Registration comes before LoadScene so that scene 0 has something to build.
        GameScene.Register();
        SceneManager.LoadScene(0);
        // Steps the engine once after the load, so the main menu is in place before any command
        // runs.
        Engine.Frame();
    }

    /// <summary>
    /// These getters read the instances again on every use, because a restart reloads the scene and
    /// replaces them.
    /// </summary>
    static UIManager UI => UIManager._instance;
    static SingleRound Round => GameManager._instance.levelManager.currentLevel.selectedRound;
    static Camera Cam => Camera.main;
    /// <summary>
    /// Counts occurrences by splitting: "ab ab" split on "ab" gives 3 pieces, so 2 prints.
    /// </summary>
    int Printed(string text) => output.ToString().Split(text).Length - 1;

    /// <summary>
    /// Commands run strictly in order; a "wait" advances game time before the next command starts.
    /// </summary>
    static void Play(params string[] commands)
    {
        foreach (string command in commands)
        {
            Commands.Run(command);
        }
    }

    /// <summary>Opens the round and waits out its intro.</summary>
    static void StartRound(int level = 0, int round = 0) => Play("click Play", "click SelectLevel " + level, "click SelectRound " + round, "wait 5");

    /// <summary>Flicks both coins short of every star and the cup.</summary>
    static void FailRound() => Play("flick 300 0", "wait 6", "flick 300 0", "wait 6");

    [Fact]
    public void StartingARoundShowsOnlyItAndPlaysTheIntro()
    {
        Play("click Play", "click SelectLevel 1", "click SelectRound 0");
        LevelManager levels = GameManager._instance.levelManager;
        Assert.True(levels.myLevels[1].levelEnv.activeSelf && levels.myLevels[1].myRounds[0].myRound.activeSelf);
        Assert.False(levels.myLevels[0].levelEnv.activeSelf || levels.myLevels[1].myRounds[1].myRound.activeSelf);
        Assert.True(UI.gamePlayUI.activeSelf && UI.tutorialPanel.activeSelf);
        Assert.Equal(PlayerState.Aiming, PlayerController.MyState);
        // Before any wait, the camera sits at the round's intro size and start x.
        Assert.Equal((Round.startingCameraSize, Round.introStartPosX), (Cam.orthographicSize, Cam.transform.position.x));
        // At 4 seconds the intro is still running, and by 5 it has ended, with the camera moved to
        // its final size and x.
        Play("wait 4");
        Assert.Equal(GameState.Intro, GameManager.MyGameState);
        Play("wait 1");
        Assert.Equal(GameState.GamePlay, GameManager.MyGameState);
        Assert.Equal(Round.endingCameraSize, Cam.orthographicSize);
        Assert.Equal(Round.finalPosX, Cam.transform.position.x, 3);
    }

    [Fact]
    public void AFlickSpawnsACoinWithItsVelocityAndSpin()
    {
        // The asserted numbers show a flick of (300, 100) giving velocity (3, 1) and spin 3, one
        // of the round's two coins used, and only the first coin icon left lit.
        StartRound();
        Play("flick 300 100");
        CoinManager coin = Object.FindObjectsOfType<CoinManager>().Single();
        Rigidbody2D body = coin.GetComponent<Rigidbody2D>();
        Assert.Equal(GameController._instance.coinInitialPosition, coin.transform.parent);
        Assert.Equal(3, body.velocity.x, 3);
        Assert.Equal(1, body.velocity.y, 3);
        Assert.Equal(3, body.angularVelocity, 3);
        Assert.Equal(1, Round.totalCoinsAvailable);
        Assert.True(UI.coinsUI[0].activeSelf && !UI.coinsUI[1].activeSelf);
        Assert.Equal(PlayerState.Shooting, PlayerController.MyState);
        // The three markers are the flick sound, the spin sound and the hand animation, each
        // printed once.
        Assert.Equal(3, Printed("[sound] CoinFlick") + Printed("[sound] CoinSpin") + Printed("Hand Flick True"));
        Play("wait 0.1");
        // A tenth of a second later the camera follows the coin's x.
        Assert.Equal(coin.transform.position.x, Cam.transform.position.x);
    }

    [Fact]
    public void ContactsCountStarsOncePlayImpactsAndStopTheSpinAndFollowing()
    {
        StartRound();
        // A flick of (1000, 60) passes through all three stars within 0.8 seconds; each star's
        // collider goes away, so none can be counted again.
        Play("flick 1000 60", "wait 0.8");
        AudioSource spin = SoundManager._instance.sounds.Find(s => s.name == "CoinSpin").source;
        Assert.Equal(3, GameManager._instance.currentStarcount);
        Assert.DoesNotContain(Object.FindObjectsOfType<Collider2D>(), c => c.tag == "Star");
        Assert.True(UI.uiStarGO1.activeSelf && UI.uiStarGO2.activeSelf && UI.uiStarGO3.activeSelf);
        Assert.Equal(3, Printed("[sound] GettingStar"));
        // The spin sound keeps playing until the coin hits the glass, 0.5 seconds later, and stops
        // there.
        Assert.True(spin.isPlaying);
        Play("wait 0.5");
        Assert.Equal(1, Printed("[sound] CoinWithGlass"));
        Assert.False(spin.isPlaying);
        Assert.True(Cam.transform.position.x < 2);
    }

    [Fact]
    public void StarEventsArrivingTwiceInOneFrameCountOnce()
    {
        StartRound();
        Play("flick 300 0");
        CoinManager coin = Object.FindObjectsOfType<CoinManager>().Single();
        Collider2D star = Object.FindObjectsOfType<Collider2D>().First(c => c.tag == "Star");
        MethodInfo enter = typeof(CoinManager).GetMethod("OnTriggerEnter2D", BindingFlags.Instance | BindingFlags.NonPublic);
        // Calls the trigger handler twice with no frame in between, as when two events arrive in
        // the same frame; only one star may be counted.
        enter.Invoke(coin, new object[] { star });
        enter.Invoke(coin, new object[] { star });
        Assert.Equal(1, GameManager._instance.currentStarcount);
    }

    [Fact]
    public void PottingTheLastTargetCompletesTheRound()
    {
        StartRound();
        // Three stars and a pot end the round, save the stars and unlock round 1.
        Play("flick 1000 60", "wait 3");
        Assert.Equal(GameState.GameOver, GameManager.MyGameState);
        Assert.True(UI.gameOverPanel.activeSelf);
        Assert.Equal(RigidbodyType2D.Dynamic, GameScene.bodies[0].bodyType);
        Assert.Equal(3, PlayerPrefs.GetInt("Level0Round0StarsEarned"));
        Assert.True(GameManager._instance.IsRoundUnlock(0, 1));
        // The third star and the glow appear after a further 2 seconds, with Star3 played once.
        Play("wait 2");
        Assert.True(UI.starGO3.activeSelf && UI.levelCompletedGlow.activeSelf);
        Assert.Equal(1, Printed("[sound] Star3"));
    }

    [Fact]
    public void OfOverlappingTargetsTheNearestTakesTheCoinAndCloses()
    {
        // Level 1 round 0 has two overlapping cups; the first straight flick pots in one of them
        // and disables only that cup's collider.
        StartRound(1, 0);
        Collider2D[] cups = Object.FindObjectsOfType<Collider2D>().Where(c => c.tag == "Potable").ToArray();
        Play("flick 1000 0", "wait 6");
        Assert.Equal(new[] { false, true }, cups.Select(c => c.enabled));
        Assert.Equal(RigidbodyType2D.Dynamic, GameScene.bodies[10].bodyType);
        Assert.Equal(PlayerState.Aiming, PlayerController.MyState);
        // The same flick then lands in the remaining cup, which sets the body to Static and
        // completes the round.
        Play("flick 1000 0", "wait 6");
        Assert.Equal(RigidbodyType2D.Static, GameScene.bodies[10].bodyType);
        Assert.True(UI.gameOverPanel.activeSelf);
    }

    [Fact]
    public void AMissLetsThePlayerAimAgainUntilNoCoinIsLeft()
    {
        StartRound();
        // At 5 seconds a missed coin is still in play; by 6 the player can aim again with one coin
        // left and no revive offered.
        Play("flick 300 0", "wait 5");
        Assert.Equal(PlayerState.Shooting, PlayerController.MyState);
        Play("wait 1");
        Assert.Equal((PlayerState.Aiming, GameState.GamePlay, 1), (PlayerController.MyState, GameManager.MyGameState, Round.totalCoinsAvailable));
        Assert.False(UI.revivePanel.activeSelf);
        Play("flick 300 0", "wait 6");
        Assert.Equal(GameState.GameOver, GameManager.MyGameState);
        Assert.True(UI.revivePanel.activeSelf);
        // With two targets, a pot and a miss in either order leave none of the two coins and fail the round.
        Play("click RestartGame");
        StartRound(1, 0);
        Play("flick 1000 0", "wait 6", "flick 300 0", "wait 6");
        Assert.Equal(GameState.GameOver, GameManager.MyGameState);
        Assert.True(UI.revivePanel.activeSelf);
        // The reverse order, a miss and then a pot, also ends in a failed round.
        Play("click RestartLavel", "wait 5", "flick 300 0", "wait 6", "flick 1000 0", "wait 3");
        Assert.Equal(GameState.GameOver, GameManager.MyGameState);
        Assert.True(UI.revivePanel.activeSelf);
    }

    [Fact]
    public void AFailedRoundOffersARevive()
    {
        StartRound();
        FailRound();
        Assert.True(UI.revivePanel.activeSelf && UI.watchAdPanel.activeSelf && !UI.gameFailedPanel.activeSelf);
        // The revive countdown starts at 3, shows 2 after a second, and at 3 seconds gives way to
        // the failed panel.
        Assert.Equal("3", UI.countdownTimerText.text);
        Play("wait 1");
        Assert.Equal("2", UI.countdownTimerText.text);
        Play("wait 2");
        Assert.True(UI.gameFailedPanel.activeSelf && !UI.revivePanel.activeSelf);
        Play("click RestartLavel", "wait 5");
        // With no video ad available, a failed round skips the revive and goes straight to the
        // failed panel.
        AdsManager._instance.videoAdAvailable = false;
        FailRound();
        Assert.True(UI.gameFailedPanel.activeSelf && !UI.revivePanel.activeSelf);
    }

    [Fact]
    public void AReviveGivesTwoCoinsOncePerLoad()
    {
        StartRound();
        FailRound();
        // Watching the video puts the round back in play with both coins and the reward panel
        // shown.
        Play("click ShowRewardedVideo");
        Assert.Equal((GameState.GamePlay, PlayerState.Aiming, 2), (GameManager.MyGameState, PlayerController.MyState, Round.totalCoinsAvailable));
        Assert.True(UI.rewardPanel.activeSelf && UI.coinsUI.All(c => c.activeSelf));
        Play("wait 2");
        Assert.False(UI.revivePanel.activeSelf);
        // A second failure in the same load gets no revive, but after RestartLavel the revive is
        // offered again.
        FailRound();
        Assert.True(UI.gameFailedPanel.activeSelf && !UI.revivePanel.activeSelf);
        Play("click RestartLavel", "wait 5");
        FailRound();
        Assert.True(UI.revivePanel.activeSelf);
    }

    [Fact]
    public void SkippingTheReviveFailsTheRoundOnce()
    {
        StartRound();
        FailRound();
        Play("click SkipedTheRevivePanel");
        Assert.True(UI.gameFailedPanel.activeSelf && !UI.revivePanel.activeSelf);
        // This is the first game over since the counter reset, so no interstitial follows within 4
        // seconds.
        Play("wait 4");
        Assert.Equal(0, Printed("interstitial shown"));
    }

    [Fact]
    public void InterstitialsFallOnEverySecondGameOverBelowRound7AndEachFrom7UntilAdsAreRemoved()
    {
        // Unlocks rounds 6 and 7 through prefs so StartRound can open them.
        PlayerPrefs.SetInt("Level0Round6IsUnlocked", 1);
        PlayerPrefs.SetInt("Level0Round7IsUnlocked", 1);
        int[] shown = new int[4];
        // Passes 0 and 1 play round 6, passes 2 and 3 round 7; the video ad is turned off so each
        // failure is a plain game over, and ads are removed before the last pass.
        for (int i = 0; i < 4; i++)
        {
            Play("click RestartGame");
            StartRound(0, i < 2 ? 6 : 7);
            AdsManager._instance.videoAdAvailable = false;
            if (i == 3)
            {
                UI.RemoveAdBought();
            }
            FailRound();
            shown[i] = Printed("interstitial shown");
        }
        // Totals so far: round 6 shows nothing on its first game over and one on its second, round
        // 7 adds one, and nothing more once ads are removed.
        Assert.Equal(new[] { 0, 1, 2, 2 }, shown);
    }

    [Fact]
    public void NextRoundIsRefusedWhileLockedElseLoadsIt()
    {
        StartRound();
        // A flick of (1000, 0) completes the round without unlocking round 1, so Next shows the
        // lock panel and the round stays 0.
        Play("flick 1000 0", "wait 3", "click PlayNextLevel");
        Assert.True(UI.lockInstructionPanel.activeSelf);
        Assert.Equal(0, Round.roundIndex);
        // After the three-star run, Next loads round 1 into its intro.
        Play("click RestartLavel", "wait 5", "flick 1000 60", "wait 3", "click PlayNextLevel");
        Assert.Equal((1, 1, GameState.Intro), (UI.selectedRound, Round.roundIndex, GameManager.MyGameState));
        Assert.True(Round.myRound.activeSelf);
    }

    [Fact]
    public void TheLastRoundHasNoNextRound()
    {
        PlayerPrefs.SetInt("Level0Round9IsUnlocked", 1);
        StartRound(0, 9);
        // Completing round 9 leaves the Next button disabled, and clicking it anyway keeps round
        // 9.
        Play("flick 1900 60", "wait 3");
        Assert.True(UI.gameOverPanel.activeSelf);
        Assert.False(UI.playNextRoundbtn.interactable);
        Play("click PlayNextLevel");
        Assert.Equal(9, Round.roundIndex);
    }

    [Fact]
    public void RestartsReloadTheRoundOrTheMainMenu()
    {
        StartRound(1, 0);
        UIManager before = UI;
        Play("click RestartLavel");
        // RestartLavel reloads the scene, giving a new UIManager but the same level and round,
        // back in the intro.
        Assert.NotSame(before, UI);
        Assert.Equal((1, 0, GameState.Intro), (Round.levelIndex, Round.roundIndex, GameManager.MyGameState));
        Play("click RestartGame");
        Assert.True(UI.mainmenuPanel.activeSelf && !UI.gamePlayUI.activeSelf);
        Assert.Equal(GameState.MainMenu, GameManager.MyGameState);
    }

    [Fact]
    public void ASeenTutorialIsNotShownAgain()
    {
        StartRound();
        // Seeing the tutorial is remembered across a reload of the round.
        Play("click SeenTheTutorial");
        Assert.False(UI.tutorialPanel.activeSelf);
        Play("click RestartLavel");
        Assert.False(UI.tutorialPanel.activeSelf);
    }

    [Fact]
    public void MenuMusicDropsToHalfAndIndicatorsShowTheSettings()
    {
        AudioSource music = SoundManager._instance.sounds.Find(s => s.name == "BGMMainmenu").source;
        // The menu music starts once at volume 1 and is at 0.5 a tenth of a second later.
        Assert.Equal(1, Printed("[sound] BGMMainmenu"));
        Assert.Equal(1, music.volume);
        Play("wait 0.1");
        Assert.Equal(0.5f, music.volume);
        Assert.True(UI.sfxOnGO.activeSelf && UI.musicOnGO.activeSelf && !UI.sfxOffGO.activeSelf);
        // The indicators are read from prefs when the scene loads, so the change shows only after
        // the reload.
        PlayerPrefs.SetInt("IsSfxOn", 0);
        Play("click RestartGame");
        Assert.True(UI.sfxOffGO.activeSelf && !UI.sfxOnGO.activeSelf && UI.musicOnGO.activeSelf);
    }

    [Fact]
    public void RateUsOpensTheStorePage()
    {
        Play("click RateUsLink");
        // Counts one opened link that starts with the store page prefix.
        Assert.Equal(1, Printed("[open] https://play.google.com/store/apps/details?id="));
    }

    [Fact]
    public void ProgressIsKeptInThePrefsFile()
    {
        StartRound();
        Play("flick 1000 60", "wait 3", "click RestartGame", "click SelectLevel 0");
        // The unlock is written to the prefs file as key=value text, and the round list on screen
        // shows the best stars and the lock state.
        Assert.Contains("Level0Round1IsUnlocked=1", File.ReadAllText(PlayerPrefs.path));
        Assert.Contains("round 0: open, best 3 stars\n  round 1: open, best 0 stars\n  round 2: locked", Commands.Screen());
        Play("click SelectLevel 1");
        // Selecting level 1 makes it the level GetSelectedLevel returns.
        Assert.Same(GameManager._instance.levelManager.myLevels[1], GameManager._instance.GetSelectedLevel());
        Assert.Contains("round 0: open", Commands.Screen());
    }

    [Fact]
    public void OnlyTheBestStarsAreKeptAndTheFirstRoundIsAlwaysOpen()
    {
        SingleRound round = new SingleRound { levelIndex = 1, roundIndex = 2 };
        // Saving 2 then 1 keeps 2, since only a higher count is stored; saving 5 is stored as 3.
        round.SetStarsEarned(2);
        round.SetStarsEarned(1);
        Assert.Equal(2, round.GetStarsEarned());
        round.SetStarsEarned(5);
        Assert.Equal(3, round.GetStarsEarned());
        // With empty prefs, round 2 is locked while round 0 of any level is open.
        Assert.False(round.IsUnlocked());
        Assert.True(new SingleRound { levelIndex = 1, roundIndex = 0 }.IsUnlocked());
    }

    [Fact]
    public void ASwipeDoesNothingDuringTheIntroWhileACoinFliesOrWithNoCoinsLeft()
    {
        // A flick during the intro is ignored, and a second flick while the first coin flies is
        // ignored too, so only one coin is spent.
        Play("click Play", "click SelectLevel 0", "click SelectRound 0", "flick 300 0");
        Play("wait 5", "flick 300 0", "flick 300 0");
        Assert.Equal(1, Round.totalCoinsAvailable);
        Play("wait 6");
        // With zero coins set by hand, a flick spawns no active coin.
        Round.totalCoinsAvailable = 0;
        Play("flick 300 0");
        Assert.DoesNotContain(Object.FindObjectsOfType<CoinManager>(), c => c.enabled);
    }
}
