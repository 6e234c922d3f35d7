/*
 * In the tutorial, Escape toggles the options panel with a click sound. Quitting loads the admin
 * or player lobby scene according to the "IsAdmin" preference, and restarting reloads the current
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuOptionTutorial : MonoBehaviour
{
    public GameObject m_optionPanel;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            m_optionPanel.SetActive(!m_optionPanel.activeSelf);
            SFXManagerGamePlay.current.ButtonClickSFX();
        }
    }

    public void QuitGame()
    {
        // A missing key reads as -1, so only an explicit 1 goes to the admin lobby.
        if (PlayerPrefs.GetInt("IsAdmin", -1) == 1)
        {
            Application.LoadLevel("AdminLobbyRemake");
        }
        else
        {
            Application.LoadLevel("LobbyRemakeTest");
        }
    }

    public void RestartGame()
    {
        Application.LoadLevel(Application.loadedLevelName);
    }

}
