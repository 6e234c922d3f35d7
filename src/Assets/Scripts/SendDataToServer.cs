/*
 * Posts the game's gameplay data to a server script and hands the reply to GameManager. The
 * coroutine builds a form, waits for the request, then shows the lost-connection object on error
 * or passes the response text to SendDataToServerCallBack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SendDataToServer : MonoBehaviour
{
	private string m_URL;

	void Start()
    {
    }

	public void StartSendDataToServer()
	{
        Debug.Log("=== === === Send Data To Server === === ===");
		StartCoroutine("InitiateSendDataToServer");
	}

	IEnumerator InitiateSendDataToServer()
	{
		string ip = PlayerPrefs.GetString("ipadd", "http://203.0.113.10");
		// The script path depends on whether the stored address equals the default.
		m_URL = ip=="http://203.0.113.10"? ip+"/game/cofn/SendData.php" : ip+"/cofn/SendData.php";
		WWWForm form = new WWWForm();
        // The admin lobby's game name takes priority; otherwise GameManager.current, which also
        // supplies the data, must exist.
        if(AdminLobbyManager.current != null){
            form.AddField("gamename", AdminLobbyManager.current.m_gameName);
        }else{
            form.AddField("gamename", GameManager.current.m_gameName);
        }
		form.AddField("gameplaydata", GameManager.current.m_gameplayData);
		form.AddField("room", PlayerPrefs.GetString("room",""));

        Debug.Log("xxx Send Gameplay : " + (GameManager.current.m_gameplayData.Length).ToString());
        Debug.Log("xxx Send FORM : " + form);

		WWW download = new WWW(m_URL, form);
		yield return download;
		if(!string.IsNullOrEmpty(download.error))
		{
			print( "Error downloading: " + download.error );
            GameManager.current.LostConnection.SetActive(true);
		}
		else
		{
			Debug.Log("Send Data : " + download.text);
			GameManager.current.SendDataToServerCallBack(download.text);	
		}
	}
}
