/*
 * Fills one ranking row with rank, name, total AP and gold; SetupDisplay hides the self and winner
 * markers, so isSelf and isWinner must be called after it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerVictoryStats : MonoBehaviour
{
    public Text m_rankText;
    public Text m_nameText;
    public Text m_totalAPText;
    public Text m_goldText;
    public GameObject m_selfHighlight;
    public GameObject m_winnerCrown;

    public void SetupDisplay(PlayerJson player, int rank)
    {
        m_rankText.text = rank.ToString();
        m_nameText.text = player.PlayerName;
        m_totalAPText.text = player.TotalAllegianceCount.ToString();
        m_goldText.text = player.GoldCount.ToString("f1");
        m_selfHighlight.SetActive(false);
        m_winnerCrown.SetActive(false);
    }

    public void isSelf()
    {
        m_selfHighlight.SetActive(true);
    }

    public void isWinner()
    {
        m_winnerCrown.SetActive(true);
    }
}
