/*
 * Builds a shop product from a JSON record, first letting the base MSProduct parse it and, when
 * that fails, recognizing the record by the shop id key it carries. Each recognized kind fills the
 * shared _constData with uid, amount, price, an empty image URL and an optional sort order, and
 * sets a product group. Only gem-shop records set the hidden flag, by comparing their device OS
 * with the current platform.
 */
using Newtonsoft.Json.Linq;

public class PRProduct : MSProduct
{
	bool _isHidden;
	public bool Hidden { get { return _isHidden; } }
	PR.ProductGroup _group;
	public PR.ProductGroup Group { get { return _group; } }

	/// <summary>
	/// Keys are tested in a fixed order, so a record holding several id keys is read by the first
	/// match: gem, coin, item, gacha, then other.
	/// </summary>
	public override bool Init (Newtonsoft.Json.Linq.JObject json)
	{
		if (base.Init(json) == false) {
			if (json.TryGetValue("gemshopid", out Newtonsoft.Json.Linq.JToken uidToken)) {
				_constData.UID = uidToken.Value<string>();
				_constData.Name = json["title"].Value<string>();
				_constData.Descript = json["desc"].Value<string>();
				// Gem packs read the count from "gem" and the price from "amount", the reverse of
				// coin packs; {"gem":100,"amount":5} gives Amount 100 and Price 5.
				_constData.Amount = json["gem"].Value<int>();
				_constData.Price = json["amount"].Value<int>();
				_constData.ImageURL = string.Empty;
				_group = PR.ProductGroup.CASH;

				// Order is optional; without it the field keeps its prior value.
				if (json.TryGetValue("order", out Newtonsoft.Json.Linq.JToken jorderToken)) {
					_constData.Order = jorderToken.Value<int>();
				}

				string devicOS = json["deviceos"].Value<string>();
				// A pack for another OS stays loaded but is flagged hidden.
				_isHidden = devicOS != dUtils.Platform;
				return true;
			} else if (json.TryGetValue("coinshopid", out uidToken)) {
				_constData.UID = uidToken.Value<string>();
				_constData.Name = json["title"].Value<string>();
				_constData.Descript = json["desc"].Value<string>();
				_constData.Amount = json["amount"].Value<int>();
				_constData.Price = json["gem"].Value<int>();
				_constData.ImageURL = string.Empty;
				_group = PR.ProductGroup.GOLD;

				if (json.TryGetValue("order", out Newtonsoft.Json.Linq.JToken jorderToken)) {
					_constData.Order = jorderToken.Value<int>();
				}

				return true;
			} else if (json.TryGetValue("itemshopid", out uidToken)) {
				_constData.UID = uidToken.Value<string>();
				// Item records carry no title or description, and their amount comes from "sec".
				_constData.Amount = json["sec"].Value<int>();
				_constData.Price = json["gem"].Value<int>();
				_constData.ImageURL = string.Empty;
				_group = PR.ProductGroup.ITEM;
				if (json.TryGetValue("order", out Newtonsoft.Json.Linq.JToken jorderToken)) {
					_constData.Order = jorderToken.Value<int>();
				}
				return true;

			} else if (json.TryGetValue("gachashopid", out uidToken)) {
				_constData.UID = uidToken.Value<string>();
				_constData.Amount = json["amount"].Value<int>();
				_constData.Price = json["gem"].Value<int>();
				_constData.ImageURL = string.Empty;
				_group = PR.ProductGroup.GACHA;
				if (json.TryGetValue("order", out Newtonsoft.Json.Linq.JToken jorderToken)) {
					_constData.Order = jorderToken.Value<int>();
				}
				return true;
			} else if (json.TryGetValue("othershopid", out uidToken)) {
				_constData.UID = uidToken.Value<string>();
				_constData.Amount = json["amount"].Value<int>();
				_constData.Price = json["gem"].Value<int>();
				_constData.ImageURL = string.Empty;
				_group = PR.ProductGroup.OTHERS;
				if (json.TryGetValue("order", out Newtonsoft.Json.Linq.JToken jorderToken)) {
					_constData.Order = jorderToken.Value<int>();
				}
				return true;
			}
		} else {
			// Records the base parser accepted are treated as songs.
			_group = PR.ProductGroup.SONG;
		}
		return false;
	}

}
