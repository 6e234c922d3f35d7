/*
 * On each turn, through the card's every-turn event, nudges the build price of every unfinished
 * building in the game's slots up or down by one.
 */
using UnityEngine;

public class BP_Demokratia : MonoBehaviour
{
    CardScript card;
    public void AssignPower()
    {
        card = this.GetComponent<CardScript>();
        card.SubscribeToEveryTurnEvent(BPPower);
    }

    public void BPPower()
    {
        foreach (SlotScript slot in GameManager.current.m_slots)
        {
            if (slot.m_cardRef.m_buildingInfo.Completed != 1)
            {
                // Integer Random.Range excludes its max and yields 1 or 2, giving even odds of a
                // decrease or an increase.
                if (Random.Range(1, 3) == 1)
                {
                    slot.m_cardRef.m_cardInfo.PriceToBuild--;
                }
                else
                {
                    slot.m_cardRef.m_cardInfo.PriceToBuild++;
                }
            }
        }
    }
}
