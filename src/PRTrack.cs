/*
 * Holds a track's brand list, target score and staged missions, and applies the player's progress
 * to them. Init reads the catalog JSON into one mission list per stage. SetValue then updates each
 * mission's Clear flag and stack value, either from a full "stage" snapshot or from a "newStage"
 * delta, and moves the current stage index. GetMission resolves mission text from catalog data.
 * Init must run before SetValue or GetMission, because both index _missions directly.
 */
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

public class PRTrack : MSTrack
{
	// mission
	public class Mission
	{
		// type
		public enum Mode
		{
			SCORE,
			GRADE,
			COMBO,
			GETSTONE,
			GETGOLD,
			USECHARACTER,
			SKILLACTIVE,
			GETNOTE,
			JUMP,
		}

		public Mission ()
		{
		}

		/// <summary>
		/// UID is the mission's key inside its stage object, and SetValue matches progress entries
		/// against it.
		/// </summary>
		public string	UID		{ get; set; }
		/// <summary>
		/// Read from "mission_num", and GetMission uses it to look up the mission's catalog data.
		/// </summary>
		public string	Key		{ get; set; }
		/// <summary>
		/// Fills the "[M]" placeholder, and USECHARACTER parses it as a character id.
		/// </summary>
		public string	First	{ get; set; }
		public string	Second	{ get; set; }
		/// <summary>
		/// Holds stack progress, and is written only when the progress entry has isStack set.
		/// </summary>
		public int		Value	{ get; set; }
		public string	Descript{ get; set; }
		public Mode		Type	{ get; set; }
		public PRGift.Object Reward { get; set; }
		public bool		Clear	{ get; set; }
	}

	/// <summary>
	/// Stays null until Init finds a "brand" key.
	/// </summary>
	List<PR.Brand> _brand;

	int _targetScore;

	/// <summary>
	/// Outer index is the stage, in the property order of the "mission" object, and SetValue maps
	/// indexes 0, 1 and 2 to "S1", "S2" and "S3".
	/// </summary>
	List<List<Mission>> _missions;

	/// <summary>
	/// Index into _missions, which SetValue clamps to the last stage.
	/// </summary>
	int _curMission;

	#region Properties

	public PR.Brand[] Brand
	{
		get { return _brand.ToArray(); }
	}

	public int TargetScore
	{
		get { return _targetScore; }
	}

	public int CurMission
	{
		get { return _curMission; }
		set { _curMission = value; }
	}

	#endregion Properties

	public PRTrack ()
	{
	}

	public override void Init (JObject json)
	{
		base.Init (json);

		// brand
		JToken stage;
		if (json.TryGetValue ("brand", out stage))
		{
			_brand = new List<PR.Brand> ();

			foreach (JToken i in stage.ToObject<JArray> ())
			{
				_brand.Add (PR.GetBrand (i.ToObject<string> ()));
			}
		}

		// mission
		JToken values;
		if (json.TryGetValue ("mission", out values))
		{
			JObject root = values.Value<JObject> ();

			_missions = new List<List<Mission>> ();

			foreach (KeyValuePair<string, JToken> i in root)
			{
				List<Mission> list = new List<Mission> ();

				foreach (KeyValuePair<string, JToken> j in i.Value.Value<JObject> ())
				{
					Mission mission = new Mission ();

					mission.UID = j.Key;
					// Throws if "mission_num" is absent, whereas "mission_main" below is optional.
					mission.Key = j.Value ["mission_num"].Value<string> ();

					JToken first;
					if (j.Value.Value<JObject> ().TryGetValue ("mission_main", out first))
					{
						// "mission_main" may be numeric or text and is stored as a string either
						// way; any other token type leaves First null.
						if (first.Type == JTokenType.Integer)
						{
							mission.First = first.Value<int> ().ToString ();
						}
						else if (first.Type == JTokenType.String)
						{
							mission.First = first.Value<string> ();
						}
					}

					mission.Second = j.Value ["mission_sub"].Value<string> ();

					// The reward is built from the whole mission object rather than from a
					// sub-key.
					mission.Reward = new PRGift.Object (j.Value.Value<JObject> ());

					list.Add (mission);
				}

				_missions.Add (list);
			}
		}

		// target
		_targetScore = json["target_score"].Value<int> ();
	}

