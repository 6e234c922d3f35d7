[System.Serializable]
public class AdminRoomData
{
    public string password;
    public string playerlist;
    public int roomsize;
    public int gamestart;
    public string gamesettings;
}
