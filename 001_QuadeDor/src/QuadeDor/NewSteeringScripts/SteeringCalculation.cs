/// <summary>
/// Choice between WeightedTruncatedSum, fixed at zero, and WTRSwP, at one.
/// </summary>
public enum SteeringCalculation
{
	WeightedTruncatedSum = 0,
	WTRSwP
}