	public override void SetValue (JObject json)
	{
		base.SetValue (json);

		JToken unlocks;
		// With a non-empty finished set, the count of finished entries becomes the current stage.
		// For example, 2 finished with 3 stages gives index 2, and 5 finished is clamped to 2.
		if (json.TryGetValue ("finished_set", out unlocks) && unlocks.Type == JTokenType.Array && unlocks.Value<JArray> ().Count > 0)
		{
			_curMission = unlocks.Value<JArray> ().Count;

			if (_curMission > _missions.Count - 1)
			{
				_curMission = _missions.Count - 1;
			}

			for (int i = 0; i < _missions.Count; i++)
			{
				List<Mission> list = _missions [i];

				// Indexes past 2 fall back to "S1".
				string stage = "S1";

				if (i == 0)
				{
					stage = "S1";
				}
				else if (i == 1)
				{
					stage = "S2";
				}
				else if (i == 2)
				{
					stage = "S3";
				}

				foreach (Mission md in list)
				{
					string uid = md.UID;

					// Each mission's UID must be present under stage/Sx, or this throws.
					JObject jobj = json ["stage"][stage][uid].Value<JObject> ();

					md.Clear = jobj ["reward"].Value<bool> ();

					if (jobj ["isStack"].Value<bool> ())
					{
						md.Value = jobj ["stack"].Value<int> ();
					}
				}
			}
		}

		JToken newStage;
		if (json.TryGetValue ("newStage", out newStage))
		{
			JToken updated;
			// Uses "updated" when it is an object, otherwise falls back to "added".
			if (!newStage.Value<JObject> ().TryGetValue ("updated", out updated) || updated.Type != JTokenType.Object)
			{
				newStage.Value<JObject> ().TryGetValue ("added", out updated);
			}

			if (updated != null && updated.Type == JTokenType.Object)
			{
				// The delta is keyed by this track's UID.
				JObject jobj = updated.Value<JObject> () [UID].Value<JObject> ();

				foreach (KeyValuePair<string, JToken> i in jobj)
				{
					string stage = i.Key;

					// Unrecognised stage names map to stage index 0.
					int stageIndex = 0;

					if (stage == "S1")
					{
						stageIndex = 0;
					}
					else if (stage == "S2")
					{
						stageIndex = 1;
					}
					else if (stage == "S3")
					{
						stageIndex = 2;
					}

					List<Mission> list = _missions [stageIndex];

					JObject stageProgress = i.Value.Value<JObject> ();

					foreach (KeyValuePair<string, JToken> j in stageProgress)
					{
						foreach (Mission md in list)
						{
							JObject missionProgress = j.Value.Value<JObject> ();

							// Only the mission whose UID matches this entry key is updated.
							// Entries that match no mission are ignored.
							if (j.Key == md.UID)
							{
								md.Clear = missionProgress ["reward"].Value<bool> ();

								if (missionProgress ["isStack"].Value<bool> ())
								{
									md.Value = missionProgress ["stack"].Value<int> ();
								}
							}
						}
					}
				}

				// The stage is recomputed from Clear flags, not from a finished count, and is then
				// clamped the same way.
				_curMission = GetClearStageCount ();

				if (_curMission > _missions.Count - 1)
				{
					_curMission = _missions.Count - 1;
				}
			}
		}
	}

	/// <summary>
	/// Event tracks unlock only while some event window lists this track's UID and, when the unlock
	/// condition names another known track, that track is cleared. The condition is returned
	/// through the ref parameter.
	/// </summary>
	public override bool IsLock (ref JObject condition)
	{
		if (_constData.Group == MS.CatalogGroup.EVENT)
		{
			JObject events = PRAccount.Instance.GetEventData ();

			bool flag = false;

			condition = _constData.JSON ["unlock"].Value<JObject> ();

			if (events.Type == JTokenType.Object)
			{
				foreach (KeyValuePair<string, JToken> i in events)
				{
					JObject jobj = i.Value.Value<JObject> ();

					long start = jobj ["startTS"].Value<long> ();
					long end = jobj ["endTS"].Value<long> ();
					long now = MSAccount.Instance.RealTime;

					// Both window bounds are exclusive.
					if (start < now && now < end)
					{
						foreach (JToken j in jobj ["songid"].Value<JArray> ())
						{
							if (j.Value<string> () == _constData.UID)
							{
								flag = true;
							}
						}
					}
				}

				JToken songid = condition ["songid"];

				// If songid is not a string or names no known track, the event window alone
				// decides.
				if (songid.Type == JTokenType.String)
				{
					MSTrack track = MSCatalog.Instance.GetTrack(songid.Value<string> ());

					if (track != null)
					{
						flag = flag && track.IsClear ();
					}
				}
			}

			// A change from locked to unlocked records a new-stage marker in PlayerPrefs for this
			// UID.
			if (_isLock && flag)
			{
				UnityEngine.PlayerPrefs.SetInt (MS.PREF_NEWSTAGE + UID, 1);
			}

			_isLock = !flag;

			return !flag;
		}

		return base.IsLock (ref condition);
	}

