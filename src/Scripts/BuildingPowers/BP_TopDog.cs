/*
 * Collects gold invested per player through ClickToInvest and settles it on each end-of-days
 * event, to which AssignPower subscribes BPPower. Settlement drops the smallest investor, splits
 * the total among the rest, then resets both the total and the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class BP_TopDog : MonoBehaviour
{
    CardScript card;
    public Dictionary<string, int> cofounderList = new Dictionary<string, int>();
    public int TotalInvest;

    public void AssignPower()
    {
        card = this.GetComponent<CardScript>();
        card.SubscribeToEndDaysEvent(BPPower);
    }

    public void ClickToInvest(int gold, string player)
    {
        TotalInvest += gold;
        if (cofounderList.ContainsKey(player))
        {
            cofounderList[player] += gold;
        }
        else
        {
            cofounderList.Add(player, gold);
        }
    }

    public void BPPower()
    {
        if (cofounderList.Count != 0)
        {
            string PayerWithFewestCoin = null;
            int median;
            foreach (KeyValuePair<string, int> pair in cofounderList)
            {
                if (PayerWithFewestCoin == null)
                {
                    PayerWithFewestCoin = pair.Key;
                }
                else if (cofounderList[PayerWithFewestCoin] > cofounderList[pair.Key])
                {
                    PayerWithFewestCoin = pair.Key;
                }
            }
            cofounderList.Remove(PayerWithFewestCoin);
            // The dropped investor's gold stays in the total. With 10, 20 and 30 invested, 10 is
            // dropped and the other two each get 60 / 2 = 30. A single investor leaves nobody, so
            // 0 is paid. Integer division drops any remainder.
            median = cofounderList.Count != 0 ? TotalInvest / cofounderList.Count : 0;
            for (int i = 0; i < GameManager.current.m_dataJson.Players.Count; i++)
            {
                foreach (string key in cofounderList.Keys)
                {
                    if (GameManager.current.m_dataJson.Players[i].PlayerName == key)
                    {
                        GameManager.current.m_dataJson.Players[i].GoldCount += median;
                        break;
                    }
                }
            }
        }
        TotalInvest = 0;
        cofounderList.Clear();
    }
}
