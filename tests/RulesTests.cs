// Rules that need no scene: prices.
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Builds a fresh two-player game outside any scene and checks how GetPriceToBuild combines a
/// blueprint's base price with cost changes. NewGame resets the engine, loads the blueprint deck
/// and the new-game data from embedded resources, and installs the GameManager as
/// GameManager.current. The price test then relies on that shared instance and on
/// BlueprintDatabase.instance for the base price.
/// </summary>
public class RulesTests
{
    static string Resource(string name)
    {
        // Reads an embedded resource from the assembly that holds GameManager.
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
        // Unity does not run Awake on a component added to an inactive object, so the GameManager
        // stays uninitialised while its data is filled in.
        holder.SetActive(false);
        GameManager.current = holder.AddComponent<GameManager>();
        PlayerPrefs.SetString("username", "alice");
        new GameObject("Player").AddComponent<Player>();
        new GameObject("PlayerStats").AddComponent<PlayerStatsUIPanel>();
        // Advances the engine one step before the game data is set.
        EngineHost.Step();
        DataJson data = JsonConvert.DeserializeObject<DataJson>(Resource("Data/NewGame.json"));
        // All six building powers and all seven faction powers are switched on.
        data.gameSettings = new GameSettings { BuildingPowers = Enumerable.Repeat(true, 6).ToList(), FactionPowers = Enumerable.Repeat(true, 7).ToList() };
        data.Players.Add(new PlayerJson { PlayerName = "alice", GoldCount = 10 });
        data.Players.Add(new PlayerJson { PlayerName = "bob", GoldCount = 10 });
        GameManager.current.m_dataJson = data;
        return GameManager.current;
    }

    [Fact]
    public void PriceAddsCostChangesButNeverBelowOne()
    {
        GameManager game = NewGame();
        int original = BlueprintDatabase.instance.getOriPrice(1);
        Assert.Equal(original, game.GetPriceToBuild(1));
        // A cost change of +1 raises the price by one.
        game.ModifyCardCost(1, 1, (int)StatusType.DEMOKRATIA, 0);
        Assert.Equal(original + 1, game.GetPriceToBuild(1));
        // Worked case: with a base price of 3, adding +1 and then -20 gives -16, which is lifted
        // to the floor of 1.
        game.ModifyCardCost(1, -20, (int)StatusType.TRANSPORTATION, 0);
        Assert.Equal(1, game.GetPriceToBuild(1));
        // An unknown card id prices at 0, not at the floor.
        Assert.Equal(0, game.GetPriceToBuild(-1));
    }
}
