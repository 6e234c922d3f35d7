// Faction powers (jobs 60-69): alice's client uses her faction's power through the panel, the selection mode and the confirm.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FactionPowerTests
{
    static string s_game;

    static DataJson Data() => GameUtils.DeserializeInterface<DataJson>(Harness.Post("GetData.php", "gamename", s_game, "room", ""));

    static void Save(DataJson data) => Harness.Post("SendData.php", "gamename", s_game, "gameplaydata", GameUtils.SerializeInterface(data), "room", "");

    // A completed building (or a project when completed is false) of that card on the slot, paid by the investors.
    static void Build(DataJson data, int slot, int cardId, bool completed, params string[] investors)
    {
        BuildingJson b = data.Buildings[slot];
        b.CardDetails = JsonUtility.FromJson<CardJson>(JsonUtility.ToJson(BlueprintDatabase.instance.m_deckJson.Card[cardId]));
        b.Completed = completed ? 1 : 0;
        b.BuildingInvestors = investors.ToList();
        data.Decks.Remove(cardId);
        data.Decks.Add(cardId);
    }

    // A game where alice's main faction is the given one (uses recharged as the game does), set up as a client would, then alice's client in it.
    static GameManager Play(FactionType main, Action<DataJson> setup = null)
    {
        s_game = Games.Start(Games.Settings(factionPowers: true), "alice", "bob");
        DataJson data = Data();
        PlayerJson alice = data.Players[0];
        alice.MainAllegiance = (int)main;
        alice.SecondaryAllegiance = ((int)main + 1) % 7;
        alice.rechargeMainFPusage();
        alice.rechargeSecondFPusage();
        setup?.Invoke(data);
        Save(data);
        return Games.Enter(s_game, "alice");
    }

    // The power chosen from the faction panel and confirmed (Martial Law's tab first for red).
    static void Use(FactionType faction, int martial = -1)
    {
        Harness.Run("call FactionManager.Btn_FactionSkill");
        if (martial >= 0) Harness.Run("click MartialLaw" + (martial + 1));
        Harness.Run("click Use" + faction);
        Harness.Run("click ConfirmUsePowerBtn");
    }

    // The target's select button, then its confirm (as wired in the card and slot prefabs).
    static void Pick(string target, string select, string confirm)
    {
        Harness.Run("call \"" + target + "." + select.Replace(" ", "\" "));
        Harness.Run("call \"" + target + "." + confirm + "\"");
    }

    static CardScript Card(int slot) => GameManager.current.m_slots[slot].m_cardRef;

    static string Errors() => string.Join("\n", EngineHost.Exceptions.Select(e => e.ToString()).Take(3)) + "\n" + string.Join("\n", Harness.Logs.TakeLast(40));

    [Fact]
    public void MartialLawIGivesTheBuildingsIncomeToTheUser()
    {
        GameManager gm = Play(FactionType.RED, d => Build(d, 0, 13, true, "alice", "bob", "bob", "bob", "bob"));
        Use(FactionType.RED, 0);
        Assert.True(Card(0).btn_BuildingSelect.GetComponent<Button>().interactable, Errors());
        Pick(Card(0).name + "/CardScript", "BtnFaction_SelectBuilding true", "BtnFaction_ConfirmBuilding");
        Assert.True(Harness.Until(() => Data().Players[1].Turn == 1), Errors());
        DataJson data = Data();
        Status martial = data.Buildings[0].statuses.Single();
        Assert.Equal(StatusType.MARTIALI, martial.m_statusType);
        Assert.Equal(2, martial.m_remainingDays);
        Assert.Equal(new List<int> { 0, 1, 1 }, data.Players[0].mainFaction_useLeft);
        Assert.True(gm.getBuildingIncome(0, 5f) > gm.getBuildingIncome(0, 1f));
        Assert.Equal(gm.getBuildingIncome(0, 5f), gm.getBuildingIncome(0, "alice"));
        Assert.Equal(0f, gm.getBuildingIncome(0, "bob"));
        Assert.True(false, Errors());
    }
}
