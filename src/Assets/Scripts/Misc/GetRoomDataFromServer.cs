/*
 * Fetches room data for the current game from the server's GetRoomData endpoint and passes the
 * response text to the caller's callback. The game name and admin flag come from the admin lobby
 * when one exists, and otherwise from the player lobby. On a network error the error is only
 * logged and the callback is not called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GetRoomDataFromServer : MonoBehaviour
{
    string m_URL;

    public void StartGetRoomDataFromServer(Action<string> successCallback)
    {
        StartCoroutine(InitiateGetRoomDataFromServer((string data) =>
        {
            successCallback(data);
        }));
    }
    
    IEnumerator InitiateGetRoomDataFromServer(Action<string> successCallback)
    {
        string ip = PlayerPrefs.GetString("ipadd", "http://203.0.113.10");
        // Same address rule as the other server requests: only the default address adds a /game
        // segment.
        m_URL = ip == "http://203.0.113.10" ? ip + "/game/cofn/GetRoomData.php" : ip + "/cofn/GetRoomData.php"; 
        WWWForm form = new WWWForm();
        if (AdminLobbyManager.current != null)
        {
            form.AddField("gamename", AdminLobbyManager.current.m_gameName);
            form.AddField("isadmin", 1);
        }
        else
        {
            form.AddField("gamename", LobbyManager.current.m_gameName);
            form.AddField("isadmin", 0);
        }
        WWW download = new WWW(m_URL, form);
        yield return download;

        if (!string.IsNullOrEmpty(download.error))
        {
            Debug.Log("Error downloading: " + download.error);
        }
        else
        {
            //download.text is data that responded from the server
            successCallback(download.text);
        }
    }
}
