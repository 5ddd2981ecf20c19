// Stand-in for the store's billing service (Google Play billing): every purchase answers unpaid (cancelled).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game.Tests")]

namespace Billing
{
	/// <summary>A product as the store lists it.</summary>
	public class BillingProduct
	{
		public string ProductId;
		public string FormattedPrice;
		public string CurrencyCode;
	}

	/// <summary>The store's answer to a purchase; Paid false means cancelled.</summary>
	public class BillingPurchase
	{
		public bool Paid;
		public string Receipt;
		public string Signature;
	}

	/// <summary>
	/// Lists every asked product at one placeholder price and answers each purchase cancelled. Only a
	/// test (through SetPaidForTest, visible to the test assembly alone) can make one purchase paid.
	/// </summary>
	public static class BillingService
	{
		private static string _paidProductId;

		public static bool IsAvailable { get { return true; } }

		public static List<BillingProduct> QueryProducts(IEnumerable<string> productIds)
		{
			var products = new List<BillingProduct>();
			foreach (var id in productIds)
			{
				products.Add(new BillingProduct { ProductId = id, FormattedPrice = "0.99", CurrencyCode = "USD" });
			}
			return products;
		}

		public static void Purchase(string productId, Action<BillingPurchase> callback)
		{
			var purchase = new BillingPurchase();
			if (_paidProductId != null && _paidProductId == productId)
			{
				// The test's purchase is used once, like a consumed item.
				_paidProductId = null;
				purchase.Paid = true;
				purchase.Receipt = "{\"productId\":\"" + productId + "\",\"orderId\":\"test-" + Guid.NewGuid().ToString("N") + "\"}";
				purchase.Signature = "test";
			}
			callback?.Invoke(purchase);
		}

		/// <summary>Marks the next purchase of productId as paid. Tests only.</summary>
		internal static void SetPaidForTest(string productId)
		{
			_paidProductId = productId;
		}
	}
}
