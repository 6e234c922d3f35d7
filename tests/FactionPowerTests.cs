// Faction powers (jobs 60-69): exploration
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class FactionPowerTests
{
    [Fact]
    public void Explore()
    {
        string game = Games.Start(Games.Settings(factionPowers: true), "alice", "bob");
        string raw = Harness.Post("GetData.php", "gamename", game, "room", "");
        System.IO.File.WriteAllText("/tmp/fp/data.json", raw);
        Games.Enter(game, "alice");
        var p = Player.current.m_veryOwnPlayer;
        System.Console.WriteLine("TURN " + p.Turn + " main " + p.MainAllegiance + " sec " + p.SecondaryAllegiance + " uses " + string.Join(",", p.mainFaction_useLeft));
        Harness.Run("call FactionManager.Btn_FactionSkill");
        EngineHost.Step();
        System.Console.WriteLine(string.Join("\n", EngineHost.Exceptions.Select(e => e.ToString())));
        System.Console.WriteLine(string.Join("\n", Harness.Logs.TakeLast(30)));
    }
}
