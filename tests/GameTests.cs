// Game scene (jobs 34-59): the admin spectates, alice's client plays, bob is played by posting as his client would.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    [Fact]
    public void Smoke()
    {
        string game = Games.Start(Games.Settings(), "alice", "bob");
        GameManager gm = Games.Enter(game, "alice");
        Assert.True(false, string.Join("\n", Harness.Logs.TakeLast(80)));
    }
}
