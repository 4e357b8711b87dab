// Stands in for Stan's Assets' BillingResult: a Google Play billing answer (response 0 is success).
public class BillingResult
{
	public const int OK = 0, USER_CANCELED = 1, ITEM_NOT_OWNED = 8;

	public readonly int response;
	public readonly string message;
	public readonly GooglePurchaseTemplate purchase;

	public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
	{
		this.response = response;
		this.message = message;
		this.purchase = purchase;
	}

	public bool isSuccess { get { return response == OK; } }
}
