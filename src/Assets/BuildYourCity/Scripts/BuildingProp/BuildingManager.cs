/*
 * Declares serializable data for a building: who owns and who activated its blueprint, which
 * players invested gold in it, UnityEvent hooks for end of turn, end of day and blueprint
 * activation, a completion flag and a set of colour flags.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System;

[Serializable]
public class cofounderInfo
{
    public String playerID;
    public int InvestGold;
}
/// <summary>
/// Seven independent flags; nothing here makes them exclusive, so one building may carry several
/// colours at once.
/// </summary>
[Serializable]
public class PowerColor
{
    public bool White;
    public bool Purple;
    public bool Red;
    public bool Black;
    public bool Blue;
    public bool Green;
    public bool Brown;
}

[System.Serializable]
public class BuildingManager : MonoBehaviour
{
    public cofounderInfo BluePrintOwner;
    public cofounderInfo Activator;
    public List<cofounderInfo> cofounderList = new List<cofounderInfo>();
    public UnityEvent Check_endOfTurn;
    public UnityEvent Check_endOfDay;
    public UnityEvent Activate_BP;
    public bool isComplete = false;
    public PowerColor color;


    public bool Use_BP(string playerID)
    {
        return false;
    }

}
