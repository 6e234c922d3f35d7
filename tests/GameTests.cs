// Game scene (jobs 34-59): the admin spectates, alice's client plays, bob is played by posting as his client would.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    static string R(string c) { string r = Commands.Run(c); System.Console.WriteLine("> " + c + "\n  " + r); return r; }
    [Fact]
    public void Scratch()
    {
        string game = Games.Start(Games.Settings(), "alice", "bob");
        GameManager gm = Games.Enter(game, "alice");
        R("show Player.m_veryOwnPlayer");
        R("set BlueprintSlot01/Toggle.isOn true");
        R("call BlueprintSlot01/BlueprintScript.SelectCard");
        R("call Social01/SlotScript.PlaceCard");
        R("show Social01/SlotScript.m_cardRef.m_buildingInfo");
        R("show Player.m_veryOwnPlayer.GoldCount");
        R("show GameManager.UIPanel_BuildingInfo.activeSelf");
        R("call UI_BuildingInfo.Action_Contribute");
        R("show Social01/SlotScript.m_cardRef.m_buildingInfo");
        R("show Player.m_veryOwnPlayer.GoldCount");
        R("call GameManager.EndTurnActionButtonClicked");
        Harness.Until(() => false, 3);
        System.Console.WriteLine(Harness.Post("GetData.php", "gamename", game, "room", ""));
        System.Console.WriteLine(string.Join("\n", Harness.Logs.TakeLast(60)));
    }
}
