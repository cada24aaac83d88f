using System;

/// <summary>
/// A double kept in memory XOR-ed with a random key, so that memory scanners do not find the plain
/// value. It converts to and from double implicitly, so it is used like a number.
/// </summary>
public struct ProtectedDouble
{
	private static readonly Random keys = new Random();

	private long key;
	private long stored;

	public ProtectedDouble(double value)
	{
		lock (keys)
		{
			key = keys.NextInt64();
		}
		stored = BitConverter.DoubleToInt64Bits(value) ^ key;
	}

	public double Value
	{
		get { return BitConverter.Int64BitsToDouble(stored ^ key); }
	}

	public static implicit operator double(ProtectedDouble protectedValue)
	{
		return protectedValue.Value;
	}

	public static implicit operator ProtectedDouble(double value)
	{
		return new ProtectedDouble(value);
	}

	public override string ToString()
	{
		return Value.ToString();
	}
}
