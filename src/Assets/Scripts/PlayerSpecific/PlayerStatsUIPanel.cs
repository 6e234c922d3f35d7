/*
 * Shows the local player's gold, income, AP counts and bonus AP, read afresh from
 * Player.current.m_veryOwnPlayer on every display call. After a teardown it also shows how the AP
 * of the player's two allegiances changed from the demolished card to the replacement card.
 * SetActive shows or hides the image and all six texts together.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatsUIPanel : MonoBehaviour
{
    public static PlayerStatsUIPanel current;

    public Image m_panelImage;
    public Text m_goldCountText;
    public Text m_incomeCountText;
    public Text m_mainAllegianceCountText;
    public Text m_secondaryAllegianceCountText;
    public Text m_bonusAPText;
    public Text m_apChangeText;

    public Sprite[] m_allegiancesSprite;
    public Sprite[] m_playerAvatarSprite;

    void Awake()
    {
        current = this;
    }

    public void UpdateDisplay()
    {
        UpdateUIDisplay();
    }

    public void UpdateUIDisplay()
    {
        PlayerJson player = Player.current.m_veryOwnPlayer;
        // f1 keeps one decimal, so 3 shows as 3.0.
        m_goldCountText.text = player.GoldCount.ToString("f1");
        m_incomeCountText.text = player.Income.ToString("f1");
        m_mainAllegianceCountText.text = player.MainAllegianceCount.ToString();
        m_secondaryAllegianceCountText.text = player.SecondaryAllegianceCount.ToString();
        m_bonusAPText.text = player.BonusAPCount.ToString();
    }

    // Shows how much of the player's own faction AP the demolition / replacement changed.
    public void TeardownUpdateUIDisplay(CardJson demolished, CardJson replacement)
    {
        UpdateUIDisplay();
        int change = OwnFactionAP(replacement) - OwnFactionAP(demolished);
        // E.g. 5 minus 2 shows +3; a negative change carries its own minus, and zero shows 0.
        m_apChangeText.text = change > 0 ? "+" + change : change.ToString();
    }

    int OwnFactionAP(CardJson card)
    {
        if (card == null)
        {
            // A null replacement thus shows the demolished card's AP as a loss.
            return 0;
        }
        PlayerJson player = Player.current.m_veryOwnPlayer;
        return card.AllegiancesVictoryPoint[player.MainAllegiance] + card.AllegiancesVictoryPoint[player.SecondaryAllegiance];
    }

    public void SetActive(bool isActive)
    {
        GameUtils.SetActive(m_panelImage, isActive);
        foreach (Text text in new Text[] { m_goldCountText, m_incomeCountText, m_mainAllegianceCountText, m_secondaryAllegianceCountText, m_bonusAPText, m_apChangeText })
        {
            GameUtils.SetActive(text, isActive, false);
        }
    }
}
