/*
 * Grants a card a limited-use gold power. AssignPower reads the sibling CardScript's leader, vice
 * and participants into per-name use counts. ActivateBPower then spends one of the local player's
 * uses to run BPPower, which adds gold and sets a lost-turn count.
 */
using System.Collections.Generic;
using UnityEngine;

public class BP_Alchemy : MonoBehaviour
{
    public Dictionary<string, int> UsageCount = new Dictionary<string, int>();

    CardScript card;
    bool isOnPower = false;

    public void AssignPower()
    {
        card = this.GetComponent<CardScript>();
        // The leader gets 3 uses, the vice 2 and each participant 1. Dictionary.Add throws if a
        // name repeats, such as a vice equal to the leader.
        UsageCount.Add(card.leader, 3);
        if (!string.IsNullOrEmpty(card.vice))
        {
            UsageCount.Add(card.vice, 2);
        }
        if (card.participants.Count != 0)
        {
            foreach (string key in card.participants.Keys)
            {
                UsageCount.Add(key, 1);
            }
        }
    }

    public void ActivateBPower()
    {
        if (UsageCount.ContainsKey(Player.current.m_veryOwnPlayer.PlayerName))
        {
            if (UsageCount[Player.current.m_veryOwnPlayer.PlayerName] != 0)
            {
                isOnPower = true;
                BPPower();
                UsageCount[Player.current.m_veryOwnPlayer.PlayerName]--;
            }
        }
    }

    public void BPPower()
    {
        if (isOnPower)
        {
            for (int i = 0; i < GameManager.current.m_dataJson.Players.Count; i++)
            {
                // Nothing is paid unless a LobbyManager exists. Otherwise the first matching
                // player gets 5 gold and Player.current.lostTurn is set to 3.
                if (LobbyManager.current != null)
                {
                    if (GameManager.current.m_dataJson.Players[i].PlayerName == Player.current.m_veryOwnPlayer.PlayerName)
                    {
                        GameManager.current.m_dataJson.Players[i].GoldCount += 5;
                        Player.current.lostTurn = 3;
                        break;
                    }
                }
            }
            isOnPower = false;
        }
    }
}
