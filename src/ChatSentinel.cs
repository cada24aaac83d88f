/// <summary>
/// Marks the start of the chat history: there is nothing older.
/// </summary>
public class ChatSentinel : IChatElement
{
}
