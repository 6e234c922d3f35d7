// Score screen and the other panels of Prod_GameScene (jobs 89–103), read as a player reads them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PanelTests
{
    // A started game with alice and bob, changed and stored as another client posts it; alice's client enters it.
    static GameManager Play(Action<DataJson> change, GameSettings settings = null)
    {
        string game = Games.Start(settings ?? Games.Settings(), "alice", "bob");
        DataJson data = GameUtils.DeserializeInterface<DataJson>(Harness.Post("GetData.php", "gamename", game, "room", ""));
        change(data);
        Assert.Contains("Success", Harness.Post("SendData.php", "gamename", game, "gameplaydata", GameUtils.SerializeInterface(data), "room", ""));
        return Games.Enter(game, "alice");
    }

    static BuildingJson Build(DataJson data, int slot, int card, int completed, params string[] investors)
    {
        BuildingJson building = data.Buildings[slot];
        building.CardDetails = JsonUtility.FromJson<CardJson>(JsonUtility.ToJson(BlueprintDatabase.instance.m_deckJson.Card[card]));
        building.Completed = completed;
        building.BuildingInvestors.AddRange(investors);
        return building;
    }

    static PlayerJson Set(DataJson data, int index, int main, int second, int castle = 0, int bonus = 0)
    {
        PlayerJson p = data.Players[index];
        (p.MainAllegiance, p.SecondaryAllegiance, p.CastlePoint, p.BonusAPCount) = (main, second, castle, bonus);
        return p;
    }

    // The end of a game: Gladiator Arena (AP red 2, black 1) and Abbey Council (white 2, green 1) completed;
    // alice red/green 2+1, castle 1, bonus 3 = 7; bob white/black 2+1, castle 3, bonus 2 = 8.
    static GameManager Finished()
    {
        return Play(data =>
        {
            data.GameEnd = 1;
            Build(data, 0, 4, 1, "alice");
            Build(data, 11, 8, 1, "bob");
            Set(data, 0, 0, 4, 1, 3).ScoreLog = new List<ScoreJson> { new ScoreJson { Income = 3, GoldSpent = 2 }, new ScoreJson { Income = 4.5f, GoldSpent = -1, BonusAP = 3 } };
            Set(data, 1, 2, 6, 3, 2).ScoreLog = new List<ScoreJson> { new ScoreJson { Income = 3, GoldSpent = 4 }, new ScoreJson { Income = 7, GoldSpent = 1, BonusAP = 2 } };
            data.Stats = new List<StatsJson> { new StatsJson { AllAP = new List<int> { 2, 0, 0, 0, 0, 0, 1 } }, new StatsJson { AllAP = new List<int> { 2, 0, 2, 0, 1, 0, 1 } } };
            data.leechedData = new List<LeechedDataJson> { new LeechedDataJson { targetDistict = "Social", leechedAp = 2 }, new LeechedDataJson { targetDistict = "Social", leechedAp = 4 }, new LeechedDataJson { targetDistict = "StartUp", leechedAp = 1 } };
        });
    }

    static string Log() { return string.Join("\n", Harness.Logs.TakeLast(80)) + "\n" + string.Join("\n", EngineHost.Exceptions.Take(5)); }

    [Fact]
    public void ScoreScreenRanksByFactionCastleAndBonusAP()
    {
        Finished();
        Assert.True(Harness.Until(() => UI_ScoreScreen.instance.scoreBoard.activeSelf), Log());
        PlayerVictoryStats[] rows = UI_ScoreScreen.instance.scoreBoard.GetComponentsInChildren<PlayerVictoryStats>();
        Assert.Equal(new[] { "bob", "alice" }, rows.Select(r => r.m_nameText.text));
        Assert.Equal(new[] { "1", "2" }, rows.Select(r => r.m_rankText.text));
        Assert.Equal(new[] { "8", "7" }, rows.Select(r => r.m_totalAPText.text));
        Assert.Equal(new[] { true, false }, rows.Select(r => r.m_winnerCrown.activeSelf));
        Assert.Equal(new[] { false, true }, rows.Select(r => r.m_selfHighlight.activeSelf));
        Assert.True(GameManager.current.TurnBlock.activeSelf);
    }

    static LineGraph Graph(int index)
    {
        return EngineHost.Objects.First(g => g.name == "LineGraph" + index).GetComponent<LineGraph>();
    }

    [Fact]
    public void GraphsDrawScoreLogsFactionStatsAndLeechedAP()
    {
        Finished();
        UI_ScoreScreen score = UI_ScoreScreen.instance;
        Assert.True(Harness.Until(() => score.currentGraph == "income"), Log());
        Assert.False(GameManager.current.gameBoard.activeSelf);
        Assert.Equal(new[] { 3f, 7, 7, 7, 7 }, Graph(0).m_data);
        Assert.Equal(new[] { 3f, 4.5f, 4.5f, 4.5f, 4.5f }, Graph(1).m_data);
        Assert.Equal(10f, Graph(1).m_maxY);

        Harness.Run("call UI_ScoreScreen.updateGoldSpent");
        Assert.Equal(new[] { 2f, 0, 0, 0, 0 }, Graph(1).m_data);
        Assert.Equal(5f, Graph(1).m_maxY);
        score.PressPlayerBtn(score.PlayerButtons[1].gameObject);
        Assert.True(Graph(1).m_highlighted);
        Assert.False(Graph(0).m_highlighted);

        score.updateAllAPGraph();
        Assert.True(Harness.Until(() => Graph(4).m_data.Count == 2), Log());
        Assert.Equal(new[] { 2f, 2 }, Graph(6).m_data);
        Assert.Equal(new[] { 0f, 2 }, Graph(0).m_data);
        Assert.Equal(new[] { 0f, 1 }, Graph(2).m_data);
        Assert.True(Harness.Run("show factionTab/GameObject.activeSelf") == "True" && Harness.Run("show PlayerTab/GameObject.activeSelf") == "False");
        Harness.Run("call UI_ScoreScreen.PressAPBtn AP_WHITE");
        Assert.True(Graph(0).m_highlighted);
        Assert.False(Graph(6).m_highlighted);

        Harness.Run("call UI_ScoreScreen.updateLeechedApGraph");
        Assert.True(Harness.Until(() => Graph(0).m_data.Count == 1), Log());
        Assert.Equal(new[] { 2f, 4 }, Graph(1).m_data);
        Assert.Equal(1f, Graph(0).m_data[0]);
        Assert.True(Harness.Run("show AP_Castle/GameObject.activeSelf") == "True");
    }

    [Fact]
    public void ScoreScreenGoesBackToTheBoardThenToTheLobby()
    {
        Finished();
        Assert.True(Harness.Until(() => UI_ScoreScreen.instance.currentGraph == "income"), Log());
        Harness.Run("call UI_ScoreScreen.btn_viewGameBoard");
        Harness.Run("wait 3");
        Assert.True(GameManager.current.gameBoard.activeSelf);
        Assert.False(UI_ScoreScreen.instance.scoreBoard.activeSelf);
        Harness.Run("call UI_ScoreScreen.btn_returnMenu");
        Assert.Equal(Scenes.Splash, EngineHost.ActiveSceneName);
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == "LobbyRemake"));
    }

    static void Open(GameManager game, int slot)
    {
        Harness.Run("click \"" + game.m_slots[slot].m_cardRef.name + "\"");
    }

    static string[] Coins(GameObject[] contributors)
    {
        return contributors.Select(c => c.transform.Find("Coin")).Where(c => c.gameObject.activeSelf).Select(c => c.GetComponentInChildren<Text>().text).ToArray();
    }

    [Fact]
    public void BuildingPanelsShowContributorsCostAndPower()
    {
        GameSettings settings = Games.Settings(buildingPowers: true);
        settings.IslandToggles = new List<bool> { false, false, true };
        GameManager game = Play(data =>
        {
            (data.Players[0].Turn, data.Players[1].Turn) = (0, 1);
            BuildingJson di = Build(data, 0, 9, 1, "bob");
            (di.DI_lvl, di.DI_upgradingInvestor) = (1, new List<string> { "alice", "bob" });
            Build(data, 3, 5, 0, "alice", "bob", "alice");
            Build(data, 9, 0, 1, "bob", "alice", "alice").GeneratePower(0);
        }, settings);

        Open(game, 3);
        Assert.True(game.UIPanel_BuildingInfo.activeSelf && !game.UIPanel_BuildingCom.activeSelf, Log());
        Assert.Equal("Merchant Guild Hall", game.BuildingInfo.BuildingTitle.text);
        Assert.Equal("<color=#ffbf3d>3</color>/4", game.BuildingInfo.CurrentGold.text);
        Assert.Equal(new[] { "2", "1" }, Coins(game.BuildingInfo.Contributor));

        Open(game, 9);
        UI_BuildingDeReInfo done = game.BuildingCom;
        Assert.True(game.UIPanel_BuildingCom.activeSelf && !game.UIPanel_BuildingInfo.activeSelf, Log());
        Assert.Equal("Alchemist's Laboratory", done.BuildingTitle.text);
        Assert.Equal(game.m_dataJson.Buildings[9].buildingPower.Title, done.BPTitle.text);
        Assert.Equal("3 Uses Left", done.BPOwnUseLeft.text);
        Assert.Equal(new[] { "2", "1" }, Coins(done.Contributor));
        Assert.False(done.Btn_Demolish.activeSelf);

        Open(game, 0);
        UI_BuildingDI di = game.BuildingInfo_DI;
        Assert.True(game.UIPanel_BuildingInfo_DI.activeSelf && !game.UIPanel_BuildingCom.activeSelf, Log());
        Assert.Equal("Farmstead", di.BuildingTitle.text);
        Assert.Equal("Lv. 1", di.BuildingLevel.text);
        Assert.Equal("<color=#ffbf3d>2</color>/12", di.CurrentGold.text);
        Assert.False(di.Btn_Contribute.activeSelf);
    }
}
