// The seven factions under the name GameManager and FactionManager give them: the same enum as FactionType.
global using AllegianceType = FactionType;