	/// <summary>
	/// ToArray copies the list but shares the Mission objects, so setting Type and Descript changes
	/// the stored missions. A mission with no catalog data keeps its earlier Type and Descript.
	/// </summary>
	public Mission[] GetMission(int index)
	{
		Mission[] missions = _missions [index].ToArray ();

		foreach (Mission md in missions)
		{
			JObject jobj = PRCatalog.Instance.GetMissionData (md.Key);

			if (jobj != null)
			{
				string mode = jobj ["type"].Value<string> ();
				string descript = jobj ["desc"].Value<string> ();

				if (mode == "SCORE")
				{
					md.Type = Mission.Mode.SCORE;

					// "[M]" is replaced only when the catalog's "main" flag is true, and "[S]"
					// likewise only when "sub" is true.
					if (jobj ["main"].Value<bool> ())
					{
						descript = descript.Replace ("[M]", md.First.ToString ());
					}
				}
				else if (mode == "GRADE")
				{
					md.Type = Mission.Mode.GRADE;

					if (jobj ["main"].Value<bool> ())
					{
						descript = descript.Replace ("[M]", md.First.ToString ());
					}
				}
				else if (mode == "COMBO")
				{
					md.Type = Mission.Mode.COMBO;

					if (jobj ["main"].Value<bool> ())
					{
						descript = descript.Replace ("[M]", md.First.ToString ());
					}
				}
				else if (mode == "GETSTONE")
				{
					md.Type = Mission.Mode.GETSTONE;

					if (jobj ["main"].Value<bool> ())
					{
						descript = descript.Replace ("[M]", md.First.ToString ());
					}

					if (jobj ["sub"].Value<bool> ())
					{
						descript = descript.Replace ("[S]", PR.ToString(typeof(PR.Brand), PR.GetBrand (md.Second)));
					}
				}
				else if (mode == "GETCOIN")
				{
					md.Type = Mission.Mode.GETGOLD;

					if (jobj ["main"].Value<bool> ())
					{
						descript = descript.Replace ("[M]", md.First.ToString ());
					}
				}
				else if (mode == "USECHARACTER")
				{
					md.Type = Mission.Mode.USECHARACTER;

					if (jobj ["main"].Value<bool> ())
					{
						// First is converted to an int character id, and the placeholder gets that
						// character's name.
						descript = descript.Replace ("[M]", new PR.Character (System.Convert.ToInt32 (md.First)).Name);
					}
				}
				else if (mode == "SKILLACTIVE")
				{
					md.Type = Mission.Mode.SKILLACTIVE;

					if (jobj ["main"].Value<bool> ())
					{
						descript = descript.Replace ("[M]", md.First.ToString ());
					}

					if (jobj ["sub"].Value<bool> ())
					{
						// Second is looked up as a card, unlike GETSTONE and GETNOTE, which treat
						// it as a brand.
						descript = descript.Replace ("[S]", PR.ToString (typeof (PRCard), PRDeck.Instance.GetConstCard (md.Second)));
					}
				}
				else if (mode == "GETNOTE")
				{
					md.Type = Mission.Mode.GETNOTE;

					if (jobj ["main"].Value<bool> ())
					{
						descript = descript.Replace ("[M]", md.First.ToString ());
					}

					if (jobj ["sub"].Value<bool> ())
					{
						descript = descript.Replace ("[S]", PR.ToString(typeof(PR.Brand), PR.GetBrand (md.Second)));
					}
				}
				else if (mode == "JUMP")
				{
					md.Type = Mission.Mode.JUMP;

					if (jobj ["main"].Value<bool> ())
					{
						descript = descript.Replace ("[M]", md.First.ToString ());
					}
				}

				md.Descript = descript;
			}
		}

		return missions;
	}

	public Mission[] GetMission ()
	{
		// Returns the missions of the current stage.
		return GetMission(_curMission);
	}

	/// <summary>
	/// Counts consecutive stages from the first that have at least 4 cleared missions, stopping at
	/// the first stage that falls short. Clear counts of 5, 4, 2 give 2, and 3, 5, 5 give 0.
	/// </summary>
	public int GetClearStageCount()
	{
		int clear = 0;

		foreach (List<Mission> list in _missions)
		{
			int add = 0;

			foreach (Mission mission in list)
			{
				if (mission.Clear)
				{
					add++;
				}
			}

			if (add >= 4)
			{
				clear++;
			}
			else
			{
				break;
			}
		}

		return clear;
	}
}
