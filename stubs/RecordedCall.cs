// Part of the stand-ins (no outside product's type): one call that the game made to a stand-in SDK, kept
// in that SDK's `Sent` list so that tests can read what the game sent.
public sealed class RecordedCall
{
	public readonly string Method;
	public readonly object[] Args;

	public RecordedCall(string method, params object[] args)
	{
		Method = method;
		Args = args;
	}

	public override string ToString()
	{
		return Method + "(" + string.Join(", ", Args) + ")";
	}
}
