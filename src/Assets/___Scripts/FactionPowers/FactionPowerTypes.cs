/// <summary>
/// Red's three Martial Law powers are 0 to 2; other factions' single powers follow.
/// </summary>
public enum FactionPowerTypes
{
    REDI,
    REDII,
    REDIII,
    BLUE,
    WHITE,
    PURPLE,
    GREEN,
    BROWN,
    BLACK
}
