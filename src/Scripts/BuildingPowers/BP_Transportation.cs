/*
 * Tags its BuildingManager Red and Brown and starts with the power on. BPPower counts onPowerTurn
 * down from 5 and turns the power off on the fifth call.
 */
using UnityEngine;

public class BP_Transportation : MonoBehaviour
{
    BuildingManager Manager;

    bool isOnPower;

    int onPowerTurn = 5;
    int onPowerTurn_current;

    private void Start()
    {
        Manager = this.GetComponent<BuildingManager>();
        Manager.color.Red = true;
        Manager.color.Brown = true;
        isOnPower = true;
    }

    public void BPPower()
    {
        if (isOnPower)
        {
            onPowerTurn--;
            if (onPowerTurn == 0)
            {
                isOnPower = false;
            }
        }
    }
}
