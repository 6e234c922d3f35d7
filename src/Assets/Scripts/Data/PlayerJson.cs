/*
 * Serializable per-player state: gold, income, allegiances with their AP counts, known cards and
 * factions, score log and faction-power bookkeeping. The recharge methods rebuild a faction's
 * use-left list from FullUsage, and fpUsageUpdate spends one entry of it for a given power.
 * fpChoosenUpdate records whether the main or the secondary faction's power was chosen.
 */
using System.Collections.Generic;

[System.Serializable]
public class PlayerJson : IStatusTarget
{
    public string PlayerName;
    public int Turn;
    public int PlayerAvatar;
    public float GoldCount;
    public float Income;
    public float InitGold;
    public int ActionsCount;
    public int CurrentRound;
    public int MainAllegiance;
    public int SecondaryAllegiance;
    public int MainAllegianceCount;
    public int SecondaryAllegianceCount;
    public int TotalAllegianceCount;
    public int BonusAPCount;
    public int CastlePoint;
    public int lostMoneyTurn;
    public List<int> VisibleCards;
    public Dictionary<string, List<int>> KnownFactions;
    public List<ScoreJson> ScoreLog;

    // 0 = no faction power used yet, 1 = main faction's, 2 = secondary faction's
    public int choosenFP;
    public List<int> mainFaction_useLeft;
    public List<int> secondFaction_useLeft;
    public int previousWhiteFP;

    public string DebugString()
    {
        return PlayerName;
    }

    // Red has Martial Law I, II and III, every other faction one power; one use each.
    static List<int> FullUsage(int faction)
    {
        return faction == (int)FactionType.RED ? new List<int> { 1, 1, 1 } : new List<int> { 1 };
    }

    public void rechargeMainFPusage()
    {
        mainFaction_useLeft = FullUsage(MainAllegiance);
    }

    public void rechargeSecondFPusage()
    {
        secondFaction_useLeft = FullUsage(SecondaryAllegiance);
    }

    public void rechargeFPusage(int faction)
    {
        // A faction that is neither allegiance recharges nothing.
        if (faction == MainAllegiance)
        {
            rechargeMainFPusage();
        }
        else if (faction == SecondaryAllegiance)
        {
            rechargeSecondFPusage();
        }
    }

    public void fpUsageUpdate(FactionPowerTypes type)
    {
        bool isRed = type <= FactionPowerTypes.REDIII;
        // REDI to REDIII use entries 0 to 2 of red's list; every other power is its enum value
        // minus 2 as a faction with entry 0, e.g. BLUE (3) gives faction 1 and BLACK (8) faction
        // 6.
        int faction = isRed ? (int)FactionType.RED : (int)type - 2;
        int entry = isRed ? (int)type : 0;
        // Any faction other than the main one is charged to the secondary list.
        List<int> usage = faction == MainAllegiance ? mainFaction_useLeft : secondFaction_useLeft;
        // A use already at zero stays at zero.
        if (usage[entry] > 0)
        {
            usage[entry]--;
        }
    }

    public void fpChoosenUpdate(int faction)
    {
        choosenFP = faction == MainAllegiance ? 1 : 2;
    }
}
