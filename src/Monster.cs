using System;

/// <summary>
/// A monster of a stage: its row of the monster table, its figure, and the level and type the
/// stage gives it when it comes up.
/// </summary>
public class Monster
{
	public string monsterID;
	public string monsterName;
	public ElementType monsterElement;
	public int monsterLevel;
	public MonsterType monsterType;
	public TBGraphicalObject GraphicalObject;

	/// <summary>
	/// The monster's row of the monster table.
	/// </summary>
	public CSVData parameters;

	/// <summary>
	/// Reads the monster's row: its name and its element (column "element", an ElementType name;
	/// none when empty).
	/// </summary>
	public void LoadMonster(CSVData data)
	{
		parameters = data;
		monsterName = data["monsterName"];
		monsterElement = ElementType.None;
		string element = data["element"];
		if (!string.IsNullOrEmpty(element))
		{
			monsterElement = (ElementType)Enum.Parse(typeof(ElementType), element, true);
		}
	}

	public void Spawn()
	{
		throw new NotImplementedException("stage");
	}

	public void CleanupMonster()
	{
		throw new NotImplementedException("stage");
	}
}
