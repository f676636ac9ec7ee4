// The compass icons are indexed by these values.
public enum FixedMissionType
{
	None = 0,
	ElkHunt = 1,
	TerritoryChallenge = 2
}
