public enum StatusTargetType
{
    PLAYER,
    BUILDING,
    SLOT,
    ISLAND
}
