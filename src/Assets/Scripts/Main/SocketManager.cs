/*
 * Keeps one persistent Socket.IO connection for chat and player location. Awake makes the first
 * instance the shared current one and destroys later copies. Start registers the connect,
 * disconnect and UpdateChat handlers, so StartConnect should run after Start. On connect it sends
 * SetupChat with the game and user names, then reports the player's location. Incoming chat goes
 * to the in-game or the lobby chat, depending on whether a GameManager exists, and GetLocation is
 * a coroutine that posts a form and passes the reply text to a callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SocketIO;
using System;
using UnityEngine.Networking;

public class SocketManager : MonoBehaviour
{
    public static SocketManager current;
    public SocketIOComponent m_socket;
    public bool m_socketConnected = false;
    public bool testing = false;

    void Awake()
    {
        // A second copy, for example from loading another scene that holds one, destroys itself so
        // that only the first survives scene loads.
        if (current)
        {
            Destroy(gameObject);
            return;
        }
        current = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        m_socket.On("connect", SocketOnConnect);
        m_socket.On("disconnect", SocketOnDisconnect);
        m_socket.On("UpdateChat", UpdateChat);
    }
    public void StartConnect()
    {
        // The server address comes from PlayerPrefs with a default, and
        // Constants.InferWebsocketAdd turns it into the websocket address.
        var ipaddWS = Constants.InferWebsocketAdd(PlayerPrefs.GetString("ipadd", "http://203.0.113.10"));

        // The query requests Engine.IO protocol 4 over a websocket transport.
        m_socket.ChangeUrl(ipaddWS + "?EIO=4&transport=websocket");
        Debug.Log("Start connect in socket manager");
        Debug.Log(m_socket.url);
        m_socket.Connect();
    }

    public void Disconnect()
    {
        m_socket.Close();
    }

    void SocketOnConnect(SocketIOEvent e)
    {
        Debug.Log("SocketIO - Connected");
        m_socketConnected = true;
        // This runs on every connect event, including reconnects, so chat setup and location are
        // sent again each time.
        SetUpChat();
    }

    internal void SetUpChat()
    {
        int isAdmin = PlayerPrefs.GetInt("IsAdmin");
        Dictionary<string, string> data = new Dictionary<string, string>();

        // When the scene name contains "main" in any case, the game name comes from GameManager.
        // Other scenes read it from the admin or the player lobby manager, chosen by the IsAdmin
        // pref, where 1 means admin.
        if(SceneManager.GetActiveScene().name.ToLowerInvariant().IndexOf("main") > -1)
        {
            data["gameName"] = GameManager.current.m_gameName;
        }
        else
        {
            data["gameName"] = isAdmin == 1 ? AdminLobbyManager.current.m_gameName : LobbyManager.current.m_gameName;
        }

        // The username always comes from a lobby manager, even in the main scene.
        data["username"] = isAdmin == 1 ? AdminLobbyManager.current.m_username : LobbyManager.current.m_username;
        Debug.Log("SetUpChat" + "\n" + "gameName: " + data["gameName"] + "; username: " + data["username"] + "; ");
        m_socket.Emit("SetupChat", new JSONObject(data));
        SetLocation();
    }

    void SocketOnDisconnect(SocketIOEvent e)
    {
        Debug.Log("SocketIO - Disconnected");
        m_socketConnected = false;
    }

    void UpdateChat(SocketIOEvent e)
    {

        // The payload needs chat, to and gameName keys, because the dictionary indexer throws when
        // a key is missing.
        Dictionary<string, string> data = e.data.ToDictionary();
        Debug.Log("Update Chat: " + data["chat"]);
        Debug.Log(e.ToString());
        // Chat for any game other than the current one is ignored. In a game scene the game name
        // comes from GameManager; otherwise it comes from the lobby manager.
        if (GameManager.current != null)
        {
            if (data["gameName"] == GameManager.current.m_gameName)
            {
                ChatScript.current.UpdateChat(data["chat"], data["to"]);
            }
        } else
        {
            int isAdmin = PlayerPrefs.GetInt("IsAdmin");
            Debug.Log(isAdmin == 1 ? true : false);
            Debug.Log(data["gameName"] == (isAdmin == 1 ? AdminLobbyManager.current.m_gameName : LobbyManager.current.m_gameName));
            if (data["gameName"] == (isAdmin == 1 ? AdminLobbyManager.current.m_gameName : LobbyManager.current.m_gameName))
            {
                LobbyChatScript.current.UpdateChat(data["chat"], data["to"]);
            }
        }
       
    }

    public void SetLocation()
    {
        // Admins never report a location. The -1 default makes a missing pref count as non-admin.
        int isAdmin = PlayerPrefs.GetInt("IsAdmin", -1);
        if (isAdmin == 1)
        {
            return;
        }
        Dictionary<string, string> data = new Dictionary<string, string> { { "username", PlayerPrefs.GetString("username") } };
        // The branch order decides the event. A lobby manager with an empty game name sends
        // setLocationLobby even when a GameManager exists. Next, a GameManager sends its game,
        // then a lobby manager sends its named game, and with neither manager the lobby event is
        // sent.
        if (LobbyManager.current != null && LobbyManager.current.m_gameName == "")
        {
            m_socket.Emit("setLocationLobby", new JSONObject(data));
        }
        else if (GameManager.current != null)
        {
            data.Add("gamename", GameManager.current.m_gameName);
            Debug.Log("setLocation: " + data["gamename"] + " - " + data["username"]);
            m_socket.Emit("setLocation", new JSONObject(data));
        }
        else if (LobbyManager.current != null)
        {
            data.Add("gamename", LobbyManager.current.m_gameName);
            Debug.Log("setLocation: " + data["gamename"] + " - " + data["username"]);
            m_socket.Emit("setLocation", new JSONObject(data));
        }
        else
        {
            m_socket.Emit("setLocationLobby", new JSONObject(data));
        }
    }

    public IEnumerator GetLocation(string username, Action<string> successCallback)
    {
        var ipadd = PlayerPrefs.GetString("ipadd", "http://203.0.113.10");
        // The default host uses a /game/cofn path; any other host uses /cofn.
        var url = ipadd == "http://203.0.113.10" ? ipadd + "/game/cofn/PlayerLocation.php" : (ipadd + "/cofn/PlayerLocation.php");
        WWWForm form = new WWWForm();
        form.AddField("action", 4);
        form.AddField("username", username.ToLowerInvariant());

        UnityWebRequest _www = UnityWebRequest.Post(url, form);
        yield return _www.SendWebRequest();
        // On an error only a log line is written, and the callback is not called.
        if (!string.IsNullOrEmpty(_www.error))
        {
            Debug.LogError("Error downloading: " + _www.error);
        }
        else
        {
            successCallback(_www.downloadHandler.text);
        }
    }
}
