// Faction powers (jobs 60-69): alice's client opens the faction panel, uses a power, picks its target and confirms; the
// server's data (what bob's client reads) shows the effect, the use counted and the turn passed. Bob plays by posting;
// carol only holds shares.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FactionPowerTests
{
    static string s_game;

    static DataJson Data() => Games.Stored(s_game);

    static void Save(DataJson data) => Games.Store(s_game, data);

    // The card on the slot, completed or a project, paid by the investors.
    static BuildingJson Build(DataJson data, int slot, int cardId, bool completed, params string[] investors)
    {
        BuildingJson b = data.Buildings[slot];
        // Copied through JSON so the income and AP edits the tests make to the building leave the
        // deck database's card as it was.
        b.CardDetails = JsonUtility.FromJson<CardJson>(JsonUtility.ToJson(BlueprintDatabase.instance.m_deckJson.Card[cardId]));
        b.Completed = completed ? 1 : 0;
        b.BuildingInvestors = investors.ToList();
        // Remove drops only the card's first occurrence and Add appends it, so the card ends up
        // last in the deck. A missing id is simply appended.
        data.Decks.Remove(cardId);
        data.Decks.Add(cardId);
        return b;
    }

    static Status Mark(BuildingJson b, StatusType type, string by)
    {
        // The building is named by its card's name and the player by name. The tests build the
        // expected status lists from this.
        var status = new Status(type, new StatusTarget(StatusTargetType.BUILDING, b.CardDetails.Name), new StatusTarget(StatusTargetType.PLAYER, by));
        b.AddStatus_Single(status);
        return status;
    }

    // A game where alice's main faction is the given one (uses recharged as the game does), set up as a client posts it; alice's client in it.
    internal static GameManager Play(FactionType main, Action<DataJson> setup = null)
    {
        // Players are stored in the order given, so alice is Players[0], bob Players[1] and carol
        // Players[2].
        s_game = Games.Start(Games.Settings(factionPowers: true), "alice", "bob", "carol");
        DataJson data = Data();
        PlayerJson alice = data.Players[0];
        alice.MainAllegiance = (int)main;
        // Secondary is the next of the seven factions, wrapping round. For example, main 3 gives 4
        // and main 6 gives 0.
        alice.SecondaryAllegiance = ((int)main + 1) % 7;
        // Recharged only after both allegiances are set, so the use lists fit the new factions.
        // RED then has three Martial Law entries and the others one, as the asserts expect.
        alice.rechargeMainFPusage();
        alice.rechargeSecondFPusage();
        // The setup edits the same object that is saved next, so the client's first load already
        // holds them.
        setup?.Invoke(data);
        Save(data);
        // Entered only after the store, so the client never loads the game without the setup.
        return Games.Enter(s_game, "alice");
    }

    // The faction panel, the power's page (Martial Law's tab first), its use button and the confirmation.
    internal static void Use(FactionType faction, int martial = 0)
    {
        Harness.Run("wait 0.2");
        Harness.Run("call FactionManager.Btn_FactionSkill");
        // Only RED has the Martial Law tabs. Tab names count from 1 and the index from 0, so
        // martial 2 clicks "MartialLaw3".
        if (faction == FactionType.RED) Harness.Run("click MartialLaw" + (martial + 1));
        // Button names take the enum's name, e.g. "UseRED" or "UseBLACK".
        Harness.Run("click Use" + faction);
        Harness.Run("click ConfirmUsePowerBtn");
    }

    // A target's select button, then its confirm button (both wired in the card, slot and blueprint prefabs).
    static void Pick(string target, string select, string confirm)
    {
        // The path is quoted so it reaches the harness as one argument. The select button gets
        // true before confirm is called.
        Harness.Run("call \"" + target + "." + select + "\" true");
        Harness.Run("call \"" + target + "." + confirm + "\"");
    }

    static void PickBuilding(int slot) => Pick(Card(slot).name + "/CardScript", "BtnFaction_SelectBuilding", "BtnFaction_ConfirmBuilding");

    static CardScript Card(int slot) => GameManager.current.m_slots[slot].m_cardRef;

    /// <summary>
    /// A building the power refuses as a target has this select button non-interactable.
    /// </summary>
    static bool Selectable(int slot) => Card(slot).btn_BuildingSelect.GetComponent<Button>().interactable;

    // Alice's turn ended: the server's data has passed it to bob.
    static DataJson Ended()
    {
        // Polls the stored game until bob holds the turn. On timeout, the message carries the
        // client's exceptions and log.
        Assert.True(Harness.Until(() => Data().Players[1].Turn == 1), Errors());
        return Data();
    }

    // Bob's client ends his turn (with his changes) once alice's client has seen it; alice's client takes hers.
    static void Pass(Action<DataJson> change = null)
    {
        // Waits until alice's client shows bob as current, so the stored game read next already
        // holds what her client sent.
        Assert.True(Harness.Until(() => GameManager.current.m_currentPlayerName == "bob"), Errors());
        DataJson data = Data();
        data.Players[0].Turn = 1;
        data.Players[1].Turn = 0;
        // Each pass also moves the round on, which the countdowns and recharges in these tests
        // depend on.
        data.Round++;
        // Bob's changes go in after the turn swap and before the single store, so alice's client
        // sees both together.
        change?.Invoke(data);
        Save(data);
        // Clicks are only taken once her client has the turn and no action lock, so later steps
        // wait for both.
        Assert.True(Harness.Until(() => Player.current.m_veryOwnPlayer.Turn == 1 && !GameManager.current.m_actionLocked), Errors());
    }

    /// <summary>
    /// The first three exceptions and the last 40 log lines.
    /// </summary>
    static string Errors() => string.Join("\n", EngineHost.Exceptions.Select(e => e.ToString()).Take(3)) + "\n" + string.Join("\n", Harness.Logs.TakeLast(40));

    [Fact]
    public void MartialLawIGivesTheBuildingsIncomeToTheUser()
    {
        GameManager gm = Play(FactionType.RED, d =>
        {
            Build(d, 0, 13, true, "alice", "bob", "bob", "bob", "bob");
            d.WheelFortune = 1;
        });
        Use(FactionType.RED, 0);
        PickBuilding(0);
        DataJson data = Ended();
        Status martial = data.Buildings[0].statuses.Single();
        Assert.Equal(StatusType.MARTIALI, martial.m_statusType);
        Assert.Equal(2, martial.m_remainingDays);
        Assert.Equal(new List<int> { 0, 1, 1 }, data.Players[0].mainFaction_useLeft);
        Assert.Equal(2f, gm.getBuildingIncome(0, "alice")); // War Council's whole income 2, as for all its 5 shares
        Assert.Equal(0f, gm.getBuildingIncome(0, "bob"));
    }

    [Fact]
    public void MartialLawIIUndoesBonusesPurgesAndLocksTheBuilding()
    {
        Play(FactionType.RED, d =>
        {
            // Bob's earlier Sanctified and Martial Law I, with their effects added by hand below.
            // Martial Law II has to undo all of them.
            BuildingJson b = Build(d, 0, 13, true, "alice", "bob", "bob", "bob", "bob");
            Mark(b, StatusType.SANCTIFIED, "bob");
            Mark(b, StatusType.MARTIALI, "bob").m_remainingDays = 2;
            // Income 2 becomes 4 and AP 2 becomes 3. The asserts expect both back at 2.
            b.CardDetails.Income += 2;
            b.CardDetails.AllegiancesVictoryPoint[0] += 1;
        });
        Use(FactionType.RED, 1);
        PickBuilding(0);
        BuildingJson building = Ended().Buildings[0];
        // Martial Law II replaces every earlier status rather than adding to them.
        Assert.Equal(StatusType.MARTIALII, building.statuses.Single().m_statusType);
        Assert.Equal(2f, building.CardDetails.Income);
        Assert.Equal(2, building.CardDetails.AllegiancesVictoryPoint[0]);
        Assert.True(building.isBuildingPowerLock());
        Assert.Equal(new List<int> { 1, 0, 1 }, Data().Players[0].mainFaction_useLeft);

        Pass();
        Use(FactionType.RED, 0);
        // The lock holds on a later turn, for another of RED's powers too.
        Assert.False(Selectable(0), "Martial Law II acts as a barrier");
    }

    [Fact]
    public void MartialLawIIIRaisesTwoBlueprintsAndLowersTwo()
    {
        Play(FactionType.RED);
        Use(FactionType.RED, 2);
        Assert.True(UI_FactionPower.instance.FactionPowerBlocker.activeSelf, "the rest of the board blocked while picking");
        var blueprints = Enumerable.Range(1, 4).Select(i => EngineHost.Objects.Single(g => g.name == "BlueprintSlot0" + i).GetComponent<BlueprintScript>()).ToList();
        // Ids are read before any pick, so each result below can be matched to its blueprint's
        // place in the row.
        List<int> ids = blueprints.Select(b => b.m_card.GetComponent<CardScript>().m_cardInfo.Id).ToList();
        foreach (BlueprintScript blueprint in blueprints)
        {
            Pick(blueprint.name + "/BlueprintScript", "BtnFaction_SelectCard", "BtnFaction_ConfirmCard");
            // A blueprint already picked cannot be picked again.
            if (blueprint == blueprints[0]) Assert.False(blueprint.btn_BlueprintSelect.GetComponent<Button>().interactable, "picked once only");
        }
        DataJson data = Ended();
        // Pick order decides the direction: the first two picks get +2 and the last two -2.
        Assert.Equal(new[] { 2, 2, -2, -2 }, ids.Select(id => data.cardCostChanges[id].Single().Item2));
        Assert.Equal(new List<int> { 1, 1, 0 }, data.Players[0].mainFaction_useLeft);
    }

    [Fact]
    public void StarPartnersRaisesIncomeAndAPOfASharedBuilding()
    {
        Play(FactionType.GREEN, d =>
        {
            Build(d, 0, 13, true, "alice", "bob", "bob", "bob", "bob");
            Build(d, 1, 19, true, "bob", "bob", "carol", "carol");
            Build(d, 2, 22, true, "alice", "alice", "alice");
        });
        Use(FactionType.GREEN);
        Assert.False(Selectable(1), "alice has no share in it");
        Assert.False(Selectable(2), "alice is its only partner");
        PickBuilding(0);
        DataJson data = Ended();
        CardJson card = data.Buildings[0].CardDetails;
        // Income 2 becomes 4, and AP 2 in the first faction becomes 3. The other six stay 0.
        Assert.Equal(4f, card.Income);
        Assert.Equal(new List<int> { 3, 0, 0, 0, 0, 0, 0 }, card.AllegiancesVictoryPoint);
        Assert.Equal(StatusType.STARPARTNER, data.Buildings[0].statuses.Single().m_statusType);
        // Non-RED factions keep a single use.
        Assert.Equal(new List<int> { 0 }, data.Players[0].mainFaction_useLeft);
    }

    [Fact]
    public void SanctifiedRaisesABuildingAndRechargesWhenWhiteGrows()
    {
        Play(FactionType.WHITE, d =>
        {
            Build(d, 0, 13, true, "alice", "bob", "bob", "bob", "bob");
            // A building already sanctified cannot be targeted again.
            Mark(Build(d, 1, 8, true, "bob", "bob", "bob", "bob"), StatusType.SANCTIFIED, "bob");
        });
        Use(FactionType.WHITE);
        Assert.False(Selectable(1), "already sanctified");
        PickBuilding(0);
        DataJson data = Ended();
        Assert.Equal(4f, data.Buildings[0].CardDetails.Income);
        Assert.Equal(3, data.Buildings[0].CardDetails.AllegiancesVictoryPoint[0]);
        Assert.Equal(StatusType.SANCTIFIED, data.Buildings[0].statuses.Single().m_statusType);
        Assert.Equal(new List<int> { 0 }, data.Players[0].mainFaction_useLeft);

        Pass();
        // A plain turn pass does not recharge the use.
        Assert.Equal(new List<int> { 0 }, Player.current.m_veryOwnPlayer.mainFaction_useLeft);
        // Alice ends a turn without acting, giving bob another turn to change the board.
        Harness.Run("call GameManager.EndTurnActionButtonClicked");
        Ended();
        // Bob completing card 1 during his turn is what brings the use back to 1 below.
        Pass(d => Build(d, 2, 1, true, "bob", "bob", "bob"));
        Assert.Equal(new List<int> { 1 }, Player.current.m_veryOwnPlayer.mainFaction_useLeft);
    }

    [Fact]
    public void SneakyTakeoverTakesAllSharesWhenTheProjectCompletes()
    {
        Play(FactionType.BLACK, d =>
        {
            // Alice holds 2 of the 4 shares.
            Build(d, 0, 6, false, "alice", "alice", "bob", "bob");
            Build(d, 1, 13, true, "bob", "bob", "bob", "bob", "bob");
        });
        Use(FactionType.BLACK);
        Assert.False(Selectable(1), "no project");
        PickBuilding(0);
        Status sneaky = Ended().Buildings[0].statuses.Single();
        Assert.Equal(StatusType.SNEAKY_UNDERCOVER, sneaky.m_statusType);
        // Only alice can see the status while it is undercover.
        Assert.Equal(new List<string> { "alice" }, sneaky.m_viewablePlayers);
        Assert.Equal(new List<int> { 0 }, Data().Players[0].mainFaction_useLeft);

        Pass();
        // Opens the building's panel and pays once. The asserts show this completes the project.
        Harness.Run("call \"" + Card(0).name + "/CardScript.OnMouseUp\"");
        Harness.Run("call UI_BuildingInfo.Action_Contribute");
        Harness.Run("call GameManager.EndTurnActionButtonClicked");
        BuildingJson building = Ended().Buildings[0];
        Assert.Equal(1, building.Completed);
        // On completion, every share of the five goes to alice, bob's included.
        Assert.Equal(Enumerable.Repeat("alice", 5), building.BuildingInvestors);
        Assert.Equal(3, building.CardDetails.AllegiancesVictoryPoint[6]);
        Assert.Equal(StatusType.SNEAKY_DONE, building.statuses.Single().m_statusType);
    }

    // Alice's Sneaky Takeover on the slot's building; next turn she pays once into it from its panel. The building as stored after.
    static BuildingJson SneakThenPay(int slot, string payment)
    {
        // Each step waits for the one before: the power's turn must end and bob must pass before
        // she can pay.
        Use(FactionType.BLACK);
        PickBuilding(slot);
        Ended();
        Pass();
        Harness.Run("call \"" + Card(slot).name + "/CardScript.OnMouseUp\"");
        Harness.Run("call " + payment);
        Harness.Run("call GameManager.EndTurnActionButtonClicked");
        return Ended().Buildings[slot];
    }

    [Fact]
    public void SneakyTakeoverCancelsADemolitionAndFailsBelowHalf()
    {
        // Built at the StartUp discount by two; alice's one of the three demolition gold is below half.
        Play(FactionType.BLACK, d =>
        {
            BuildingJson b = Build(d, 5, 34, true, "bob", "alice");
            b.TearDownInProgress = 1;
            // Bob's two demolition gold, so alice's one is 1 of 3.
            b.TeardownInvestors = new List<string> { "bob", "bob" };
        });
        Assert.Equal("bob", Card(5).leaderT); // the loaded demolition's shares shown
        BuildingJson building = SneakThenPay(5, "UI_BuildingDeReInfo.Action_TearDown");
        Assert.Equal(1, building.Completed);
        Assert.Equal(0, building.TearDownInProgress);
        // The demolition is cancelled and the shares stay as they were, in the same order.
        Assert.Equal(new List<string> { "bob", "alice" }, building.BuildingInvestors);
        // The failed takeover leaves no status behind.
        Assert.Empty(building.statuses);
    }

    [Fact]
    public void SneakyTakeoverFailsBelowHalfOfAReplacement()
    {
        // War Council (5) replaced by a Farmstead (2): alice pays 3 of the 7 gold.
        Play(FactionType.BLACK, d =>
        {
            BuildingJson b = Build(d, 0, 13, true, "bob", "bob", "bob", "bob", "bob");
            (b.TearDownInProgress, b.TeardownInvestorsPlacement) = (1, 1);
            b.TearDownReplacementCard = JsonUtility.FromJson<CardJson>(JsonUtility.ToJson(BlueprintDatabase.instance.m_deckJson.Card[9]));
            // Alice's 2 shares plus the one she pays make 3 of the 7 gold.
            b.ReplacementBuildingInvestor = new List<string> { "bob", "bob", "bob", "bob", "alice", "alice" };
        });
        BuildingJson building = SneakThenPay(0, "UI_BuildingInfo.Action_Contribute");
        // The replacement fails too: card 13 stays, completed, and the teardown is dropped.
        Assert.Equal((13, 1, 0), (building.CardDetails.Id, building.Completed, building.TearDownInProgress));
        Assert.Equal(Enumerable.Repeat("bob", 5), building.BuildingInvestors);
        Assert.Empty(building.statuses);
    }

    [Fact]
    public void OtherworldlyDealCompletesOnCreditCountsDownAndIsPaid()
    {
        Play(FactionType.PURPLE, d =>
        {
            Build(d, 0, 24, false, "bob");
            Build(d, 1, 13, true, "bob", "bob", "bob", "bob", "bob");
        });
        Use(FactionType.PURPLE);
        Assert.False(Selectable(1), "no project");
        PickBuilding(0);
        DataJson data = Ended();
        Assert.Equal(1, data.Buildings[0].Completed);
        // Bob's one share stays first, and alice gets the five credited shares after it.
        Assert.Equal(new[] { "bob", "alice", "alice", "alice", "alice", "alice" }, data.Buildings[0].BuildingInvestors);
        Assert.Equal(StatusType.DEAL_BUILDING, data.Buildings[0].statuses.Single().m_statusType);
        Status deal = data.otherStatus.Single();
        Assert.Equal(StatusType.DEAL_SLOT, deal.m_statusType);
        // The deal starts with six turns to run. Each of bob's passes takes one off (6 to 5
        // below).
        Assert.Equal(6, deal.m_remainingTurns);
        Assert.Equal(new List<string> { "5", "0", "NEW", "FRESH" }, deal.m_variable);
        Assert.Equal(new List<int> { 0 }, data.Players[0].mainFaction_useLeft);

        // Gold 9 pays the deal. The drop to 4 shows the payment cost 5.
        Pass(d => d.Players[0].GoldCount = 9);
        Assert.Equal(5, GameManager.current.GetOtherStatusByType(StatusType.DEAL_SLOT).m_remainingTurns);
        Assert.Equal(new List<int> { 0 }, Player.current.m_veryOwnPlayer.mainFaction_useLeft);
        Harness.Run("call FactionManager.Btn_FactionSkill");
        Harness.Run("click PayPURPLE");
        data = Ended();
        Assert.Empty(data.otherStatus);
        // Paying clears both the slot's and the building's deal statuses but keeps the building
        // completed.
        Assert.Empty(data.Buildings[0].statuses);
        Assert.Equal(1, data.Buildings[0].Completed);
        Assert.Equal(4f, data.Players[0].GoldCount);
        Pass();
        // The use comes back the turn after the deal is paid.
        Assert.Equal(new List<int> { 1 }, Player.current.m_veryOwnPlayer.mainFaction_useLeft);
    }

    [Fact]
    public void OtherworldlyDealUnpaidIsRolledBackForGood()
    {
        Play(FactionType.PURPLE, d => Build(d, 0, 24, false, "bob"));
        Use(FactionType.PURPLE);
        PickBuilding(0);
        Ended();
        Pass(d =>
        {
            // Too little gold to pay: the pay button leaves gold and countdown unchanged below.
            d.Players[0].GoldCount = 3;
            // Two turns left, so it reaches 1 on this pass and runs out on the next.
            d.otherStatus.Single().m_remainingTurns = 2;
        });
        Harness.Run("call FactionManager.Btn_FactionSkill");
        Harness.Run("click PayPURPLE");
        Assert.Equal(3f, Player.current.m_veryOwnPlayer.GoldCount);
        Assert.Equal(1, GameManager.current.GetOtherStatusByType(StatusType.DEAL_SLOT).m_remainingTurns);
        Harness.Run("call GameManager.EndTurnActionButtonClicked");
        Ended();
        Pass();
        DataJson data = Ended();
        Assert.Equal(0, data.Buildings[0].Completed);
        // The rollback leaves a project again, with only bob's original share.
        Assert.Equal(new List<string> { "bob" }, data.Buildings[0].BuildingInvestors);
        Assert.Equal(StatusType.DEAL_FAILED, data.otherStatus.Single().m_statusType);
        Pass();
        // A failed deal does not give the use back.
        Assert.Equal(new List<int> { 0 }, Player.current.m_veryOwnPlayer.mainFaction_useLeft);
    }

    [Fact]
    public void EyeForOpportunityDoublesBlueAPAndPaysForThePowerThere()
    {
        Play(FactionType.BLUE, d =>
        {
            Build(d, 0, 2, true, "bob", "bob", "bob", "bob", "bob");
            Mark(Build(d, 1, 13, true, "bob", "bob", "bob", "bob", "bob"), StatusType.BARRIERS, "bob");
        });
        Use(FactionType.BLUE);
        // A slot whose building has a barrier cannot be picked.
        Assert.False(GameManager.current.m_slots[1].selectLoactionBtn.GetComponent<Button>().interactable, "behind a barrier");
        // Slot 0 is Social01, so the status identifier below is "0".
        Harness.Run("call Social01/SlotScript.BtnFaction_FPSelection true");
        Harness.Run("call \"" + Card(0).name + "/CardScript.BtnFaction_Confirmslot\"");
        DataJson data = Ended();
        Status opportunity = data.otherStatus.Single();
        Assert.Equal(StatusType.OPPORTUNITY_SLOT, opportunity.m_statusType);
        Assert.Equal("0", opportunity.m_target.identifier);
        Assert.Equal(StatusType.OPPORTUNITY_BUILDING, data.Buildings[0].statuses.Single().m_statusType);
        // The second faction's AP on card 2 goes from 2 to 4. The others stay 0.
        Assert.Equal(new List<int> { 0, 4, 0, 0, 0, 0, 0 }, data.Buildings[0].CardDetails.AllegiancesVictoryPoint);
        Assert.Equal(7f, data.Players[0].GoldCount);
        Assert.Equal(new List<int> { 0 }, data.Players[0].mainFaction_useLeft);
    }

    [Fact]
    public void StampedeGivesEcoSharesOnTheIsland()
    {
        Play(FactionType.BROWN, d =>
        {
            Build(d, 0, 13, true, "bob", "bob", "bob", "bob", "bob");
            Build(d, 1, 34, false, "bob");
            Build(d, 11, 19, true, "bob", "bob", "bob", "bob");
        });
        Use(FactionType.BROWN);
        // The island is picked by name.
        Harness.Run("call FactionManager.btn_confirmIslandHandler social");
        DataJson data = Ended();
        Assert.Equal("social", data.otherStatus.Single(s => s.m_statusType == StatusType.ECO).m_target.identifier);
        Assert.All(new[] { 0, 1 }, i => Assert.Equal(StatusType.ECO_BUILDING, data.Buildings[i].statuses.Single().m_statusType));
        // The completed building gets three alice shares in both its demolition and its
        // replacement.
        Assert.Equal(Enumerable.Repeat("alice", 3), data.Buildings[0].TeardownInvestors);
        Assert.Equal(Enumerable.Repeat("alice", 3), data.Buildings[0].ReplacementBuildingInvestor);
        // The project on the island gets the status but no demolition shares.
        Assert.Empty(data.Buildings[1].TeardownInvestors);
        // Slot 11 lies outside the Social island and is untouched.
        Assert.Empty(data.Buildings[11].statuses);
        Assert.Equal(new List<int> { 0 }, data.Players[0].mainFaction_useLeft);
    }

    [Fact]
    public void PanelShowsThePowersAndTheirHover()
    {
        Play(FactionType.RED);
        Harness.Run("call FactionManager.Btn_FactionSkill");
        UI_FactionPower panel = UI_FactionPower.instance;
        Assert.True(panel.Content.activeSelf);
        // Only two of the seven power pages are shown for a player.
        Assert.Equal(new[] { 0, 1 }, Enumerable.Range(0, 7).Where(i => panel.FactionPower[i].gameObject.activeSelf));
        Assert.Equal("- 1 USE LEFT -", panel.FactionPower[0].UsesLeftTxt.text);
        Harness.Run("click MartialLaw3");
        // Each Martial Law tab shows only its own description.
        Assert.Equal(new[] { 2 }, Enumerable.Range(0, 3).Where(i => panel.FactionPower[0].SkillDescription[i].activeSelf));
        Harness.Run("call UI_FactionPower.OpenHoverInfo [\"REDIII\"]");
        // The hover key "REDIII" opens only the third hover panel.
        Assert.Equal(new[] { 2 }, Enumerable.Range(0, 9).Where(i => panel.HoverInfo[i].activeSelf));
    }

    [Fact]
    public void PanelRefusesOutOfTurnAndSpentPowers()
    {
        Play(FactionType.RED, d =>
        {
            d.Players[0].Turn = 0;
            d.Players[1].Turn = 1;
            d.Players[0].mainFaction_useLeft = new List<int> { 0, 1, 1 };
        });
        UI_FactionPower panel = UI_FactionPower.instance;
        Harness.Run("call FactionManager.Btn_FactionSkill");
        // Out of turn the panel does not open at all.
        Assert.False(panel.Content.activeSelf, "not alice's turn");
        // The turn is already bob's, so Pass goes straight on to hand it to alice.
        Pass();
        Harness.Run("call FactionManager.Btn_FactionSkill");
        Assert.True(panel.Content.activeSelf);
        Assert.False(panel.FactionPower[0].Usebtn.interactable, "Martial Law I is spent");
        Harness.Run("click UseRED");
        // Use on a spent power opens no confirmation.
        Assert.False(panel.ConfirmationBox.activeSelf);
        Harness.Run("click MartialLaw2");
        // The use button follows the tab that is selected, not the power as a whole.
        Assert.True(panel.FactionPower[0].Usebtn.interactable);
    }
}
