/*
 * Keeps the panel of player rows in step with the game data and switches the rows between normal,
 * informants and player-choosing looks. Once GameManager has data, Update refreshes the rows every
 * frame. After a game load it instantiates one row per player; otherwise it rewrites the existing
 * rows by position. Informants mode blocks that refresh so the states it sets stay in place, and
 * the Prepare methods and BackToNormal change only the rows' arrow, blackout and select-button
 * visuals.
 */
using UnityEngine;
using UnityEngine.UI;

public class OtherPlayerStatsUIPanel : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; other scripts reach the panel through it.
    /// </summary>
    public static OtherPlayerStatsUIPanel current;
    public GameObject OtherPlayerStatsInfo;

    bool isInformantsMode = false;
    int m_panelCount;

    void Awake()
    {
        current = this;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Returns the avatar sprite of the first child row whose name text equals name, or null when
    /// no row matches.
    /// </summary>
    public Sprite findPlayerIcon(string name) {
        foreach(Transform child in this.gameObject.transform) {
            if(child.GetComponent<OtherPlayerInfo>() != null && child.GetComponent<OtherPlayerInfo>().m_nameText.text == name)
                return child.GetComponent<OtherPlayerInfo>().m_playerIcon.sprite;
        }
        return null;
    }

    // Update is called once per frame
    void Update()
    {
         if (GameManager.current.m_dataJson != null)
        {
            UpdateUIDisplay();
        }
    }

    public void UpdateUIDisplay()
    {

        if (isInformantsMode)
        {
            return;
        }

        int index;
        // While GameManager reports a just-loaded game, a new row is instantiated for each player,
        // in Players order.
        if (GameManager.current.m_justLoadedGame)
        {
            for (index = 0; index < GameManager.current.m_dataJson.Players.Count; index++)
            {
                GameObject newOtherPlayer = Instantiate(OtherPlayerStatsInfo);
                newOtherPlayer.transform.SetParent(this.gameObject.transform);
                // Resets the scale after reparenting, since SetParent keeps the world scale by
                // default and the row could end up with a different local scale.
                newOtherPlayer.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                newOtherPlayer.GetComponent<OtherPlayerInfo>().UpdateUIDisplay(GameManager.current.m_dataJson.Players[index].PlayerName,
                   GameManager.current.m_dataJson.Players[index].GoldCount, GameManager.current.m_dataJson.Players[index].Income,
                   GameManager.current.m_dataJson.Players[index].Turn, GameManager.current.m_dataJson.Players[index].PlayerAvatar,
                   GameManager.current.m_dataJson.Players[index].MainAllegiance,
                   GameManager.current.m_dataJson.Players[index].SecondaryAllegiance, GameManager.current.m_dataJson.Players[index].BonusAPCount);


                m_panelCount++;
            }
        }
        else
        {
            int i;
            // Starts at child 1, so player i is written to child i + 1 and child 0 is never
            // updated here; for example, the third player (i = 2) goes to child 3. The panel must
            // already hold at least Players.Count + 1 children.
            int childIndex = 1;
            for (i = 0; i < GameManager.current.m_dataJson.Players.Count; i++)
            {
                this.gameObject.transform.GetChild(childIndex).gameObject.GetComponent<OtherPlayerInfo>().UpdateUIDisplay(
                   GameManager.current.m_dataJson.Players[i].PlayerName,
                   GameManager.current.m_dataJson.Players[i].GoldCount, GameManager.current.m_dataJson.Players[i].Income,
                   GameManager.current.m_dataJson.Players[i].Turn, GameManager.current.m_dataJson.Players[i].PlayerAvatar,
                   GameManager.current.m_dataJson.Players[i].MainAllegiance,
                   GameManager.current.m_dataJson.Players[i].SecondaryAllegiance, GameManager.current.m_dataJson.Players[i].BonusAPCount);

                childIndex++;
            }
        }
    }

    public void SetInformantsMode(bool isActive)
    {
        // Set before the rows change so the per-frame refresh stays blocked for as long as the
        // mode is on.
        isInformantsMode = isActive;
        if (isActive)
        {
            foreach (Transform child in this.gameObject.transform)
            {
                if (child.GetComponent<OtherPlayerInfo>() == null) continue;
                // Every row is enabled for informants except the local player's own row, matched
                // by name.
                child.GetComponent<OtherPlayerInfo>().SetActive(child.GetComponent<OtherPlayerInfo>().m_nameText.text != Player.current.m_playerName);
            }
        }
        else
        {
            foreach (Transform child in this.gameObject.transform)
            {
                if (child.GetComponent<OtherPlayerInfo>() == null) continue;
                child.GetComponent<OtherPlayerInfo>().SetActive(false);
            }
            // Runs after the flag is cleared, so the rows get their normal data back straight
            // away.
            UpdateUIDisplay();
        }
    }

    /// <summary>
    /// Prepares rows for choosing a player: the turn arrow image is hidden and every row gets the
    /// blackout. Only rows other than the local player's get the pickable arrow and the active-turn
    /// sprite.
    /// </summary>
    public void PrepareUIChoosePlayer()
    {
        
        foreach(Transform child in this.transform) {
            if(child.GetComponent<OtherPlayerInfo>() != null) {
                OtherPlayerInfo otherPlayerInfo = child.GetComponent<OtherPlayerInfo>();
                /* Show the arrow backout*/
                otherPlayerInfo.m_turnArrow.GetComponent<Image>().enabled = false;
                otherPlayerInfo.BlackOutF.SetActive(true);
                if (otherPlayerInfo.m_nameText.text == Player.current.m_playerName)
                {
                    otherPlayerInfo.BlackOutF.GetComponent<Image>().sprite = otherPlayerInfo.NotOurTurn;
                }
                else {
                    otherPlayerInfo.ArrowF.SetActive(true);
                    otherPlayerInfo.BlackOutF.GetComponent<Image>().sprite = otherPlayerInfo.OurTurn;
                }
            }
        }

    }

    /// <summary>
    /// Gives every row, including the local player's, the half-faded arrow, the not-our-turn
    /// blackout sprite and the select button.
    /// </summary>
    public void PrepareUINotChoosePlayer()
    {
        foreach(Transform child in this.transform) {
            if(child.GetComponent<OtherPlayerInfo>() != null) {
                OtherPlayerInfo otherPlayerInfo = child.GetComponent<OtherPlayerInfo>();
                /* Show the arrow backout*/
                otherPlayerInfo.m_turnArrow.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
                otherPlayerInfo.BlackOutF.SetActive(true);
                otherPlayerInfo.BlackOutF.GetComponent<Image>().sprite = otherPlayerInfo.NotOurTurn;
                otherPlayerInfo.SelectBtn.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Undoes the Prepare methods: restores the arrow's 200/255 alpha and visibility, and hides the
    /// blackout, the selection arrow and the select button.
    /// </summary>
    public void BackToNormal() {
        foreach(Transform child in this.transform) {
            OtherPlayerInfo otherPlayerInfo = child.GetComponent<OtherPlayerInfo>();
            if (otherPlayerInfo == null) continue;
            otherPlayerInfo.m_turnArrow.GetComponent<Image>().color = new Color(1, 1, 1, 200/255f);
            otherPlayerInfo.m_turnArrow.GetComponent<Image>().enabled = true;
            otherPlayerInfo.BlackOutF.SetActive(false);
            otherPlayerInfo.ArrowSelected.SetActive(false);
            otherPlayerInfo.SelectBtn.SetActive(false);
        }
    }
}
