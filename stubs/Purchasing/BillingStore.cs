// Stand-in for the billing store behind Unity IAP (Google Play; not available here). Its product list
// and prices are the game's own catalogue, the CSV TextAsset "GameDesign/storeProducts" (columns
// productKey, title, price, currency). Answers come on a later frame, as the real store's do.
// Every purchase answers unpaid (PaymentDeclined) and grants nothing, unless a test sets
// BillingStore.PayForTests: no start option, setting, environment variable or host command sets it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine.Purchasing
{
	public static class BillingStore
	{
		/// <summary>
		/// Tests only: while true the store takes the payment. A field, so that the host's handler calls
		/// cannot reach it.
		/// </summary>
		public static bool PayForTests;

		private const string CatalogueResource = "GameDesign/storeProducts";

		// Non-consumables paid in this run, which a restore hands back.
		private static readonly List<Product> s_Owned = new List<Product>();
		private static int s_Transactions;

		internal static void Initialize(IStoreListener listener, List<ProductDefinition> definitions)
		{
			Dictionary<string, ProductMetadata> catalogue = LoadCatalogue();
			List<Product> products = new List<Product>();
			foreach (ProductDefinition definition in definitions)
			{
				ProductMetadata metadata;
				if (catalogue.TryGetValue(definition.id, out metadata))
				{
					products.Add(new Product(definition, metadata));
				}
			}
			Engine.Post(() =>
			{
				if (products.Count == 0)
				{
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
					return;
				}
				Controller controller = new Controller(listener, new ProductCollection(products));
				listener.OnInitialized(controller, controller);
			});
		}

		private static Dictionary<string, ProductMetadata> LoadCatalogue()
		{
			Dictionary<string, ProductMetadata> catalogue = new Dictionary<string, ProductMetadata>();
			TextAsset table = Resources.Load<TextAsset>(CatalogueResource);
			if (table == null)
			{
				return catalogue;
			}
			string[] lines = table.text.Replace("\r", "").Split('\n');
			List<string> header = new List<string>(lines[0].Split(','));
			int key = header.IndexOf("productKey"), title = header.IndexOf("title"), price = header.IndexOf("price"), currency = header.IndexOf("currency");
			for (int i = 1; i < lines.Length; i++)
			{
				string[] cells = lines[i].Split(',');
				if (cells.Length < header.Count)
				{
					continue;
				}
				decimal value = decimal.Parse(cells[price], CultureInfo.InvariantCulture);
				string priceString = cells[currency] == "USD" ? "$" + value.ToString("0.00", CultureInfo.InvariantCulture) : value.ToString("0.00", CultureInfo.InvariantCulture) + " " + cells[currency];
				catalogue[cells[key]] = new ProductMetadata(priceString, cells[title], cells[currency], value);
			}
			return catalogue;
		}

		private static void Purchase(IStoreListener listener, Product product)
		{
			if (!PayForTests)
			{
				listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
				return;
			}
			s_Transactions++;
			product.transactionID = string.Format("GPA.{0:D4}-{1:N}", s_Transactions, Guid.NewGuid());
			product.receipt = Receipt(product);
			if (product.definition.type == ProductType.NonConsumable && !s_Owned.Contains(product))
			{
				s_Owned.Add(product);
			}
			listener.ProcessPurchase(new PurchaseEventArgs(product));
		}

		// Unity IAP's receipt for Google Play: the Payload holds the purchase data and its signature.
		private static string Receipt(Product product)
		{
			string json = string.Format("{{\"orderId\":\"{0}\",\"productId\":\"{1}\",\"purchaseTime\":{2}}}", product.transactionID, product.definition.id, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
			string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
			string payload = "{\"json\":\"" + json.Replace("\"", "\\\"") + "\",\"signature\":\"" + signature + "\"}";
			return "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + payload.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
		}

		private class Controller : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
		{
			private readonly IStoreListener m_Listener;
			private readonly ProductCollection m_Products;

			public Controller(IStoreListener listener, ProductCollection products)
			{
				m_Listener = listener;
				m_Products = products;
			}

			public ProductCollection products { get { return m_Products; } }

			public void InitiatePurchase(string productId)
			{
				Product product = m_Products.WithID(productId);
				Engine.Post(() =>
				{
					if (product == null)
					{
						m_Listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
						return;
					}
					Purchase(m_Listener, product);
				});
			}

			public T GetExtension<T>() where T : IStoreExtension
			{
				return this is T ? (T)(object)this : default(T);
			}

			// Hands back the non-consumables paid before, then reports success.
			public void RestoreTransactions(Action<bool> callback)
			{
				Engine.Post(() =>
				{
					foreach (Product product in s_Owned.ToArray())
					{
						if (m_Products.WithID(product.definition.id) != null)
						{
							m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
						}
					}
					callback(true);
				});
			}
		}
	}
}
