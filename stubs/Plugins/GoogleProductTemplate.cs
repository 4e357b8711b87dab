// Stands in for Stan's Assets' GoogleProductTemplate: the store details of one product.
public class GoogleProductTemplate
{
	public string SKU;
	public string price;
	public string priceCurrencyCode;
	public string originalJson;
}
