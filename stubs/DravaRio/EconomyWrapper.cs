// Stand-in for DravaRio.EconomyWrapper (the DravaRio analytics SDK is not available here):
// one economy change (hard currency, soft currency or item, with a name and a signed amount).
namespace DravaRio
{
	public class EconomyWrapper
	{
		private readonly string kind;
		private readonly string name;
		private readonly long amount;

		private EconomyWrapper(string kind, string name, long amount)
		{
			this.kind = kind;
			this.name = name;
			this.amount = amount;
		}

		public static EconomyWrapper CreateHardCurrency(string name, long amount)
		{
			return new EconomyWrapper("hard_currency", name, amount);
		}

		public static EconomyWrapper CreateSoftCurrency(string name, long amount)
		{
			return new EconomyWrapper("soft_currency", name, amount);
		}

		public static EconomyWrapper CreateItem(string name, long amount)
		{
			return new EconomyWrapper("item", name, amount);
		}

		/// <summary>For example "item:shards=25".</summary>
		public override string ToString()
		{
			return kind + ":" + name + "=" + amount;
		}
	}
}
