/// <summary>
/// The fields sent to the server when a guild is created or edited.
/// </summary>
public class GuildData
{
	public string name;
	public string description;
	public bool isPrivate;
	public int levelRequirement;
	public string bannerId;
	public string shieldId;
}
