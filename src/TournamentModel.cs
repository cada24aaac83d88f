using System.Collections.Generic;

/// <summary>
/// An arena tournament model: its 1-based id and the rules it turns on.
/// </summary>
public class TournamentModel
{
	public int modelID;
	public List<string> rulesList = new List<string>();
}
