public enum AllegianceType
{
    RED = 0,
    BLUE = 1,
    WHITE = 2,
    PURPLE = 3,
    GREEN = 4,
    BROWN = 5,
    BLACK = 6
}
