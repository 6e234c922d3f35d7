// Score screen and the other panels of Prod_GameScene (jobs 89–103).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PanelTests
{
    static DataJson Stored(string game)
    {
        return GameUtils.DeserializeInterface<DataJson>(Harness.Post("GetData.php", "gamename", game, "room", ""));
    }

    static void Store(string game, DataJson data)
    {
        Assert.Contains("Success", Harness.Post("SendData.php", "gamename", game, "gameplaydata", GameUtils.SerializeInterface(data), "room", ""));
    }

    [Fact]
    public void Scratch()
    {
        var t = DateTime.Now;
        string game = Games.Start(Games.Settings(), "alice", "bob");
        var t1 = DateTime.Now;
        DataJson data = Stored(game);
                GameManager gm = Games.Enter(game, "alice");
        Console.WriteLine("start " + (t1 - t).TotalSeconds + " enter " + (DateTime.Now - t1).TotalSeconds);
        Assert.Fail(GameUtils.SerializeInterface(data));
    }
}
