/*
 * Posts the current game name and the stored room value to the server's GetData endpoint and hands
 * the response text to a caller's callback. StartGetDataFromServer runs the request as a coroutine
 * on this component. On a network error the callback is not called, and the game's lost-connection
 * panel is shown instead.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

public class GetDataFromServer : MonoBehaviour
{
    string m_URL;
    void Start()
    {
    }

    public void StartGetDataFromServer(Action<string> successCallback)
    {
        StartCoroutine(InitiateGetDataFromServer((string data) =>
        {
            successCallback(data);
        }));
    }

    IEnumerator InitiateGetDataFromServer(Action<string> successCallback)
    {
        string ip = PlayerPrefs.GetString("ipadd", "http://203.0.113.10");
        // Only the built-in default address gets the extra /game path segment; any other stored
        // address goes straight to /cofn.
        m_URL = ip == "http://203.0.113.10" ? ip + "/game/cofn/GetData.php" : ip + "/cofn/GetData.php"; 
        WWWForm form = new WWWForm();
        if (AdminLobbyManager.current != null){ 
            form.AddField("gamename", AdminLobbyManager.current.m_gameName);
        }else{ 
            form.AddField("gamename", GameManager.current.m_gameName); 
        }
        form.AddField("room", PlayerPrefs.GetString("room", ""));
        WWW download = new WWW(m_URL, form);
        yield return download;

        if (!string.IsNullOrEmpty(download.error))
        {
            Debug.Log("Error downloading: " + download.error);
            GameManager.current.LostConnection.SetActive(true);
        }
        else
        {
            //download.text is data that responded from the server
            successCallback(download.text);
        }
    }
}
