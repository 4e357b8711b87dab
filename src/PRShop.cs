/*
 * Loads the shop catalog from server JSON into per-group product tables, hands out sorted product
 * lists and fixed lookups, and sends purchase requests to the server. Gem purchases go through
 * Android billing. BuyProduct stores the caller's handler, shows a layout named PRODUCT_PURCHASE
 * and starts the purchase. OnProductPurchased posts the receipt, consumes the SKU and calls the
 * stored handler. OnProductConsumed then removes the layout and turns touch back on. RefreshData
 * must run before the getters, because it creates the group tables they index.
 */
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PRShop : MSShop, dAdapter
{
	/// <summary>
	/// Holds the handler from the latest gem BuyProduct call until OnProductPurchased gets a server
	/// reply. A second gem purchase started before then replaces the handler.
	/// </summary>
	private dHttpPost.ResponseHandler _inAppHandler;

	public PRShop()
	{
	}

	public static PRShop Instance
	{
		get
		{
			// Creates the instance on first use and stores it in the shared MSShop field. If that
			// field already holds a different MSShop subtype, the cast below throws
			// InvalidCastException.
			if (MSShop._instance == null)
			{
				MSShop._instance = new PRShop();
			}
			return (PRShop)MSShop._instance;
		}
	}

	public static void Integrate()
	{
		PRShop.Instance.Integration();
	}

	public void Integration()
	{
	}

	public override void RefreshData(JObject json)
	{
		// Every group table from 0 to 5 is created here if missing, and existing tables and their
		// products are kept, so a section absent from json leaves that group as it was.
		// Indexing a group in GetProducts or the gacha getters therefore does not throw
		// KeyNotFoundException.
		for (int group = 0; group <= 5; group++)
		{
			if (!this._products.ContainsKey(group))
			{
				this._products[group] = new Hashtable();
			}
		}
		Hashtable table;
		JToken section;
		// Each shop section follows one pattern: reuse the product stored under the key or create
		// it, then re-Init it from the new data. Products missing from a later json are never
		// removed and keep their old data.
		if (json.TryGetValue("songshop", out section))
		{
			if (!this._products.TryGetValue((int)PR.ProductGroup.SONG, out table))
			{
				table = new Hashtable();
				this._products[(int)PR.ProductGroup.SONG] = table;
			}
			foreach (KeyValuePair<string, JToken> entry in section.Value<JObject>())
			{
				PRProduct product;
				if (!table.Contains(entry.Key))
				{
					product = new PRProduct();
					table[entry.Key] = product;
				}
				else
				{
					product = (PRProduct)table[entry.Key];
				}
				product.Init(entry.Value.Value<JObject>());
			}
		}
		if (json.TryGetValue("gemshop", out section))
		{
			if (!this._products.TryGetValue((int)PR.ProductGroup.CASH, out table))
			{
				table = new Hashtable();
				this._products[(int)PR.ProductGroup.CASH] = table;
			}
			foreach (KeyValuePair<string, JToken> entry in section.Value<JObject>())
			{
				// Entries for another platform are skipped before any product is created, so the
				// CASH table only holds SKUs that this device can buy.
				string deviceOs = entry.Value.Value<JObject>()["deviceos"].Value<string>();
				if (deviceOs != dUtils.Platform)
				{
					continue;
				}
				PRProduct product;
				if (!table.Contains(entry.Key))
				{
					product = new PRProduct();
					table[entry.Key] = product;
				}
				else
				{
					product = (PRProduct)table[entry.Key];
				}
				product.Init(entry.Value.Value<JObject>());
				// Each kept SKU is registered with the billing manager, and loadStore runs once
				// after the loop, so the store load covers every registered SKU.
				SA_Singleton<AndroidInAppPurchaseManager>.instance.addProduct(entry.Key);
			}
			SA_Singleton<AndroidInAppPurchaseManager>.instance.loadStore();
		}
		if (json.TryGetValue("coinshop", out section))
		{
			if (!this._products.TryGetValue((int)PR.ProductGroup.GOLD, out table))
			{
				table = new Hashtable();
				this._products[(int)PR.ProductGroup.GOLD] = table;
			}
			foreach (KeyValuePair<string, JToken> entry in section.Value<JObject>())
			{
				PRProduct product;
				if (!table.Contains(entry.Key))
				{
					product = new PRProduct();
					table[entry.Key] = product;
				}
				else
				{
					product = (PRProduct)table[entry.Key];
				}
				product.Init(entry.Value.Value<JObject>());
			}
		}
		if (json.TryGetValue("itemshop", out section))
		{
			if (!this._products.TryGetValue((int)PR.ProductGroup.ITEM, out table))
			{
				table = new Hashtable();
				this._products[(int)PR.ProductGroup.ITEM] = table;
			}
			foreach (KeyValuePair<string, JToken> entry in section.Value<JObject>())
			{
				PRProduct product;
				if (!table.Contains(entry.Key))
				{
					product = new PRProduct();
					table[entry.Key] = product;
				}
				else
				{
					product = (PRProduct)table[entry.Key];
				}
				JObject itemData = entry.Value.Value<JObject>();
				// Writes the entry's key into the entry's own JObject as itemshopid before Init,
				// so the incoming json is changed in place.
				itemData["itemshopid"] = entry.Key;
				product.Init(itemData);
			}
		}
		if (json.TryGetValue("gacha_price", out section))
		{
			if (!this._products.TryGetValue((int)PR.ProductGroup.GACHA, out table))
			{
				table = new Hashtable();
				this._products[(int)PR.ProductGroup.GACHA] = table;
			}
			// Missing card, card_10, pet or pet_10 sections, or missing price fields, throw here
			// before any gacha product is updated.
			int cardGem = section["card"]["gem"].Value<int>();
			int cardGem10 = section["card_10"]["gem"].Value<int>();
			int petCoin = section["pet"]["coin"].Value<int>();
			int petCoin10 = section["pet_10"]["coin"].Value<int>();
			int cardFriendPoint = section["card"]["friend_point"].Value<int>();
			int cardFriendPoint10 = section["card_10"]["friend_point"].Value<int>();
			// The six gacha products are built from a JSON template, and each price is written to
			// the "gem" field whatever the currency. For example, pet_10 coin 900 gives
			// GACHA_GOLD_10 with amount 10, order 3 and gem 900, and GetProductGachaGold reads it
			// back as Second.
			string gachaJson = string.Concat(new object[] { "[{\"order\":0,\"gachashopid\":\"GACHA_CASH_1\",\"title\":\"\",\"desc\":\"\",\"amount\":1,\"gem\":", cardGem, "},{\"order\":1,\"gachashopid\":\"GACHA_CASH_10\",\"title\":\"\",\"desc\":\"\",\"amount\":10,\"gem\":", cardGem10, "},{\"order\":2,\"gachashopid\":\"GACHA_GOLD_1\",\"title\":\"\",\"desc\":\"\",\"amount\":1,\"gem\":", petCoin, "},{\"order\":3,\"gachashopid\":\"GACHA_GOLD_10\",\"title\":\"gacha_003\",\"desc\":\"\",\"amount\":10,\"gem\":", petCoin10, "},{\"order\":4,\"gachashopid\":\"GACHA_FRIEND_1\",\"title\":\"\",\"desc\":\"\",\"amount\":1,\"gem\":", cardFriendPoint, "},{\"order\":5,\"gachashopid\":\"GACHA_FRIEND_10\",\"title\":\"\",\"desc\":\"\",\"amount\":10,\"gem\":", cardFriendPoint10, "}]" });
			JArray gachaItems = JArray.Parse(gachaJson);
			foreach (JToken gachaItem in gachaItems)
			{
				string gachaShopId = gachaItem["gachashopid"].Value<string>();
				PRProduct product;
				if (!table.Contains(gachaShopId))
				{
					product = new PRProduct();
					table[gachaShopId] = product;
				}
				else
				{
					product = (PRProduct)table[gachaShopId];
				}
				product.Init(gachaItem.Value<JObject>());
			}
		}
		JArray others = new JArray();
		// The OTHERS table is created even when neither addDeck nor staminaFull is present, so its
		// getters then return null instead of throwing.
		if (!this._products.TryGetValue((int)PR.ProductGroup.OTHERS, out table))
		{
			table = new Hashtable();
			this._products[(int)PR.ProductGroup.OTHERS] = table;
		}
		if (json.TryGetValue("addDeck", out section))
		{
			JObject addDeck = new JObject();
			addDeck["order"] = 1;
			addDeck["othershopid"] = "addDeck";
			addDeck["title"] = string.Empty;
			addDeck["desc"] = string.Empty;
			// addDeck takes its amount from the server's cnt. staminaFull, below, always has
			// amount 1. Both use order 1.
			addDeck["amount"] = section["cnt"].Value<int>();
			addDeck["gem"] = section["gem"].Value<int>();
			others.Add(addDeck);
		}
		if (json.TryGetValue("staminaFull", out section))
		{
			JObject staminaFull = new JObject();
			staminaFull["order"] = 1;
			staminaFull["othershopid"] = "staminaFull";
			staminaFull["title"] = string.Empty;
			staminaFull["desc"] = string.Empty;
			staminaFull["amount"] = 1;
			staminaFull["gem"] = section["gem"].Value<int>();
			others.Add(staminaFull);
		}
		foreach (JToken other in others)
		{
			string otherShopId = other["othershopid"].Value<string>();
			PRProduct product;
			if (!table.Contains(otherShopId))
			{
				product = new PRProduct();
				table[otherShopId] = product;
			}
			else
			{
				product = (PRProduct)table[otherShopId];
			}
			product.Init(other.Value<JObject>());
		}
		// Runs only after every section has been applied, with this shop passed in.
		MSDelegateManager.Instance.Run(this);
	}

	public PRProduct[] GetProducts(PR.ProductGroup group)
	{
		List<PRProduct> products = new List<PRProduct>();
		// Throws KeyNotFoundException if RefreshData has not yet created the group's table.
		// Entries that are not PRProduct are skipped.
		foreach (DictionaryEntry item in this._products[(int)group])
		{
			PRProduct value = item.Value as PRProduct;
			if (value == null)
			{
				continue;
			}
			products.Add(value);
		}
		// Sorts ascending by Order. For example, orders 3, 0, 1 come out as 0, 1, 3. List.Sort is
		// not stable, so products with equal Order, such as addDeck and staminaFull, may come out
		// in either order.
		products.Sort((PRProduct x, PRProduct y) => {
			if (x.Order == y.Order)
			{
				return 0;
			}
			if (x.Order < y.Order)
			{
				return -1;
			}
			return 1;
		});
		return products.ToArray();
	}

	public PRProduct GetProductAddDeck()
	{
		Hashtable table = this._products[(int)PR.ProductGroup.OTHERS];
		// Hashtable returns null for a missing key, so this gives null before addDeck has appeared
		// in any refresh.
		return table["addDeck"] as PRProduct;
	}

	public PRProduct GetProductStaminaFull()
	{
		Hashtable table = this._products[(int)PR.ProductGroup.OTHERS];
		return table["staminaFull"] as PRProduct;
	}

	public Pair<PRProduct, PRProduct> GetProductGachaCash()
	{
		Hashtable table = this._products[(int)PR.ProductGroup.GACHA];
		return new Pair<PRProduct, PRProduct>()
		{
			First = table["GACHA_CASH_1"] as PRProduct,
			Second = table["GACHA_CASH_10"] as PRProduct
		};
	}

	public Pair<PRProduct, PRProduct> GetProductGachaGold()
	{
		Hashtable table = this._products[(int)PR.ProductGroup.GACHA];
		return new Pair<PRProduct, PRProduct>()
		{
			First = table["GACHA_GOLD_1"] as PRProduct,
			Second = table["GACHA_GOLD_10"] as PRProduct
		};
	}

	public Pair<PRProduct, PRProduct> GetProductGachaFP()
	{
		Hashtable table = this._products[(int)PR.ProductGroup.GACHA];
		return new Pair<PRProduct, PRProduct>()
		{
			First = table["GACHA_FRIEND_1"] as PRProduct,
			Second = table["GACHA_FRIEND_10"] as PRProduct
		};
	}

	public void BuyProduct(PRProduct product, dHttpPost.ResponseHandler<List<Pair<PRCard, bool>>> handler)
	{
		JObject param = new JObject();
		string url;
		int gachaType = -1;
		// Any tutorial step other than -1 ignores the product. It posts step 11 to the tutorial
		// endpoint and is treated as gacha type 1.
		if (PRAccount.Instance.TutorialStep != -1)
		{
			gachaType = 1;
			param["step"] = 11;
			url = MS.URL("tutorial");
		}
		else
		{
			// The UID is checked for CASH, then GOLD, then FRIEND, and the first match wins. CASH
			// gives 1, FRIEND gives 2 and GOLD gives 3. A UID with none of these stays -1.
			if (product.UID.IndexOf("CASH") != -1)
			{
				gachaType = 1;
			}
			else if (product.UID.IndexOf("GOLD") != -1)
			{
				gachaType = 3;
			}
			else if (product.UID.IndexOf("FRIEND") != -1)
			{
				gachaType = 2;
			}
			param["gachacnt"] = product.Amount;
			param["gachatype"] = gachaType;
			url = MS.URL("cardgacha");
		}
		// This card overload posts only for types 1 and 2. Type 3 is handled by the PRPet
		// overload.
		if (gachaType == 1 || gachaType == 2)
		{
			MSHttpPost.Post(url, param, (int status, JObject json) => {
				JToken gachaResult;
				List<Pair<PRCard, bool>> results = new List<Pair<PRCard, bool>>();
				// When the response is not status 1 or has no cardgacha entry, the handler still
				// runs, with an empty results list.
				if (status == 1 && json["data"].Value<JObject>().TryGetValue("cardgacha", out gachaResult))
				{
					JObject added = json["data"]["newCards"]["added"].Value<JObject>();
					foreach (KeyValuePair<string, JToken> entry in added)
					{
						Pair<PRCard, bool> result = new Pair<PRCard, bool>();
						// gift false means the key is the id of a card the player owns, looked up
						// in PRDeck. gift true means the card is resolved from the cardid field as
						// a constant card.
						result.Second = entry.Value["gift"].Value<bool>();
						if (!result.Second)
						{
							result.First = PRDeck.Instance.GetMyCard(entry.Key);
						}
						else
						{
							string cardId = entry.Value["cardid"].Value<string>();
							result.First = PRDeck.Instance.GetConstCard(cardId);
						}
						results.Add(result);
					}
				}
				handler(status, json, results);
			});
			return;
		}
	}

	public void BuyProduct(PRProduct product, dHttpPost.ResponseHandler<List<Pair<PRPet, bool>>> handler)
	{
		JObject param = new JObject();
		string url = MS.URL("petgacha");
		int gachaType = -1;
		if (product.UID.IndexOf("CASH") != -1)
		{
			gachaType = 1;
		}
		else if (product.UID.IndexOf("GOLD") != -1)
		{
			gachaType = 3;
		}
		else if (product.UID.IndexOf("FRIEND") != -1)
		{
			gachaType = 2;
		}
		// Only UIDs containing GOLD without CASH reach the pet gacha post. For example,
		// GACHA_GOLD_10 sends gachacnt 10.
		if (gachaType == 3)
		{
			param["gachacnt"] = product.Amount;
			MSHttpPost.Post(url, param, (int status, JObject json) => {
				JToken gachaResult;
				List<Pair<PRPet, bool>> results = new List<Pair<PRPet, bool>>();
				if (status == 1 && json["data"].Value<JObject>().TryGetValue("petgacha", out gachaResult))
				{
					JObject added = json["data"]["newPets"]["added"].Value<JObject>();
					foreach (KeyValuePair<string, JToken> entry in added)
					{
						Pair<PRPet, bool> result = new Pair<PRPet, bool>();
						result.Second = entry.Value["gift"].Value<bool>();
						if (!result.Second)
						{
							result.First = PRDeck.Instance.GetMyPet(entry.Key);
						}
						else
						{
							string petId = entry.Value["petid"].Value<string>();
							result.First = PRDeck.Instance.GetConstPet(petId);
						}
						results.Add(result);
					}
				}
				handler(status, json, results);
			});
			return;
		}
	}

	public void BuyProduct(PRProduct product, dHttpPost.ResponseHandler handler)
	{
		JObject param = new JObject();
		string url = string.Empty;
		// GOLD, SONG and ITEM post the product UID under the id name their endpoint expects. CASH
		// returns early and finishes through the billing callbacks. Any other group calls the
		// handler with status -1 and null json.
		switch (product.Group)
		{
			case PR.ProductGroup.GOLD:
			{
				url = MS.URL("buycoin");
				param["coinshopid"] = product.UID;
				break;
			}
			case PR.ProductGroup.SONG:
			{
				url = MS.URL("buysong");
				param["songshopid"] = product.UID;
				break;
			}
			case PR.ProductGroup.CASH:
			{
				this._inAppHandler = handler;
				// The instantiated layout is found later by its name PRODUCT_PURCHASE, which is
				// how OnProductPurchased and OnProductConsumed remove it.
				GameObject prefab = Resources.Load("Connect/ConnectLayout") as GameObject;
				GameObject connectLayout = Object.Instantiate(prefab) as GameObject;
				connectLayout.name = "PRODUCT_PURCHASE";
				connectLayout.GetComponent<Canvas>().worldCamera = Camera.main;
				PRUI.Instance.SetUITouch(false);
				SA_Singleton<AndroidInAppPurchaseManager>.instance.purchase(product.UID);
				return;
			}
			case PR.ProductGroup.ITEM:
			{
				url = MS.URL("buybooster");
				param["boostertype"] = product.UID;
				break;
			}
			default:
			{
				handler(-1, null);
				return;
			}
		}
		MSHttpPost.Post(url, param, handler);
	}

	public void BuyProductOthers(System.Type type, dHttpPost.ResponseHandler handler)
	{
		string url;
		// PRCard buys card deck space and PRPet buys pet deck space. Any other type, null
		// included, buys stamina. No parameters are posted.
		if (type == typeof(PRCard))
		{
			url = MS.URL("buycarddeck");
		}
		else if (type != typeof(PRPet))
		{
			url = MS.URL("buystamina");
		}
		else
		{
			url = MS.URL("buypetdeck");
		}
		MSHttpPost.Post(url, null, handler);
	}

	protected override void OnProductPurchased(BillingResult result)
	{
		base.OnProductPurchased(result);
		if (result.isSuccess)
		{
			// Product details supply the currency, the price and the original JSON sent along with
			// the purchase's signature and token. If the SKU has no details, productDetails is
			// null and these reads throw.
			GoogleProductTemplate productDetails = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(result.purchase.SKU);
			string url = MS.URL("buygem");
			JObject param = new JObject();
			param["gemshopid"] = result.purchase.SKU;
			param["transactionReceipt"] = result.purchase.signature;
			param["transactionId"] = result.purchase.token;
			param["currency"] = productDetails.priceCurrencyCode;
			param["price"] = productDetails.price;
			param["receipt_json"] = JObject.Parse(productDetails.originalJson);
			MSHttpPost.Post(url, param, (int status, JObject json) => {
				if (status == 1)
				{
					PRUI.Instance.SetUITouch(false);
					// Consuming the SKU leads to OnProductConsumed, which removes the
					// PRODUCT_PURCHASE layout and turns touch back on. The stored handler runs
					// right after the consume request.
					SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(result.purchase.SKU);
					this._inAppHandler(status, json);
				}
			});
			return;
		}
		// A billing failure takes down the layout and turns touch back on straight away.
		GameObject gameObject = GameObject.Find("PRODUCT_PURCHASE");
		if (gameObject != null)
		{
			Object.Destroy(GameObject.Find("PRODUCT_PURCHASE"));
		}
		PRUI.Instance.SetUITouch(true);
	}

	protected override void RestoreProducts(List<GooglePurchaseTemplate> templates)
	{
		base.RestoreProducts(templates);
		// Shows the same blocking layout as a live purchase, so OnProductConsumed can remove it
		// once a restored item is consumed.
		GameObject prefab = Resources.Load("Connect/ConnectLayout") as GameObject;
		GameObject connectLayout = Object.Instantiate(prefab) as GameObject;
		connectLayout.name = "PRODUCT_PURCHASE";
		connectLayout.GetComponent<Canvas>().worldCamera = Camera.main;
		string url = MS.URL("buygemnew");
		JArray transactions = new JArray();
		// All pending purchases go in one request. An empty templates list posts an empty
		// transactionlist.
		foreach (GooglePurchaseTemplate template in templates)
		{
			JObject transaction = new JObject();
			GoogleProductTemplate productDetails = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails(template.SKU);
			transaction["productid"] = template.SKU;
			transaction["transactionReceipt"] = template.signature;
			transaction["transactionId"] = template.token;
			transaction["currency"] = productDetails.priceCurrencyCode;
			transaction["price"] = productDetails.price;
			transaction["receipt_json"] = JObject.Parse(productDetails.originalJson);
			transactions.Add(transaction);
		}
		JObject param = new JObject();
		param["transactionlist"] = transactions;
		MSHttpPost.Post(url, param, (int status, JObject json) => {
			if (status == 1)
			{
				PRUI.Instance.SetUITouch(false);
				// Only product ids the server lists in productidlist are consumed. Each consume
				// triggers its own OnProductConsumed.
				foreach (JToken item in json["data"]["buygemnew"]["productidlist"].Value<JArray>())
				{
					SA_Singleton<AndroidInAppPurchaseManager>.instance.consume(item.Value<string>());
				}
			}
		});
	}

	protected override void OnProductConsumed(BillingResult result)
	{
		base.OnProductConsumed(result);
		// Runs for every consumption, including each one from a restore, and takes down the layout
		// on the first call. Later calls find nothing to destroy but still turn touch on.
		GameObject gameObject = GameObject.Find("PRODUCT_PURCHASE");
		if (gameObject != null)
		{
			Object.Destroy(GameObject.Find("PRODUCT_PURCHASE"));
		}
		PRUI.Instance.SetUITouch(true);
	}
}
