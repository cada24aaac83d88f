/// <summary>
/// What one tournament reward tier gives; the tier covers ranks up to maxRank.
/// </summary>
public class ArenaReward
{
	public int credits;
	public int shards;
	public int arenaPoints;
	public int maxRank;
	public int chestNumber;
	public BonusType chestType;
}
