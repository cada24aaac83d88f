/// <summary>
/// What the player did with a news entry: looked at it, claimed its deep link.
/// </summary>
public class NewsItemState
{
	public string id;
	public bool visualized;
	public bool claimed;

	public NewsItemState(string id)
	{
		this.id = id;
	}
}
