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

	private float timeOnScreen;
	private bool collectLaunched;

	/// <summary>
	/// Links this bonus and its graphical object both ways.
	/// </summary>
	public void InitWithGraphicalObject(BonusGraphicalObject graphicalObject)
	{
		GraphicalObject = graphicalObject;
		graphicalObject.bonusObject = this;
	}

	/// <summary>
	/// Sends the bonus to its counter: its graphical object flies there and the bonus is collected
	/// when it arrives (at once when it has none).
	/// </summary>
	public void LaunchCollect()
	{
		if (collectLaunched || isCollected)
		{
			return;
		}
		collectLaunched = true;
		if (GraphicalObject != null)
		{
			GraphicalObject.PlayAnimation("collect_animation");
		}
		else
		{
			BonusManager.Instance.Collect(this);
		}
	}

	/// <summary>
	/// A bonus dropped on the stage goes to its counter by itself after a moment.
	/// </summary>
	public void Update(float time)
	{
		if (isStaticBonus || collectLaunched || isCollected)
		{
			return;
		}
		timeOnScreen += time;
		if (timeOnScreen >= GameManager.Instance.BonusAutoCollectDelay)
		{
			LaunchCollect();
		}
	}

	/// <summary>
	/// A copy of the data, without the graphical object.
	/// </summary>
	public BonusObject Clone()
	{
		BonusObject copy = (BonusObject)MemberwiseClone();
		copy.GraphicalObject = null;
		copy.timeOnScreen = 0;
		copy.collectLaunched = false;
		return copy;
	}
}
