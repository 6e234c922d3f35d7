/*
 * Sends the game's current timer action and game name to the server's Timer endpoint and forwards
 * the reply to GameManager.TimerCallBack. Unlike the callback-based fetchers, a successful reply
 * goes straight to GameManager, and errors are only logged.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;

public class GetTimerDataFromServer : MonoBehaviour
{
    string m_URL;
    void Start()
    {
        string ip = PlayerPrefs.GetString("ipadd", "http://203.0.113.10");
        m_URL = ip == "http://203.0.113.10" ? ip + "/game/cofn/Timer.php" : ip + "/cofn/Timer.php";
    }

    public void StartGetDataFromServer()
    {
        StartCoroutine("InitiateGetDataFromServer");
    }
    /// <summary>
    /// The URL is rebuilt on each run, so the value computed in Start is overwritten and a stored
    /// address changed after Start still applies.
    /// </summary>
    IEnumerator InitiateGetDataFromServer()
    {
        string ip = PlayerPrefs.GetString("ipadd", "http://203.0.113.10");
        m_URL = ip == "http://203.0.113.10" ? ip + "/game/cofn/Timer.php" : ip + "/cofn/Timer.php";
        
        Debug.Log(m_URL);
        WWWForm form = new WWWForm();
        form.AddField("action", GameManager.current.timerAction.ToString());
        form.AddField("gamename", GameManager.current.m_gameName);
        UnityWebRequest www = UnityWebRequest.Post(m_URL, form);

        yield return www.SendWebRequest();

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("Error downloading: " + www.error);
        }
        else
        {
            //www.downloadHandler.text
            //It shows you the text you get from the request
            GameManager.current.TimerCallBack(www.downloadHandler.text);
        }
    }


}
