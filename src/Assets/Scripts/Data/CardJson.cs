/*
 * Serializable card definition with name, id, income, build price and one AP entry per faction,
 * FactionCount being seven. emptyCard makes a blank card with id -1 and seven zero entries;
 * dataCorrection repairs loaded data in place.
 */
using System.Collections.Generic;

[System.Serializable]
public class CardJson
{
    public const int FactionCount = 7;

    public string Name;
    public int Id;
    public float Income;
    public int MainAllegiance;
    public List<int> AllegiancesVictoryPoint = new List<int>();
    public int PriceToBuild;

    public void emptyCard()
    {
        Name = "";
        Id = -1;
        Income = 0;
        MainAllegiance = 0;
        AllegiancesVictoryPoint = new List<int>(new int[FactionCount]);
        PriceToBuild = 0;
    }

    // One AP entry per faction, none negative, no negative income.
    public void dataCorrection()
    {
        if (AllegiancesVictoryPoint == null)
        {
            AllegiancesVictoryPoint = new List<int>();
        }
        // Only short lists are padded, e.g. five entries become seven; a longer list keeps its
        // extra entries.
        while (AllegiancesVictoryPoint.Count < FactionCount)
        {
            AllegiancesVictoryPoint.Add(0);
        }
        for (int i = 0; i < AllegiancesVictoryPoint.Count; i++)
        {
            if (AllegiancesVictoryPoint[i] < 0)
            {
                AllegiancesVictoryPoint[i] = 0;
            }
        }
        if (Income < 0)
        {
            Income = 0;
        }
    }
}
