// The host: plays the engine's part for the game's scripts (its body comes with the start issue).
public static class Program
{
	public static int Main(string[] args)
	{
		System.Console.WriteLine("The host's start comes with the start issue.");
		return 0;
	}
}
