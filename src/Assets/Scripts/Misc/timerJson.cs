[System.Serializable]
public class timerJson
{
    public string timerexpire;
    public string timerleft;
    public int GameEnd;
    public GameSettings gameSettings;
    public int Round;
}
