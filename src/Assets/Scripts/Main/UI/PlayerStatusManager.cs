/*
 * Counts activity per player name and decides when this player may send updates.
 * updateAcitiveStatus increments a name's count. amIMostActive compares the given name with the
 * leader from getMostActive, and updateSeconds sets allowedToUpdate when the current second falls
 * in this player's time slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerStatusManager : MonoBehaviour
{
    public List<playerStatus> currentStatuses = new List<playerStatus>();
    private int indexOfChances;
    public int indexSecGap = 1;
    public bool allowedToUpdate = false;
    void Start()
    {
        indexSecGap = 1;
    }

    /// <summary>
    /// A name that is not in the list yet is added with a count of 1.
    /// </summary>
    public void updateAcitiveStatus(string playerName)
    {
        int index = checkExist(playerName);
       
        if (index > -1 && index < currentStatuses.Count)
        {
            currentStatuses[index].activeCount += 1;
        }
        else
        {
            currentStatuses.Add(new playerStatus(playerName, 1));
        }
    }

    /// <summary>
    /// Returns false when the name has no entry or when nobody has more than 2 counts. On a tie the
    /// earlier entry wins.
    /// </summary>
    public bool amIMostActive(string myName)
    {

        if(checkExist(myName) < 0)
        {
            return false;
        }

        int mostActive = getMostActive();

        if (mostActive < 0) 
        {

            return false;
        }
        Debug.Log("most active: " + currentStatuses[mostActive].playerName);
        if (currentStatuses[mostActive].playerName == myName)
        {
            
            return true;
        }

        return false;
    }

    /// <summary>
    /// Splits time into slots of indexSecGap seconds, one slot per player index. With a gap of 1,
    /// theMax 4 and plyIndex 2, a theSec of 10 gives a remainder of 10 % 4 = 2, so this player may
    /// update. Below 5 seconds the flag always stays false.
    /// </summary>
    public void updateSeconds(int theSec, int theMax, int plyIndex)
    {
     
        allowedToUpdate = false;

        if (theSec < 5)
        {
            return;
        }

        int maxIndex = theMax*indexSecGap;

        int myIndex = plyIndex * indexSecGap;

        int restNum = theSec;

        if (theSec > maxIndex)
        {
            restNum = theSec % maxIndex;
        }

        if(restNum > -1)
        {
           
            if (restNum >= myIndex && restNum < myIndex + indexSecGap)
            {
                allowedToUpdate = true;
            }
            else
            {
                allowedToUpdate = false;
            }
        }

        else
        {
            Debug.Log("Remainder : " + restNum);
        }
    }

    public int checkExist(string checkingName)
    {
        int index = -1;

        // The loop stops at the first match, so a duplicated name resolves to its lowest index.
        for(int p = 0; p < currentStatuses.Count && index < 0;p++)
        {
            if (currentStatuses[p].playerName == checkingName)
            {
                index = p;
            }
        }

        return index;
    }


    public int getMostActive()
    {
        int index = -1;
        // Because max starts at 0, a count of zero never leads, and the strict comparison keeps
        // the first of several equal counts.
        int max = 0;
        string check = "";
        for (int p = 0; p < currentStatuses.Count; p++)
        {
            check = check + currentStatuses[p].playerName + " " + currentStatuses[p].activeCount +"\n";
            if (currentStatuses[p].activeCount > max)
            {
                index = p;
                max = currentStatuses[p].activeCount;
            }
            

        }
        Debug.Log("PlayerStatus Most Active: " + index + " Most Count: " + max + "\n" + check);
        // A leader needs more than 2 counts; otherwise the method returns -1.
        if (max > 2)
        {
            return index;
        }
        else
        {
            return -1;
        }
    }


}
