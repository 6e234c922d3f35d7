/*
 * Pays the card's income to its cofounders in turn. AssignPower lists the leader, vice and
 * participants and subscribes BPPower to the card's end-of-days event.
 */
using System.Collections.Generic;
using UnityEngine;

public class BP_Coups : MonoBehaviour
{
    CardScript card;
    public List<string> cofounderList = new List<string>();
    public int TotalInvest;
    int TurnCount = 0;

    public void AssignPower()
    {
        card = this.GetComponent<CardScript>();
        cofounderList.Add(card.leader);
        if (!string.IsNullOrEmpty(card.vice))
        {
            cofounderList.Add(card.vice);
        }
        if(card.participants.Count > 0)
        {
            foreach (string key in card.participants.Keys)
            {
                cofounderList.Add(key);
            }
        }
        card.SubscribeToEndDaysEvent(BPPower);
    }

    public void BPPower()
    {
        // TurnCount walks the list round-robin. With a leader, a vice and one participant, calls
        // one to three pay them in that order and the fourth wraps back to the leader. The leader
        // is always added, so once AssignPower has run the list is not empty.
        if(TurnCount == cofounderList.Count)
        {
            TurnCount = 0;
        }
        for (int i = 0; i < GameManager.current.m_dataJson.Players.Count; i++)
        {
            if (GameManager.current.m_dataJson.Players[i].PlayerName == cofounderList[TurnCount])
            {
                GameManager.current.m_dataJson.Players[i].GoldCount += card.m_cardInfo.Income;
            }
        }
        TurnCount++;
    }
}
