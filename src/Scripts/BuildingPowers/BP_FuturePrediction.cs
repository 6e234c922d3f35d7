/*
 * Tags its BuildingManager Purple, Green and Brown. ActivateBPower starts a five-call countdown,
 * and BPPower turns the power off on the fifth call after activation; activating again restarts
 * from five.
 */
using UnityEngine;

public class BP_FuturePrediction : MonoBehaviour
{
    private BuildingManager Manager;

    bool isOnPower;

    int onPowerTurn = 5;
    int onPowerTurn_current;

    private void Start()
    {
        Manager = this.GetComponent<BuildingManager>();
        Manager.color.Purple = true;
        Manager.color.Green = true;
        Manager.color.Brown = true;
    }

    public void ActivateBPower()
    {
        isOnPower = true;
        onPowerTurn_current = onPowerTurn;
    }
    public void BPPower()
    {
        if (isOnPower)
        {
            onPowerTurn_current--;
            if(onPowerTurn_current == 0)
            {
                isOnPower = false;
            }
        }
    }
}
