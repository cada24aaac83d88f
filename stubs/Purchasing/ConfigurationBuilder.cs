// Stand-in for Unity IAP's configuration (UnityEngine.Purchasing; not available here): the products the
// game asks the store for, and the standard purchasing module (the platform's store, Google Play here).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class StandardPurchasingModule
	{
		private static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

		private StandardPurchasingModule()
		{
		}

		public static StandardPurchasingModule Instance()
		{
			return s_Instance;
		}
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		private ConfigurationBuilder()
		{
		}

		public static ConfigurationBuilder Instance(StandardPurchasingModule module)
		{
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			products.Add(new ProductDefinition(id, type));
			return this;
		}
	}
}
