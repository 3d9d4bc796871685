/*
 * Builds all of scene 0 from code when the frame loop loads it, once Register has put Build into
 * Engine.scenes. The camera and GameManager come first, and GameManager's level list is filled
 * with two levels of ten rounds; each round is an inactive object holding a static body, its cups
 * and three stars, and the body is also kept in bodies. GameController then gets an inactive coin
 * template, a spawn point and a hand animator, followed by the player, the sound list, ads and
 * swipe input. Finally each public GameObject field of UIManager is given an empty object by
 * reflection, plus the button, text and coin icons it reads.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Scene 0, built in code as the engine would load it; clips and art are blank placeholders. Every round
/// lays its cup 5.2 + 0.52 x round units right of the coin's spawn point, and its stars a quarter, a half
/// and three quarters of the way there, 0.2, 0.4 and 0.6 units up: a flat flick takes two of them, a
/// slightly rising one all three. UIManager is made last, so its Awake finds every other instance set.
/// </summary>
public static class GameScene
{
    static readonly string[] soundNames = { "BGMMainmenu", "CoinFlick", "CoinSpin", "CoinWithBalloon", "CoinWithBottle", "CoinWithFile",
        "CoinWithGlass", "CoinWithLamp", "CoinWithRuller", "Stepler", "CoinWithTable", "Tennis", "GettingStar", "CoinWithFloor", "Star1", "Star2", "Star3" };

    /// <summary>Each round's body that its cups' reactions act on, by level * 10 + round.</summary>
    public static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();

    public static void Register()
    {
        // This must run before SceneManager.LoadScene(0), because the frame that performs the load
        // calls scenes[0] directly.
        Engine.scenes[0] = Build;
    }

    static GameObject Make(string name, Transform parent, float x = 0, float y = 0, string tag = "Untagged")
    {
        GameObject gameObject = new GameObject(name) { tag = tag };
        // The parent is set before the position, so x and y are world coordinates even under a
        // parent that has been moved.
        gameObject.transform.SetParent(parent);
        gameObject.transform.position = new Vector3(x, y);
        return gameObject;
    }

    static void Build()
    {
        GameObject camera = Make("Main Camera", null, 0, 0, "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();

        GameManager gameManager = Make("GameManager", null).AddComponent<GameManager>();
        // The list is static and outlives a scene load, so it is emptied before refilling; this
        // keeps index level * 10 + round in step with these loops.
        bodies.Clear();
        for (int l = 0; l < 2; l++)
        {
            SingleLevel level = new SingleLevel { levelEnv = Make("Level" + l + "Env", null) };
            gameManager.levelManager.myLevels.Add(level);
            for (int r = 0; r < 10; r++)
            {
                // Round 0 puts the cup at 5.2 and round 9 at 5.2 + 4.68 = 9.88.
                float cupX = 5.2f + 0.52f * r;
                GameObject round = Make("Level" + l + "Round" + r, null);
                // Level 1 adds a wider cup over the first, so both must be potted: the nearest takes a coin.
                level.myRounds.Add(new SingleRound { myRound = round, levelIndex = l, roundIndex = r, hasIntro = true, introStartPosX = cupX,
                    introEndPosX = 0, finalPosX = cupX / 2, startingCameraSize = 4, endingCameraSize = 6, totalPotables = l + 1 });
                Rigidbody2D body = Make("Body", round.transform, cupX, 2).AddComponent<Rigidbody2D>();
                body.bodyType = RigidbodyType2D.Static;
                bodies.Add(body);
                for (int c = 0; c <= l; c++)
                {
                    // For c = 1 the cup sits at cupX + 0.3 with a 2 by 1 box, against a 1 by 1 box
                    // for c = 0.
                    GameObject cup = Make("Cup", round.transform, cupX + 0.3f * c, 0, "Potable");
                    cup.AddComponent<Collider2D>().size = new Vector2(1 + c, 1);
                    cup.AddComponent<NameHolderScript>().myName = EnvObjectNames.Glass;
                    TriggerReaction reaction = cup.AddComponent<TriggerReaction>();
                    reaction.OnTriggered = new UnityEvent();
                    if (c == 0)
                    {
                        // Each lambda captures this round's body, so the first cup's reaction
                        // makes it dynamic and the second cup's makes it static again.
                        reaction.OnTriggered.AddListener(() => gameManager.MakeRigidBodyDynamic(body));
                    }
                    else
                    {
                        reaction.OnTriggered.AddListener(() => gameManager.MakeRigidBodyStatic(body));
                    }
                }
                for (int s = 1; s <= 3; s++)
                {
                    // For round 0 (cupX 5.2) the stars sit at x 1.3, 2.6 and 3.9, at heights 0.2,
                    // 0.4 and 0.6.
                    GameObject star = Make("Star", round.transform, cupX * s / 4, 0.2f * s, "Star");
                    star.AddComponent<Collider2D>().size = new Vector2(0.5f, 0.5f);
                    star.AddComponent<NameHolderScript>().myName = EnvObjectNames.Star;
                }
                round.SetActive(false);
            }
            level.levelEnv.SetActive(false);
        }

        GameController gameController = Make("GameController", null).AddComponent<GameController>();
        GameObject prefabs = Make("Prefabs", null);
        // The template's parent is inactive, so FindObjectsOfType skips the coin: it gets no
        // Awake, Update or physics until a copy is made.
        prefabs.SetActive(false);
        GameObject coin = Make("Coin", prefabs.transform);
        coin.AddComponent<Rigidbody2D>().drag = 2;
        coin.AddComponent<Collider2D>().size = new Vector2(0.5f, 0.5f);
        gameController.coinPrefab = coin.AddComponent<CoinManager>();
        gameController.coinInitialPosition = Make("SpawnPoint", null).transform;
        gameController.handAnimator = Make("Hand", null).AddComponent<Animator>();

        Make("Player", null).AddComponent<PlayerController>();
        SoundManager soundManager = Make("SoundManager", null).AddComponent<SoundManager>();
        foreach (string soundName in soundNames)
        {
            // Only names starting with BGM loop and start in SoundManager's Awake; the rest wait
            // for Play.
            bool isMusic = soundName.StartsWith("BGM");
            soundManager.sounds.Add(new Sound { name = soundName, clip = new AudioClip { name = soundName }, isLoop = isMusic, playOnAwake = isMusic });
        }
        Make("AdsManager", null).AddComponent<AdsManager>();
        Make("Input", null).AddComponent<SwipeController>();

        UIManager ui = Make("UIManager", null).AddComponent<UIManager>();
        foreach (FieldInfo field in typeof(UIManager).GetFields())
        {
            if (field.FieldType == typeof(GameObject))
            {
                GameObject panel = Make(field.Name, null);
                // Only the main menu and the level selection start out shown.
                panel.SetActive(field.Name == "mainmenuPanel" || field.Name == "levelSelectionPanel");
                field.SetValue(ui, panel);
            }
        }
        // Once moved under revivePanel, these two count as shown only while revivePanel is active,
        // because activeInHierarchy checks the parents.
        ui.watchAdPanel.transform.SetParent(ui.revivePanel.transform);
        ui.rewardPanel.transform.SetParent(ui.revivePanel.transform);
        ui.coinsUI = new List<GameObject> { Make("coin1", ui.gamePlayUI.transform), Make("coin2", ui.gamePlayUI.transform) };
        ui.playNextRoundbtn = Make("playNextRoundbtn", ui.gameOverPanel.transform).AddComponent<Button>();
        ui.countdownTimerText = Make("countdownTimerText", ui.watchAdPanel.transform).AddComponent<Text>();
    }
}
