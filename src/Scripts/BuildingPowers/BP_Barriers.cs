/*
 * Marks the sibling BuildingManager as White and Blue. On activation it remembers the chosen slot
 * and starts a day countdown, which BPPower lowers by one per call while the power is on.
 */
using UnityEngine;

public class BP_Barriers : MonoBehaviour
{
    private BuildingManager Manager;

    public SlotScript slotChoosen;

    private bool isOnPower;
    /// <summary>
    /// Parameter of spise stuct on the building for how many days
    /// </summary>
    private int CurrentStunnedDays;
    private int StunnedDays;

    private void Start()
    {
        Manager = this.GetComponent<BuildingManager>();
        Manager.color.White = true;
        Manager.color.Blue = true;
    }

    private void OnDisable()
    {
        
    }

    public void ActivateBPower(SlotScript slot)
    {
        isOnPower = true;
        slotChoosen = slot;
        CurrentStunnedDays = StunnedDays;
    }
    public void BPPower()
    {
        if (isOnPower)
        {
            CurrentStunnedDays--;
        }
    }
}
