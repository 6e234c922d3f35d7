/*
 * Runs the disruptive-innovation effect over the board slots held by GameManager.current. When a
 * building in a DI slot is upgraded, onDI_Upgraded leeches allegiance points and income from other
 * occupied buildings, trying one target per faction with double damage on the strongest faction,
 * and records each leech in leechedDataList. It then rewards the upgraded building. If it is the
 * unique most upgraded DI building, its leader and vice get bonus AP; otherwise it gets a discount
 * value. The remaining public methods read the DI slots or the accumulated leech records to
 * produce totals and sprites.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisruptiveManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it is null until this component's Start has run.
    /// </summary>
    public static DisruptiveManager instance;
    
    /// <summary>
    /// Grows across every upgrade and is not cleared in this class; each entry records one leech,
    /// and the totals below sum it.
    /// </summary>
    public List<LeechedDataJson> leechedDataList = new List<LeechedDataJson>();
    /// <summary>
    /// Indexed in parallel with DI_slotID: sprite i belongs to the building in slot DI_slotID[i].
    /// </summary>
    public Sprite[] DI_buildingSprites;
    public List<int> DI_slotID = new List<int>();      //DI_Slot
    public int mostUpgradedSlotId = -1;
    public bool isTie;
    public CardScript topCard;
    /// <summary>
    /// Card ids already leeched during the current upgrade, cleared at its start so one card is hit
    /// at most once per upgrade.
    /// </summary>
    List<int> current_leechedCardIdList = new List<int>();

    
    void Start() {
        instance = this;
    }

    //DI- DISRUPTIVE INNOVATION
    public bool getMostUpgradedBuilding( int choosenID = -1)
    {
        // Scans the DI slots for the highest DI_lvl. A strictly higher level takes the lead and
        // clears the tie, and an equal one marks a tie. Example: levels 2, 3, 3 give the first
        // level-3 slot, isTie true and a false result. Levels 3, 2 give no tie.
        int upgradeLvl=0;
        isTie = false;
        mostUpgradedSlotId = -1;
        topCard = null;
        
        for (int i=0; i < DI_slotID.Count; i++)
        {
            if (GameManager.current.m_slots[DI_slotID[i]].m_cardRef != null )
            {
                if (GameManager.current.m_slots[DI_slotID[i]].m_cardRef.m_buildingInfo.DI_lvl > upgradeLvl)
                {
                    upgradeLvl = GameManager.current.m_slots[DI_slotID[i]].m_cardRef.m_buildingInfo.DI_lvl;
                    mostUpgradedSlotId = DI_slotID[i];
                    topCard = GameManager.current.m_slots[DI_slotID[i]].m_cardRef;
                    isTie = false;
                }
                else if (GameManager.current.m_slots[DI_slotID[i]].m_cardRef.m_buildingInfo.DI_lvl == upgradeLvl)
                {
                    isTie = true;
                }
            }
        }

        Debug.Log("mostUpgrade: "+ mostUpgradedSlotId + "  Choosen: "+choosenID);
        if(mostUpgradedSlotId > -1) {
            topCard = GameManager.current.m_slots[mostUpgradedSlotId].m_cardRef;
        }
        // On a tie topCard is cleared, while mostUpgradedSlotId keeps the first leading slot.
        if(isTie) {
            topCard = null;
        }

        // True only when the caller's slot is the unique leader; the default -1 always yields
        // false.
        if (mostUpgradedSlotId == choosenID && choosenID != -1 && !isTie)
        {
            return true;
        }
        else
        {
            return false;
        }

    }

    /// <summary>
    /// Returns the sprite of the first DI slot whose card has this id, or null when none does.
    /// </summary>
    public Sprite diSpriteID(int cardID)
    {
        for (int i = 0; i < DI_slotID.Count; i++)
        {
            if (GameManager.current.m_slots[DI_slotID[i]].m_cardRef != null && GameManager.current.m_slots[DI_slotID[i]].m_cardRef.m_cardInfo.Id == cardID)
            {
                return DI_buildingSprites[i];
            }
        }
        return null;
    }


    public void onDI_Upgraded(int sourceSlotId)
    {
        if (leechedDataList == null)
        {
            leechedDataList = new List<LeechedDataJson>();
        }


        CardScript thisCard = GameManager.current.m_slots[sourceSlotId].m_cardRef;
        int[] AllFacCountS = GameManager.current.getAllegiancesCount_All();
        // Index of the first faction with the largest count. The strict comparison keeps the
        // earlier index on ties, and all-zero counts leave faction 0.
        int strongestFacFaction = 0;
        int strongestFacCount = 0;

        for (int i =0; i<AllFacCountS.Length; i++)
        {
            if(strongestFacCount < AllFacCountS[i])
            {
                strongestFacCount = AllFacCountS[i];
                strongestFacFaction = i;
            }

        }

        current_leechedCardIdList.Clear();
        // One leech attempt per faction, taking two points from the strongest faction and one from
        // each of the rest.
        for (int j=0; j<CardJson.FactionCount; j++)
        {
            if(j != strongestFacFaction)
            {
                randomLeechedAP(sourceSlotId, j, 1);
            }
            else
            {
                randomLeechedAP(sourceSlotId, j, 2);
            }
        }


        // Counts only the attempts that found a target, so it ranges from 0 to FactionCount.
        float DICount = current_leechedCardIdList.Count;

        Debug.Log("xxx Leeched Total: "+ current_leechedCardIdList.Count + " Buildings");
        if (getMostUpgradedBuilding(sourceSlotId))
        {
            GameManager.current.UpdateDIDiscountValue(thisCard.m_cardInfo.Id, 0);
            // Example with 4 leeches: 5 * (4/8) / 2 = 1.25, plus 0.5 gives 1.75, which rounds to 2
            // AP.
            float bonusAP = 5.0f * (DICount / 8.0f) / 2.0f;
            Debug.Log("xxx BonusAP : "+ bonusAP);
            bonusAP = bonusAP + 0.5f;
            int incAP = Mathf.RoundToInt(bonusAP);
            GameManager.current.UpdatePlayerBonusAP(thisCard.leader, incAP);
            // The vice is rewarded too only when present and different from the leader, so one
            // player is not paid twice.
            if(!string.IsNullOrEmpty(thisCard.vice) && thisCard.vice != thisCard.leader){
                GameManager.current.UpdatePlayerBonusAP(thisCard.vice, incAP);
            }
        }
        else
        {
            // Example with 4 leeches: 10 * (4/8) = 5 becomes the discount value.
            float income = 10.0f * ( DICount / 8.0f );
            GameManager.current.UpdateDIDiscountValue(thisCard.m_cardInfo.Id, income);
            Debug.Log("is not most upgraded building");
        }

        // Stores the whole accumulated list in the shared data before powerUsed_now is called.
        GameManager.current.m_dataJson.leechedData = leechedDataList;
        GameManager.current.powerUsed_now();

    }


    void randomLeechedAP(int sourceSlotId, int algIndex, int dmg)
    {
        CardScript thisCard = GameManager.current.m_slots[sourceSlotId].m_cardRef;

        int slotCount = GameManager.current.m_slots.Length;
        int targetSlot = 0;
        // If the source is in the lower half, the search starts at a random slot from the source
        // to the last slot; otherwise it starts between slot 0 and the slot before the source.
        // Example: with 20 slots and source 15, the start is in 0..14.
        if(sourceSlotId < slotCount/2)
        {
            targetSlot = Random.Range(sourceSlotId, slotCount);
        }
        else
        {
            targetSlot = Random.Range(0, sourceSlotId);
        }

        if(targetSlot >= slotCount) {
            targetSlot = 0;
        }

        bool found = false;
        
        // Walks forward from the random start, wrapping to 0 and checking at most slotCount slots.
        // A slot qualifies if it is not the source, is not a DI slot, is occupied, has not been
        // leeched this upgrade, and its card has positive points for this faction.
        for(int i=0; found == false && i < slotCount;i++)
        {
            if(sourceSlotId != targetSlot && !DI_slotID.Contains(targetSlot)
            && GameManager.current.m_slots[targetSlot].m_cardRef != null   
            && !current_leechedCardIdList.Contains(GameManager.current.m_slots[targetSlot].m_cardRef.m_cardInfo.Id) 
            && GameManager.current.m_slots[targetSlot].m_cardRef.m_cardInfo.AllegiancesVictoryPoint[algIndex] > 0 )
            {
                found = true;
                Debug.Log("Found it : "+ targetSlot);
            }
            if(!found)
            {
                targetSlot += 1;
                if(targetSlot >= slotCount) {
                    targetSlot = 0;
                }
            }          
        }
    
        if(found)
        {
            int targetId = GameManager.current.m_slots[targetSlot].m_cardRef.m_cardInfo.Id;
            current_leechedCardIdList.Add(targetId);

            LeechedDataJson newData = new LeechedDataJson();
            newData.cardId = targetId;
            newData.targetDistict = GameManager.current.m_slots[targetSlot].m_district;

            // Lowers the target's points for this faction by dmg, starting from the value in its
            // building details.
            GameManager.current.UpdateCardAllegianceValue( GameManager.current.m_slots[targetSlot].m_cardRef.m_buildingInfo.CardDetails.Id, algIndex , GameManager.current.m_slots[targetSlot].m_cardRef.m_buildingInfo.CardDetails.AllegiancesVictoryPoint[algIndex] - dmg);
            newData.leechedAp = dmg;
            newData.algIndex = algIndex;

            //Add Income
            float leechIncome = (thisCard.m_buildingInfo.DI_lvl * 0.1f) * dmg;
            // Income loss scales with the source's DI level: level 3 with dmg 2 removes 0.6.
            GameManager.current.UpdateCardIncomeValue(targetId,  GameManager.current.m_slots[targetSlot].m_cardRef.m_cardInfo.Income - leechIncome);
            newData.leechedIncome = leechIncome;

            leechedDataList.Add(newData);
        }
        else
        {
            Debug.Log("Can't found a target to leech already");
        }
      
    }

    public int getLeeched_TotalAP()
    {
        // Sums the AP of every recorded leech across all upgrades.
        int totalAP = 0;
        if(leechedDataList== null)
        {
            return 0;
        }
        for (int i=0; i< leechedDataList.Count; i++)
        {
            totalAP += leechedDataList[i].leechedAp;
        }
        return totalAP;
    }


    public int getLeeched_TotalIncome()
    {
        // Sums as a float and truncates once at the end: leeches of 0.6, 0.6 and 0.3 total 1.5 and
        // return 1.
        float totalIncome = 0;
        if(leechedDataList== null)
        {
            return 0;
        }
        for (int i=0; i< leechedDataList.Count; i++)
        {
            totalIncome += leechedDataList[i].leechedIncome;
        }
        return (int)totalIncome;
    }
    public int getDITotalLvl()
    {
        // Empty DI slots add nothing.
        int totalLvl = 0;
        for (int i=0; i< DI_slotID.Count; i++)
        {
            if (GameManager.current.m_slots[DI_slotID[i]].m_cardRef != null)
            {
                totalLvl += GameManager.current.m_slots[DI_slotID[i]].m_cardRef.m_buildingInfo.DI_lvl;
            }
        }
        return totalLvl;
    }
}
