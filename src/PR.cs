/*
 * Game-wide tables that turn server strings and numbers into enums and back, and build display
 * names, descriptions, colours and sprites from them. Item and stone texts come from splitting
 * enum names at '_', so those names have to keep their shape. Character.Init fills a static table
 * from the card and pet stat JSON, and Character's Name, DefaultImage and Brand read that table.
 * Until Init has run they give empty strings and brand 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json.Linq;

/// <summary>
/// Game-wide tables: brands, grades, prism stones, items and characters, with their names and
/// the sprites and prefabs that show them.
/// </summary>
public class PR
{
	public const string PREF_ATTEND = "attend.json";

	// Brand values start at 1; 0 stands for all or none.
	public enum Brand
	{
		COOL = 1, ETHNIC, FEMININ, LOVELY, POP, SEXY, STAR
	}

	public enum Stone
	{
		COOL_SMALL, COOL_MEDIUM, COOL_LARGE,
		ETHNIC_SMALL, ETHNIC_MEDIUM, ETHNIC_LARGE,
		FEMININ_SMALL, FEMININ_MEDIUM, FEMININ_LARGE,
		LOVELY_SMALL, LOVELY_MEDIUM, LOVELY_LARGE,
		POP_SMALL, POP_MEDIUM, POP_LARGE,
		SEXY_SMALL, SEXY_MEDIUM, SEXY_LARGE,
		STAR_SMALL, STAR_MEDIUM, STAR_LARGE
	}

	public enum Item
	{
		Allinone_1, Allinone_2, CardExp_Boost_1, CardExp_Boost_2, Coin_Boost_1, Coin_Boost_2,
		Stone_Boost_1, Stone_Boost_2, UserExp_Boost_1, UserExp_Boost_2
	}

	// Server grades 1..7; an odd grade can still evolve.
	public enum Grade
	{
		NORMAL = 1, RARE, RARE2, SUPERRARE, SUPERRARE2, PRETTYRARE, PRETTYRARE2
	}

	public enum SORT_TYPE
	{
		GRADE = 1, LEVEL, ATTRIBUTE
	}

	public enum ProductGroup
	{
		SONG, CASH, GOLD, ITEM, GACHA, OTHERS
	}

	public struct Status
	{
		public Brand Brand;
		public int Value;
	}

	/// <summary>
	/// A member of the cast, shared by cards and pets through their character type.
	/// </summary>
	public class Character
	{
		/// <summary>
		/// Shared by every Character and keyed by character number. Init fills card entries first
		/// and pet entries second, so a pet entry replaces a card entry that has the same key.
		/// </summary>
		private static readonly Dictionary<int, JObject> _table = new Dictionary<int, JObject>();

		private int _value;

		public Character(int value)
		{
			_value = value;
		}

		/// <summary>
		/// Builds the character table from the "character" sections of the card and pet stat tables.
		/// </summary>
		public static void Init(JObject cardStat, JObject petStat)
		{
			// Clearing first means a second Init drops characters that no longer appear in either
			// table.
			_table.Clear();
			foreach (JObject stat in new JObject[] { cardStat, petStat })
			{
				JToken section;
				// A null table, or one without a "character" section, is skipped.
				if (stat == null || !stat.TryGetValue("character", out section))
					continue;

				foreach (KeyValuePair<string, JToken> entry in section.Value<JObject>())
				{
					// Convert.ToInt32 throws FormatException on a key that is not a number.
					_table[Convert.ToInt32(entry.Key)] = entry.Value.Value<JObject>();
				}
			}
		}

		public static Character[] ToArray()
		{
			List<Character> list = new List<Character>();
			// The order of the array is the dictionary's enumeration order, not sorted by number.
			foreach (int key in _table.Keys)
			{
				list.Add(new Character(key));
			}
			return list.ToArray();
		}

		/// <summary>
		/// Gives string.Empty when the character or the field is missing. A JSON null field gives
		/// null, not the empty string.
		/// </summary>
		private string GetField(string key)
		{
			JObject data;
			JToken value;
			if (_table.TryGetValue(_value, out data) && data.TryGetValue(key, out value))
				return value.Value<string>();
			return string.Empty;
		}

		public int Value { get { return _value; } }
		public string Name { get { return GetField("name"); } }
		public string DefaultImage { get { return GetField("img"); } }
		public Brand Brand { get { return GetBrand(GetField("brand")); } }

		/// <summary>
		/// Two nulls are equal and one null is not equal to anything. Otherwise only the number
		/// counts, which matches GetHashCode returning _value.
		/// </summary>
		public static bool operator ==(Character a, Character b)
		{
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
				return ReferenceEquals(a, b);
			return a._value == b._value;
		}

		public static bool operator !=(Character a, Character b)
		{
			return !(a == b);
		}

		public override bool Equals(object obj)
		{
			return obj is Character && this == (Character)obj;
		}

		public override int GetHashCode()
		{
			return _value;
		}
	}

	#region BRAND
	/// <summary>
	/// Null or empty gives 0, which is no named Brand. Parsing ignores case ("cool" gives COOL =
	/// 1), and numeric strings also parse ("3" gives FEMININ). An unknown name throws
	/// ArgumentException.
	/// </summary>
	public static Brand GetBrand(string brand)
	{
		if (string.IsNullOrEmpty(brand))
			return 0;
		return (Brand)Enum.Parse(typeof(Brand), brand, true);
	}

	public static string GetBrand(Brand brand)
	{
		return brand.ToString();
	}

	public static Color getBrandColor(Brand brand)
	{
		// 0 and any value outside 1..7 fall through to white.
		switch (brand)
		{
			case Brand.COOL: return new Color(0.25f, 0.55f, 0.95f, 1f);
			case Brand.ETHNIC: return new Color(0.85f, 0.55f, 0.2f, 1f);
			case Brand.FEMININ: return new Color(0.95f, 0.5f, 0.75f, 1f);
			case Brand.LOVELY: return new Color(1f, 0.4f, 0.55f, 1f);
			case Brand.POP: return new Color(1f, 0.8f, 0.1f, 1f);
			case Brand.SEXY: return new Color(0.6f, 0.25f, 0.75f, 1f);
			case Brand.STAR: return new Color(0.95f, 0.75f, 0.3f, 1f);
		}
		return Color.white;
	}

	/// <summary>
	/// A stat badge (brand icon and value) made from the PRStatImage prefab; the caller parents it.
	/// </summary>
	public static GameObject GetStatusImage(Brand brand, int value)
	{
		GameObject obj = UnityEngine.Object.Instantiate(PRApplication.Instance.GetLayout("PRStatImage")) as GameObject;
		obj.GetComponent<PRStatImage>().setInfo(brand, value);
		return obj;
	}
	#endregion

	public static Grade GetGrade(int grade)
	{
		// There is no range check, so 0 or 8 gives a Grade with no name.
		return (Grade)grade;
	}

	#region STONE
	public static Stone GetStone(string brand, string size)
	{
		// Both parts are upper-cased, then parsed with case checked: ("Cool", "small") gives
		// COOL_SMALL. An unknown pair throws.
		return (Stone)Enum.Parse(typeof(Stone), brand.ToUpper() + "_" + size.ToUpper());
	}

	public static Pair<string, string> GetStone(Stone stone)
	{
		// Every Stone name has exactly one '_': COOL_SMALL gives First "COOL" and Second "SMALL".
		string[] names = stone.ToString().Split('_');
		Pair<string, string> pair = new Pair<string, string>();
		pair.First = names[0];
		pair.Second = names[1];
		return pair;
	}

	public static Sprite GetStoneSprite(Stone stone)
	{
		// Lower-cased, so COOL_SMALL looks up "ps_img_cool_small".
		return dUtils.GetSpriteFindInTexture("Common/Common", string.Format("ps_img_{0}", stone).ToLower());
	}

	public static string GetStoneDesc(Stone stone)
	{
		Pair<string, string> name = GetStone(stone);
		return string.Format("{0} prism stone ({1}). Raises the exp of a card when used in deco.", name.First, name.Second.ToLower());
	}
	#endregion

	#region ITEM
	public static string GetItem(Item item)
	{
		return item.ToString();
	}

	public static Item GetItem(string uid)
	{
		return (Item)Enum.Parse(typeof(Item), uid, true);
	}

	public static string GetItemName(Item item)
	{
		string name = item.ToString();
		// The text is cut at the last '_' and "_Boost" is removed: CardExp_Boost_2 gives
		// "CardExp", then "Card exp", then "Card exp sweets x2". Coin and Stone keep their raw
		// word, as in "Coin sweets x1.5".
		string kind = name.Substring(0, name.LastIndexOf('_')).Replace("_Boost", "");
		switch (kind)
		{
			case "Allinone": kind = "All-in-one"; break;
			case "CardExp": kind = "Card exp"; break;
			case "UserExp": kind = "Rank exp"; break;
		}
		return string.Format("{0} sweets x{1}", kind, GetItemMagnification(item));
	}

	public static string GetItemName(string uid)
	{
		return GetItemName(GetItem(uid));
	}

	public static string GetItemShortDesc(string uid)
	{
		return GetItemDesc(GetItem(uid));
	}

	public static string GetItemDesc(Item item)
	{
		string name = item.ToString();
		string target = "coins, stones, card exp and rank exp";
		// Allinone matches no prefix and keeps the text that lists all four.
		if (name.StartsWith("CardExp")) target = "card exp";
		else if (name.StartsWith("Coin")) target = "coins";
		else if (name.StartsWith("Stone")) target = "prism stones";
		else if (name.StartsWith("UserExp")) target = "rank exp";
		return string.Format("\nMultiplies the {0} earned in shows by {1} for a while.", target, GetItemMagnification(item));
	}

	/// <summary>
	/// The booster's multiplier: level 1 items give 1.5 times, level 2 items twice.
	/// </summary>
	public static string GetItemMagnification(Item item)
	{
		// Only the "_1" suffix gives "1.5"; every other item gives "2".
		return item.ToString().EndsWith("_1") ? "1.5" : "2";
	}

	public static string GetItemMagnification(string uid)
	{
		return GetItemMagnification(GetItem(uid));
	}
	#endregion

	/// <summary>
	/// The display name of a brand or a card, for mission texts.
	/// </summary>
	public static string ToString(Type type, object value)
	{
		if (type == typeof(PRCard))
			return value == null ? string.Empty : ((PRCard)value).Name;
		// For any type other than PRCard, value must not be null.
		return value.ToString();
	}
}
