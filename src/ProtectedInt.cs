using System;

/// <summary>
/// An int kept in memory XOR-ed with a random key, so that memory scanners do not find the plain
/// value. It converts to and from int implicitly, so it is used like a number.
/// </summary>
public struct ProtectedInt
{
	private static readonly Random keys = new Random();

	private int key;
	private int stored;

	public ProtectedInt(int value)
	{
		lock (keys)
		{
			key = keys.Next(int.MinValue, int.MaxValue);
		}
		stored = value ^ key;
	}

	public int Value
	{
		get { return stored ^ key; }
	}

	public static implicit operator int(ProtectedInt protectedValue)
	{
		return protectedValue.Value;
	}

	public static implicit operator ProtectedInt(int value)
	{
		return new ProtectedInt(value);
	}

	public override string ToString()
	{
		return Value.ToString();
	}
}
