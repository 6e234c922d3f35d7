/*
 * One entry in the room list. SetRoomButtonText stores the room's full name, size, player count
 * and state, shows a trimmed name and picks which action buttons appear. Its click handlers send
 * the full name to LobbyManager, or to AdminLobbyManager when the button was set up for an admin
 * list.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomButton : MonoBehaviour
{
    [SerializeField]
    private Text roomButtonText;

    [SerializeField]
    private Text playerCountText;
    
    [SerializeField]
    private Text RoomSizeText;

    public GameObject PlayerCount;
    public GameObject GetReportBtn;
    public GameObject JoinBtn;
    public GameObject ViewBtn;
    public GameObject SpectateBtn;
    public GameObject RejoinBtn;
    public Color GreyRoomName;
    public Color FullPlayer;
    public Color UnFullPlayer;

    public Image MainImg;
    public Sprite GameStartRoom;
    public Sprite ViewRoom;
    public Sprite GameEndRoom;

    /// <summary>
    /// Full room name, including any 12-character prefix; requests use this, while the label shows
    /// the trimmed form.
    /// </summary>
    public string RoomName;
    
    

    bool m_isAdmin;
    int m_playerCount;
    int m_roomSize;
    bool m_isGameStarted;

    public void SetRoomButtonText(string newRoomName, int playerCount, int roomSize, bool isGameStarted, bool isAdmin)
    {
        RoomName = newRoomName;

        roomButtonText.text = displayGameName(newRoomName);
        m_playerCount = playerCount;
        m_roomSize = roomSize;
        playerCountText.text = playerCount.ToString();
        RoomSizeText.text = "/" + roomSize.ToString();
        m_isGameStarted = isGameStarted;
        m_isAdmin = isAdmin;

        // Resulting buttons: a room not yet started shows only Join, and a started room shows
        // Rejoin for players and Spectate for admins.
        if (isGameStarted) {
            JoinBtn.gameObject.SetActive(false);
            SpectateBtn.gameObject.SetActive(true);
            RejoinBtn.gameObject.SetActive(true);
            MainImg.sprite = GameStartRoom;
        } else {
            JoinBtn.gameObject.SetActive(true);
            SpectateBtn.gameObject.SetActive(false);
            RejoinBtn.gameObject.SetActive(false);
            MainImg.sprite = ViewRoom;
        }

        if (isAdmin) {
            RejoinBtn.gameObject.SetActive(false);
        } else {
            SpectateBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same trimming rule as in LobbyManager: "abcdefghijkl_Castle" shows as "Castle", and any
    /// other first segment is left as it is.
    /// </summary>
    string displayGameName(string inputStr) {
        if (inputStr.Contains("_")) {
            string[] splitInput = inputStr.Split('_');
            if (splitInput[0].Length == 12) {
                return inputStr.Replace(splitInput[0] + "_", "");
            }
        }

        return inputStr;
    }

    private void Update()
    {
        // The count is recoloured every frame: a count equal to the size uses FullPlayer, and
        // anything else uses UnFullPlayer.
        if (m_playerCount == m_roomSize)
        {
            playerCountText.color = FullPlayer;
        }
        else
        {
            playerCountText.color = UnFullPlayer;
        }

        
    }

    public void JoinRoom() {
        if (m_isAdmin) {
            AdminLobbyManager.current.JoinExistingGame(RoomName);
            AdminLobbyManager.current.m_roomListPanel.SetActive(false);
        } else {
            LobbyManager.current.OnClickRoomButton(
                RoomName, 
                m_playerCount, 
                m_roomSize,
                m_isGameStarted);

            // The room size is handed over so that PopulatePlayer builds that many slots once the
            // player is in the room.
            LobbyManager.current.m_roomsize = m_roomSize;
        }
    }

    public void RejoinRoom() {
        Debug.Log("Join Room");

        // Rejoining skips both the password step and the server request.
        LobbyManager.current.JoinExistingGameWithoutPassword(RoomName);
        LobbyManager.current.m_roomsize = m_roomSize;
    }
}
