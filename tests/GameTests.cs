// The game scene (jobs 34-59): the admin's client spectates, alice's client plays, bob is played by posting as his client would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    static string s_game;
    static GameManager Gm => GameManager.current;
    static PlayerJson Me => Player.current.m_veryOwnPlayer;

    static DataJson Data() => GameUtils.DeserializeInterface<DataJson>(Harness.Post("GetData.php", "gamename", s_game, "room", ""));

    static Dictionary<string, object> Raw() => Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(Harness.Post("GetData.php", "gamename", s_game, "room", ""));

    // Bob's client: read the stored game, change it, store it.
    static void Bob(Action<DataJson> change)
    {
        DataJson data = Data();
        change(data);
        Assert.Contains("Success", Harness.Post("SendData.php", "gamename", s_game, "gameplaydata", GameUtils.SerializeInterface(data), "room", ""));
    }

    static BuildingJson Build(DataJson data, string slot, int card, bool completed, params string[] investors)
    {
        BuildingJson b = data.Buildings.First(x => x.SlotName == slot);
        b.CardDetails = JsonUtility.FromJson<CardJson>(JsonUtility.ToJson(BlueprintDatabase.instance.m_deckJson.Card[card]));
        b.Completed = completed ? 1 : 0;
        b.BuildingInvestors.AddRange(investors);
        return b;
    }

    static void Admin(GameSettings settings = null) { s_game = Games.Start(settings ?? Games.Settings(), "alice", "bob"); }

    // Alice's client in the game, her blueprint row filled; setup = bob's client's changes first.
    static void Alice(Action<DataJson> setup = null, GameSettings settings = null)
    {
        Admin(settings);
        if (setup != null) Bob(setup);
        Games.Enter(s_game, "alice");
        Assert.True(Harness.Until(() => Commands.Run("show BlueprintSlot05/BlueprintScript.m_card") != "null"), "blueprints");
    }

    // The deck with these cards first: alice's blueprint row shows them in order.
    static void Deck(DataJson d, params int[] ids)
    {
        d.Decks.RemoveAll(ids.Contains);
        d.Decks.InsertRange(0, ids);
    }

    static PlayerJson P(DataJson d, string name) => d.Players.First(p => p.PlayerName == name);

    static CardScript Slot(string name) => Gm.m_slots.First(s => s.name == name).m_cardRef;

    // A player's clicks: a blueprint, a slot, the Contribute button, End turn.
    static void Pick(int n)
    {
        Harness.Run("set BlueprintSlot0" + n + "/Toggle.isOn true");
        Harness.Run("call BlueprintSlot0" + n + "/BlueprintScript.SelectCard");
    }

    static void Place(string slot) => Harness.Run("call " + slot + "/SlotScript.PlaceCard");

    static void EndTurn()
    {
        Harness.Run("call GameManager.EndTurnActionButtonClicked");
        Assert.True(Harness.Until(() => P(Data(), "bob").Turn == 1), Log());
    }

    // Bob's client takes its turn (change, if any) and passes it back; alice's client sees it after its next poll.
    static void BobPlays(Action<DataJson> change = null)
    {
        Bob(d =>
        {
            change?.Invoke(d);
            P(d, "bob").Turn = 0;
            P(d, "bob").ActionsCount--;
            P(d, "alice").Turn = 1;
        });
        Assert.True(Harness.Until(() => Me.Turn == 1), Log());
    }

    static string Log() => string.Join("\n", Harness.Logs.TakeLast(60)) + "\n" + string.Join("\n", EngineHost.Exceptions.Take(3));

    static int Now() => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    [Fact]
    public void AdminSpectatesWithFactionTotalsOfCompletedBuildings()
    {
        Admin();
        int[] a = null, b = null;
        Bob(d =>
        {
            a = Build(d, "Social01", d.Decks[0], true, "bob").CardDetails.AllegiancesVictoryPoint.ToArray();
            b = Build(d, "StartUp01", d.Decks[1], true, "bob").CardDetails.AllegiancesVictoryPoint.ToArray();
            Build(d, "Popularity01", d.Decks[2], false, "bob");
        });
        int[] sum = a.Zip(b, (x, y) => x + y).ToArray();
        Assert.True(Harness.Until(() => AdminStatsPanel.current.m_allegiancesCount.SequenceEqual(sum)), Log());
        Assert.True(Gm.adminStatsPanel.activeSelf);
        Assert.False(Gm.playerStatsPanel.activeSelf);
        Assert.Equal(sum.Select(x => x.ToString()), AdminStatsPanel.current.AllengiancePower.Select(p => p.Count.text));
    }

    [Fact]
    public void AdminStartsTheFirstTurnTimer()
    {
        Admin(Games.Settings(timer: 40));
        Assert.Equal("start", Gm.timerAction);
        Assert.False(GameManager.adminJustStart);
        var raw = Raw();
        Assert.Equal("-1", raw["timerleft"]);
        Assert.InRange(int.Parse((string)raw["timerexpire"]) - Now(), 35, 40);
        Assert.True(Harness.Until(() => Gm.m_Timer.timer.text == "0:39" || Gm.m_Timer.timer.text == "0:38"), Gm.m_Timer.timer.text);
    }

    [Fact]
    public void AdminPausesAndResumesTheTimerForAll()
    {
        Admin();
        Harness.Run("call GameManager.Admin_PauseTime");
        Assert.True(Harness.Until(() => Gm.m_Timer.isPause && Gm.ResumeBtn.activeSelf && !Gm.PauseBtn.activeSelf), Log());
        int left = int.Parse((string)Raw()["timerleft"]);
        Assert.InRange(left, 80, 90);
        Harness.Run("call GameManager.Admin_PauseTime");
        Assert.True(Harness.Until(() => !Gm.m_Timer.isPause && Gm.PauseBtn.activeSelf), Log());
        Assert.Equal("-1", Raw()["timerleft"]);
        Assert.InRange(int.Parse((string)Raw()["timerexpire"]) - Now(), left - 2, left);
        Harness.Run("call GameManager.Admin_PauseTime");
        Assert.True(Harness.Until(() => Gm.m_Timer.isPause), Log());
        Games.Enter(s_game, "alice");
        Assert.True(Harness.Until(() => Gm.m_Timer.isPause), Log());
    }

    [Fact]
    public void AdminEndsTheGameWithTheScoreScreen()
    {
        Admin();
        Harness.Run("call GameManager.Admin_EndGame");
        Assert.True(Harness.Until(() => Data().GameEnd == 1), Log());
        Assert.True(Harness.Until(() => UI_ScoreScreen.instance.scoreBoard.activeSelf && Gm.m_gameEndDisplayed), Log());
        Assert.False(Gm.gameBoard.activeSelf);
        Assert.NotEqual("-1", Raw()["timerleft"]);
    }

    [Fact]
    public void AdminDeletesTheRoomAndGoesBackToTheFirstScene()
    {
        Admin();
        Harness.Run("call GameManager.Admin_DeleteGame");
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == Scenes.Splash), Log());
        Assert.Equal("Room not found", Harness.Post("GetRoomData.php", "gamename", s_game));
    }

    [Fact]
    public void AdminOpensTheScoreScreen()
    {
        Admin();
        Bob(d => Build(d, "Social01", d.Decks[0], true, "bob"));
        Assert.True(Harness.Until(() => Gm.m_dataJson.Buildings[0].Completed == 1), Log());
        Harness.Run("call GameManager.Admin_Scorescreen");
        Assert.True(UI_ScoreScreen.instance.scoreBoard.activeSelf);
        Assert.Equal(new[] { "alice", "bob" }, UI_ScoreScreen.instance.otherPlayerData.Select(p => p.PlayerName).OrderBy(n => n));
        Assert.True(UI_ScoreScreen.instance.DeleteBtn.activeSelf);
        Assert.Equal(0, Data().GameEnd);
    }

    [Fact]
    public void LoadsTheBoardByItsIslandsAndSeesTheOtherClientsTurn()
    {
        var settings = Games.Settings();
        settings.IslandToggles = new List<bool> { true, false, true };
        Alice(d => Build(d, "Popularity01", d.Decks[7], true, "bob"), settings);
        Assert.Equal(Data().Buildings.Select(b => b.SlotName), Gm.m_slots.Select(s => s.name));
        Assert.Contains(Gm.m_slots, s => s.name == "DI_Social01");
        Assert.True(GameObject.Find("DI_SocialIsland").activeSelf);
        Assert.Null(GameObject.Find("SocialIsland"));
        Assert.Equal(1, Slot("Popularity01").m_buildingInfo.Completed);
        Assert.Equal(44, CardPool.current.m_pool.Count);
        Assert.Equal("alice's turn", Gm.m_turnPassPanel.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text);

        EndTurn();
        Assert.True(Harness.Until(() => Gm.m_turnPassPanel.GetComponentInChildren<UnityEngine.UI.Text>().text == "bob's turn"), Log());
        BobPlays(d => Build(d, "StartUp01", d.Decks[8], false, "bob").CardDetails.PriceToBuild = 9);
        Assert.True(Harness.Until(() => Slot("StartUp01") != null), Log());
        Assert.Equal(new[] { "bob" }, Slot("StartUp01").m_buildingInfo.BuildingInvestors);
        Assert.Equal("alice's turn", Gm.m_turnPassPanel.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal(43, CardPool.current.m_pool.Count);
    }

    [Fact]
    public void AutoPassesWithNoGoldOrALostTurn()
    {
        Alice(d => P(d, "alice").GoldCount = 0);
        Assert.True(Gm.TurnBlock.activeSelf);
        Assert.True(Harness.Until(() => P(Data(), "bob").Turn == 1), Log());
        Harness.Run("set Player.lostTurn 1");
        BobPlays(d => P(d, "alice").GoldCount = 4);
        Assert.True(Gm.TurnBlock.activeSelf);
        Assert.Equal(0, Player.current.lostTurn);
        Assert.True(Harness.Until(() => P(Data(), "bob").Turn == 1), Log());
    }

    [Fact]
    public void ConnectionWatchdogShowsLostConnectionWhenTheServerIsGone()
    {
        Alice();
        EngineHost.RunFor(4);
        Assert.False(Gm.LostConnection.activeSelf);
        PlayerPrefs.SetString("ipadd", "http://127.0.0.1:1");
        Assert.True(Harness.Until(() => Gm.LostConnection.activeSelf, 6), Log());
    }

    [Fact]
    public void ReconnectsThroughTheBufferSceneOnlyWhenTheServerAnswers()
    {
        Alice(d => Build(d, "Social02", d.Decks[7], true, "bob"));
        PlayerPrefs.SetString("ipadd", "http://127.0.0.1:1");
        Harness.Run("call GameManager.RestartGame");
        EngineHost.RunFor(1);
        Assert.Equal("Prod_GameScene", EngineHost.ActiveSceneName);
        PlayerPrefs.SetString("ipadd", Harness.Url);
        Harness.Run("call GameManager.RestartGame");
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == "BufferScene"), Log());
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == "Prod_GameScene" && CardPool.current != null && CardPool.current.isReady), Log());
        Assert.Equal(1, Slot("Social02").m_buildingInfo.Completed);
        Assert.Equal(1, Me.Turn);
    }

    [Fact]
    public void ChoosesABlueprintOnlyOnItsOwnTurnAndBeforeActing()
    {
        Alice(d => Deck(d, 1, 9));
        Pick(1);
        Assert.True(Harness.Until(() => Slot("Social01") == null));
        CardScript chapel = CardPool.current.m_pool.Select(c => c.GetComponent<CardScript>()).First(c => c.m_cardInfo.Id == 1);
        Assert.True(chapel.m_selected);
        Place("Social01");
        Assert.Same(chapel, Slot("Social01"));
        Pick(2);
        Assert.DoesNotContain(CardPool.current.m_pool, c => c.GetComponent<CardScript>().m_selected);
        EndTurn();
        Assert.True(Harness.Until(() => Me.Turn == 0));
        Pick(1);
        Assert.DoesNotContain(CardPool.current.m_pool, c => c.GetComponent<CardScript>().m_selected);
        Assert.False(GameObject.Find("BlueprintSlot01").GetComponent<UnityEngine.UI.Toggle>().interactable);
    }

    [Fact]
    public void PlacesABlueprintOnAnEmptyStartUpSlotAtADiscount()
    {
        Alice(d => Deck(d, 1));
        Place("StartUp01");
        Assert.Null(Slot("StartUp01"));
        Assert.False((bool)typeof(SlotScript).GetField("canBlink", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Gm.m_slots.First(s => s.name == "StartUp01")));
        Pick(1);
        Place("StartUp01");
        Assert.Equal(1, Slot("StartUp01").m_cardInfo.Id);
        Assert.Equal(2, Gm.GetPriceToBuild(1));
        Assert.Equal(4f, Me.GoldCount);
        Assert.Equal(new[] { "alice" }, Slot("StartUp01").m_buildingInfo.BuildingInvestors);
        Assert.True(Gm.m_actionLocked);
        EndTurn();
        BuildingJson stored = Data().Buildings.First(b => b.SlotName == "StartUp01");
        Assert.Equal(1, stored.CardDetails.Id);
        Assert.Equal(4f, P(Data(), "alice").GoldCount);
    }

    [Fact]
    public void ContributesGoldUntilTheBuildingCompletes()
    {
        Alice(d =>
        {
            Deck(d, 1);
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
        Assert.False(Gm.UIPanel_BuildingInfo.activeSelf);
        EndTurn();
        Assert.Equal(1, Data().Buildings[0].Completed);
    }
}
