[System.Serializable]
public class playerStatus
{
    public string playerName;
    public int activeCount;

    public playerStatus(string playerName, int activeCount)
    {
        this.playerName = playerName;
        this.activeCount = activeCount;
    }
}
