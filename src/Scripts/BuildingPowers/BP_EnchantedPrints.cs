/*
 * Tags its BuildingManager with all seven colours and lets the player pick buildings. EndChoosing
 * locks the selection and turns the power on, after which BPPower iterates the chosen buildings.
 */
using System.Collections.Generic;
using UnityEngine;

public class BP_EnchantedPrints : MonoBehaviour
{
    private BuildingManager Manager;
    public bool PowerIsOn;

    public List<BuildingManager> choosenBuilding = new List<BuildingManager>();

    public List<cofounderInfo> playerchoosen = new List<cofounderInfo>();

    private void Start()
    {
        Manager = this.GetComponent<BuildingManager>();
        Manager.color.White = true;
        Manager.color.Purple = true;
        Manager.color.Red = true;
        Manager.color.Black = true;
        Manager.color.Blue = true;
        Manager.color.Green = true;
        Manager.color.Brown = true;
    }

    public void ClickToChoseBuilding(BuildingManager building)
    {
        if (!PowerIsOn)
        {
            // At most four entries are kept. Clicks past four or after EndChoosing are ignored,
            // and the same building can be added more than once.
            if (choosenBuilding.Count < 4)
            {
                choosenBuilding.Add(building);
            }
        }
    }

    public void EndChoosing()
    {
        PowerIsOn = true;
    }

    public void BPPower()
    {
        if (PowerIsOn)
        {
            foreach (BuildingManager giveWelfare in choosenBuilding)
            {
            }
        }
    }

    public void GetWelfare()
    {
        foreach (cofounderInfo c in playerchoosen)
        {
            // Integer Random.Range excludes 100, so each draw is 1 to 99.
            int whiteSymp = Random.Range(1, 100);
            int PurpleSymp = Random.Range(1, 100);
            int BrownSymp = Random.Range(1, 100);
        }
    }
}
