/*
 * One row in the player panel, showing a player's name, gold, income, bonus points, avatar and two
 * allegiance icons, with an active or dimmed look depending on whose turn it is. UpdateUIDisplay
 * fills the row from player data. SetActive and the hover handlers drive informants mode, where
 * clicking asks GameManager about this row's player, and SelectedinFactionPower marks the row when
 * it is picked for a faction power. Allegiance and avatar values are indexes into
 * PlayerStatsUIPanel's sprite arrays.
 */
using UnityEngine;
using UnityEngine.UI;

public class OtherPlayerInfo : MonoBehaviour
{
    public Text m_nameText;
    public Text m_goldCountText;
    public Text m_incomeCountText;
    public Text m_BonusCountText;
    public Button informantsButton;
    public GameObject m_turnArrow;
    public GameObject TurnBlock;
    public GameObject informantsSelection;
    public Image m_playerIcon;
    public Image m_mainAllyIcon;
    public Image m_secAllyIcon;

    public Image PlayerStats;
    public Sprite NotOurTurn, OurTurn;
    
    public Sprite[] m_allegiancesSprite;
    public Sprite null_allegiancesSprie;

    public GameObject ArrowSelected;
    public GameObject ArrowF;
    public GameObject BlackOutF;

    public GameObject SelectBtn;

    /// <summary>
    /// turn == 1 gives the active look and any other value gives the dimmed, blocked one. The
    /// passed allegiances are shown as given only to an admin viewer or on the viewer's own row;
    /// other rows are rebuilt from GameManager lookups.
    /// </summary>
    public void UpdateUIDisplay(string name, float goldCount, float incomeCount, int turn, int playerIndex, int mainAllegience, int secondAllegience, int bonusAP)
    {
        m_nameText.text = name;
        m_goldCountText.text = goldCount.ToString("f1");
        m_incomeCountText.text = incomeCount.ToString("f1");
        m_BonusCountText.text = bonusAP.ToString();
        informantsSelection.SetActive(false);
        if (turn == 1)
        {
            PlayerStats.sprite = OurTurn;
            GetComponent<Image>().color = Color.white;
            this.TurnBlock.SetActive(false);
            m_turnArrow.SetActive(true);
        }
        else
        {
            PlayerStats.sprite = NotOurTurn;
            GetComponent<Image>().color = new Color(1, 1, 1, 0.8f);
            this.TurnBlock.SetActive(true);
            m_turnArrow.SetActive(false);
        }

        if (GameManager.current.IsAdmin == false)
        {
            if(name == Player.current.m_veryOwnPlayer.PlayerName)
            {
                m_mainAllyIcon.sprite = PlayerStatsUIPanel.current.m_allegiancesSprite[mainAllegience];
                m_secAllyIcon.sprite = PlayerStatsUIPanel.current.m_allegiancesSprite[secondAllegience];
                // Hides the object two levels above the gold text; the other-player branch does
                // the same, so a non-admin viewer sees that block on no row.
                this.m_goldCountText.transform.parent.parent.gameObject.SetActive(false);
            }
            else
            {
                int fakeMainSelectedFP;
                int MainFProut;
                int SecondFProut;
                fakeMainSelectedFP = GameManager.current.GetPlayerChoosenFP(name);
                MainFProut = GameManager.current.GetPlayerFaction(name, 0);
                SecondFProut = GameManager.current.GetPlayerFaction(name, 1);

                // A lookup result of -1 means no faction to show, so the blank allegiance sprite
                // is used.
                if (MainFProut == -1) {
                    m_mainAllyIcon.sprite = this.null_allegiancesSprie;
                }
                else
                    m_mainAllyIcon.sprite = PlayerStatsUIPanel.current.m_allegiancesSprite[MainFProut];
                if (SecondFProut == -1)
                {
                    m_secAllyIcon.sprite = this.null_allegiancesSprie;
                }
                else
                    m_secAllyIcon.sprite = PlayerStatsUIPanel.current.m_allegiancesSprite[SecondFProut];
                // When a faction was chosen, GetPlayerAlg decides which icon it replaces: 0
                // overrides the main icon, 1 the secondary, and any other value leaves both as set
                // above. For example, fakeMainSelectedFP 3 with alg 1 puts sprite 3 in the
                // secondary icon.
                if (fakeMainSelectedFP > -1)
                {
                    int alg = GameManager.current.GetPlayerAlg(name, fakeMainSelectedFP);
                    if (alg == 0)
                    {
                        m_mainAllyIcon.sprite = PlayerStatsUIPanel.current.m_allegiancesSprite[fakeMainSelectedFP];
                    }
                    else if (alg == 1)
                    {
                        m_secAllyIcon.sprite = PlayerStatsUIPanel.current.m_allegiancesSprite[fakeMainSelectedFP];
                    }
                }
                this.m_goldCountText.transform.parent.parent.gameObject.SetActive(false);
            }
        }
        else
        {
            m_mainAllyIcon.sprite = PlayerStatsUIPanel.current.m_allegiancesSprite[mainAllegience];
            m_secAllyIcon.sprite = PlayerStatsUIPanel.current.m_allegiancesSprite[secondAllegience];
        }

        m_playerIcon.sprite = PlayerStatsUIPanel.current.m_playerAvatarSprite[playerIndex];
    }

