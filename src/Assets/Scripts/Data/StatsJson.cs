using System.Collections.Generic;

[System.Serializable]
public class StatsJson
{
    public List<int> AllAP;
    public int Round;
}
