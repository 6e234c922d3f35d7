// The game scene (jobs 34-59): the admin's client spectates, alice's client plays, bob is played by posting as his client would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Name of the game every helper reads or posts to. It is static, so it is shared by all tests
    /// in the class, and each test sets it (through Admin, or through Games.Room) before any helper
    /// uses it.
    /// </summary>
    static string s_game;
    static GameManager Gm => GameManager.current;
    /// <summary>
    /// Alice's player as her own client holds it. Assertions on Me see the client's local state,
    /// while P(Data(), ...) sees what the server has stored.
    /// </summary>
    static PlayerJson Me => Player.current.m_veryOwnPlayer;

    /// <summary>
    /// Each call reads the stored game anew, so the result is a snapshot. Helpers that wait for a
    /// change call it inside Harness.Until.
    /// </summary>
    static DataJson Data() => Games.Stored(s_game);

    /// <summary>
    /// Posts GetData.php with an empty room and parses the reply loosely, so that fields like
    /// timerleft and timerexpire can be read as strings without a typed model.
    /// </summary>
    static Dictionary<string, object> Raw() => Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(Harness.Post("GetData.php", "gamename", s_game, "room", ""));

    // Bob's client: read the stored game, change it, store it.
    static void Bob(Action<DataJson> change)
    {
        // The whole stored game is read, changed in memory and written back, so change sees and
        // sets the full state, not a delta.
        DataJson data = Data();
        change(data);
        Games.Store(s_game, data);
    }

    static BuildingJson Build(DataJson data, string slot, int card, bool completed, params string[] investors)
    {
        // First throws if no building has that slot name. The card is used as an index into the
        // database's card array, not looked up by id.
        BuildingJson b = data.Buildings.First(x => x.SlotName == slot);
        // The JsonUtility round trip builds a new CardJson, so later edits to CardDetails (such as
        // setting PriceToBuild) leave the database's deck card untouched.
        b.CardDetails = JsonUtility.FromJson<CardJson>(JsonUtility.ToJson(BlueprintDatabase.instance.m_deckJson.Card[card]));
        b.Completed = completed ? 1 : 0;
        // Investors are appended to whatever list the slot already has, so a name passed twice
        // counts twice.
        b.BuildingInvestors.AddRange(investors);
        return b;
    }

    /// <summary>
    /// Starts a running game for alice and bob, with default settings when none are given, and
    /// keeps its name for the helpers.
    /// </summary>
    static void Admin(GameSettings settings = null) { s_game = Games.Start(settings ?? Games.Settings(), "alice", "bob"); }

    // Alice's client in the game, her blueprint row filled; setup = bob's client's changes first.
    static void Alice(Action<DataJson> setup = null, GameSettings settings = null)
    {
        // The order matters: bob's setup is stored before alice enters, so her client loads the
        // changed game on entry instead of having to pick it up from a later poll.
        Admin(settings);
        if (setup != null) Bob(setup);
        Games.Enter(s_game, "alice");
        // Gives the entered scene a short run before the test's first command.
        EngineHost.RunFor(0.2f);
    }

    // The deck with these cards first: alice's blueprint row shows them in order.
    static void Deck(DataJson d, params int[] ids)
    {
        // RemoveAll takes out every occurrence of the ids anywhere in the deck, and InsertRange
        // puts them back at the front in the given order. For example, Deck(d, 1, 9) on [4, 9, 1,
        // 7] gives [1, 9, 4, 7].
        d.Decks.RemoveAll(ids.Contains);
        d.Decks.InsertRange(0, ids);
    }

    /// <summary>
    /// First throws if no player has that name.
    /// </summary>
    static PlayerJson P(DataJson d, string name) => d.Players.First(p => p.PlayerName == name);

    /// <summary>
    /// Returns the card sitting in the named slot, or null when the slot is empty; several tests
    /// assert Null on it.
    /// </summary>
    static CardScript Slot(string name) => Gm.m_slots.First(s => s.name == name).m_cardRef;

    // A player's clicks: a blueprint, a slot, the Contribute button, End turn.
    static void Pick(int n)
    {
        // The number is appended after "0", so Pick(1) addresses BlueprintSlot01, the leftmost
        // blueprint; only 1 to 9 give this form. The toggle is switched on before SelectCard runs.
        Harness.Run("set BlueprintSlot0" + n + "/Toggle.isOn true");
        Harness.Run("call BlueprintSlot0" + n + "/BlueprintScript.SelectCard");
    }

    /// <summary>
    /// Whether anything lands depends on the client's state: without a selected blueprint the slot
    /// stays empty.
    /// </summary>
    static void Place(string slot) => Harness.Run("call " + slot + "/SlotScript.PlaceCard");

    // The stored game once it shows what the client sent (default: bob's turn).
    static DataJson Stored(Func<DataJson, bool> seen = null)
    {
        // data is assigned inside the lambda, so the value returned is exactly the snapshot that
        // satisfied the predicate. On timeout the assertion fails and carries the log.
        DataJson data = null;
        // The default predicate waits for the stored game to show bob's turn, which is what
        // alice's end of turn produces.
        Assert.True(Harness.Until(() => (seen ?? (d => P(d, "bob").Turn == 1))(data = Data())), Log());
        return data;
    }

    // End turn, then the client's reload of what it stored.
    static DataJson EndTurn(Func<DataJson, bool> seen = null)
    {
        // Returns the server's snapshot, not the client's copy. It then also waits for
        // m_startTimer to read back as "False", so the next step runs once the client's own turn
        // handling has settled.
        Harness.Run("call GameManager.EndTurnActionButtonClicked");
        DataJson data = Stored(seen);
        Assert.True(Harness.Until(() => Harness.Run("show GameManager.m_startTimer") == "False"), Log());
        return data;
    }

    // The last turn of a day: bob has played his three, alice has one left.
    static void LastTurn(DataJson d, float aliceGold, float bobGold)
    {
        // Reversing the stored order puts bob first. The two tuple assignments then leave bob with
        // no turn and no actions, and alice holding the turn with her last action, so her next end
        // of turn starts a new day.
        d.Players.Reverse();
        (P(d, "bob").Turn, P(d, "bob").ActionsCount, P(d, "bob").GoldCount) = (0, 0, bobGold);
        (P(d, "alice").Turn, P(d, "alice").ActionsCount, P(d, "alice").GoldCount) = (1, 1, aliceGold);
    }

    /// <summary>
    /// Clicks the card object standing in the slot by its name. The slot needs a card, because
    /// m_cardRef.name on an empty slot throws.
    /// </summary>
    static void Click(string slot) => Harness.Run("click \"" + Gm.m_slots.First(s => s.name == slot).m_cardRef.name + "\"");

    // Bob's client takes its turn (change, if any) and passes it back; alice's client sees it after its next poll.
    static void BobPlays(Action<DataJson> change = null)
    {
        Bob(d =>
        {
            // Bob's own change is applied before the turn is handed over, so alice's client
            // receives both in the same stored game.
            change?.Invoke(d);
            P(d, "bob").Turn = 0;
            // Bob spends one action, and the turn goes to alice.
            P(d, "bob").ActionsCount--;
            P(d, "alice").Turn = 1;
        });
        // Waits on alice's client copy, not the server, so it returns only after her client has
        // polled and taken the turn.
        Assert.True(Harness.Until(() => Me.Turn == 1), Log());
    }

    /// <summary>
    /// Assertion message: the last 60 harness log lines followed by the first three engine
    /// exceptions.
    /// </summary>
    static string Log() => string.Join("\n", Harness.Logs.TakeLast(60)) + "\n" + string.Join("\n", EngineHost.Exceptions.Take(3));

    /// <summary>
    /// Unix seconds in UTC, the same unit as the server's timerexpire.
    /// </summary>
    static int Now() => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    [Fact]
    public void AdminSpectatesWithFactionTotalsOfCompletedBuildings()
    {
        Admin();
        int[] a = null, b = null;
        Bob(d =>
        {
            // Each completed building's faction points are copied out as an array. Popularity01 is
            // left uncompleted, so its points must not appear in the admin's totals.
            a = Build(d, "Social01", d.Decks[0], true, "bob").CardDetails.AllegiancesVictoryPoint.ToArray();
            b = Build(d, "StartUp01", d.Decks[1], true, "bob").CardDetails.AllegiancesVictoryPoint.ToArray();
            Build(d, "Popularity01", d.Decks[2], false, "bob");
        });
        // Element-wise sum. For example, [1, 0, 2] and [0, 1, 0] give [1, 1, 2], which the admin
        // panel must show both as counts and as text.
        int[] sum = a.Zip(b, (x, y) => x + y).ToArray();
        Assert.True(Harness.Until(() => AdminStatsPanel.current.m_allegiancesCount.SequenceEqual(sum)), Log());
        Assert.True(Gm.adminStatsPanel.activeSelf);
        Assert.False(Gm.playerStatsPanel.activeSelf);
        Assert.Equal(sum.Select(x => x.ToString()), AdminStatsPanel.current.AllengiancePower.Select(p => p.Count.text));
    }

    [Fact]
    public void AdminStartsTheFirstTurnTimer()
    {
        // Games.Room creates the room without starting it, so the start goes through the admin
        // lobby's StartGame, with a 40-second turn timer.
        s_game = Games.Room(Games.Settings(timer: 40), "alice", "bob");
        Harness.Run("call AdminLobbyManager.StartGame");
        Assert.True(Harness.Until(() => Gm != null), Log());
        Assert.NotEqual("-1", Raw()["timerleft"]); // the game is started; its first frame, which asks for the timer, has not run
        // Once the card pool is ready, the first frame has asked for the timer. From then on the
        // stored timerleft reads -1, and the countdown is instead held as an absolute expiry time.
        Assert.True(Harness.Until(() => CardPool.current != null && CardPool.current.isReady), Log());
        Assert.Equal("start", Gm.timerAction);
        Assert.False(GameManager.adminJustStart);
        var raw = Raw();
        Assert.Equal("-1", raw["timerleft"]);
        // The expiry is 35 to 40 seconds from now, which allows for the time taken by startup.
        Assert.InRange(int.Parse((string)raw["timerexpire"]) - Now(), 35, 40);
        // "0:3" matches any display from 0:30 to 0:39 of the 40-second timer.
        Assert.True(Harness.Until(() => Gm.m_Timer.timer.text.StartsWith("0:3")), Gm.m_Timer.timer.text);
    }

    [Fact]
    public void AdminPausesAndResumesTheTimerForAll()
    {
        Admin();
        Assert.True(Harness.Until(() => !Gm.m_Timer.isPause), Log());
        // Admin_PauseTime toggles. This first call pauses, the second resumes and the third pauses
        // again.
        Harness.Run("call GameManager.Admin_PauseTime");
        Assert.True(Harness.Until(() => Gm.m_Timer.isPause && Gm.ResumeBtn.activeSelf && !Gm.PauseBtn.activeSelf), Log());
        // While paused, the server stores the seconds left instead of -1.
        int left = int.Parse((string)Raw()["timerleft"]);
        Assert.InRange(left, 80, 90);
        Harness.Run("call GameManager.Admin_PauseTime");
        Assert.True(Harness.Until(() => !Gm.m_Timer.isPause && Gm.PauseBtn.activeSelf), Log());
        Assert.Equal("-1", Raw()["timerleft"]);
        // Resuming turns the stored seconds back into an expiry time. With 85 left, timerexpire
        // minus now must fall between 83 and 85, allowing two seconds of delay.
        Assert.InRange(int.Parse((string)Raw()["timerexpire"]) - Now(), left - 2, left);
        Harness.Run("call GameManager.Admin_PauseTime");
        Assert.True(Harness.Until(() => Gm.m_Timer.isPause), Log());
        // The pause is held on the server, so a client that enters afterwards starts paused as
        // well.
        Games.Enter(s_game, "alice");
        Assert.True(Harness.Until(() => Gm.m_Timer.isPause), Log());
    }

    [Fact]
    public void AdminEndsTheGameWithTheScoreScreen()
    {
        Admin();
        Assert.True(Harness.Until(() => !Gm.m_Timer.isPause), Log());
        Harness.Run("call GameManager.Admin_EndGame");
        // The end is stored as GameEnd = 1 before the admin's client shows the score screen.
        Assert.True(Harness.Until(() => Data().GameEnd == 1), Log());
        Assert.True(Harness.Until(() => UI_ScoreScreen.instance.scoreBoard.activeSelf && Gm.m_gameEndDisplayed), Log());
        Assert.False(Gm.gameBoard.activeSelf);
        // After the end, timerleft no longer reads -1, the value it showed while the timer was
        // running.
        Assert.NotEqual("-1", Raw()["timerleft"]);
    }

    [Fact]
    public void AdminDeletesTheRoomAndGoesBackToTheFirstScene()
    {
        Admin();
        Harness.Run("call GameManager.Admin_DeleteGame");
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == Scenes.Splash), Log());
        // After deletion, the server's room lookup answers with this exact text.
        Assert.Equal("Room not found", Harness.Post("GetRoomData.php", "gamename", s_game));
    }

    [Fact]
    public void AdminOpensTheScoreScreen()
    {
        Admin();
        Bob(d => Build(d, "Social01", d.Decks[0], true, "bob"));
        // Waits until the admin's client copy shows the completed building, so the score screen
        // opens on a loaded game.
        Assert.True(Harness.Until(() => Gm.m_dataJson.Buildings[0].Completed == 1), Log());
        Harness.Run("call GameManager.Admin_Scorescreen");
        Assert.True(UI_ScoreScreen.instance.scoreBoard.activeSelf);
        Assert.Equal(new[] { "alice", "bob" }, UI_ScoreScreen.instance.otherPlayerData.Select(p => p.PlayerName).OrderBy(n => n));
        Assert.True(UI_ScoreScreen.instance.DeleteBtn.activeSelf);
        // Opening the score screen does not end the game on the server.
        Assert.Equal(0, Data().GameEnd);
    }

    [Fact]
    public void LoadsTheBoardByItsIslandsAndSeesTheOtherClientsTurn()
    {
        var settings = Games.Settings();
        // The three toggles choose the districts: with the middle one false, the board is built
        // with DI_ slots instead of the plain ones.
        settings.IslandToggles = new List<bool> { true, false, true };
        Alice(d => Build(d, "Popularity01", d.Decks[7], true, "bob"), settings);
        // Slots follow the stored buildings' names, in the same order.
        Assert.Equal(Data().Buildings.Select(b => b.SlotName), Gm.m_slots.Select(s => s.name));
        Assert.Contains(Gm.m_slots, s => s.name == "DI_Social01");
        Assert.True(GameObject.Find("DI_SocialIsland").activeSelf);
        // GameObject.Find returns null here, because the object is either missing or inactive.
        Assert.Null(GameObject.Find("SocialIsland"));
        Assert.Equal(1, Slot("Popularity01").m_buildingInfo.Completed);
        Assert.Equal(44, CardPool.current.m_pool.Count);
        Assert.Equal("alice's turn", Gm.m_turnPassPanel.GetComponentInChildren<Text>().text);

        EndTurn();
        // Alice's turn-pass panel follows the stored turn, first to bob and then back to alice.
        Assert.True(Harness.Until(() => Gm.m_turnPassPanel.GetComponentInChildren<Text>().text == "bob's turn"), Log());
        // Bob places an uncompleted building priced at 9; the card pool then drops from 44 to 43
        // on alice's side.
        BobPlays(d => Build(d, "StartUp01", d.Decks[8], false, "bob").CardDetails.PriceToBuild = 9);
        Assert.True(Harness.Until(() => Slot("StartUp01") != null), Log());
        Assert.Equal(new[] { "bob" }, Slot("StartUp01").m_buildingInfo.BuildingInvestors);
        Assert.Equal("alice's turn", Gm.m_turnPassPanel.GetComponentInChildren<Text>().text);
        Assert.Equal(43, CardPool.current.m_pool.Count);
    }

    [Fact]
    public void AutoPassesWithNoGold()
    {
        // With no gold, alice's client blocks play and stores bob's turn on its own, without any
        // click.
        Alice(d => P(d, "alice").GoldCount = 0);
        Assert.True(Gm.TurnBlock.activeSelf);
        Assert.True(Harness.Until(() => P(Data(), "bob").Turn == 1), Log());
    }

    [Fact]
    public void ConnectionWatchdogShowsLostConnectionWhenTheServerIsGone()
    {
        Alice();
        // With the server reachable, four seconds pass without the lost-connection panel
        // appearing.
        EngineHost.RunFor(4);
        Assert.False(Gm.LostConnection.activeSelf);
        Harness.Run("set GameManager.m_pollTimer_pause true"); // the game's own polls held (as while a skip is sent): only the watchdog pings
        // Points the client at a local address the test expects to get no answer from. The second
        // argument of Until gives it 6 to show the panel.
        PlayerPrefs.SetString("ipadd", "http://127.0.0.1:1");
        Assert.True(Harness.Until(() => Gm.LostConnection.activeSelf, 6), Log());
    }

    [Fact]
    public void ReconnectsThroughTheBufferSceneOnlyWhenTheServerAnswers()
    {
        Alice(d => Build(d, "Social02", d.Decks[7], true, "bob"));
        // With no answer from the server, RestartGame does not leave the scene: after one second
        // the game scene is still active.
        PlayerPrefs.SetString("ipadd", "http://127.0.0.1:1");
        Harness.Run("call GameManager.RestartGame");
        EngineHost.RunFor(1);
        Assert.Equal("Prod_GameScene", EngineHost.ActiveSceneName);
        PlayerPrefs.SetString("ipadd", Harness.Url);
        // With the real server set again, the reload passes through BufferScene and comes back
        // with the stored state: bob's completed building and alice's turn.
        Harness.Run("call GameManager.RestartGame");
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == "BufferScene"), Log());
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == "Prod_GameScene" && CardPool.current != null && CardPool.current.isReady), Log());
        Assert.Equal(1, Slot("Social02").m_buildingInfo.Completed);
        Assert.Equal(1, Me.Turn);
    }

    [Fact]
    public void ChoosesABlueprintOnlyOnItsOwnTurnAndBeforeActing()
    {
        // Deck 1, 9 puts card 1 in the first blueprint slot and card 9 in the second.
        Alice(d => Deck(d, 1, 9));
        Pick(1);
        CardScript chapel = CardPool.current.m_pool.Select(c => c.GetComponent<CardScript>()).First(c => c.m_cardInfo.Id == 1);
        Assert.True(chapel.m_selected);
        Place("Social01");
        // The very CardScript selected from the pool is the one that ends up in the slot.
        Assert.Same(chapel, Slot("Social01"));
        // After a placement the action is locked, so a second pick selects nothing.
        Pick(2);
        Assert.DoesNotContain(CardPool.current.m_pool, c => c.GetComponent<CardScript>().m_selected);
        EndTurn();
        Assert.True(Harness.Until(() => Me.Turn == 0));
        // Off her turn, picking selects nothing and the blueprint toggle is not interactable.
        Pick(1);
        Assert.DoesNotContain(CardPool.current.m_pool, c => c.GetComponent<CardScript>().m_selected);
        Assert.False(GameObject.Find("BlueprintSlot01").GetComponent<Toggle>().interactable);
    }

    [Fact]
    public void PlacesABlueprintOnAnEmptyStartUpSlotAtADiscount()
    {
        Alice(d => Deck(d, 1));
        // Placing with no blueprint chosen leaves the slot empty and does not make it blink.
        Place("StartUp01");
        Assert.Null(Slot("StartUp01"));
        Assert.Equal("False", Harness.Run("show StartUp01/SlotScript.canBlink"));
        Pick(1);
        Place("StartUp01");
        Assert.Equal(1, Slot("StartUp01").m_cardInfo.Id);
        // The card's price is 2, yet gold goes from 5 to 4, so placing on a StartUp slot takes a
        // single payment. Alice is recorded as the only investor.
        Assert.Equal(2, Gm.GetPriceToBuild(1));
        Assert.Equal(4f, Me.GoldCount);
        Assert.Equal(new[] { "alice" }, Slot("StartUp01").m_buildingInfo.BuildingInvestors);
        Assert.True(Gm.m_actionLocked);
        // The stored game keeps the same card and alice's 4 gold.
        DataJson stored = EndTurn();
        Assert.Equal(1, stored.Buildings.First(b => b.SlotName == "StartUp01").CardDetails.Id);
        Assert.Equal(4f, P(stored, "alice").GoldCount);
    }

    [Fact]
    public void ContributesGoldUntilTheBuildingCompletes()
    {
        Alice(d =>
        {
            Deck(d, 1);
            // WheelFortune 0 and gold 10 keep the arithmetic plain: the placement and two
            // contributions are one gold each, so 10 - 3 = 7, giving three "alice" investor
            // entries.
            d.WheelFortune = 0;
            P(d, "alice").GoldCount = 10;
            P(d, "alice").MainAllegiance = 2;
        });
        Pick(1);
        Place("Social01");
        Assert.True(Gm.UIPanel_BuildingInfo.activeSelf);
        Harness.Run("call UI_BuildingInfo.Action_Contribute");
        Assert.Equal(0, Slot("Social01").m_buildingInfo.Completed);
        Harness.Run("call UI_BuildingInfo.Action_Contribute");
        BuildingJson b = Slot("Social01").m_buildingInfo;
        Assert.Equal(1, b.Completed);
        Assert.Equal(new[] { "alice", "alice", "alice" }, b.BuildingInvestors);
        Assert.Equal(7f, Me.GoldCount);
        Assert.Equal(4f, Me.Income);
        Assert.Equal(1, Me.MainAllegianceCount);
        // Completing the building closes its info panel.
        Assert.False(Gm.UIPanel_BuildingInfo.activeSelf);
        Assert.Equal(1, EndTurn().Buildings[0].Completed);
        // On alice's next turn she can place again, and the timer is shown.
        BobPlays();
        Pick(1);
        Place("Social02");
        Assert.NotNull(Slot("Social02"));
        Assert.True(Gm.m_Timer.gameObject.activeInHierarchy);
    }

    [Fact]
    public void UpgradesADisruptiveInnovationBuildingLeechingAPForABonus()
    {
        var settings = Games.Settings();
        settings.IslandToggles = new List<bool> { true, false, true };
        Alice(d =>
        {
            Deck(d, 1, 13);
            P(d, "alice").GoldCount = 20;
            // Bob's completed StartUp01 with card 13 is the building the DI upgrade leeches from.
            Build(d, "StartUp01", 13, true, "bob", "bob", "bob", "bob", "bob");
        }, settings);
        Pick(1);
        Place("DI_Social01");
        CardScript di = Slot("DI_Social01");
        Assert.True(Gm.UIPanel_BuildingInfo_DI.activeSelf);
        // The DI price is 13: the placement plus 12 contributions (i runs from 1 to 12) make 13
        // payments, so 20 - 13 = 7.
        Assert.Equal(13, Gm.GetPriceToBuild(di));
        Assert.Equal(0, di.m_buildingInfo.DI_lvl);
        for (int i = 1; i < 13; i++) Harness.Run("call UI_BuildingDI.Action_Contribute");
        Assert.Equal(1, di.m_buildingInfo.DI_lvl);
        Assert.Equal(7f, Me.GoldCount);
        Assert.Equal(1, di.m_buildingInfo.CardDetails.AllegiancesVictoryPoint[2]);
        // Exactly one leech record, taking from card 13's first faction. StartUp01's value there
        // is 2 minus the leeched amount.
        LeechedDataJson leech = Gm.m_dataJson.leechedData.Single();
        Assert.Equal((13, 0), (leech.cardId, leech.algIndex));
        Assert.Equal(2 - leech.leechedAp, Slot("StartUp01").m_buildingInfo.CardDetails.AllegiancesVictoryPoint[0]);
        Assert.Equal(1, Me.BonusAPCount);
        // No End turn is clicked, yet the stored game reaches bob's turn. The first stored
        // building carries the upgraded level.
        DataJson stored = Stored();
        Assert.Equal(1, stored.Buildings[0].DI_lvl);
        Assert.Equal(1, P(stored, "alice").BonusAPCount);
    }

    [Fact]
    public void DemolishesAStartUpBuildingAndReturnsItsCardToTheDeckEnd()
    {
        // Bob's three investor entries match the three tear-down calls, each taking one gold from
        // alice's 5, leaving 2.
        Alice(d => Build(d, "StartUp02", 1, true, "bob", "bob", "bob"));
        Click("StartUp02");
        Assert.True(Gm.UIPanel_BuildingCom.activeSelf);
        CardScript chapel = Slot("StartUp02");
        for (int i = 0; i < 3; i++) Harness.Run("call UI_BuildingDeReInfo.Action_TearDown");
        Assert.True(chapel.m_teardownComplete);
        Assert.Equal(new[] { "alice", "alice", "alice" }, chapel.m_buildingInfo.TeardownInvestors);
        Assert.Equal(2f, Me.GoldCount);
        // Log lines written before EndTurn are skipped, so the count covers only the end of turn.
        int logged = Harness.Logs.Count;
        DataJson stored = EndTurn();
        Assert.Single(Harness.Logs.Skip(logged), l => l.Contains("Add to Pool: " + chapel.name)); // once, for its own slot
        BuildingJson slot = stored.Buildings.First(b => b.SlotName == "StartUp02");
        // The cleared slot stores the placeholder TornDownStartUp card with id -1, not completed,
        // and card 1 is appended at the deck's end.
        Assert.Equal(("TornDownStartUp", -1, 0), (slot.CardDetails.Name, slot.CardDetails.Id, slot.Completed));
        Assert.Equal(1, stored.Decks.Last());
    }

    [Fact]
    public void RefusesToDemolishAProtectedBuilding()
    {
        // A BARRIERS status on the building makes the tear-down refuse: nothing starts and no gold
        // is taken.
        Alice(d => Build(d, "StartUp02", 1, true, "bob").AddStatus_Single(new Status(StatusType.BARRIERS, new StatusTarget(StatusTargetType.BUILDING, "1"), null)));
        Click("StartUp02");
        Harness.Run("call UI_BuildingDeReInfo.Action_TearDown");
        Assert.Equal(0, Slot("StartUp02").m_buildingInfo.TearDownInProgress);
        Assert.Equal(5f, Me.GoldCount);
    }

    [Fact]
    public void ReplacesASocialBuildingPayingForBoth()
    {
        Alice(d =>
        {
            Deck(d, 9);
            P(d, "alice").GoldCount = 10;
            Build(d, "Social03", 1, true, "bob", "bob", "bob");
        });
        // Clicking a built Social slot without a chosen blueprint starts no tear-down.
        Click("Social03");
        Assert.Equal(0, Slot("Social03").m_buildingInfo.TearDownInProgress);
        Pick(1);
        // With card 9 chosen, the click records it as the replacement and opens the info panel.
        Click("Social03");
        Assert.Equal(9, Slot("Social03").m_buildingInfo.TearDownReplacementCard.Id);
        Assert.True(Gm.UIPanel_BuildingInfo.activeSelf);
        // The click plus four contributions make five payments, 10 - 5 = 5. Bob's three entries
        // are gone from the new building.
        for (int i = 1; i < 5; i++) Harness.Run("call UI_BuildingInfo.Action_Contribute");
        Assert.Equal(5f, Me.GoldCount);
        CardScript farm = Slot("Social03");
        Assert.Equal(9, farm.m_cardInfo.Id);
        Assert.Equal(Enumerable.Repeat("alice", 5), farm.m_buildingInfo.BuildingInvestors);
        BuildingJson stored = EndTurn().Buildings.First(b => b.SlotName == "Social03");
        Assert.Equal((9, 1), (stored.CardDetails.Id, stored.Completed));
        Assert.Equal(Enumerable.Repeat("alice", 5), stored.BuildingInvestors);
    }

    [Fact]
    public void PlacesOnAnUltimateSlotOnlyPayingInFull()
    {
        Alice(d =>
        {
            // Deck 9, 1 puts card 9 first and card 1 second in the blueprint row.
            Deck(d, 9, 1);
            P(d, "alice").GoldCount = 2;
        });
        // Card 1 is refused on Ultimate01 with 2 gold: it stays in the pool, and no gold is taken.
        Pick(2);
        Place("Ultimate01");
        Assert.Contains(CardPool.current.m_pool, c => c.GetComponent<CardScript>().m_cardInfo.Id == 1);
        Assert.Null(Slot("Ultimate01"));
        Assert.Equal(2f, Me.GoldCount);
        // Card 9 is placed already completed, in a single step, for all 2 gold, with two investor
        // entries.
        Pick(1);
        Place("Ultimate01");
        BuildingJson b = Slot("Ultimate01").m_buildingInfo;
        Assert.Equal((9, 1), (b.CardDetails.Id, b.Completed));
        Assert.Equal(new[] { "alice", "alice" }, b.BuildingInvestors);
        Assert.Equal(0f, Me.GoldCount);
    }

    [Fact]
    public void EndsTurnsUntilANewDayThatOrdersPlayersByGold()
    {
        Alice(d =>
        {
            LastTurn(d, 9, 5);
            (P(d, "bob").ActionsCount, P(d, "alice").ActionsCount) = (1, 2);
        });
        DataJson stored = EndTurn();
        Assert.Equal((1, 1, 0), (stored.Round, P(stored, "alice").ActionsCount, P(stored, "alice").Turn));
        BobPlays();
        stored = EndTurn(d => d.Round == 2);
        // On the new day the player with more gold comes first: alice with 12 ahead of bob with 8.
        // Actions reset to 3, and the first player holds the turn.
        Assert.Equal(new[] { "alice", "bob" }, stored.Players.Select(p => p.PlayerName));
        Assert.Equal(new[] { 12f, 8f }, stored.Players.Select(p => p.GoldCount));
        Assert.Equal(new[] { 3, 3 }, stored.Players.Select(p => p.ActionsCount));
        Assert.Equal(new[] { 1, 0 }, stored.Players.Select(p => p.Turn));
        Assert.Equal(1, Me.Turn);
    }

    [Fact]
    public void EndTurnOnADeletedGameGetsTheServersRefusal()
    {
        Alice();
        // The game is removed on the server through the admin form, whose reply contains Success.
        Assert.Contains("Success", Harness.Post("AdminForm.php", "action", "8", "gamename", s_game));
        Harness.Run("call GameManager.EndTurnActionButtonClicked");
        // The client's send logs the server's "game not found" reply twice: once as the send
        // result and once as an error.
        Assert.True(Harness.Until(() => Harness.Logged("Send Data : Error: game not found") && Harness.Logged("ERROR: Error: game not found")), Log());
    }

    [Fact]
    public void UndoesAPlacementAndItsContributions()
    {
        Alice(d => Deck(d, 1));
        Pick(1);
        Place("Social01");
        Harness.Run("call UI_BuildingInfo.Action_Contribute");
        // The placement plus one contribution take 2 of the 5 gold.
        Assert.Equal(3f, Me.GoldCount);
        Harness.Run("call GameManager.UndoActionButtonClicked");
        Assert.Null(Slot("Social01"));
        Assert.False(Gm.m_actionLocked);
        // The refund and the card's return to the first blueprint slot show only after a while, so
        // they are polled.
        Assert.True(Harness.Until(() => Me.GoldCount == 5f && GameObject.Find("BlueprintSlot01").GetComponent<BlueprintScript>().m_card.GetComponent<CardScript>().m_cardInfo.Id == 1), Log());
        Assert.Empty(Gm.m_dataJson.Buildings[0].BuildingInvestors);
        Pick(1);
        Place("Social02");
        Assert.Equal(1, Slot("Social02").m_cardInfo.Id);
        // The undone Social01 is stored empty, with card id -1. An undo after ending the turn
        // changes nothing: Social02 keeps its card.
        Assert.Equal(-1, EndTurn().Buildings[0].CardDetails.Id);
        Harness.Run("call GameManager.UndoActionButtonClicked");
        Assert.Equal(1, Slot("Social02").m_cardInfo.Id);
    }

    [Fact]
    public void UndoesEachContributionToBobsProjectAtOnce()
    {
        Alice(d => Build(d, "Social01", 1, false, "bob"));
        EndTurn();
        BobPlays();
        // Each pass clicks, contributes and undoes, so every contribution is taken back right
        // away.
        for (int i = 0; i < 2; i++)
        {
            Click("Social01");
            Harness.Run("call UI_BuildingInfo.Action_Contribute");
            Harness.Run("call GameManager.UndoActionButtonClicked");
        }
        Assert.Equal(new[] { "bob" }, Slot("Social01").m_buildingInfo.BuildingInvestors); // before the server's copy is back
    }

    [Fact]
    public void TimeUpEndsTheTurnAndSkipsAnOfflinePlayer()
    {
        // With a 3-second timer and no clicks, time-up ends alice's turn on its own and spends one
        // action.
        Alice(settings: Games.Settings(timer: 3));
        Assert.Equal(2, P(Stored(), "alice").ActionsCount);
        // Bob's client is not connected, so his turn is skipped back to alice, with one of his
        // actions spent as well.
        DataJson stored = Stored(d => P(d, "alice").Turn == 1);
        Assert.Equal(2, P(stored, "bob").ActionsCount);
        Assert.True(Harness.Until(() => Me.Turn == 1), Log());
    }

    [Fact]
    public void BuysTheCastleToEndTheGameOnlyWithEnoughGold()
    {
        Alice(d =>
        {
            LastTurn(d, 14, 5);
            Build(d, "Ultimate01", 1, true, "bob", "bob", "bob");
            Build(d, "Ultimate02", 9, true, "bob", "bob");
            Build(d, "Ultimate03", 16, true, "bob", "bob", "bob");
        });
        // With 14 gold the castle check shows the not-enough-gold panel, not the confirm panel.
        Harness.Run("call Ultimate04/SlotScript.CheckUltimate04");
        Assert.True(Gm.NotEnoughGoldEndGame.activeSelf);
        Assert.False(Gm.ConfirmEndGamePanel.activeSelf);
        // After the new day alice has 17 gold, and the same check opens the confirm panel. Placing
        // then stores the game's end and her 3 castle points.
        EndTurn(d => d.Round == 2);
        Assert.Equal(17f, Me.GoldCount);
        Harness.Run("call Ultimate04/SlotScript.CheckUltimate04");
        Assert.True(Gm.ConfirmEndGamePanel.activeSelf);
        Place("Ultimate04");
        DataJson stored = Stored(d => d.GameEnd == 1);
        Assert.Equal(3, P(stored, "alice").CastlePoint);
        Assert.True(Harness.Until(() => Gm.m_gameEndDisplayed), Log());
    }

    [Fact]
    public void DailyIncomeAddsBuildingSharesByDistrictUnlessMoneyIsLost()
    {
        Alice(d =>
        {
            LastTurn(d, 5, 5);
            d.WheelFortune = 0;
            // Bob's lostMoneyTurn keeps him from earning on this day change, and it is then reset
            // to 0.
            P(d, "bob").lostMoneyTurn = 1;
            Build(d, "Social01", 5, true, "alice", "alice", "alice", "alice");
            Build(d, "Popularity01", 12, true, "alice", "alice", "alice");
            Build(d, "Popularity02", 9, true, "bob", "alice");
        });
        Assert.Equal(6.25f, Me.Income);
        DataJson stored = EndTurn(d => d.Round == 2);
        // Alice's income of 6.25 is added to her 5 gold, giving 11.25, which is also stored as her
        // starting gold for the day.
        Assert.Equal((11.25f, 11.25f), (P(stored, "alice").GoldCount, P(stored, "alice").InitGold));
        Assert.Equal((5f, 0), (P(stored, "bob").GoldCount, P(stored, "bob").lostMoneyTurn));
    }

    [Fact]
    public void SocialWheelSpinsEachDayAndRaisesIncome()
    {
        Alice(d =>
        {
            LastTurn(d, 5, 5);
            d.WheelFortune = 1;
            Build(d, "Social01", 5, true, "alice", "alice", "alice", "alice");
            Build(d, "StartUp01", 12, true, "alice", "alice", "alice");
        });
        Animator wheel = SocialWheelUIPanel.current.m_animator;
        // The wheel's animator controller is the wheelSpin entry picked by the stored
        // WheelFortune.
        Assert.Same(Gm.wheelSpin[1], wheel.runtimeAnimatorController);
        Assert.Equal(9f, Me.Income);
        // The day adds 9 to 5, giving 14. A new wheel value is stored, and the animator follows
        // it.
        int w = EndTurn(d => d.Round == 2).WheelFortune;
        Assert.Equal(14f, Me.GoldCount);
        Assert.True(Harness.Until(() => wheel.runtimeAnimatorController == Gm.wheelSpin[w]), Log());
        Assert.Equal(w == 1 ? 9f : w == 7 ? 8f : 7f, Me.Income);
    }

    [Fact]
    public void EarthquakeStrikesItsDistrictAndItsIncomeForOneDay()
    {
        var settings = Games.Settings();
        (settings.RandomEvents, settings.RandomIsland) = (1, "Startup");
        Alice(d =>
        {
            LastTurn(d, 5, 5);
            d.WheelFortune = 0;
            Build(d, "Social01", 5, true, "alice", "alice", "alice", "alice");
            Build(d, "StartUp01", 12, true, "alice", "alice", "alice");
        }, settings);
        Assert.True(UI_RandomEvent.instance.mainPanelObj.activeSelf);
        Assert.True(UI_RandomEvent.instance.earthQuakeBlocker_startup.activeSelf);
        Assert.False(UI_RandomEvent.instance.earthQuakeBlocker_social.activeSelf);
        // The day adds 5 to 5, and the event panel closes on the new day.
        Assert.Equal(10f, P(EndTurn(d => d.Round == 2), "alice").GoldCount);
        Assert.True(Harness.Until(() => !UI_RandomEvent.instance.mainPanelObj.activeSelf), Log());
        // The next event the game's settings name, on the Social district today, is shown too.
        Bob(d => (d.gameSettings.RandomEvents, d.gameSettings.RandomIsland) = (2, "Social"));
        Assert.True(Harness.Until(() => UI_RandomEvent.instance.mainPanelObj.activeSelf && UI_RandomEvent.instance.earthQuakeBlocker_social.activeSelf), Log());
    }

    [Fact]
    public void GameEndShowsTheScoreScreenAndStopsPlay()
    {
        Alice();
        EndTurn();
        // Bob's client stores the end with 2 castle points, and alice's client picks it up on its
        // next poll.
        Bob(d => (d.GameEnd, P(d, "bob").CastlePoint) = (1, 2));
        Assert.True(Harness.Until(() => Gm.m_gameEndDisplayed), Log());
        Assert.True(UI_ScoreScreen.instance.scoreBoard.activeSelf);
        Assert.True(Gm.TurnBlock.activeSelf);
        // The boards are hidden only after a while, so the check is polled.
        Assert.True(Harness.Until(() => !Gm.gameBoard.activeSelf && !Gm.uiBoard.activeSelf));
        Assert.True(Gm.StudentScoreBtn.activeSelf);
    }

    [Fact]
    public void QuitsToTheFirstScene()
    {
        Alice();
        Harness.Run("call GameManager.QuitGame");
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == Scenes.Splash), Log());
        // The splash scene comes first, then the lobby scene.
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == "LobbyRemake"), Log());
        // Still connected: the lobby opens on its room list.
        Assert.True(Harness.Until(() => Harness.Run("show LobbyManager.m_roomListPanel.activeSelf") == "True" && Harness.Run("show MainUIPanel.gameObject.activeSelf") == "False"), Log());
    }

    [Fact]
    public void IncomeDoublesWithFivePopularityBuildingsAndScalesWithTheDILevel()
    {
        var settings = Games.Settings();
        settings.IslandToggles = new List<bool> { true, false, true };
        Alice(d =>
        {
            d.WheelFortune = 0;
            Build(d, "Popularity01", 9, true, "alice", "alice");
            Build(d, "Popularity02", 12, true, "alice", "alice", "alice");
            Build(d, "Popularity03", 1, true, "alice", "alice", "alice");
            Build(d, "Popularity04", 16, true, "alice", "alice", "alice");
            Build(d, "Popularity05", 31, true, "bob", "bob", "alice");
            Build(d, "DI_Social01", 40, true, Enumerable.Repeat("alice", 8).ToArray()).DI_lvl = 2;
        }, settings);
        // Precision 3 compares the floats to three decimals: alice's total is about 16.667, and
        // the second stored player's about 4.333.
        Assert.Equal(3 + 2 + 4 + 2 + 2 + 2 / 3f + 3, Me.Income, 3);
        Assert.Equal(3 + 4 / 3f, Gm.m_dataJson.Players[1].Income, 3);
    }
}
