/// <summary>
/// A message written by a player.
/// </summary>
public class ChatMessage : IChatElement
{
	public string message;
	public string userId;
	public string userName;
}
