/*
 * Wraps one shop entry. Init copies a song-shop JSON object into an MSConstantProduct, and the
 * read-only properties expose it, falling back to -1 or a NO_CONST_ placeholder string when the
 * constant data is null. Purchase state is kept apart in a flag that SetValue sets from an isPaid
 * key and IsPaid reads. Until Init succeeds, the properties return the defaults of a fresh
 * MSConstantProduct.
 */
using System;
using Newtonsoft.Json.Linq;

public class MSProduct
{
    protected MSConstantProduct _constData;
    private bool _isPaid;

    public MSProduct()
    {
        _constData = new MSConstantProduct();
    }

    public int Order
    {
        get { return null != _constData ? _constData.Order : -1; }
    }

    public float Price
    {
        get { return null != _constData ? _constData.Price : -1f; }
    }

    public string StoreId
    {
        get { return null != _constData ? _constData.StoreID : "NO_CONST_STOREID"; }
    }

    public int Amount
    {
        get { return null != _constData ? _constData.Amount : -1; }
    }

    public string Name
    {
        get { return null != _constData ? _constData.Name : "NO_CONST_NAME"; }
    }

    public string UID
    {
        get
        {
            return null != _constData ? _constData.UID : "NO_CONST_UID";
        }
    }

    public string ImageURL
    {
        get { return null != _constData ? _constData.ImageURL : "NO_CONST_IMAGE"; }
    }

    public string Descript
    {
        get { return null != _constData ? _constData.Descript : "NO_CONST_DESCRIPT"; }
    }

    public bool IsPaid()
    {
        return _isPaid;
    }

    /// <summary>
    /// Returns false when songshopid is absent, and then sets nothing but JSON. Otherwise each
    /// field is copied only when its key is present with the expected token type, so a missing or
    /// mistyped key keeps the previous value.
    /// </summary>
    public virtual bool Init(JObject json)
    {
        _constData.JSON = json;

        //songshop:{“songshopid”:”shopsong1001”,”title”:”楽曲１”, “desc”:”１曲購入できます”, “gem”:7, “cover”:”XXXX.png”,”usetime”:180,”order”:1}

        JToken songshopId;
        if (json.TryGetValue("songshopid", out songshopId))
        {
            _constData.UID = songshopId.Value<string>();

            JToken jval;

            if (json.TryGetValue("title", out jval) && jval.Type == JTokenType.String)
            {
                _constData.Name = json["title"].Value<string>();
            }
            if (json.TryGetValue("desc", out jval) && jval.Type == JTokenType.String)
            {
                _constData.Descript = json["desc"].Value<string>();
            }
            if (json.TryGetValue("gem", out jval) && jval.Type == JTokenType.Integer)
            {
                // gem arrives as a JSON integer and is widened to the float Price, e.g. 7 becomes
                // 7f.
                _constData.Price = json["gem"].Value<int>();
            }
            if (json.TryGetValue("cover", out jval) && jval.Type == JTokenType.String)
            {
                _constData.ImageURL = json["cover"].Value<string>();
            }
            // Unlike the other keys, order has no type check; Value<int> converts whatever token
            // is there.
            if (json.TryGetValue("order", out jval))
            {
                _constData.Order = jval.Value<int>();
            }
            // Set to SONG for every entry Init accepts, including entries MSShop files under the
            // CASH and GOLD groups.
            _constData.Group = MS.ProductGroup.SONG;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Only the isPaid key is read; without it the flag keeps its current value.
    /// </summary>
    public virtual void SetValue(JObject json)
    {
        JToken isPaid;
        if (json.TryGetValue("isPaid", out isPaid))
        {
            _isPaid = isPaid.Value<bool>();
        }
    }
}
