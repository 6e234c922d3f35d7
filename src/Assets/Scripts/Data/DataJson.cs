/*
 * Serializable root of one game's state: name, round, settings, players, built slots, deck card
 * ids, and the status, protected-card, cost-change, stats, leeched-data and player-status lists.
 * Every collection starts empty rather than null, while gameSettings starts null.
 */
using System.Collections.Generic;

[System.Serializable]
public class DataJson
{
    public string GameName;
    public int Round;
    public int GameEnd;
    public int WheelFortune;
    public int diIslandState;
    public GameSettings gameSettings;
    public List<PlayerJson> Players = new List<PlayerJson>();
    public List<BuildingJson> Buildings = new List<BuildingJson>();
    public List<int> Decks = new List<int>();
    public List<Status> otherStatus = new List<Status>();
    public List<int> protectedCards = new List<int>();
    public List<int> enchantedBlueprints = new List<int>();
    public Dictionary<int, List<(int, int, int)>> cardCostChanges = new Dictionary<int, List<(int, int, int)>>();
    public List<StatsJson> Stats = new List<StatsJson>();
    public List<LeechedDataJson> leechedData = new List<LeechedDataJson>();
    public List<playerStatus> playerStatuses = new List<playerStatus>();
}
