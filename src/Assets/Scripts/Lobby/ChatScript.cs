/*
 * Runs the chat panel in game and lobby: SendChat trims the input and emits it over the shared
 * socket with game name, sender and addressee. Incoming lines reach UpdateChat, which filters
 * private ones and queues the rest, and Update drains that queue into new Text objects under the
 * history panel each frame. The addressee dropdown is rebuilt from name lists with "All" first,
 * keeping the current choice while it still exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChatScript : MonoBehaviour
{
    public static ChatScript current;

    public InputField m_inputField;
    public GameObject m_chatPanel;
    public GameObject m_chatHistoryPanel;
    public Dropdown m_toDropdown;

    // Lines received since the last CheckForChatMessage.
    List<string> m_pendingMessages = new List<string>();

    private void Awake()
    {
        current = this;
    }

    private void Update()
    {
        // Whitespace-only input passes this check, but SendChat then clears it and sends nothing.
        if (Input.GetKeyUp(KeyCode.Return) && m_inputField.text != "")
        {
            SendChat();
        }
        CheckForChatMessage();
    }

    string OwnName()
    {
        return PlayerPrefs.GetString("username");
    }

    string ChatGameName()
    {
        if (GameManager.current != null)
        {
            return GameManager.current.m_gameName;
        }
        // Outside a game the name comes from the admin or the player lobby, chosen by the IsAdmin
        // preference.
        return PlayerPrefs.GetInt("IsAdmin") == 1 ? AdminLobbyManager.current.m_gameName : LobbyManager.current.m_gameName;
    }

    string SelectedTo()
    {
        return m_toDropdown.options.Count > 0 ? m_toDropdown.options[m_toDropdown.value].text : "All";
    }

    public void SendChat()
    {
        string text = m_inputField.text.Trim();
        m_inputField.text = "";
        if (text != "")
        {
            Send(OwnName() + ": " + text, SelectedTo());
        }
    }

    // One line to the game's chat; the server hands it to every client there, this one included.
    void Send(string chat, string to)
    {
        // Without a connection the line is lost, as SendChat has already cleared the input.
        if (!SocketManager.current.m_socketConnected)
        {
            return;
        }
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["gameName"] = ChatGameName();
        data["username"] = OwnName();
        data["chat"] = chat;
        data["to"] = to;
        SocketManager.current.m_socket.Emit("SendChat", new JSONObject(data));
    }

    public void UpdateChat(string chat, string to)
    {
        bool isPrivate = !string.IsNullOrEmpty(to) && to != "All";
        // A private line is kept only for its addressee or its sender, known by the "name:" prefix
        // SendChat adds; A's "A: hi" to B shows for A and B only.
        if (isPrivate && to != OwnName() && !chat.StartsWith(OwnName() + ":"))
        {
            return;
        }
        m_pendingMessages.Add(isPrivate ? "<i>(to " + to + ")</i> " + chat : chat);
    }

    public void SendSystemMessage(string message)
    {
        Send("<color=#ffbf3d>[System]</color> " + message, "All");
    }

    public void CheckForChatMessage()
    {
        foreach (string message in m_pendingMessages)
        {
            GameObject line = new GameObject("ChatMessage");
            line.AddComponent<Text>().text = message;
            line.transform.SetParent(m_chatHistoryPanel.transform);
        }
        m_pendingMessages.Clear();
    }

    public void ClearChatHistory()
    {
        m_pendingMessages.Clear();
        foreach (Transform line in m_chatHistoryPanel.transform)
        {
            Destroy(line.gameObject);
        }
    }

    public void updateToOptions(List<string> names)
    {
        string selected = SelectedTo();
        List<string> options = new List<string> { "All" };
        options.AddRange(names.FindAll(x => x != OwnName()));
        m_toDropdown.ClearOptions();
        m_toDropdown.AddOptions(options);
        // IndexOf gives -1 when the old choice is gone, and Max turns that into 0, which is "All".
        m_toDropdown.value = Mathf.Max(0, options.IndexOf(selected));
    }

    public void inGame_updateToOptions(List<string> names)
    {
        updateToOptions(names);
    }

    // The admin is not among the players, so every player is listed.
    public void admin_updateToOptions(List<string> names)
    {
        updateToOptions(names);
    }
}
