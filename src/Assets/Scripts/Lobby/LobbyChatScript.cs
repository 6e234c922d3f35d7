/*
 * Extends ChatScript for a scene with two chat areas, lobby and room, and each area has its own
 * panel, history, input field and recipient dropdown. Awake sets a static current reference so
 * other scripts can reach it. SwitchToRoom and SwitchToLobby rebind the inherited m_ fields to one
 * set and then call SocketManager.current.SetUpChat. Both input fields are filtered as the user
 * types, and Update sends on Return and checks for messages every frame.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LobbyChatScript : ChatScript
{
    [Header("Lobby Chat References")]
    public GameObject m_LobbyChatPanel;
    public GameObject m_LobbyChatHistoryPanel;
    public InputField m_LobbyInputField;
    public Dropdown m_LobbyToDropdown;

    [Header("Room Chat References")]
    public GameObject m_RoomChatPanel;
    public GameObject m_RoomChatHistoryPanel;
    public InputField m_RoomInputField;
    public Dropdown m_RoomToDropdown;

    public static LobbyChatScript current;
    
    private void Awake()
    {
        current = this;
    }

    private void Start()
    {   
       // The lambdas ignore the new value and pass the field itself, so ValueChanged can write the
       // filtered text back into it.
       m_LobbyInputField.onValueChanged.AddListener(a => { ValueChanged(m_LobbyInputField); });
       m_RoomInputField.onValueChanged.AddListener(a => { ValueChanged(m_RoomInputField); });
    }

    private void ValueChanged(InputField thisInputField)
    {
        Debug.Log("On Value Change");
        // Writing the filtered text back can raise onValueChanged again, but that pass finds
        // nothing left to remove.
        thisInputField.text = removeSpecial(thisInputField.text);
    }

    /// <summary>
    /// Keeps only ASCII letters, digits as judged by char.IsDigit, and underscore, hyphen, comma,
    /// period and space. For example, "hi! #2, ok" becomes "hi 2, ok". A letter is appended by the
    /// first test and can't pass the second, so nothing is doubled.
    /// </summary>
    private string removeSpecial(string input)
    {
        var exclude = new List<char>();
        exclude.Add('_');
        exclude.Add('-');
        exclude.Add(',');
        exclude.Add('.');
        exclude.Add(' ');


        var sb = new System.Text.StringBuilder(input.Length);
        foreach (var c in input)
        {
            if(System.Text.RegularExpressions.Regex.IsMatch(c.ToString(), "[a-z]", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                sb.Append(c);
            }
            if (char.IsDigit(c))
            {
                sb.Append(c);
            } else if (exclude.Contains(c))
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    private void Update()
    {
        // Return on an empty field only focuses the field, so the first press starts typing and a
        // later press with text sends it.
        if(Input.GetKeyUp(KeyCode.Return))
        {
            if(m_inputField.text == "")
            {
                EventSystem.current.SetSelectedGameObject(m_inputField.gameObject);
                m_inputField.ActivateInputField();
            } else
            {
                SendChat();
            }
        }
        CheckForChatMessage();
    }

    /// <summary>
    /// Only one chat area is bound at a time, and the inherited fields are reassigned before
    /// SetUpChat is called.
    /// </summary>
    public void SwitchToRoom()
    {
        m_chatPanel = m_RoomChatPanel;
        m_chatHistoryPanel = m_RoomChatHistoryPanel;
        m_inputField = m_RoomInputField;
        m_toDropdown = m_RoomToDropdown;
        SocketManager.current.SetUpChat();
    }

    public void SwitchToLobby()
    {

        m_chatPanel = m_LobbyChatPanel;
        m_chatHistoryPanel = m_LobbyChatHistoryPanel;
        m_inputField = m_LobbyInputField;
        m_toDropdown = m_LobbyToDropdown;
        SocketManager.current.SetUpChat();
    }
}
