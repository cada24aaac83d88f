using System.Collections.Generic;

/// <summary>
/// An arena tournament model (a row of GameDesign/Arena/tournamentModels): its key, its 1-based id,
/// the rules it turns on (a rule may carry a value, "limited_ammo:60") and the location its stages
/// are played at.
/// </summary>
public class TournamentModel
{
	public string key;
	public int modelID;
	public List<string> rulesList = new List<string>();
	public Dictionary<string, double> ruleValues = new Dictionary<string, double>();

	public string locationName;
	public string backgroundImage;
	public string bossIndex;
	public int numberOfMonsters;

	public static TournamentModel FromCSV(CSVData row)
	{
		TournamentModel model = new TournamentModel();
		model.key = row["key"];
		model.modelID = row.IntValue("modelID");
		foreach (string rule in row["rules"].Split(';'))
		{
			if (rule.Length == 0)
			{
				continue;
			}
			string[] parts = rule.Split(':');
			model.rulesList.Add(parts[0]);
			model.ruleValues[parts[0]] = parts.Length > 1 ? double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) : 0;
		}
		model.locationName = row["locationName"];
		model.backgroundImage = row["backgroundImage"];
		model.bossIndex = row["bossIndex"];
		model.numberOfMonsters = row.IntValue("numberOfMonsters");
		return model;
	}

	/// <summary>
	/// The location of the model's stages; the monsters' strength comes from the tournament
	/// (MultiplayerManager.GetArenaMonsterLife), so its level is 1.
	/// </summary>
	public Location CreateLocation()
	{
		Location location = new Location();
		location.locationName = locationName;
		location.backgroundImage = backgroundImage;
		location.bossIndex = bossIndex;
		location.numberOfMonsters = numberOfMonsters;
		location.monsterLevel = 1;
		return location;
	}
}