    /// <summary>
    /// Sets the row's informants and turn visuals rather than the GameObject's active flag. The
    /// button is usable only when isActive is true and the local player has fewer than two known
    /// factions stored under this row's name text; a list of 2 entries disables it.
    /// </summary>
    public void SetActive(bool isActive)
    {
        //disable informants button if the player already did 2 informants selections
        bool checkFactions = true;
        PlayerJson player = GameManager.current.m_dataJson.Players.Find(x => x.PlayerName == Player.current.m_playerName);
        if (player.KnownFactions != null)
        {
            if (player.KnownFactions.ContainsKey(m_nameText.text))
            {
                if (player.KnownFactions[m_nameText.text].Count >= 2)
                {
                    checkFactions = false;
                }
            }
        }

        informantsButton.interactable = isActive && checkFactions;
        informantsSelection.SetActive(false);
        // The row takes the active-turn look whenever the button is usable and the dimmed, blocked
        // look otherwise, using the same visuals as UpdateUIDisplay.
        if (isActive && checkFactions)
        {
            PlayerStats.sprite = OurTurn;
            GetComponent<Image>().color = Color.white;
            this.TurnBlock.SetActive(false);
            m_turnArrow.SetActive(true);
        }
        else
        {
            PlayerStats.sprite = NotOurTurn;
            GetComponent<Image>().color = new Color(1, 1, 1, 0.8f);
            this.TurnBlock.SetActive(true);
            m_turnArrow.SetActive(false);
        }
    }

    public void OnClickInformants()
    {
        GameManager.current.CheckPlayerFaction(this.m_nameText.text);
    }

    public void OnHover() {
        // The hover highlight appears only in informants mode, and only on rows whose button
        // SetActive left usable.
        if(ModeController.current.modeType == ModeType.INFORMANTS) {
            if(informantsButton.interactable)
                informantsSelection.SetActive(true);
        }
    }

    public void OffHover() {
        informantsSelection.SetActive(false);
    }

    /// <summary>
    /// Switches between the selected arrow and the plain arrow, and tints the blackout image with
    /// the color from UI_FactionPower.GetColor when selected, or white otherwise.
    /// </summary>
    public void SelectedinFactionPower(bool selected) {
        ArrowSelected.SetActive(selected);
        ArrowF.SetActive(!selected);
        if(selected)
            BlackOutF.GetComponent<Image>().color = UI_FactionPower.instance.GetColor("#25F162");
        else
            BlackOutF.GetComponent<Image>().color = Color.white;
    }
}
