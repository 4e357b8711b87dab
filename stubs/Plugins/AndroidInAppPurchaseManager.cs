// Stands in for Stan's Assets' AndroidInAppPurchaseManager: Google Play billing that answers on the next frame and never takes payment.
using System;
using System.Collections.Generic;

public class AndroidInAppPurchaseManager
{
	public static Action<BillingResult> ActionProductPurchased = delegate { };
	public static Action<BillingResult> ActionProductConsumed = delegate { };
	public static Action<BillingResult> ActionBillingSetupFinished = delegate { };
	public static Action<BillingResult> ActionRetrieveProducsFinished = delegate { };

	public readonly List<string> products = new List<string>();
	public readonly AndroidInventory inventory = new AndroidInventory();
	public readonly List<string> consumed = new List<string>();

	public void addProduct(string SKU)
	{
		if (!products.Contains(SKU)) products.Add(SKU);
	}

	public void loadStore()
	{
		PluginCallback.NextFrame(() => ActionBillingSetupFinished(new BillingResult(BillingResult.OK, "Setup successful.")));
	}

	public void retrieveProducDetails()
	{
		PluginCallback.NextFrame(() => {
			foreach (string sku in products)
				if (inventory.GetProductDetails(sku) == null)
					inventory.products.Add(new GoogleProductTemplate {
						SKU = sku, price = "120", priceCurrencyCode = "JPY",
						originalJson = "{\"productId\":\"" + sku.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",\"price\":\"120\",\"price_currency_code\":\"JPY\"}"
					});
			ActionRetrieveProducsFinished(new BillingResult(BillingResult.OK, "Inventory refreshed."));
		});
	}

	// Nothing is paid here: every purchase ends unpaid, unless a test's own call paid this SKU's next one.
	public void purchase(string SKU)
	{
		GooglePurchaseTemplate paid = paidForTest != null && paidForTest.SKU == SKU ? paidForTest : null;
		paidForTest = null;
		if (paid != null) inventory.purchases.Add(paid);
		PluginCallback.NextFrame(() => ActionProductPurchased(paid != null
			? new BillingResult(BillingResult.OK, "Purchased.", paid)
			: new BillingResult(BillingResult.USER_CANCELED, "Purchase not paid.", new GooglePurchaseTemplate { SKU = SKU })));
	}

	public void consume(string SKU)
	{
		PluginCallback.NextFrame(() => {
			GooglePurchaseTemplate owned = inventory.purchases.Find(p => p.SKU == SKU);
			if (owned == null)
			{
				ActionProductConsumed(new BillingResult(BillingResult.ITEM_NOT_OWNED, "Item not owned.", new GooglePurchaseTemplate { SKU = SKU }));
				return;
			}
			inventory.purchases.Remove(owned);
			consumed.Add(SKU);
			ActionProductConsumed(new BillingResult(BillingResult.OK, "Consumed.", owned));
		});
	}

	// For tests only: marks a purchase as paid and owned. No game or stand-in code calls it.
	public void SetPurchasedForTest(GooglePurchaseTemplate purchase)
	{
		inventory.purchases.Add(purchase);
	}

	// For tests only: the next purchase of this SKU ends paid with it. No game, player or setting calls it.
	GooglePurchaseTemplate paidForTest;
	public void PayNextPurchaseForTest(GooglePurchaseTemplate purchase)
	{
		paidForTest = purchase;
	}
}
