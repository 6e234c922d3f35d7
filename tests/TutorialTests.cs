// The tutorial (TutorialScene): the scripted dialogues with Next, the actions they ask for, the Esc menu and the way out.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : IDisposable
{
    /// <summary>
    /// Read anew on each use, since a restart replaces the manager with a new instance.
    /// </summary>
    static TutorialManager T => TutorialManager.current;

    // What a player clicks in each state that waits for them; the others (8, 11, 21, 24: the rivals' turns) run alone.
    static readonly Dictionary<int, string> Moves = new Dictionary<int, string>
    {
        [2] = "Blueprint1", [3] = "Slot2", [4] = "Building1Button", [7] = "EndTurnButton", [10] = "EndTurnButton",
        [16] = "Blueprint4", [17] = "Slot3", [18] = "Building4Button", [19] = "Building3Button", [20] = "EndTurnButton",
        [22] = "Building3Button", [23] = "EndTurnButton", [25] = "Blueprint4", [26] = "BrodelloButton", [27] = "BrodelloButton"
    };

    /// <summary>
    /// xUnit creates an instance per test, so every test starts from a freshly loaded TutorialScene
    /// with engine speed 10.
    /// </summary>
    public TutorialTests()
    {
        Harness.Load("TutorialScene");
        EngineHost.Speed = 10;
    }

    public void Dispose()
    {
        // Resets the speed so the setting does not carry into other tests.
        EngineHost.Speed = 1;
    }

    // Only what a player can reach: an active object, and for a button or toggle an interactable one.
    static bool Open(string name)
    {
        // Takes the first active object with that name and ignores inactive ones.
        GameObject target = EngineHost.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        // Objects without a Selectable count as reachable; those with one must be interactable.
        return target != null && (target.GetComponent<Selectable>() == null || target.GetComponent<Selectable>().interactable);
    }

    // Plays the right move (or Next when shown) until the state is reached or the scene is left; returns the dialogues shown.
    static List<string> Play(int until)
    {
        var shown = new List<string>();
        var clock = Stopwatch.StartNew();
        // The loop has three exits: the scene changes, the state reaches until, or thirty seconds
        // of real time pass.
        while (EngineHost.ActiveSceneName == "TutorialScene" && T.m_currentState < until && clock.Elapsed.TotalSeconds < 30)
        {
            // Records text only while the pop-up is visible and only when it differs from the last
            // entry, so a dialogue shown over many passes counts once.
            if (T.m_tutorialPopUp.activeInHierarchy && shown.LastOrDefault() != T.m_tutorialText.text) shown.Add(T.m_tutorialText.text);
            // States missing from Moves fall back to NextButton; if that button is not reachable,
            // the pass only advances time.
            string move = Moves.TryGetValue(T.m_currentState, out string name) ? name : "NextButton";
            if (Open(move)) Harness.Run("click " + move);
            EngineHost.RunFor(0.1f);
        }
        // Leaving the scene counts as success; otherwise the loop must stop exactly on until, not
        // past it or by timeout.
        Assert.True(EngineHost.ActiveSceneName != "TutorialScene" || T.m_currentState == until, "stuck in state " + T.m_currentState);
        return shown;
    }

    static void Counters(float gold, float income, int mainAP, int secondAP)
    {
        // Gold and income are parsed as floats, so a display such as "3.0" equals 3.
        Assert.Equal((gold, income), (float.Parse(T.m_goldText.text), float.Parse(T.m_incomeText.text)));
        // Action points are compared as text.
        Assert.Equal((mainAP.ToString(), secondAP.ToString()), (T.m_mainAllyText.text, T.m_secAllyText.text));
    }

    [Fact]
    public void NextWalksEveryDialogueInTurnAndTheEndReturnsToTheLobby()
    {
        // Expected dialogue text comes from the same embedded data the game uses.
        string json = new StreamReader(typeof(GameManager).Assembly.GetManifestResourceStream("Data/TutorialDialogues.json")).ReadToEnd();
        List<string> dialogues = JsonConvert.DeserializeObject<TutorialDialogues>(json).Dialogues;
        Assert.Equal((0, dialogues[0]), (T.m_currentState, T.m_tutorialText.text));
        Assert.True(T.m_nextButton.GetComponent<Button>().interactable);

        Harness.Run("click NextButton");
        EngineHost.Step();
        Assert.Equal((1, dialogues[1]), (T.m_currentState, T.m_tutorialText.text));

        // The last dialogue is state 28, where the Next button reads End.
        List<string> shown = Play(28);
        Assert.Equal("End", T.m_nextButtonText.GetComponent<Text>().text);
        // Clicking End moves to state 29 and leaves the scene, which ends Play before 30.
        shown.AddRange(Play(30));
        // Each dialogue after the first appears once and in order; dialogue 0 was checked above.
        Assert.Equal(dialogues.Skip(1), shown);
        Assert.Equal(29, T.m_currentState);
        Assert.Equal("LobbyRemake", EngineHost.ActiveSceneName);
    }

    [Fact]
    public void ActionsMoveItOnWithLocalCountersAndWrongOnesDoNot()
    {
        Play(2);
        Assert.False(T.m_nextButton.activeSelf);
        // Another blueprint, a slot and a direct SelectCard call do not advance state 2 while Next
        // is hidden.
        Harness.Run("click Blueprint0");
        Harness.Run("click Slot2");
        Harness.Run("call TutorialManager.SelectCard Blueprint1");
        EngineHost.Step();
        Assert.Equal(2, T.m_currentState);

        Play(4);
        // The placed card sits three levels under slot 2, and its avatar child shows the first
        // player's sprite.
        Assert.Same(T.m_slots[2].transform, T.m_cards[0].transform.parent.parent.parent);
        Assert.Equal(T.m_playerAvatar[0], T.m_cards[0].transform.parent.GetChild(3).GetChild(0).GetComponent<Image>().sprite);
        Counters(2, 1, 0, 0);
        Play(5);
        // Building in state 4 spends the 2 gold and leaves income at 1.
        Counters(0, 1, 0, 0);

        Play(10);
        // A second End Turn click in state 10 changes nothing, and the button is hidden.
        Harness.Run("click EndTurnButton");
        EngineHost.Step();
        Assert.Equal(10, T.m_currentState);
        Assert.False(T.m_endTurnButton.activeSelf);
        Play(13);
        Counters(2.5f, 2.5f, 0, 3);

        Play(19);
        Counters(26.5f, 6.5f, 5, 5);
        Play(20);
        // Building3Button is not the expected move in state 20, so the state and all counters stay
        // unchanged.
        Harness.Run("click Building3Button");
        EngineHost.Step();
        Assert.Equal(20, T.m_currentState);
        Counters(26.5f, 6.5f, 5, 5);

        Play(23);
        Counters(21.5f, 8.5f, 6, 6);
        Play(27);
        Assert.True(T.m_teardownPanel.activeSelf);
        // Leaving Brodello or entering another building hides the teardown panel; entering
        // Brodello shows it again.
        Harness.Run("call TutorialManager.MouseExit Brodello");
        Harness.Run("call TutorialManager.MouseEnter Building4");
        Assert.False(T.m_teardownPanel.activeSelf);
        Harness.Run("call TutorialManager.MouseEnter Brodello");
        Assert.True(T.m_teardownPanel.activeSelf);

        Play(28);
        Assert.False(T.m_teardownPanel.activeSelf);
        // After the teardown, the selected card sits in slot 4 and the holder of card 3 is hidden.
        Assert.Same(T.m_slots[4].transform, T.m_selectedCard.transform.parent);
        Assert.False(T.m_cards[3].transform.parent.parent.gameObject.activeSelf);
        Counters(17.5f, 12.5f, 8, 9);
        // The engine recorded no exception during the whole run.
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void EscMenuRestartsAndQuitsToThePlayersOrTheAdminsLobby()
    {
        // Escape opens the option panel.
        Harness.Run("key Escape");
        EngineHost.RunFor(0.1f);
        Assert.True(EngineHost.Objects.Single(o => o.name == "OptionPanel").activeSelf);

        TutorialManager first = T;
        Play(3);
        Harness.Run("click RestartButton");
        EngineHost.RunFor(0.1f);
        Assert.Equal("TutorialScene", EngineHost.ActiveSceneName);
        // Restart reloads the scene with a new manager at state 0, gold shown as 3.0 and the panel
        // closed.
        Assert.NotSame(first, T);
        Assert.Equal((0, "3.0"), (T.m_currentState, T.m_goldText.text));
        Assert.False(EngineHost.Objects.Single(o => o.name == "OptionPanel").activeSelf);

        Harness.Run("key Escape");
        EngineHost.RunFor(0.1f);
        Harness.Run("click QuitButton");
        EngineHost.Step();
        // With IsAdmin not yet set, Quit leads to LobbyRemakeTest.
        Assert.Equal("LobbyRemakeTest", EngineHost.ActiveSceneName);

        Harness.Load("TutorialScene");
        // The flag is set after the scene has loaded, and Quit still leads to the admin lobby.
        PlayerPrefs.SetInt("IsAdmin", 1);
        Harness.Run("key Escape");
        EngineHost.RunFor(0.1f);
        Harness.Run("click QuitButton");
        EngineHost.Step();
        Assert.Equal("AdminLobbyRemake", EngineHost.ActiveSceneName);
    }
}
