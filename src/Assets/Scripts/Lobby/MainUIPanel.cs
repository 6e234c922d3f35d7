/*
 * Login panel of the lobby. It shows the saved username and validates what the player types. A
 * valid name is stored on LobbyManager and in PlayerPrefs, then the socket is connected if needed
 * and the login request starts. The other buttons start a new game through LobbyManager, open the
 * tutorial scene or toggle panels.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainUIPanel : MonoBehaviour {
    public InputField m_usernameText;
    public GameObject m_userNameError;
    public Text m_userNameError_Text;

    public GameObject m_joinGamePanel;

    public void UpdateDisplay() {
        
        if (LobbyManager.current.m_username != null)
        {
            m_usernameText.text = LobbyManager.current.m_username;
        }

        String gameName = LobbyManager.current.m_gameName;
    }

    public void StartNewGame() {
        LobbyManager.current.CreateNewGame();
    }

    public void Tutorial()
    {
        Application.LoadLevel("TutorialScene");
    }

    public void JoinExistingGameButtonClicked() {
        // Login goes ahead only for a valid name. The socket is connected first when it is not
        // already, and LoginGame then sends the register request.
        if (UsernameFieldSet_isValid())
        {
            if (!SocketManager.current.m_socketConnected) {
                SocketManager.current.StartConnect();
            }
            LobbyManager.current.LoginGame();
        }
    }

    public void BackButtonClicked() {
        m_joinGamePanel.SetActive(false);
    }

    public void Credits(GameObject creditPanel) {
        creditPanel.SetActive(!creditPanel.activeSelf);
    }

    /// <summary>
    /// Checks in order for an empty name, a name longer than 34 characters, then any character
    /// other than a letter, digit, whitespace or underscore. The first failure shows its message
    /// and returns false; for example, "a-b" fails on '-'. A valid name is also saved to
    /// PlayerPrefs as a side effect.
    /// </summary>
    public bool UsernameFieldSet_isValid() {
        string username = m_usernameText.text;
        if (username == "") {
            m_userNameError_Text.text = "Error: Please fill-in the username";
            m_userNameError.SetActive(true);
            return false;
        }
        if (username.Length> 34)
        {
            m_userNameError_Text.text = "Error: Please keep your username less than 35 characters";
            m_userNameError.SetActive(true);
            return false;
        }
        for (int i = 0; i < username.Length; i++)
        {
            if (!Char.IsLetter(username[i]) && !Char.IsNumber(username[i]) && !Char.IsWhiteSpace(username[i]) && username[i] != '_')
            {
                m_userNameError_Text.text = "Error: Username contains special characters that not allowed";
                m_userNameError.SetActive(true);
                return false;
            }
            
        }
        m_userNameError.SetActive(false);
        LobbyManager.current.m_username = m_usernameText.text;
        PlayerPrefs.SetString("username", LobbyManager.current.m_username);
        PlayerPrefs.Save();
        return true;
    }
    public void ExistingGameNameFieldSet() {
        PlayerPrefs.SetString("gamename", LobbyManager.current.m_gameName);
        PlayerPrefs.Save();
    }
}
