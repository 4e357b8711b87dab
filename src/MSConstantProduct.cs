/*
 * Adds price, store ID, amount and product group to MSConstant's fields for one shop product.
 */
using Newtonsoft.Json.Linq;

public class MSConstantProduct : MSConstant
{
    public MSConstantProduct()
    {
    }

    public float Price { get; set; }
    public string StoreID { get; set; }
    public int Amount { get; set; }
    public MS.ProductGroup Group { get; set; }
}
