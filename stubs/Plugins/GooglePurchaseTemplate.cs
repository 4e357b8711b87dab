// Stands in for Stan's Assets' GooglePurchaseTemplate: one owned Google Play purchase.
public class GooglePurchaseTemplate
{
	public string SKU;
	public string signature;
	public string token;
	public string originalJson;
}
