/// <summary>
/// Two social mission kinds: Territorial is zero and Affiliative is one.
/// </summary>
public enum SocialMissionType
{
	Territorial,
	Affiliative
}
