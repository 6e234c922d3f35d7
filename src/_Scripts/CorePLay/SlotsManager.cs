/*
 * Picks which slot objects are shown for a given mode and returns them in play order. Slots are
 * assigned to fixed groups in the Inspector. getSlotsList hides every slot in fullList, builds
 * curList by joining groups in a mode-specific order, records where the ultimate slots landed, and
 * then shows only curList. fullList is filled from direct children through the editor context
 * menu, and it should be set before getSlotsList runs or slots from an earlier mode stay visible.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlotsManager : MonoBehaviour
{
    [SerializeField]
    private List<SlotScript> StartUpSlots = new List<SlotScript>();
    [SerializeField]
    private List<SlotScript> SocialSlots = new List<SlotScript>();
    [SerializeField]
    private List<SlotScript> PopularitySlots = new List<SlotScript>();
    [SerializeField]
    private List<SlotScript> UltimateSlots = new List<SlotScript>();

    [SerializeField]
    private List<SlotScript> DI_SocialSlots = new List<SlotScript>();
    [SerializeField]
    private List<SlotScript> DI_PopularitySlots = new List<SlotScript>();
    /// <summary>
    /// Every slot child of this object, used only to hide everything before a new selection is
    /// shown.
    /// </summary>
    public List<SlotScript> fullList;
    public List<SlotScript> curList;

    /// <summary>
    /// Positions of each ultimate slot in curList, not in UltimateSlots; rebuilt on every
    /// getSlotsList call.
    /// </summary>
    public List<int> ultimateSlotIndex = new List<int>();

    [ContextMenu("Get Full List")]
    public void editorUse_getAllChild()
    {
        fullList = new List<SlotScript>();
        fullList.Clear();
        // Only direct children are scanned, so slots nested deeper are not collected.
        for (int i = 0; i < transform.childCount; i++)
            if (transform.GetChild(i).GetComponent<SlotScript>() != null)
                fullList.Add(transform.GetChild(i).GetComponent<SlotScript>());
    }

    [ContextMenu("Get getSlot List")]
    public void editorUse_initSlotList()
    {
        getSlotsList(0);
    }

    public List<SlotScript> getSlotsList(int inputIndex)
    {
        // Hiding everything first means slots outside the chosen groups end up inactive, because
        // the final loop reactivates only curList.
        for (int i = 0; i < fullList.Count; i++)
            fullList[i].gameObject.SetActive(false);

        // A fresh list is created, so lists returned by earlier calls keep their old contents.
        curList = new List<SlotScript>();
        ultimateSlotIndex.Clear();

        // Mode 1 swaps in the DI popularity group and mode 2 the DI social group. Any other value,
        // including 0 and negatives, uses the plain groups, and ultimate slots come last in every
        // case.
        switch (inputIndex)
        {
            case 1:
                for (int i = 0; i < SocialSlots.Count; i++)
                {
                    curList.Add(SocialSlots[i]);
                }
                for (int i = 0; i < StartUpSlots.Count; i++)
                {
                    curList.Add(StartUpSlots[i]);
                }
                for (int i = 0; i < DI_PopularitySlots.Count; i++)
                {
                    curList.Add(DI_PopularitySlots[i]);
                }
                for (int i = 0; i < UltimateSlots.Count; i++)
                {
                    curList.Add(UltimateSlots[i]);
                    // Example: 3 social, 2 start-up and 4 DI popularity slots put two ultimate
                    // slots at indices 9 and 10.
                    ultimateSlotIndex.Add(curList.Count - 1);
                }
                break;
            case 2:
                for (int i = 0; i < DI_SocialSlots.Count; i++)
                {
                    curList.Add(DI_SocialSlots[i]);
                }

                for (int i = 0; i < StartUpSlots.Count; i++)
                {
                    curList.Add(StartUpSlots[i]);
                }
                for (int i = 0; i < PopularitySlots.Count; i++)
                {
                    curList.Add(PopularitySlots[i]);
                }
                for (int i = 0; i < UltimateSlots.Count; i++)
                {
                    curList.Add(UltimateSlots[i]);
                    Debug.Log("UltimateSlot Added : " + (curList.Count - 1).ToString());
                    ultimateSlotIndex.Add(curList.Count - 1);
                }
                break;
            default:
                for (int i = 0; i < SocialSlots.Count; i++)
                {
                    curList.Add(SocialSlots[i]);
                }
                for (int i = 0; i < StartUpSlots.Count; i++)
                {
                    curList.Add(StartUpSlots[i]);
                }
                for (int i = 0; i < PopularitySlots.Count; i++)
                {
                    curList.Add(PopularitySlots[i]);
                }
                for (int i = 0; i < UltimateSlots.Count; i++)
                {
                    curList.Add(UltimateSlots[i]);
                    ultimateSlotIndex.Add(curList.Count - 1);
                }
                break;
        }

        for (int i = 0; i < curList.Count; i++)
            curList[i].gameObject.SetActive(true);

        return curList;
    }

}
