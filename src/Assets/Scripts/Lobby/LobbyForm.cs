/*
 * Sends one lobby request to the server per call and hands the reply back to LobbyManager. A
 * coroutine reads the action code and the fields that LobbyManager.current holds at that moment,
 * and packs the ones that action needs into a POST form. It waits for the response, then passes
 * the body text to LobbyFormCallBack or prints the error. LobbyManager must set m_action and its
 * fields before StartGetDataFromServer and keep m_action unchanged until the reply arrives,
 * because the callback decides what the reply means from m_action.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections;

public class LobbyForm : MonoBehaviour {

    /// <summary>
    /// Target of the POST. It is rebuilt from the stored "ipadd" preference in Start and again on
    /// every request, so a preference changed after Start is still used.
    /// </summary>
    private string m_URL;

    void Start () {
        string ipadd = PlayerPrefs.GetString("ipadd", "http://203.0.113.10");

        // The path gets the extra game segment only when the stored host equals the built-in
        // default; any other host uses the shorter path.
        m_URL = (ipadd == "http://203.0.113.10")
            ? (ipadd + "/game/cofn/LobbyForm.php")
            : (ipadd + "/cofn/LobbyForm.php");
    }

    public void StartGetDataFromServer() {
        StartCoroutine("InitiateGetDataFromServer");
    }

    IEnumerator InitiateGetDataFromServer() {

        string ipadd = PlayerPrefs.GetString("ipadd", "http://203.0.113.10");

        m_URL = (ipadd == "http://203.0.113.10")
            ? (ipadd + "/game/cofn/LobbyForm.php")
            : (ipadd + "/cofn/LobbyForm.php");
        

        // Every request carries the numeric action code. The switch adds only the fields that
        // action needs, and an action code not listed sends the code alone.
        WWWForm form = new WWWForm();
        form.AddField("action", LobbyManager.current.m_action);
        switch (LobbyManager.current.m_action) {
            case (int)LobbyManager.Action.GetFriendList:
                break;
            case (int)LobbyManager.Action.CreateNewGame:
                form.AddField("datatocreate", LobbyManager.current.m_jsonDataToBeSend);
                form.AddField("gamename", LobbyManager.current.m_gameName);
                break;
            case (int)LobbyManager.Action.JoinExistingGame:
                form.AddField("username", LobbyManager.current.m_username);
                form.AddField("gamename", LobbyManager.current.m_gameName);
                break;
            case (int)LobbyManager.Action.RegisterUsername:
                form.AddField("username", LobbyManager.current.m_username);
                break;
            case (int)LobbyManager.Action.GetExistingGames:
                form.AddField("username", LobbyManager.current.m_username);
                break;
            case (int)LobbyManager.Action.JoinExistingGameWithPassword:
                form.AddField("username", LobbyManager.current.m_username);
                form.AddField("gamename", LobbyManager.current.m_gameName);
                form.AddField("password", LobbyManager.current.m_password);
                break;
            case (int)LobbyManager.Action.LeaveRoom:
                form.AddField("username", LobbyManager.current.m_username);
                form.AddField("gamename", LobbyManager.current.m_gameName);
                break;
            case (int)LobbyManager.Action.KickPlayer:
                form.AddField("gamename", LobbyManager.current.m_gameName);
                break;
        }

        UnityWebRequest www = UnityWebRequest.Post(m_URL, form);
        yield return www.SendWebRequest();

        // A failed request is only printed here, so LobbyFormCallBack is not called and the lobby
        // state stays as it was.
        if (!string.IsNullOrEmpty(www.error)) {
            print(m_URL + " Error downloading: " + www.error);
        } else {
            LobbyManager.current.LobbyFormCallBack(www.downloadHandler.text);
        }
    }
}
