// Stand-in for Unity IAP's product types (UnityEngine.Purchasing; not available here): a product as the
// store describes it, the products of an initialised store, and a purchase's arguments.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class ProductDefinition
	{
		public readonly string id;
		public readonly ProductType type;

		public ProductDefinition(string id, ProductType type)
		{
			this.id = id;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public readonly string localizedPriceString;
		public readonly string localizedTitle;
		public readonly string isoCurrencyCode;
		public readonly decimal localizedPrice;

		public ProductMetadata(string priceString, string title, string currencyCode, decimal price)
		{
			localizedPriceString = priceString;
			localizedTitle = title;
			isoCurrencyCode = currencyCode;
			localizedPrice = price;
		}
	}

	public class Product
	{
		public readonly ProductDefinition definition;
		public readonly ProductMetadata metadata;
		public bool availableToPurchase { get { return metadata != null; } }
		/// <summary>The last purchase's receipt (Unity IAP's JSON: Store, TransactionID, Payload).</summary>
		public string receipt { get; internal set; }
		public string transactionID { get; internal set; }

		internal Product(ProductDefinition definition, ProductMetadata metadata)
		{
			this.definition = definition;
			this.metadata = metadata;
		}
	}

	public class ProductCollection
	{
		private readonly List<Product> m_Products;

		internal ProductCollection(List<Product> products)
		{
			m_Products = products;
		}

		public Product WithID(string id)
		{
			return m_Products.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs
	{
		public readonly Product purchasedProduct;

		internal PurchaseEventArgs(Product product)
		{
			purchasedProduct = product;
		}
	}
}
