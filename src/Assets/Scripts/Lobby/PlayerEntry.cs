/*
 * One player slot in the room view. SetPlayerEntryText fills it with a name and colours it as this
 * player or another player, and Reset empties it. The kick button appears, and kicking acts, only
 * when isAdmin is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerEntry : MonoBehaviour
{
    [SerializeField]
    private Text playerEntryText;

    public string PlayerName
    {
        get { return playerEntryText.text; }
    }

    public bool isAdmin;
    public bool isActive;

    public Image Background;
    public Sprite InActive;
    public Sprite Active;
    public Sprite SelfPlayerImg;
    public Sprite OtherPlayerImg;

    public GameObject KickButton;
    public GameObject KickPlayerBtn;

    public Color SelfPlayer;
    public Color OtherPlayer;

    public void SetPlayerEntryText(string newPlayerName)
    {
        // Admin slots get the generic active sprite instead of the self or other styling and keep
        // their current text colour.
        if (!isAdmin) {
            isActive = true;
            
            if( newPlayerName == LobbyManager.current.m_username)
            {
                playerEntryText.color = SelfPlayer;
                Background.sprite = SelfPlayerImg;
            }
            else
            {
                playerEntryText.color = OtherPlayer;
                Background.sprite = OtherPlayerImg;
            }
        } else  {
            Background.sprite = Active;
            isActive = true;

        }


        playerEntryText.text = newPlayerName;
        KickButton.SetActive(isAdmin);
    }

    public void KickPlayer() {

        // Asks AdminLobbyManager to kick the named player, then clears the slot locally.
        if (isAdmin) {
            AdminLobbyManager.current.KickPlayer( PlayerName );
            Reset();
        }
    }

    public void Reset() {
        KickButton.SetActive(false);
        isActive = false;
        Background.sprite = InActive;
        playerEntryText.text = "";
    }
}
