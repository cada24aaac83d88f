using System;

/// <summary>
/// One reward: its type, amount, duration (minutes, timed bonuses) and inventory item id, with
/// an optional graphical object that shows it on screen.
/// </summary>
public class BonusObject
{
	public BonusType bonusType;
	public double bonusNumber;
	/// <summary>
	/// Minutes.
	/// </summary>
	public double bonusDuration;
	public string inventoryItemId;
	public bool isStaticBonus;
	public bool isDoubleBonus;
	public bool isCollected;

	public BonusGraphicalObject GraphicalObject { get; set; }

	/// <summary>
	/// Links this bonus and its graphical object both ways.
	/// </summary>
	public void InitWithGraphicalObject(BonusGraphicalObject graphicalObject)
	{
		GraphicalObject = graphicalObject;
		graphicalObject.bonusObject = this;
	}

	public void LaunchCollect()
	{
		throw new NotImplementedException("stage");
	}

	public void Update(float time)
	{
		throw new NotImplementedException("stage");
	}

	/// <summary>
	/// A copy of the data, without the graphical object.
	/// </summary>
	public BonusObject Clone()
	{
		BonusObject copy = (BonusObject)MemberwiseClone();
		copy.GraphicalObject = null;
		return copy;
	}
}
