[System.Serializable]
public class ScoreJson
{
    public int Round;
    public float Income;
    public float Gold;
    public float GoldSpent;
    public int BonusAP;
    public int AllAP;
}
