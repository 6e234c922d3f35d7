/*
 * Gives a card limited uses of a spying power. AssignPower sets per-name use counts from the
 * sibling CardScript. ActivateBPower spends one of the local player's uses to run BPPower, which
 * writes every other player's income, gold and allegiance counts to the Unity log in a single
 * message.
 */
using System.Collections.Generic;
using UnityEngine;

public class BP_Informants : MonoBehaviour
{
    public Dictionary<string, int> UsageCount = new Dictionary<string, int>();

    CardScript card;
    bool isOnPower = false;

    public void AssignPower()
    {
        card = this.GetComponent<CardScript>();
        // The leader and vice get 2 uses each and each participant 1. Add throws if a name appears
        // twice.
        UsageCount.Add(card.leader, 2);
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
            // A count of zero blocks activation and names not on the card are ignored, so each
            // member can only spend their own remaining uses.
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
            string str = "";
            for (int i = 0; i < GameManager.current.m_dataJson.Players.Count; i++)
            {
                if (GameManager.current.m_dataJson.Players[i].PlayerName != Player.current.m_veryOwnPlayer.PlayerName)
                {
                    str += GameManager.current.m_dataJson.Players[i].PlayerName + " : Income = " + GameManager.current.m_dataJson.Players[i].Income.ToString() + " Gold Count = " + GameManager.current.m_dataJson.Players[i].GoldCount.ToString() + " MainAllengiance = " + GameManager.current.m_dataJson.Players[i].MainAllegianceCount.ToString() + " Secondary Allengiance = " + GameManager.current.m_dataJson.Players[i].SecondaryAllegianceCount.ToString() + "\n\n";
                }
            }
            Debug.Log(str);
            isOnPower = false;
        }
    }
}
