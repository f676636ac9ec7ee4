// Nearest steers by the closest target; Average by the mean of all targets (HerdFlee).
public enum TargetType
{
	Nearest,
	Average
}
