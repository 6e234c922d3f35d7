// Building powers and statuses (jobs 70-85): alice's client plays in Prod_GameScene; bob's client changes the stored game as his client would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BuildingPowerTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own player names.
    /// </summary>
    readonly string alice = Harness.Unique("alice"), bob = Harness.Unique("bob");
    string game;

    /// <summary>
    /// Valid only after Play has set game.
    /// </summary>
    DataJson Stored() => Games.Stored(game);
    void Store(DataJson data) => Games.Store(game, data);
    static PlayerJson Of(DataJson data, string name) => data.Players.Find(p => p.PlayerName == name);
    static CardScript Card(int slot) => GameManager.current.m_slots[slot].m_cardRef;
    static UI_BuildingDeReInfo Panel => GameManager.current.BuildingCom;
    /// <summary>
    /// Each name in an investor list stands for one share, which is one gold paid.
    /// </summary>
    static string[] Times(string name, int n) => Enumerable.Repeat(name, n).ToArray();

    // A started game whose stored data `change` edits before alice's client enters; lastOfDay: hers is the day's last action.
    GameManager Play(Action<DataJson> change, bool lastOfDay = false)
    {
        // Building powers are enabled; otherwise completed buildings would hold no powers.
        game = Games.Start(Games.Settings(buildingPowers: true), alice, bob);
        DataJson data = Stored();
        // LastOfDay runs before change, so a test's own edits can still override the order.
        if (lastOfDay) LastOfDay(data);
        change(data);
        Store(data);
        // The edited data is stored before alice's client enters, so it loads with the changes.
        GameManager gm = Games.Enter(game, alice);
        return gm;
    }

    // Alice last in the day's order, with its last action; the wheel on a faction no card has.
    void LastOfDay(DataJson data)
    {
        // false sorts before true, so alice ends up last and the other players keep the front.
        data.Players.Sort((a, b) => (a.PlayerName == alice).CompareTo(b.PlayerName == alice));
        // The chained assignment gives alice Turn = ActionsCount = 1 and everyone else 0.
        data.Players.ForEach(p => p.ActionsCount = p.Turn = p.PlayerName == alice ? 1 : 0);
        data.WheelFortune = 7;
    }

    // Card `id` on `slot` (5-10: StartUp) with these investors; a completed one holds its power with all its uses, not yet used.
    static BuildingJson Put(DataJson data, int slot, int id, bool completed, params string[] investors)
    {
        BuildingJson building = data.Buildings[slot];
        // The JSON round trip gives the building its own card copy, so changes to it leave the
        // database card untouched; later tests compare against that card.
        building.CardDetails = JsonUtility.FromJson<CardJson>(JsonUtility.ToJson(BlueprintDatabase.instance.m_deckJson.Card[id]));
        building.BuildingInvestors = investors.ToList();
        building.Completed = completed ? 1 : 0;
        if (completed)
        {
            building.buildingPower = new BuildingPower(GameManager.current.GetBuildingPower(id), building);
            // Cloned so spending uses never changes MaxUses.
            building.buildingPower.UsesLeft = (int[])building.buildingPower.MaxUses.Clone();
        }
        return building;
    }

    // A completed Cats and Dogs building with the status its completion left.
    static BuildingJson CatsAndDogs(BuildingJson building)
    {
        // The status has no source; its target is the building, named by its card id as a string.
        building.statuses.Add(new Status(StatusType.CATSDOGS, new StatusTarget(StatusTargetType.BUILDING, building.CardDetails.Id.ToString()), null));
        return building;
    }

    static Status NewStatus(StatusType type, StatusTargetType target, string targetId, string source) =>
        new Status(type, new StatusTarget(target, targetId), new StatusTarget(StatusTargetType.PLAYER, source));

    /// <summary>
    /// The object name is quoted because it may contain spaces.
    /// </summary>
    static void Open(int slot) => Harness.Run("click \"" + Card(slot).gameObject.name + "\"");

    // The building panel's Use button, as alice clicks it.
    static void Use(int slot)
    {
        Open(slot);
        // A disabled button fails here, by slot, instead of as a later timeout.
        Assert.True(Panel.BPUseButton.interactable, "Use button of slot " + slot);
        Harness.Run("click BPUseButton");
    }

    // alice pays the last gold of the building on `slot` from its panel.
    static void Complete(int slot)
    {
        Open(slot);
        Harness.Run("call UI_BuildingInfo.Action_Contribute");
        Assert.Equal(1, Card(slot).m_buildingInfo.Completed);
    }

    /// <summary>
    /// Alice's turn ending is seen only in the stored data, as bob's Turn becoming 1.
    /// </summary>
    bool TurnPassed() => Harness.Until(() => Of(Stored(), bob).Turn == 1);
    bool DayPassed() => Harness.Until(() => Stored().Round == 2);

    // bob's client ends his turn (with his changes): alice's turn again.
    void Again(Action<DataJson> change = null)
    {
        DataJson data = Stored();
        Of(data, bob).Turn = 0;
        Of(data, alice).Turn = 1;
        change?.Invoke(data);
        Store(data);
        // Waits until alice's client has loaded bob's data and unlocked its actions.
        Assert.True(Harness.Until(() => Player.current.m_veryOwnPlayer.Turn == 1 && !GameManager.current.m_actionLocked), "alice's turn again");
    }

    [Fact]
    public void AlchemyMakesAliceMissHerTurns()
    {
        Play(data => Put(data, 5, 0, true, Times(alice, 5)));
        Use(5);
        Assert.True(TurnPassed());
        BuildingJson lab = Stored().Buildings[5];
        Assert.Equal((StatusType.ALCHEMY, alice), (lab.statuses.Single().m_statusType, lab.statuses[0].m_target.identifier));
        // Uses per rank are leader 3, vice 2, participant 1 (see the panel texts below); one use
        // by the leader leaves 2, 2, 1.
        Assert.Equal(new[] { 2, 2, 1 }, lab.buildingPower.UsesLeft);
        Assert.Equal(3, Player.current.lostTurn);
    }

    [Fact]
    public void InvestmentSkipsAlicesNextIncome()
    {
        Play(data => Put(data, 5, 28, true, Times(alice, 5)), lastOfDay: true);
        Use(5);
        Assert.True(DayPassed());
        DataJson data = Stored();
        Status investment = data.Buildings[5].statuses.Single();
        Assert.Equal(StatusType.INVESTMENT, investment.m_statusType);
        Assert.InRange(investment.m_remainingDays, 1, 4);
        Assert.Equal(new[] { 0, 1, 0 }, data.Buildings[5].buildingPower.UsesLeft);
        // The default start is 5 gold and income 3: alice skips this income and stays at 5 with
        // her penalty spent, while bob gets 5 + 3 = 8.
        Assert.Equal((5f, 0), (Of(data, alice).GoldCount, Of(data, alice).lostMoneyTurn));
        Assert.Equal(8f, Of(data, bob).GoldCount);
    }

    [Fact]
    public void TopDogSharesCanBeBoughtAfterCompletionFromTheSmallestOtherInvestor()
    {
        // Alice's last gold makes her an investor with one share, next to bob's 3 and carol's 2,
        // so carol is the smallest other investor.
        Play(data => Put(data, 5, 4, false, bob, bob, "carol", bob, "carol"));
        Complete(5);
        Assert.True(TurnPassed());
        Assert.Equal(StatusType.TOPDOG, Stored().Buildings[5].statuses.Single().m_statusType);
        Again();
        Open(5);
        Harness.Run("call UI_BuildingDeReInfo.Action_TearDown");
        Harness.Run("call UI_BuildingDeReInfo.Action_TearDown");
        // After two purchases carol's 2 shares are alice's: 3 and 3. Ordering puts alice's names
        // first.
        Assert.Equal(Times(alice, 3).Concat(Times(bob, 3)), Card(5).m_buildingInfo.BuildingInvestors.OrderBy(n => n != alice));
        Harness.Run("call UI_BuildingDeReInfo.Action_TearDown");
        Harness.Run("call GameManager.EndTurnActionButtonClicked");
        Assert.True(TurnPassed());
        DataJson data = Stored();
        Assert.Equal(Times(alice, 4).Concat(Times(bob, 2)), data.Buildings[5].BuildingInvestors.OrderBy(n => n != alice));
        // Alice's gold is 5 - 1 for the completion - 3 for the shares = 1.
        Assert.Equal((1, 1f), (data.Buildings[5].Completed, Of(data, alice).GoldCount));
    }

    [Fact]
    public void CoupsRotatesIncomeSharesDaily()
    {
        // War Council (price 5, income 2): alice's last gold completes it, 4 shares to bob's 1.
        Play(data => Put(data, 5, 13, false, alice, alice, alice, bob), lastOfDay: true);
        Complete(5);
        Assert.True(DayPassed());
        DataJson data = Stored();
        Assert.Equal(StatusType.COUPS, data.Buildings[5].statuses.Single().m_statusType);
        Harness.Run("call GameManager.EndTurnActionButtonClicked");
        Assert.True(TurnPassed());
        Again(LastOfDay);
        Harness.Run("call GameManager.EndTurnActionButtonClicked");
        Assert.True(Harness.Until(() => Stored().Round == 3));
        data = Stored();
        // Day 1 pays by shares (alice 1.6, bob 0.4); day 2 the shares rotate (alice 0.4, bob 1.6).
        Assert.Equal(5 - 1 + 3 + 1.6f + 3 + 0.4f, Of(data, alice).GoldCount, 3);
        Assert.Equal(5 + 3 + 0.4f + 3 + 1.6f, Of(data, bob).GoldCount, 3);
    }

    [Fact]
    public void CatsAndDogsLoseApWhenTheirRivalsBuild()
    {
        Play(data => { CatsAndDogs(Put(data, 5, 22, true, Times(alice, 3))); Put(data, 6, 14, false, Times(bob, 3)); });
        Complete(6);
        Assert.True(TurnPassed());
        DataJson data = Stored();
        Assert.Equal(1, data.Buildings[5].CardDetails.AllegiancesVictoryPoint[0]);
        Assert.Equal(2, data.Buildings[6].CardDetails.AllegiancesVictoryPoint[6]);
        Assert.Equal(StatusType.CATSDOGS, data.Buildings[6].statuses.Single().m_statusType);
    }

    [Fact]
    public void CatsAndDogsCompletedOnAnotherClientLoseOneApPerRival()
    {
        // The Barracks reaches alice's client as a project, then completed in bob's turn's data.
        Play(data => { Put(data, 5, 22, false, Times(bob, 2)); Put(data, 6, 14, false, Times(bob, 3)); });
        Harness.Run("call GameManager.EndTurnActionButtonClicked");
        Assert.True(TurnPassed());
        // Bob's turn data brings the Barracks in completed, so alice's client has to apply its
        // status from stored data.
        Again(data => CatsAndDogs(Put(data, 5, 22, true, Times(bob, 3))));
        Complete(6);
        Assert.True(TurnPassed());
        Assert.Equal(1, Stored().Buildings[5].CardDetails.AllegiancesVictoryPoint[0]);
    }

    [Fact]
    public void FuturePredictionShowsTheNextFiveBlueprints()
    {
        List<int> next = null;
        GameManager gm = Play(data =>
        {
            Put(data, 5, 32, true, Times(alice, 5));
            // 32 is moved to the end so the five ids after the first five hold no copy of the
            // building's own card.
            data.Decks.Remove(32);
            data.Decks.Add(32);
            next = data.Decks.Skip(5).Take(5).ToList();
        });
        Use(5);
        Assert.True(TurnPassed());
        Assert.Equal(next, Of(Stored(), alice).VisibleCards);
        Assert.True(Harness.Until(() => gm.futureBlueprintsButton.activeSelf));
        Harness.Run("click FutureBlueprintsButton");
        Assert.Equal(next, GameObject.Find("FutureBlueprintsPanel(Clone)").GetComponentsInChildren<CardScript>().Select(c => c.m_cardInfo.Id));
    }

    [Fact]
    public void InformantsRevealBobsMainFaction()
    {
        int main = -1;
        // Bob's main faction is read before the data is stored and the client loads.
        Play(data => { Put(data, 5, 6, true, Times(alice, 5)); main = Of(data, bob).MainAllegiance; });
        Use(5);
        Assert.Equal(ModeType.INFORMANTS, ModeController.current.modeType);
        Harness.Run("call OtherPlayerInfo[m_nameText.text=" + bob + "].OnClickInformants");
        Assert.True(TurnPassed());
        DataJson data = Stored();
        Assert.Equal(new[] { main }, Of(data, alice).KnownFactions[bob]);
        // One leader use of Informants: 2, 2, 1 becomes 1, 2, 1.
        Assert.Equal(new[] { 1, 2, 1 }, data.Buildings[5].buildingPower.UsesLeft);
        Assert.Equal(ModeType.NORMAL, ModeController.current.modeType);
    }

    [Fact]
    public void TransportationLowersTheNextFiveUnprotectedBlueprints()
    {
        int shielded = -1;
        List<int> next = null;
        Play(data =>
        {
            Put(data, 5, 7, false, Times(bob, 6));
            // Card 7 is on the board, so the window of five is taken from the deck without it; one
            // of the five is then protected.
            next = data.Decks.Where(id => id != 7).Skip(5).Take(5).ToList();
            data.protectedCards.Add(shielded = next[1]);
        });
        Complete(5);
        Assert.True(TurnPassed());
        Dictionary<int, List<(int, int, int)>> changes = Stored().cardCostChanges;
        Assert.Equal(next.Where(id => id != shielded).OrderBy(id => id), changes.Keys.OrderBy(id => id));
        Assert.All(changes.Values, c => Assert.Equal((8, -5, 7), c.Single()));
    }

    [Fact]
    public void DemokratiaChangesOneFactionsBlueprints()
    {
        Play(data => Put(data, 5, 34, false, Times(bob, 2)));
        Complete(5);
        Assert.True(TurnPassed());
        DataJson data = Stored();
        Dictionary<string, int> chosen = data.Buildings[5].buildingPower.powerVariables;
        var faction = (FactionType)chosen["FactionType"];
        // All blueprints of the chosen faction change except Demokratia's own card.
        Assert.Equal(BlueprintDatabase.instance.m_deckJson.Card.Where(c => c.MainAllegiance == (int)faction && c.Id != 34).Select(c => c.Id).OrderBy(id => id), data.cardCostChanges.Keys.OrderBy(id => id));
        Assert.All(data.cardCostChanges.Values, c => Assert.Equal((9, chosen["ModifyValue"], 34), c.Single()));
        Open(5);
        Assert.Contains((chosen["ModifyValue"] == 1 ? "Increase" : "Decrease") + " the cost of all", Panel.BPDesc.text);
        Assert.Contains(faction + " buildings", Panel.BPDesc.text);
    }

    [Fact]
    public void BarriersProtectABlueprintASlotAndABuilding()
    {
        Play(data =>
        {
            Put(data, 5, 18, true, Times(alice, 6));
            Put(data, 6, 41, true, Times(alice, 6));
            Put(data, 8, 22, true, Times(bob, 3));
            // Every card starts with a cost change, so protecting one must remove only that card's
            // entry.
            for (int i = 0; i < 45; i++) data.cardCostChanges[i] = new List<(int, int, int)> { (9, 1, 34) };
        });
        // The id is read before the power, while the blueprint still sits in that slot.
        int id = GameObject.Find("BlueprintSlot01").GetComponentInChildren<CardScript>().m_cardInfo.Id;
        Use(5);
        Assert.Equal(ModeType.BARRIERS, ModeController.current.modeType);
        Harness.Run("call BlueprintSlot01/BlueprintScript.SelectCard");
        Assert.True(TurnPassed());
        DataJson data = Stored();
        Assert.Equal(new[] { id }, data.protectedCards);
        Assert.Equal(Enumerable.Range(0, 45).Where(i => i != id), data.cardCostChanges.Keys.OrderBy(i => i));

        Again();
        Use(5);
        // StartUp03 is Buildings[7], where the status check below reads it.
        Harness.Run("call StartUp03/SlotScript.PlaceCard");
        Assert.True(TurnPassed());
        Again();
        Use(6);
        Open(8);
        Assert.True(TurnPassed());
        data = Stored();
        Status onSlot = data.Buildings[7].statuses.Single(), onBuilding = data.Buildings[8].statuses.Single();
        Assert.Equal((StatusType.BARRIERS, StatusTargetType.SLOT, "StartUp03"), (onSlot.m_statusType, onSlot.m_target.targetType, onSlot.m_target.identifier));
        Assert.Equal((StatusType.BARRIERS, StatusTargetType.BUILDING, "22"), (onBuilding.m_statusType, onBuilding.m_target.targetType, onBuilding.m_target.identifier));
        Assert.True(Card(8).buildingBarrier.activeSelf);
        Assert.Equal(new[] { 0, 1, 0 }, data.Buildings[5].buildingPower.UsesLeft);
    }

    [Fact]
    public void EnchantedBlueprintRewardsOnlyAFirstInvestorWhoPaidThirtyPercent()
    {
        Play(data =>
        {
            data.enchantedBlueprints = new List<int> { 5, 20 };
            // Alice's last gold makes 4 shares with bob first at 1 of 4, 25%, below 30%, so no
            // effect.
            Put(data, 5, 5, false, bob, alice, alice);
            // Alice is first with 4 of 5 shares after completing, 80%, so an effect is rolled.
            Put(data, 6, 20, false, alice, alice, alice, bob);
        });
        Complete(5);
        Assert.True(TurnPassed());
        BuildingJson poor = Stored().Buildings[5];
        Assert.Equal((BuildingPowerType.ENCHANTED, 0, 0), ((BuildingPowerType)poor.buildingPower.PowerType, poor.buildingPower.powerVariables.Count, poor.statuses.Count));
        Again();
        Complete(6);
        Assert.True(TurnPassed());
        DataJson data = Stored();
        BuildingJson rich = data.Buildings[6];
        Dictionary<string, int> effect = rich.buildingPower.powerVariables;
        CardJson original = BlueprintDatabase.instance.m_deckJson.Card[20];
        // Two completions cost 2 gold; effect 0 adds 8.
        Assert.Equal(effect["EffectType"] == 0 ? 5 - 2 + 8 : 5 - 2, Of(data, alice).GoldCount);
        Assert.Equal(effect["EffectType"] == 1 ? original.Income + 2 : original.Income, rich.CardDetails.Income);
        int faction = effect.GetValueOrDefault("Faction", -1);
        // Without a "Faction" variable -1 matches no index, so every AP must be unchanged.
        Assert.Equal(original.AllegiancesVictoryPoint.Select((ap, f) => f == faction ? ap + 1 : ap), rich.CardDetails.AllegiancesVictoryPoint);
        Assert.Equal(effect["EffectType"] == 0 ? 0 : 1, rich.statuses.Count(s => s.m_statusType == StatusType.ENCHANTED));
    }

    [Fact]
    public void CancellingAPowersTargetRestoresTheBoardAndRefundsTheUse()
    {
        GameManager gm = Play(data => Put(data, 5, 6, true, Times(alice, 5)));
        Use(5);
        // Found while active: GameObject.Find never returns inactive objects.
        GameObject targets = GameObject.Find("InformantsPanel");
        Assert.True(targets.activeSelf);
        Assert.False(gm.futureBlueprintsButton.GetComponent<UnityEngine.UI.Button>().interactable);
        Harness.Run("call ModeController.SetNormalMode true");
        Assert.Equal(ModeType.NORMAL, ModeController.current.modeType);
        Assert.False(targets.activeSelf);
        Assert.True(gm.futureBlueprintsButton.GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.Equal(new[] { 2, 2, 1 }, Card(5).m_buildingInfo.buildingPower.UsesLeft);
        Assert.False(gm.m_actionLocked);
        // After a second, the cancel must not have passed the turn.
        Harness.Run("wait 1");
        Assert.Equal(1, Of(Stored(), alice).Turn);
    }

    [Fact]
    public void AStoredStatusAppliesWhenTheClientLoads()
    {
        Play(data =>
        {
            BuildingJson lab = Put(data, 5, 0, true, Times(alice, 5));
            lab.statuses.Add(new Status(StatusType.ALCHEMY, new StatusTarget(StatusTargetType.PLAYER, alice), new StatusTarget(StatusTargetType.BUILDING, lab.CardDetails.Name)) { m_remainingDays = 1 });
            // Bob holds the turn, so alice's client loads while waiting and the status applies on
            // load.
            data.Players.ForEach(p => p.Turn = p.PlayerName == bob ? 1 : 0);
        });
        Assert.Equal(3, Player.current.lostTurn);
        Again();
        Assert.True(TurnPassed(), "alice's client passes the turn she lost");
        // Passing the lost turn lowers lostTurn from 3 to 2.
        Assert.Equal(2, Player.current.lostTurn);
    }

    [Fact]
    public void AlchemyEndsAtTheNextMorning()
    {
        Play(data => Put(data, 5, 0, true, Times(alice, 5)), lastOfDay: true);
        Use(5);
        Assert.True(DayPassed());
        DataJson data = Stored();
        Assert.Empty(data.Buildings[5].statuses);
        Assert.Equal(5 + 5 + 3 + 1, Of(data, alice).GoldCount);
        Assert.Equal(0, Player.current.lostTurn);
    }

    [Fact]
    public void StatusesReactToDemolitionAndPowerUse()
    {
        Play(data =>
        {
            CatsAndDogs(Put(data, 5, 22, true, Times(alice, 3)));
            BuildingJson den = Put(data, 6, 14, true, Times(bob, 4));
            // Bob has 3 teardown shares; alice's one more finishes the demolition.
            den.TearDownInProgress = 1;
            den.TeardownInvestors = Times(bob, 3).ToList();
            Put(data, 7, 0, true, Times(alice, 5));
            data.otherStatus.Add(NewStatus(StatusType.OPPORTUNITY_SLOT, StatusTargetType.SLOT, "7", bob));
        });
        Open(6);
        Harness.Run("call UI_BuildingDeReInfo.Action_TearDown");
        Assert.True(TurnPassed());
        DataJson data = Stored();
        // The demolished slot's card id becomes -1, and the Barracks' faction-0 AP is 3, against 1
        // when the rival was built.
        Assert.Equal((-1, 3), (data.Buildings[6].CardDetails.Id, data.Buildings[5].CardDetails.AllegiancesVictoryPoint[0]));
        Assert.Equal(5f, Of(data, bob).GoldCount);
        Again();
        Use(7);
        Assert.True(TurnPassed());
        // Using slot 7's power, which has bob's OPPORTUNITY_SLOT status, raises bob from 5 to 7
        // gold.
        Assert.Equal(7f, Of(Stored(), bob).GoldCount);
    }

    [Fact]
    public void StatusListShowsTitleDescriptionAndTimeLeft()
    {
        Play(data =>
        {
            BuildingJson barracks = CatsAndDogs(Put(data, 5, 22, true, Times(alice, 3)));
            barracks.statuses.Add(new Status(StatusType.MARTIALI, new StatusTarget(StatusTargetType.BUILDING, barracks.CardDetails.Name), new StatusTarget(StatusTargetType.PLAYER, bob)) { m_remainingDays = 2 });
            // A cost change on the card shows as a third, passive line in the status list.
            data.cardCostChanges[22] = new List<(int, int, int)> { ((int)StatusType.MARTIALCOST_UP, 2, 0) };
        });
        Open(5);
        var shown = Panel.uiStatusInfo.statusContainer.GetComponentsInChildren<StatusDetail>()
            .Select(d => (d.titleTextField.text, d.descriptionTextField.text, d.turnLeftTextField.text)).ToList();
        Assert.Equal(3, shown.Count);
        Assert.Equal(("CATS AND DOGS", "PASSIVE"), (shown[0].Item1, shown[0].Item3));
        Assert.Contains("BLACK buildings", shown[0].Item2);
        Assert.Equal(("MARTIAL I", "2 DAYS LEFT"), (shown[1].Item1, shown[1].Item3));
        Assert.Contains(bob, shown[1].Item2);
        Assert.Equal(("\r\n- <i>2 cost increase from</i> <b>Martial Power</b>.", "PASSIVE"), (shown[2].Item2, shown[2].Item3));
    }

    [Fact]
    public void UseButtonFollowsRankUsesAndLocks()
    {
        Play(data =>
        {
            // Alice holds one share of 5, so she gets the participant's 1 use.
            Put(data, 5, 0, true, bob, bob, "carol", "carol", alice);
            // The participant's uses for card 18 are 0, so the button is shown but disabled.
            Put(data, 6, 18, true, bob, bob, bob, "carol", "carol", alice);
            Put(data, 7, 32, true, Times(alice, 5)).statuses.Add(NewStatus(StatusType.MARTIALII, StatusTargetType.BUILDING, "Astral Observatory", bob));
            Put(data, 8, 22, true, Times(alice, 3));
            // An unfinished blueprint with no investors; contributing to it uses alice's action,
            // so slot 5's button is disabled afterwards.
            Put(data, 9, 9, false);
        });
        Open(5);
        Assert.Equal(("1 Use Left", true), (Panel.BPOwnUseLeft.text, Panel.BPUseButton.interactable));
        Assert.Equal(new[] { "Leader: 3 Uses)", "Vice: 2 Uses)", "Participant: 1 Uses)" }, new[] { Panel.BPLeaderUseTotalText.text, Panel.BPViceUseTotalText.text, Panel.BPPartUseTotalText.text });
        Open(6);
        Assert.Equal(("0 Use Left", false), (Panel.BPOwnUseLeft.text, Panel.BPUseButton.interactable));
        Open(7);
        Assert.Contains("Cannot Use", Panel.BPTitle.text);
        Assert.False(Panel.BPUseButton.interactable);
        Open(8);
        Assert.False(Panel.BPUseButton.gameObject.activeSelf);
        Open(9);
        Harness.Run("call UI_BuildingInfo.Action_Contribute");
        Open(5);
        Assert.False(Panel.BPUseButton.interactable);
    }

    [Fact]
    public void RefusedTargetsShowWhyAndCostTheUse()
    {
        Play(data =>
        {
            Put(data, 5, 18, true, Times(alice, 6));
            Put(data, 6, 22, true, Times(bob, 3)).statuses.Add(NewStatus(StatusType.MARTIALII, StatusTargetType.BUILDING, "Barracks", bob));
            Put(data, 7, 6, true, Times(alice, 5));
            // Alice already knows factions 1 and 2 of bob's, so Informants on him is refused and
            // the list stays as it is.
            Of(data, alice).KnownFactions = new Dictionary<string, List<int>> { [bob] = new List<int> { 1, 2 } };
        });
        Use(5);
        Open(6);
        Assert.Contains("already has a barrier", GameManager.current.defaultPopup.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Harness.Run("click PopupOK");
        Assert.True(TurnPassed());
        DataJson data = Stored();
        Assert.DoesNotContain(data.Buildings[6].statuses, s => s.m_statusType == StatusType.BARRIERS);
        // The refused target still spends a leader use: 2, 1, 0 becomes 1, 1, 0 (two accepted uses
        // left 0, 1, 0 earlier).
        Assert.Equal(new[] { 1, 1, 0 }, data.Buildings[5].buildingPower.UsesLeft);
        Again();
        Use(7);
        Harness.Run("call OtherPlayerInfo[m_nameText.text=" + bob + "].OnClickInformants");
        Assert.Contains("already known", GameManager.current.defaultPopup.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Harness.Run("click PopupOK");
        Assert.True(TurnPassed());
        data = Stored();
        Assert.Equal(new[] { 1, 2 }, Of(data, alice).KnownFactions[bob]);
        Assert.Equal(new[] { 1, 2, 1 }, data.Buildings[7].buildingPower.UsesLeft);
    }
}
