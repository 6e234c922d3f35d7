// Cost-change causes of Martial Law III; shown through StatusType, so the numbers are shared.
public enum CardBuildingEffects
{
    COST_INCREASE = (int)StatusType.MARTIALCOST_UP,
    COST_REDUCTION = (int)StatusType.MARTIALCOST_DOWN
}
