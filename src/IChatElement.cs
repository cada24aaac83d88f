/// <summary>
/// Anything shown in the guild chat.
/// </summary>
public interface IChatElement
{
}
