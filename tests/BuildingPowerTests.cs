using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BuildingPowerTests
{
    readonly ITestOutputHelper o;
    public BuildingPowerTests(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void Explore()
    {
        string alice = Harness.Unique("alice"), bob = Harness.Unique("bob");
        string game = Games.Start(Games.Settings(buildingPowers: true), alice, bob);
        DataJson data = GameUtils.DeserializeInterface<DataJson>(Harness.Post("GetData.php", "gamename", game, "room", ""));
        o.WriteLine(string.Join(",", data.Players.Select(p => p.PlayerName + " t" + p.Turn + " g" + p.GoldCount + " a" + p.ActionsCount + " m" + p.MainAllegiance + "/" + p.SecondaryAllegiance)));
        o.WriteLine("deck " + string.Join(",", data.Decks) + " ench " + string.Join(",", data.enchantedBlueprints));
        GameManager gm = Games.Enter(game, alice);
        o.WriteLine("slots " + gm.m_slots.Length + " pool " + string.Join(",", CardPool.current.m_pool.Take(8).Select(c => c.GetComponent<CardScript>().m_cardInfo.Id)));
        o.WriteLine(Harness.Run("show GameManager.m_currentPlayerName") + " turn " + Player.current.m_veryOwnPlayer.Turn);
        o.WriteLine(string.Join("\n", Harness.Logs.TakeLast(40)));
    }
}
