/*
 * Plain serializable container for the game's settings. ToString reports only gold, income, random
 * events and turn timer, and leaves out room size, the island name and the toggle lists.
 */
using System.Collections.Generic;
[System.Serializable]
public class GameSettings {
    //Json Settings
    public int roomsize;
    public int StartingGold;
    public int StartingIncome;
    public int RandomEvents;
    public string RandomIsland;
    public int TurnTimerDuration;
    public List<bool> IslandToggles;
    public List<bool> FactionPowers;
    public List<bool> BuildingPowers;

    public override string ToString()
    {
        return string.Format("StartingGold: {0}, StartingIncome:{1}, RandomEvents:{2}, TurnTimerDuration:{3}",
            StartingGold,StartingIncome,RandomEvents,TurnTimerDuration);
    }
}
