/*
 * Tags its BuildingManager with all seven colours and keeps a list of buildings to handle per
 * cofounder, by colour pair. BPPower first runs GiveBackPoint over the current list, then rebuilds
 * the list with CheckSurround and walks it again. OnDisable rebuilds the list and then runs
 * GiveBackPoint.
 */
using System.Collections.Generic;
using UnityEngine;

public class BP_CatsNDogs : MonoBehaviour
{
    private BuildingManager Manager;

    public List<BuildingManager> slots;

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

    private void OnDisable()
    {
        CheckSurround();
        GiveBackPoint();
    }

    private void GiveBackPoint()
    {
        foreach (BuildingManager slot in slots)
        {
            if (slot != null)
            {
                // Branches are checked in order, so a building with several colours falls into the
                // first matching pair. This building has every colour and always takes the White
                // or Purple branch, while a Brown-only building takes none.
                if (slot.color.White || slot.color.Purple)
                {
                    foreach (cofounderInfo player in Manager.cofounderList)
                    {
                    }
                }
                else if (slot.color.Red || slot.color.Black)
                {
                    foreach (cofounderInfo player in Manager.cofounderList)
                    {
                    }
                }
                else if (slot.color.Blue || slot.color.Green)
                {
                    foreach (cofounderInfo player in Manager.cofounderList)
                    {
                    }
                }
            }
        }
    }

    private void CheckSurround()
    {
        // Rebuilds the list from scratch with only this building's own manager, so the pass that
        // follows sees exactly one entry.
        slots.Clear();
        slots.Add(Manager);
    }

    public void BPPower()
    {
        GiveBackPoint();
        CheckSurround();
        foreach (BuildingManager slot in slots)
        {
            if (slot.color.White || slot.color.Purple)
            {
                foreach (cofounderInfo player in Manager.cofounderList)
                {
                }
            }
            else if (slot.color.Red || slot.color.Black)
            {
                foreach (cofounderInfo player in Manager.cofounderList)
                {
                }
            }
            else if (slot.color.Blue || slot.color.Green)
            {
                foreach (cofounderInfo player in Manager.cofounderList)
                {
                }
            }
        }
    }
}
