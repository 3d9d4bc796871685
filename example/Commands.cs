/*
 * Turns each typed line into player input: clicks call the matching public UIManager method by
 * reflection, flicks feed a drag to the input stub over three frames, and waits run frames for the
 * given seconds. Every command moves the frame loop on at least once, so the game has reacted
 * before Screen reads it. Screen then reports the game and player states, the current round, the
 * camera and every shown UIManager panel on one line, with the round choices listed below when
 * that panel is open.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What a player does, as the engine would turn touches into it: a click on a button wired to a
/// UIManager method, a swipe, or waiting; and the screen line that shows the result.
/// </summary>
public static class Commands
{
    static readonly string[] buttons = { "Play", "SelectLevel", "SelectRound", "SeenTheTutorial", "PlayNextLevel", "RestartLavel",
        "RestartGame", "ShowRewardedVideo", "SkipedTheRevivePanel", "RateUsLink" };

    /// <summary>Runs one typed command: click NAME [N], flick DX DY, or wait S.</summary>
    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            // Without a typed number the clicked method gets 0.
            case "click": Click(words[1], words.Length > 2 ? int.Parse(words[2]) : 0); break;
            case "flick": Flick(float.Parse(words[1]), float.Parse(words[2])); break;
            // At 0.02 seconds a frame, wait 1 runs round(1 / 0.02) = 50 frames.
            case "wait": for (int i = 0; i < Math.Round(float.Parse(words[1]) / Time.deltaTime); i++) Engine.Frame(); break;
            default: throw new ArgumentException("commands: click NAME [N], flick DX DY, wait S");
        }
    }

    static void Click(string name, int number)
    {
        UIManager ui = UIManager._instance;
        // Only the listed names can be clicked, so no other public UIManager method is reachable
        // from a command.
        if (!buttons.Contains(name))
        {
            throw new ArgumentException("no button is wired to " + name);
        }
        // Play only swaps the two panels and calls no method.
        if (name == "Play")
        {
            ui.mainmenuPanel.SetActive(false);
            ui.levelSelectionPanel.SetActive(true);
        }
        else if (name == "PlayNextLevel" && !ui.playNextRoundbtn.interactable)
        {
            Console.WriteLine("(the next round button is not interactable)");
        }
        else if (name == "SelectRound" && !GameManager._instance.IsRoundUnlock(ui.selectedLevel, number))
        {
            Console.WriteLine("(round " + number + " is locked)");
        }
        else
        {
            MethodInfo method = typeof(UIManager).GetMethod(name);
            // A method with one parameter receives the typed number; a method with none is invoked
            // with no arguments.
            method.Invoke(ui, method.GetParameters().Length == 1 ? new object[] { number } : null);
            if (name == "SeenTheTutorial")
            {
                ui.tutorialPanel.SetActive(false);
            }
        }
        Engine.Frame();
    }

    /// <summary>A press in the middle of the screen, a drag of DX, DY pixels, a release.</summary>
    static void Flick(float dx, float dy)
    {
        // The middle of the 1920 by 1080 screen; SwipeController reads the press on the first
        // frame and the release on the third, so it receives (dx, dy) times its power.
        Input.mousePosition = new Vector3(960, 540);
        Input.mouseButtonDown = true;
        Engine.Frame();
        Input.mousePosition = new Vector3(960 + dx, 540 + dy);
        Engine.Frame();
        Input.mouseButtonUp = true;
        Engine.Frame();
    }

    public static string Screen()
    {
        UIManager ui = UIManager._instance;
        GameManager gameManager = GameManager._instance;
        Camera camera = Camera.main;
        SingleRound round = gameManager.levelManager.currentLevel?.selectedRound;
        string line = $"{GameManager.MyGameState}, {PlayerController.MyState}";
        if (round != null)
        {
            // bodies is filled level by level, ten rounds each, so level 1 round 3 reads index 13.
            line += $", level {round.levelIndex} round {round.roundIndex}: coins {round.totalCoinsAvailable}, stars {gameManager.currentStarcount}, " +
                $"body {GameScene.bodies[round.levelIndex * 10 + round.roundIndex].bodyType}";
        }
        line += $", camera x {camera.transform.position.x:0.##} size {camera.orthographicSize:0.##} |";
        foreach (FieldInfo field in typeof(UIManager).GetFields())
        {
            // A panel under an inactive parent, such as watchAdPanel under revivePanel, is listed
            // only while that parent is shown.
            if (field.GetValue(ui) is GameObject panel && panel.activeInHierarchy)
            {
                line += " " + field.Name;
            }
        }
        if (ui.watchAdPanel.activeInHierarchy)
        {
            line += " (countdown " + ui.countdownTimerText.text + ")";
        }
        if (ui.roundselectionPanel.activeSelf)
        {
            foreach (SingleRound choice in gameManager.GetSelectedLevel().myRounds)
            {
                line += $"\n  round {choice.roundIndex}: {(choice.IsUnlocked() ? "open" : "locked")}, best {choice.GetStarsEarned()} stars";
            }
        }
        return line;
    }
}
