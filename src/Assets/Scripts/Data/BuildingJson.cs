/*
 * Holds one built slot's saved state in serializable form: its card, investors, teardown and
 * Disruptive-Innovation progress, statuses and building power. AddStatus also puts the status on
 * the game data's entry with the same SlotName, while the removal methods touch only this object's
 * list. DeepCopy round-trips the object through GameUtils serialization. GeneratePower looks up
 * the card's power type, fills its uses from MaxUses and runs a passive power at once.
 */
using System.Collections.Generic;

[System.Serializable]
public class BuildingJson : IStatusTarget
{
    public CardJson CardDetails;
    public string SlotName;
    public string SlotDistrict;
    public int Completed;
    public int RoundCompleted;
    public List<string> BuildingInvestors = new List<string>();
    public List<Status> statuses = new List<Status>();

    public int TearDownInProgress;
    public int TeardownInvestorsPlacement; // 1 = replacing, 0 = demolishing
    public List<string> TeardownInvestors = new List<string>();
    public List<string> ReplacementBuildingInvestor = new List<string>();
    public CardJson TearDownReplacementCard;

    public int DI_lvl = -1; // -1 = not a Disruptive-Innovation building
    public int DI_discount;
    public List<string> DI_upgradingInvestor = new List<string>();

    public BuildingPower buildingPower;

    public string DebugString()
    {
        return CardDetails.Name;
    }

    // Adds to this building and to the game data's copy of the same slot.
    public void AddStatus(Status status)
    {
        AddStatus_Single(status);
        // The identity check keeps the status from being added twice when this object is itself
        // the game data's entry.
        BuildingJson dataCopy = GameManager.current.m_dataJson.Buildings.Find(x => x.SlotName == SlotName);
        if (dataCopy != null && dataCopy != this)
        {
            dataCopy.AddStatus_Single(status);
        }
    }

    public void AddStatus_Single(Status status)
    {
        if (!statuses.Exists(x => x == status))
        {
            statuses.Add(status);
        }
    }

    public void RemoveStatus(Status status)
    {
        statuses.Remove(status);
    }

    public void RemoveStatusByType(StatusType statusType, string identifier)
    {
        // With a null m_source the ?. gives null, so such a status is removed only when identifier
        // is null too.
        statuses.RemoveAll(x => x.m_statusType == statusType && x.m_source?.identifier == identifier);
    }

    public void PurgeStatuses()
    {
        foreach (Status status in statuses)
        {
            // Every status is disabled before the list is emptied.
            status.Disable();
        }
        statuses.Clear();
    }

    public bool isReplacing()
    {
        return TearDownInProgress == 1 && TeardownInvestorsPlacement == 1;
    }

    public bool isBuildingPowerLock()
    {
        return statuses.Exists(x => x.m_statusType == StatusType.MARTIALII);
    }

    public BuildingJson DeepCopy()
    {
        BuildingJson copy = GameUtils.DeserializeInterface<BuildingJson>(GameUtils.SerializeInterface(this));
        if (copy.buildingPower != null)
        {
            // Afterwards the copy's power refers back to the copy rather than to this building.
            copy.buildingPower.buildingjson = copy;
        }
        return copy;
    }

    public void GeneratePower(int cardId)
    {
        BuildingPowerType type = GameManager.current.GetBuildingPower(cardId);
        if (type == BuildingPowerType.UNKNOWN)
        {
            buildingPower = null;
            return;
        }
        buildingPower = new BuildingPower(type, this);
        // Cloned so that spending uses leaves MaxUses unchanged.
        buildingPower.UsesLeft = (int[])buildingPower.MaxUses.Clone();
        if (buildingPower.isPassive)
        {
            buildingPower.UsePower(this);
        }
    }
}
