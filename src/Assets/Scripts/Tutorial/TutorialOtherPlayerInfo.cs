/*
 * Pairs another player's income with the Text that shows it. Call UpdateIncome after changing
 * m_income to refresh the label.
 */
using UnityEngine;
using UnityEngine.UI;


public class TutorialOtherPlayerInfo
{
    public float m_income;

    public Text m_incomeText;

    public TutorialOtherPlayerInfo(Text incomeText)
    {
        m_incomeText = incomeText;
    }

    public void UpdateIncome()
    {
        m_incomeText.text = m_income.ToString();
    }
}
