/// <summary>
/// UNKNOWN (0) marks a card with no power, for which BuildingJson.GeneratePower leaves
/// buildingPower null.
/// </summary>
public enum BuildingPowerType
{
    UNKNOWN = 0,
    ALCHEMY = 1,
    INVESTMENT = 2,
    TOPDOG = 3,
    COUPS = 4,
    CATSDOGS = 5,
    FUTURE = 6,
    INFORMANTS = 7,
    TRANSPORTATION = 8,
    DEMOKRATIA = 9,
    BARRIERS = 10,
    ENCHANTED = 11
}
