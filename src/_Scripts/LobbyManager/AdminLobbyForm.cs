/*
 * Sends admin lobby requests as form posts to a server script and routes the replies. The server
 * base address is read from PlayerPrefs each time a request is built, and the default base gets an
 * extra path prefix. Lobby requests read their action code and fields from
 * AdminLobbyManager.current and hand the response text back to it. End-game and close-room
 * requests read from GameManager.current instead, and only close-room acts on success, by
 * returning to the lobby.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


public class AdminLobbyForm : MonoBehaviour
{
    private string m_URL;

    // Start is called before the first frame update
    void Start()
    {
        var l_ipAddress = PlayerPrefs.GetString("ipadd", "http://203.0.113.10");
        // Compared against the default string itself, so a stored value equal to the default also
        // takes the longer path.
        m_URL = l_ipAddress == "http://203.0.113.10" ? l_ipAddress + "/game/cofn/AdminForm.php" : l_ipAddress + "/cofn/AdminForm.php";
    }

    public void StartGetDataFromServer()
    {
        // Started by method name, so renaming InitiateGetDataFromServer breaks this call without a
        // compile error.
        StartCoroutine("InitiateGetDataFromServer");
    }

    IEnumerator InitiateGetDataFromServer()
    {
        // Rebuilt here so a changed stored address takes effect without restarting the component.
        var l_ipAddress = PlayerPrefs.GetString("ipadd", "http://203.0.113.10");
        m_URL = l_ipAddress == "http://203.0.113.10" ? l_ipAddress + "/game/cofn/AdminForm.php" : l_ipAddress + "/cofn/AdminForm.php";
        Debug.Log(m_URL);
        WWWForm form = new WWWForm();

        Debug.Log(AdminLobbyManager.current.m_action.ToString());
        
        form.AddField("action", AdminLobbyManager.current.m_action.ToString());
        // Each action code adds its own fields; codes not listed, such as 2 or 7, post only the
        // action field.
        switch (AdminLobbyManager.current.m_action)
        {
            case 1:
                form.AddField("gamename", AdminLobbyManager.current.m_gameName);
                form.AddField("password", AdminLobbyManager.current.m_password);
                form.AddField("datatocreate", "{}");
                form.AddField("gamesettings", AdminLobbyManager.current.m_gameSettingsToBeSend);
                form.AddField("playerlist", "[]");
                break;
            case 3:
                form.AddField("gamename", AdminLobbyManager.current.m_gameName);
                break;
            case 4:
                form.AddField("playertokick", AdminLobbyManager.current.m_playerToKick);
                form.AddField("gamename", AdminLobbyManager.current.m_gameName);
                break;
            case 5:
                form.AddField("gamesettings", AdminLobbyManager.current.m_gameSettingsToBeSend);
                form.AddField("gamename", AdminLobbyManager.current.m_gameName);
                form.AddField("roomsize", AdminLobbyManager.current.m_roomSize);
                break;
            case 6:
                form.AddField("datatocreate", AdminLobbyManager.current.m_jsonDataToBeSend);
                form.AddField("gamename", AdminLobbyManager.current.m_gameName);
                break;
            case 8:
                form.AddField("gamename", AdminLobbyManager.current.m_gameName);
                break;
            case 9:
                form.AddField("password", AdminLobbyManager.current.m_password);
                break;
        }


        // On failure only the error is printed and LobbyFormCallBack is not called, so the manager
        // gets no reply for that action.
        UnityWebRequest www = UnityWebRequest.Post(m_URL, form);
        yield return www.SendWebRequest();
        if (!string.IsNullOrEmpty(www.error))
        {
            print("Error downloading: " + www.error);
        }
        else
        {
            Debug.Log(www.downloadHandler.text);
            AdminLobbyManager.current.LobbyFormCallBack(www.downloadHandler.text);
        }


    }
 
    public void inGame_EndGame()
    {
        StartCoroutine(EndGameCoroutine());
    }

    IEnumerator EndGameCoroutine()
    {
        var l_ipAddress = PlayerPrefs.GetString("ipadd", "http://203.0.113.10");
        m_URL = l_ipAddress == "http://203.0.113.10" ? l_ipAddress + "/game/cofn/AdminForm.php" : l_ipAddress + "/cofn/AdminForm.php";
        Debug.Log(m_URL);
        WWWForm form = new WWWForm();

        // Sends the current game name and gameplay data; the reply is only logged, and nothing in
        // the game reacts to it.
        form.AddField("action", 7);
        form.AddField("gamename", GameManager.current.m_gameName);
        form.AddField("gameplaydata", GameManager.current.m_gameplayData);
        UnityWebRequest www = UnityWebRequest.Post(m_URL, form);
        yield return www.SendWebRequest();
        if (!string.IsNullOrEmpty(www.error))
        {
            print("Error downloading: " + www.error);
        }
        else
        {
            Debug.Log(www.downloadHandler.text);
        }
    }

    public void inGame_DeleteRoom()
    {
        StartCoroutine(CloseRoomCoroutine());
    }

    IEnumerator CloseRoomCoroutine()
    {
        var l_ipAddress = PlayerPrefs.GetString("ipadd", "http://203.0.113.10");
        m_URL = l_ipAddress == "http://203.0.113.10" ? l_ipAddress + "/game/cofn/AdminForm.php" : l_ipAddress + "/cofn/AdminForm.php";
        Debug.Log(m_URL);
        WWWForm form = new WWWForm();

        // Same fields as action 8 in the lobby switch, but the result leads to backToLobby instead
        // of LobbyFormCallBack.
        form.AddField("action", 8);
        form.AddField("gamename", GameManager.current.m_gameName);
        UnityWebRequest www = UnityWebRequest.Post(m_URL, form);
        yield return www.SendWebRequest();
        if (!string.IsNullOrEmpty(www.error))
        {
            print("Error downloading: " + www.error);
        }
        else
        {
            Debug.Log(www.downloadHandler.text);
            Debug.Log("Close Room Success : " + GameManager.current.m_gameName);
            // Runs only on success, so after a failed request the player stays in the current
            // game.
            GameManager.current.backToLobby();
        }
    }
}
