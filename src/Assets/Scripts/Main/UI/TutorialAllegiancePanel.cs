/*
 * Holds seven allegiance counts that start at zero and writes them to TutorialManager's ally
 * texts, which must have at least seven entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialAllegiancePanel
{
    public List<int> m_allegianceCount;

    public TutorialAllegiancePanel()
    {
        m_allegianceCount = new List<int>();
        for (int p = 0; p < 7; p++)
        {
            m_allegianceCount.Add(0);
        }
    }

    public void UpdateAllegiancePanel()
    {
        for (int p = 0; p < 7; p++)
        {
            TutorialManager.current.m_allyText[p].text = m_allegianceCount[p].ToString();
        }
    }
}
