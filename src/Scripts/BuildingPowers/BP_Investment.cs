/*
 * Runs a timed payout for the local player. ActivateBPower spends that player's single use, draws
 * a payout length and subscribes DaysUpdate to the card's end-of-days event. DaysUpdate pays gold
 * on each event until the count runs out, then unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;

public class BP_Investment : MonoBehaviour
{
    public Dictionary<string, int> UsageCount = new Dictionary<string, int>();

    CardScript card;
    bool isOnPower = false;

    public void AssignPower()
    {
        card = this.GetComponent<CardScript>();
        // Only the leader and vice get a use. Participants are not listed, so they cannot
        // activate.
        UsageCount.Add(card.leader, 1);
        if (!string.IsNullOrEmpty(card.vice))
        {
            UsageCount.Add(card.vice, 1);
        }
    }

    public void ActivateBPower()
    {
        if (UsageCount.ContainsKey(Player.current.m_veryOwnPlayer.PlayerName))
        {
            if (UsageCount[Player.current.m_veryOwnPlayer.PlayerName] != 0)
            {
                isOnPower = true;
                // Random.Range(2, 5) gives 2, 3 or 4 days. With 3, three events each pay 12 to 24
                // gold, and the fourth unsubscribes and turns the power off.
                Player.current.m_veryOwnPlayer.lostMoneyTurn = Random.Range(2, 5);
                card.SubscribeToEndDaysEvent(DaysUpdate);
                UsageCount[Player.current.m_veryOwnPlayer.PlayerName]--;
            }
        }
    }

    public void DaysUpdate()
    {
        if (isOnPower)
        {
            if (Player.current.m_veryOwnPlayer.lostMoneyTurn > 0)
            {
                for (int i = 0; i < GameManager.current.m_dataJson.Players.Count; i++)
                {
                    if (LobbyManager.current != null)
                    {
                        if (GameManager.current.m_dataJson.Players[i].PlayerName == Player.current.m_veryOwnPlayer.PlayerName)
                        {
                            GameManager.current.m_dataJson.Players[i].GoldCount += Random.Range(12, 25);
                            Player.current.m_veryOwnPlayer.lostMoneyTurn--;
                            break;
                        }
                    }
                }
            }
            else
            {
                card.UnsubscribeFromEndDaysEvent(DaysUpdate);
                isOnPower = false;
            }
        }
    }
}
