/*
 * Keeps the shop catalogue as one Hashtable of MSProduct per product group, keyed by each entry's
 * JSON key. RefreshData rebuilds the catalogue from the songshop, gemshop and coinshop sections.
 * SetValue then marks purchased songs as paid and runs the callbacks registered through
 * AddDelegate, and GetProducts returns a group's unpaid products sorted by Order. Android billing
 * events drive a separate path: after billing setup succeeds, product details are retrieved, every
 * inventory purchase is handed to RestoreProducts, and the restore flag set there decides whether
 * the next consumption shows a notice. SetValue and GetProducts index _products directly, so
 * RefreshData must have filled the group first.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Newtonsoft.Json.Linq;

public class MSShop : MSDelegate
{
    /// <summary>
    /// Set when the retrieved inventory holds any purchase, and cleared by the next consumption
    /// event, which shows the restore notice only while it is set.
    /// </summary>
    protected bool _isRestore;

    /// <summary>
    /// The key is the int value of MS.ProductGroup; each Hashtable maps an entry's JSON key to its
    /// MSProduct.
    /// </summary>
    protected Dictionary<int, Hashtable> _products = new Dictionary<int, Hashtable>();

    /// <summary>
    /// Each instance subscribes to the billing events here. The setup handler later removes itself,
    /// while the purchase and consume handlers stay subscribed.
    /// </summary>
    protected MSShop()
    {
        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;

        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
    }

    #region Singleton
    protected static MSShop _instance = null;

    /// <summary>
    /// Created lazily on first access, and that creation also subscribes it to the billing events.
    /// </summary>
    public static MSShop Instance
    {
        get
        {
            if (null == _instance)
            {
                _instance = new MSShop();
            }
            return _instance;
        }
    }
    #endregion

    #region INTERFACE_DELEGATE
    public void RemoveDelegate(UnityEngine.Object _object)
    {
        MSDelegateManager.Instance.Remove(this, _object);
    }

    /// <summary>
    /// The callback is run later by SetValue through MSDelegateManager.Run(this).
    /// </summary>
    public void AddDelegate(UnityEngine.Object _object, MSDelegateManager.RefreshDataDelegate _delegate)
    {
        MSDelegateManager.Instance.Add(this, _object, _delegate);
    }
    #endregion

    public virtual void RefreshData(JObject json)
    {
        // Clearing first drops every product from earlier calls. Each group is rebuilt from this
        // json alone, and a section missing from it leaves no entry for that group.
        _products.Clear();

        // Songshop Operation
        JToken songshop;
        if (json.TryGetValue("songshop", out songshop))
        {
            Hashtable songshopGroup;
            if (!_products.TryGetValue((int)MS.ProductGroup.SONG, out songshopGroup))
            {
                songshopGroup = new Hashtable();
                _products[(int)MS.ProductGroup.SONG] = songshopGroup;
            }

            // Every property value in the section must be a JObject, and its property name becomes
            // the Hashtable key.
            foreach (var tSongshop in songshop.Value<JObject>())
            {
                MSProduct songshopProduct;
                if (!songshopGroup.Contains(tSongshop.Key))
                {
                    songshopProduct = new MSProduct();
                    songshopGroup[tSongshop.Key] = songshopProduct;
                }
                else
                {
                    songshopProduct = songshopGroup[tSongshop.Key] as MSProduct;
                }

                // Init's result is not checked. An entry without songshopid stays in the group
                // with only its JSON set.
                songshopProduct.Init(tSongshop.Value.Value<JObject>());
            }
        }

        // Gemshop Operation
        JToken gemshop;
        if (json.TryGetValue("gemshop", out gemshop))
        {
            Hashtable gemshopGroup;
            if (!_products.TryGetValue((int)MS.ProductGroup.CASH, out gemshopGroup))
            {
                gemshopGroup = new Hashtable();
                _products[(int)MS.ProductGroup.CASH] = gemshopGroup;
            }

            foreach (var tGemshop in gemshop.Value<JObject>())
            {
                var tJSON = tGemshop.Value.Value<JObject>();
                // Entries whose deviceos differs from dUtils.Platform are skipped, so the CASH
                // group holds only this platform's items.
                if (tJSON["deviceos"].Value<string>() != dUtils.Platform)
                    continue;

                MSProduct gemshopProduct;
                if (!gemshopGroup.Contains(tGemshop.Key))
                {
                    gemshopProduct = new MSProduct();
                    gemshopGroup[tGemshop.Key] = gemshopProduct;
                }
                else
                {
                    gemshopProduct = gemshopGroup[tGemshop.Key] as MSProduct;
                }

                gemshopProduct.Init(tJSON);
            }
        }

        // Coinshop Operation
        JToken coinshop;
        if (json.TryGetValue("coinshop", out coinshop))
        {
            Hashtable coinshopGroup;
            if (!_products.TryGetValue((int)MS.ProductGroup.GOLD, out coinshopGroup))
            {
                coinshopGroup = new Hashtable();
                _products[(int)MS.ProductGroup.GOLD] = coinshopGroup;
            }

            foreach (var tCoinshop in coinshop.Value<JObject>())
            {
                MSProduct coinshopProduct;
                if (!coinshopGroup.Contains(tCoinshop.Key))
                {
                    coinshopProduct = new MSProduct();
                    coinshopGroup[tCoinshop.Key] = coinshopProduct;
                }
                else
                {
                    coinshopProduct = coinshopGroup[tCoinshop.Key] as MSProduct;
                }

                coinshopProduct.Init(tCoinshop.Value.Value<JObject>());
            }
        }
    }

    /// <summary>
    /// Reads init.purchased_music, an array of song keys, and marks each matching SONG product as
    /// paid; ids with no product are ignored. The registered callbacks run at the end whether or
    /// not anything changed.
    /// </summary>
    public virtual void SetValue(JObject json)
    {
        JToken init;
        if (json.TryGetValue("init", out init) && init.Type == JTokenType.Object)
        {
            JToken purchased_music;
            if (init.Value<JObject>().TryGetValue("purchased_music", out purchased_music) && purchased_music.Type == JTokenType.Array)
            {
                // Indexes the SONG group directly, so a songshop section must have been loaded
                // before a purchased_music array arrives.
                Hashtable songshop = _products[(int)MS.ProductGroup.SONG];
                foreach (var ids in purchased_music.Value<JArray>())
                {
                    string id = ids.Value<string>();
                    if (songshop.ContainsKey(id))
                    {
                        MSProduct songshopProduct = songshop[id] as MSProduct;
                        if (null != songshopProduct)
                        {
                            // Builds a one-key object so that the product's own SetValue sets the
                            // flag.
                            JObject update = new JObject();
                            update["isPaid"] = true;
                            songshopProduct.SetValue(update);
                        }
                    }
                }
            }
        }

        MSDelegateManager.Instance.Run(this);
    }

    /// <summary>
    /// Returns the group's products with paid ones removed, in ascending Order. For example, unpaid
    /// products with Order 3, 1 and 2 come back as 1, 2, 3.
    /// </summary>
    public virtual MSProduct[] GetProducts(MS.ProductGroup group)
    {
        List<MSProduct> result = new List<MSProduct>();
        foreach (DictionaryEntry item in _products[(int)group])
        {
            MSProduct msProduct = item.Value as MSProduct;
            if (null != msProduct && msProduct.IsPaid())
                continue;

            result.Add(msProduct);
        }

        // List.Sort is not stable, so products that share an Order may come back in any order.
        result.Sort((x, y) =>
        {
            if (x.Order == y.Order)
                return 0;

            return x.Order < y.Order ? -1 : 1;
        });

        return result.ToArray();
    }

    protected virtual void OnBillingConnected(BillingResult result)
    {
        // Unsubscribing first makes this handler run for one setup event only.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

        if (result.isSuccess)
        {
            //Retrive products
            SA_Singleton<AndroidInAppPurchaseManager>.instance.retrieveProducDetails();
            // The retrieval handler removes itself when it runs, so each successful setup gets one
            // retrieval callback.
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinised;
        }

        dLog.Debug("[AND_INAPP]OnBillingConnected: " + result.response.ToString() + " " + result.message);
    }

    /// <summary>
    /// Treats every inventory purchase as one to restore. The list goes to RestoreProducts only
    /// when it is not empty.
    /// </summary>
    protected virtual void OnRetriveProductsFinised(BillingResult result)
    {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetriveProductsFinised;

        if (result.isSuccess)
        {
            dLog.Debug("[AND_INAPP]OnRetriveProductsFinised: " + SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.purchases.Count + " products");
            List<GooglePurchaseTemplate> consumableItems = new List<GooglePurchaseTemplate>();
            //pruchases array must have all purchases
            foreach (GooglePurchaseTemplate p in SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.purchases)
            {
                // Set inside the loop, so it is set only when at least one purchase exists.
                _isRestore = true;
                dLog.Debug("[AND_INAPP]SKU : " + p.SKU);
                dLog.Debug("[AND_INAPP]is purchased : " + SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.IsProductPurchased(p.SKU));
                //Here we have a purchased product
                consumableItems.Add(p);

            }

            if (consumableItems.Count > 0)
            {
                RestoreProducts(consumableItems);
            }
        }

        dLog.Debug("[AND_INAPP]OnRetriveProductsFinised: " + result.response.ToString() + " " + result.message);
    }

    protected virtual void OnProductPurchased(BillingResult result)
    {
        dLog.Debug("[AND_INAPP]Purchased Responce: " + result.response.ToString() + " " + result.message);
    }

    /// <summary>
    /// Virtual; here it only logs the count of purchases passed in.
    /// </summary>
    protected virtual void RestoreProducts(List<GooglePurchaseTemplate> templates)
    {
        dLog.Debug("[AND_INAPP]Restore Products Count: " + templates.Count);
    }

    /// <summary>
    /// Shows the Japanese restore notice only if a retrieval found purchases, then clears the flag,
    /// so later consumptions stay silent until the next retrieval that finds purchases.
    /// </summary>
    protected virtual void OnProductConsumed(BillingResult result)
    {
        dLog.Debug("[AND_INAPP]Purchase Consumed.");

        if (_isRestore)
        {
            AndroidMessage.Create(string.Empty, "以前に購入したジェムが配布されました。確認お願いします。", "確認");
        }

        _isRestore = false;
    }
}
