[System.Serializable]
public class PlayerRoomData
{
    public string gamename;
    public string playerlist;
    public int roomsize;
    public int gamestart;
    public string gameSettings;
}
