/*
 * Lays out one investor icon per player from GameManager.current.m_dataJson.Players, four icons to
 * a row. updateUI works out how many rows the player count needs and calls preparedRow to rebuild
 * the grid when the row count or the icon count no longer matches. preparedRow destroys the
 * existing rows, clears both lists and instantiates fresh rows and icons from the prefabs.
 * iconList and totalSlotCount are only valid after a rebuild.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InvestorDistributionManager : MonoBehaviour
{
    public CardScript mCard;

    public List<UI_ActiveInactive> iconList = new List<UI_ActiveInactive>();
    public List<GameObject> rowObj;

    public GameObject investorRowPrefab;
    public GameObject investorPrefab;

    public float offsetX;
    public float offsetY;

    /// <summary>
    /// Number of icons made by the last rebuild, compared against the current player count.
    /// </summary>
    int row;
    int totalSlotCount;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void updateUI()
    {
        int rowNeeded;

        int localTotalSlot = GameManager.current.m_dataJson.Players.Count;
        // Rounds up to whole rows of four, e.g. 6 players: 6 / 4 = 1, remainder 2 > 0, so 2 rows.
        rowNeeded = localTotalSlot / 4;
        if ((localTotalSlot - (rowNeeded *4) ) >0 )
        {
            rowNeeded++;
        }

        if(rowObj == null)
        {
            rowObj = new List<GameObject>();
            preparedRow(rowNeeded);
        }

        if (rowObj.Count != rowNeeded)
        {
            preparedRow(rowNeeded);
        }
        // Catches player-count changes that keep the same row count, e.g. 5 to 7 players both need
        // 2 rows.
        if(totalSlotCount != localTotalSlot)
        {
            preparedRow(rowNeeded);
        }
    }

    void preparedRow(int rowNeeded)
    {
        if(rowObj.Count > 0)
        {
            for(int i=0; i < rowObj.Count ; i++)
            {
                Destroy(rowObj[i]);
            }
        }
        
        // The lists are emptied here because Destroy only removes the objects at the end of the
        // frame.
        rowObj.Clear();
        iconList.Clear();
        totalSlotCount = 0;

        for (int i = 0; i < rowNeeded; i++)
        {
            GameObject localRow = Instantiate(investorRowPrefab, transform);
            localRow.SetActive(true);
            rowObj.Add(localRow);
            for (int j = 0; j < 4; j++)
            {
                // Caps icons at the player count, so the last row can be partial: with 6 players
                // the second row gets 2.
                if (totalSlotCount < GameManager.current.m_dataJson.Players.Count)
                {
                GameObject localButton = Instantiate(investorPrefab, localRow.transform);
                // j is the column within the row, passed with the spacing values to position the
                // icon.
                localButton.GetComponent<UI_ActiveInactive>().setOffset(j, offsetX, offsetY);
                iconList.Add(localButton.GetComponent<UI_ActiveInactive>());
                totalSlotCount++;
                }
            }
        }
    }
}
