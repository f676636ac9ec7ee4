/// <summary>
/// Six social choices: None is zero, the rest count up from one.
/// </summary>
public enum SocialAction
{
	None = 0,
	Run,
	Aggressive,
	Neutral,
	Submissive,
	Affiliative
}
