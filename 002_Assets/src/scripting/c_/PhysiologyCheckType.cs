/// <summary>
/// Six physiology checks, numbered zero to five in declared order.
/// </summary>
public enum PhysiologyCheckType
{
	IsGoodHealth,
	IsLowHealth,
	IsLowEnergy,
	IsPanicked,
	IsAggressive,
	IsAfraid
}
