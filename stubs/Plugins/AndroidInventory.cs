// Stands in for Stan's Assets' AndroidInventory: the products the store knows and the purchases owned.
using System.Collections.Generic;

public class AndroidInventory
{
	public readonly List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();
	public readonly List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();

	public bool IsProductPurchased(string SKU) { return purchases.Exists(p => p.SKU == SKU); }

	public GoogleProductTemplate GetProductDetails(string SKU) { return products.Find(p => p.SKU == SKU); }
}
