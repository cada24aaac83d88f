/// <summary>
/// Debug switches set from the cheats windows. Everything is off by default: flags false,
/// arenaEndRank -1, arenaModelIndex and localChallengeTier 0.
/// </summary>
public class Cheats
{
	private static Cheats _instance;
	public static Cheats Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Cheats();
			}

			return _instance;
		}
	}

	/// <summary>
	/// Runs the game logic without graphics, sounds or analytics.
	/// </summary>
	public bool testRun;
	public bool iPhoneXMode;
	public bool fastAlien;
	public bool nukeKills;
	public bool blessingAndLegendary;
	public bool unlockArtefactButton;
	public bool fugitiveAlwaysUnlocked;
	public bool skipIntro;
	public bool skipTutorial;
	public bool disableTutorials;

	/// <summary>
	/// Forced final arena rank; -1 is off.
	/// </summary>
	public int arenaEndRank = -1;

	/// <summary>
	/// Forced arena model (1-based); 0 is off.
	/// </summary>
	public int arenaModelIndex;

	/// <summary>
	/// Boss challenge tier played locally, 1 to 5; 0 is off.
	/// </summary>
	public int localChallengeTier;

	public bool IsLocalChallenge()
	{
		return localChallengeTier > 0;
	}
}
