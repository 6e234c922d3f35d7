[System.Serializable]
public class LeechedDataJson
{
    public int cardId;
    public string targetDistict;
    public int algIndex;
    public int leechedAp;
    public float leechedIncome;
}
