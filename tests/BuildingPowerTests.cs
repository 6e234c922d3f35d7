// Building powers and statuses (jobs 70-85): alice's client plays in Prod_GameScene; bob's client and the admin post to the server.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BuildingPowerTests
{
    readonly string alice = Harness.Unique("alice"), bob = Harness.Unique("bob");
    string game;
    readonly ITestOutputHelper o;
    public BuildingPowerTests(ITestOutputHelper o) { this.o = o; }

    DataJson Stored() => GameUtils.DeserializeInterface<DataJson>(Harness.Post("GetData.php", "gamename", game, "room", ""));
    void Store(DataJson data) => Assert.Contains("Success", Harness.Post("SendData.php", "gamename", game, "gameplaydata", GameUtils.SerializeInterface(data), "room", ""));
    static PlayerJson Of(DataJson data, string name) => data.Players.Find(p => p.PlayerName == name);
    static CardScript Card(int slot) => GameManager.current.m_slots[slot].m_cardRef;
    static UI_BuildingDeReInfo Panel => GameManager.current.BuildingCom;

    // A started game whose stored data `change` edits before alice's client enters; lastOfDay: alice plays the day's last action.
    GameManager Play(Action<DataJson> change, bool lastOfDay = false)
    {
        game = Games.Start(Games.Settings(buildingPowers: true), alice, bob);
        DataJson data = Stored();
        if (lastOfDay)
        {
            data.Players.Reverse();
            data.Players.ForEach(p => { p.Turn = p.PlayerName == alice ? 1 : 0; p.ActionsCount = p.Turn; });
        }
        change(data);
        Store(data);
        return Games.Enter(game, alice);
    }

    // Card `id` on slot `slot` (5-10 are StartUp slots) with these investors; completed ones get their power as the game makes it.
    static BuildingJson Put(DataJson data, int slot, int id, bool completed, params string[] investors)
    {
        BuildingJson building = data.Buildings[slot];
        building.CardDetails = JsonUtility.FromJson<CardJson>(JsonUtility.ToJson(BlueprintDatabase.instance.m_deckJson.Card[id]));
        building.BuildingInvestors = investors.ToList();
        building.Completed = completed ? 1 : 0;
        if (completed) building.GeneratePower(id);
        return building;
    }

    static string[] Times(string name, int n) => Enumerable.Repeat(name, n).ToArray();

    static void Open(int slot) => Harness.Run("click \"" + Card(slot).gameObject.name + "\"");

    // The building panel's Use button, as alice clicks it.
    static void Use(int slot)
    {
        Open(slot);
        Assert.True(Panel.BPUseButton.interactable, "Use button of slot " + slot);
        Harness.Run("click BPUseButton");
    }

    bool TurnPassed() => Harness.Until(() => Of(Stored(), bob).Turn == 1);

    [Fact]
    public void AlchemyMakesAliceMissHerTurns()
    {
        Play(data => Put(data, 5, 0, true, Times(alice, 5)));
        Use(5);
        Assert.True(TurnPassed());
        BuildingJson lab = Stored().Buildings[5];
        Assert.Equal(StatusType.ALCHEMY, lab.statuses.Single().m_statusType);
        Assert.Equal(alice, lab.statuses[0].m_target.identifier);
        Assert.Equal(new[] { 2, 2, 1 }, lab.buildingPower.UsesLeft);
        Assert.Equal(3, Player.current.lostTurn);
    }

    [Fact]
    public void InvestmentSkipsAlicesNextIncome()
    {
        Play(data => Put(data, 5, 28, true, Times(alice, 5)), lastOfDay: true);
        Use(5);
        Assert.True(TurnPassed());
        DataJson data = Stored();
        Status investment = data.Buildings[5].statuses.Single();
        Assert.Equal(StatusType.INVESTMENT, investment.m_statusType);
        Assert.InRange(investment.m_remainingDays, 1, 4);
        Assert.Equal(new[] { 0, 1, 0 }, data.Buildings[5].buildingPower.UsesLeft);
        o.WriteLine(data.Round + " " + investment.m_remainingDays);
        Assert.Equal(5f, Of(data, alice).GoldCount);
        Assert.Equal(8f, Of(data, bob).GoldCount);
        Assert.Equal(0, Of(data, alice).lostMoneyTurn);
    }

    [Fact]
    public void FuturePredictionShowsTheNextFiveBlueprints()
    {
        GameManager gm = Play(data => Put(data, 5, 32, true, Times(alice, 5)));
        List<int> next = CardPool.current.GetUpcomingCards(5);
        Use(5);
        Assert.True(TurnPassed());
        Assert.Equal(next, Of(Stored(), alice).VisibleCards);
        Assert.True(Harness.Until(() => gm.futureBlueprintsButton.activeSelf));
        Harness.Run("call GameManager.ShowUpcomingBlueprints");
        var shown = EngineHost.Objects.Where(g => g.name == "FutureBlueprintsPanel(Clone)").Single();
        o.WriteLine(shown.activeInHierarchy + " " + string.Join(",", shown.GetComponentsInChildren<CardScript>().Select(c => c.m_cardInfo.Id)));
    }

    [Fact]
    public void InformantsRevealBobsFactionsOneByOne()
    {
        DataJson start = null;
        Play(data => { Put(data, 5, 6, true, Times(alice, 5)); start = data; });
        Use(5);
        Assert.Equal(ModeType.INFORMANTS, ModeController.current.modeType);
        Harness.Run("call OtherPlayerInfo[m_nameText.text=" + bob + "].OnClickInformants");
        Assert.True(TurnPassed());
        DataJson data = Stored();
        Assert.Equal(new[] { Of(start, bob).MainAllegiance }, Of(data, alice).KnownFactions[bob]);
        Assert.Equal(new[] { 1, 2, 1 }, data.Buildings[5].buildingPower.UsesLeft);
    }

    // alice pays the last gold of the building on `slot` from its panel.
    static void Complete(int slot)
    {
        Open(slot);
        Harness.Run("call UI_BuildingInfo.Action_Contribute");
        Assert.Equal(1, Card(slot).m_buildingInfo.Completed);
    }

    [Fact]
    public void TopDogIsContestedOnceComplete()
    {
        Play(data => Put(data, 5, 4, false, Times(bob, 5)));
        Complete(5);
        Assert.True(TurnPassed());
        BuildingJson arena = Stored().Buildings[5];
        o.WriteLine(string.Join(",", arena.statuses.Select(s => s.m_statusType)) + " " + string.Join(",", arena.BuildingInvestors));
        o.WriteLine(string.Join("\n", Harness.Logs.TakeLast(30)));
    }

    [Fact]
    public void TransportationLowersTheNextFiveBlueprints()
    {
        Play(data => Put(data, 5, 7, false, Times(bob, 6)));
        List<int> next = CardPool.current.GetUpcomingCards(5);
        Complete(5);
        Assert.True(TurnPassed());
        DataJson data = Stored();
        o.WriteLine(string.Join(",", next) + " | " + string.Join(";", data.cardCostChanges.Select(kv => kv.Key + ":" + string.Join(",", kv.Value))));
    }

    [Fact]
    public void DemokratiaChangesAFactionsCosts()
    {
        Play(data => Put(data, 5, 34, false, Times(bob, 2)));
        Complete(5);
        Assert.True(TurnPassed());
        DataJson data = Stored();
        o.WriteLine(string.Join(",", data.Buildings[5].buildingPower.powerVariables.Select(kv => kv.Key + "=" + kv.Value)) + " | " + string.Join(";", data.cardCostChanges.Select(kv => kv.Key + ":" + string.Join(",", kv.Value))));
    }

    [Fact]
    public void EnchantedBlueprintRewardsTheFirstInvestor()
    {
        int id = -1;
        Play(data => { id = data.enchantedBlueprints[0]; Put(data, 5, id, false, Times(alice, 3).Concat(Times(bob, BlueprintDatabase.instance.getOriPrice(id) - 4)).ToArray()); });
        Complete(5);
        Assert.True(TurnPassed());
        DataJson data = Stored();
        o.WriteLine(id + " " + string.Join(",", data.Buildings[5].buildingPower.powerVariables.Select(kv => kv.Key + "=" + kv.Value)) + " gold " + Of(data, alice).GoldCount + " st " + string.Join(",", data.Buildings[5].statuses.Select(s => s.m_statusType)) + " inc " + data.Buildings[5].CardDetails.Income + " ap " + string.Join(",", data.Buildings[5].CardDetails.AllegiancesVictoryPoint));
    }

    [Fact]
    public void CatsAndDogsLoseApWhenTheirRivalsBuild()
    {
        Play(data => { Put(data, 5, 22, true, Times(alice, 3)); Put(data, 6, 14, false, Times(bob, 3)); });
        Complete(6);
        Assert.True(TurnPassed());
        DataJson data = Stored();
        o.WriteLine(string.Join(",", data.Buildings[5].CardDetails.AllegiancesVictoryPoint) + " " + string.Join(",", data.Buildings[5].statuses.Select(s => s.m_statusType)) + string.Join(",", data.Buildings[6].statuses.Select(s => s.m_statusType)));
    }

    [Fact]
    public void BarriersProtectABlueprint()
    {
        Play(data => { Put(data, 5, 18, true, Times(alice, 6)); for (int i = 0; i < 45; i++) data.cardCostChanges[i] = new List<(int, int, int)> { (9, 1, 34) }; });
        int id = CardPool.current.m_pool[0].GetComponent<CardScript>().m_cardInfo.Id;
        Use(5);
        Assert.Equal(ModeType.BARRIERS, ModeController.current.modeType);
        o.WriteLine(Harness.Run("call BlueprintSlot01/BlueprintScript.SelectCard"));
        TurnPassed();
        o.WriteLine(id + " " + string.Join(",", Stored().protectedCards) + " " + Stored().cardCostChanges.ContainsKey(id) + Stored().cardCostChanges.Count);
    }
}
