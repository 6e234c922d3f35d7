public enum ModeType
{
    NORMAL,
    INFORMANTS,
    BARRIERS
}
