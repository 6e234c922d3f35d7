// Rules that need no scene: the game data's save format, prices, income shares, status expiry.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class RulesTests
{
    static string Resource(string name)
    {
        using (var reader = new StreamReader(typeof(GameManager).Assembly.GetManifestResourceStream(name)))
        {
            return reader.ReadToEnd();
        }
    }

    // GameManager and BlueprintDatabase as the rules read them: the deck, a new game with two players.
    static GameManager NewGame()
    {
        EngineHost.Reset();
        var database = new GameObject("BlueprintDatabase").AddComponent<BlueprintDatabase>();
        database.m_cardBluePrintJson = new TextAsset(Resource("Data/Blueprints.json"));
        var holder = new GameObject("GameManager");
        holder.SetActive(false);
        GameManager.current = holder.AddComponent<GameManager>();
        PlayerPrefs.SetString("username", "alice");
        new GameObject("Player").AddComponent<Player>();
        new GameObject("PlayerStats").AddComponent<PlayerStatsUIPanel>();
        new GameObject("Chat").AddComponent<ChatScript>();
        EngineHost.Step();
        DataJson data = JsonConvert.DeserializeObject<DataJson>(Resource("Data/NewGame.json"));
        data.gameSettings = new GameSettings { BuildingPowers = Enumerable.Repeat(true, 6).ToList(), FactionPowers = Enumerable.Repeat(true, 7).ToList() };
        data.Players.Add(new PlayerJson { PlayerName = "alice", GoldCount = 10 });
        data.Players.Add(new PlayerJson { PlayerName = "bob", GoldCount = 10 });
        GameManager.current.m_dataJson = data;
        return GameManager.current;
    }

    static BuildingJson Build(GameManager game, int slot, int cardId, params string[] investors)
    {
        BuildingJson building = game.m_dataJson.Buildings[slot];
        building.CardDetails = JsonUtility.FromJson<CardJson>(JsonUtility.ToJson(BlueprintDatabase.instance.m_deckJson.Card[cardId]));
        building.Completed = 1;
        building.BuildingInvestors.AddRange(investors);
        return building;
    }

    [Fact]
    public void SavedGameDataRoundTripsWithStatusesAndPower()
    {
        GameManager game = NewGame();
        BuildingJson alchemy = Build(game, 0, 0, "alice");
        alchemy.GeneratePower(0);
        alchemy.AddStatus_Single(new Status(StatusType.MARTIALI, new StatusTarget(StatusTargetType.BUILDING, alchemy.CardDetails.Name), new StatusTarget(StatusTargetType.PLAYER, "bob")) { m_remainingDays = 2 });
        game.m_dataJson.cardCostChanges[3] = new List<(int, int, int)> { (8, -5, 0) };

        string saved = GameUtils.SerializeInterface(game.m_dataJson);
        Assert.Contains("\"G-2Count\"", saved);
        DataJson loaded = GameUtils.DeserializeInterface<DataJson>(saved);

        BuildingJson copy = loaded.Buildings[0];
        Assert.Equal(BuildingPowerType.ALCHEMY, (BuildingPowerType)copy.buildingPower.PowerType);
        Assert.Equal(new[] { 3, 2, 1 }, copy.buildingPower.UsesLeft);
        Assert.Equal(StatusType.MARTIALI, copy.statuses.Single().m_statusType);
        Assert.Equal("bob", copy.statuses[0].m_source.identifier);
        Assert.Equal(2, copy.statuses[0].m_remainingDays);
        Assert.Equal((8, -5, 0), loaded.cardCostChanges[3][0]);
        Assert.Equal(10f, loaded.Players[1].GoldCount);
    }

    [Fact]
    public void PriceAddsCostChangesButNeverBelowOne()
    {
        GameManager game = NewGame();
        int original = BlueprintDatabase.instance.getOriPrice(1);
        Assert.Equal(original, game.GetPriceToBuild(1));
        game.ModifyCardCost(1, 1, (int)StatusType.DEMOKRATIA, 0);
        Assert.Equal(original + 1, game.GetPriceToBuild(1));
        game.ModifyCardCost(1, -20, (int)StatusType.TRANSPORTATION, 0);
        Assert.Equal(1, game.GetPriceToBuild(1));
        Assert.Equal(0, game.GetPriceToBuild(-1));
    }

    [Fact]
    public void IncomeIsSharedByInvestment()
    {
        GameManager game = NewGame();
        BuildingJson building = Build(game, 0, 5, "alice", "alice", "alice", "bob");
        building.CardDetails.Income = 4;
        building.CardDetails.PriceToBuild = 4;
        game.m_dataJson.WheelFortune = 6;
        Assert.Equal(3f, game.getBuildingIncome(0, "alice"), 3);
        Assert.Equal(1f, game.getBuildingIncome(0, "bob"), 3);
        building.AddStatus_Single(new Status(StatusType.MARTIALI, new StatusTarget(StatusTargetType.BUILDING, building.CardDetails.Name), new StatusTarget(StatusTargetType.PLAYER, "bob")));
        Assert.Equal(0f, game.getBuildingIncome(0, "alice"));
        Assert.Equal(4f, game.getBuildingIncome(0, "bob"), 3);
    }

    [Fact]
    public void AlchemyExpiresAfterItsDayAndPays()
    {
        GameManager game = NewGame();
        BuildingJson building = Build(game, 0, 0, "alice");
        var status = new Status(StatusType.ALCHEMY, new StatusTarget(StatusTargetType.PLAYER, "alice"), new StatusTarget(StatusTargetType.BUILDING, building.CardDetails.Name));
        status.Initialize();
        building.AddStatus_Single(status);
        Assert.Equal(1, status.m_remainingDays);

        status.InvokeEffect();
        Assert.Equal(0, status.m_remainingDays);
        Assert.Empty(building.statuses);
        Assert.Equal(15f, game.m_dataJson.Players[0].GoldCount);
    }
}
