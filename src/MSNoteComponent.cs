/*
 * Builds and scrolls one group of notes. Create adds MSNoteComponent to a new holder, Awake picks
 * a scroll speed from the track difficulty and caches prefabs and brand textures, and Start
 * instantiates one piece per note along local z relative to the first note. Each fixed step moves
 * the holder by play time, swaps touched long-note textures, recolors START pieces for data
 * changes or a CHANGE_TIME skill, and removes the group after its last note. Update reshapes
 * touched hold bodies. The nested MSNoteChildComponent on each piece sets its lane, tints the
 * piece by note status and reports misses back through the parent.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One instance per note group. _note[0] is the group's head: its StartTime anchors every piece's
/// local z and the holder's scroll, and its status and brand drive the touching and recolor logic
/// for the whole group.
/// </summary>
public class MSNoteComponent : MonoBehaviour
{
	/// <summary>
	/// Divisor for the z scale of a MID piece. A MID lasting Duration seconds gets scale z =
	/// Duration * posOfaSec / 10, so 1.5 s on NORMAL (25) gives 3.75.
	/// </summary>
	private const float defaultPosOfSec = 10f;

	/// <summary>
	/// Prefab references shared by every group, filled by fillNotePrefabs from
	/// MSGameScript.Instance.NotePrefabs indices 0 to 7.
	/// </summary>
	private static GameObject ShortNote = null;
	private static GameObject LongNote = null;
	private static GameObject LeftBottomNote = null;
	private static GameObject RightBottomNote = null;
	private static GameObject TopLeftNote = null;
	private static GameObject TopRightNote = null;
	private static GameObject MidNote = null;
	private static GameObject EndNote = null;

	/// <summary>
	/// Returns the new holder. idx is stored as noteIndex and is later written to
	/// lastDestroyNoteIdx when this group is removed.
	/// </summary>
	public static GameObject Create(GameObject parent, List<MSNote> note, int idx)
	{
		GameObject holder = new GameObject();
		holder.transform.SetParent(parent.transform);
		holder.transform.localScale = Vector3.one;

		// When the holder is active, AddComponent runs Awake immediately, before _note and
		// noteIndex are assigned below. Awake therefore must not read _note, while Start runs
		// later and sees both fields.
		MSNoteComponent noteComp = holder.AddComponent<MSNoteComponent>();
		noteComp._note = note;
		noteComp.noteIndex = idx;
		noteComp._isNoteColorChange = false;


		return holder;
	}

	/// <summary>
	/// The group's notes. After Start, _note[i] matches _noteObjList[i]; OnDestroy sets it to null.
	/// </summary>
	[HideInInspector] public List<MSNote> _note;

	private List<GameObject> _noteObjList;
	/// <summary>
	/// Only collects pieces during Start, in reverse note order, and is emptied at the end of
	/// Start.
	/// </summary>
	private List<GameObject> _tmpNoteObjList;
	

	private List<MSNoteChildComponent> noteChildComp;


	private GameObject _longNoteStartTouchEff;
	private int noteIndex;
	private bool _isNoteColorChange;
	/// <summary>
	/// The holder's local position, rewritten on every FixedUpdate.
	/// </summary>
	private Vector3 pos;

	/// <summary>
	/// Units of travel per second of play time. Awake always overwrites the 40, using 15 for any
	/// difficulty not listed.
	/// </summary>
	private float posOfaSec = 40f;
	private float duration;

	private Texture[] noteTextures;

	private Animator anim = null;

	void Awake()
	{
        MS.Difficulty lMsDifficulty = MSGameScript.Instance.msGameValueStoreData.Track.Difficulty;

        // Higher difficulty scrolls faster: a note 1 s ahead sits 20 units away on EASY and 35 on
        // EXTREME.
        switch(lMsDifficulty){
        case MS.Difficulty.EASY:
            posOfaSec = 20f;
            break;
        case MS.Difficulty.NORMAL:
            posOfaSec = 25f;
            break;
        case MS.Difficulty.HARD:
            posOfaSec = 30f;
            break;
        case MS.Difficulty.EXTREME:
            posOfaSec = 35f;
            break;
        default:
            posOfaSec = 15f;
            break;
        }

		// The prefab references are static and shared by all groups; OnDestroy clears them, so
		// every Awake, and every Start, fills in any that are null.
		fillNotePrefabs();
		
		// The holder is parked at x 500 until the first FixedUpdate, which sets x and y to 0 and
		// derives z from play time.
		pos = new Vector3 (500, 0, 0);
		transform.localPosition = pos;

		_noteObjList = new List<GameObject> ();
		_tmpNoteObjList = new List<GameObject> ();
		noteChildComp = new List<MSNoteChildComponent>();

		// Start-note textures indexed by brand, in the order COOL, ETHNIC, FEMININ, LOVELY, POP,
		// SEXY, STAR that the recolor methods use.
		noteTextures = new Texture[7];
		noteTextures [0] = MSGameScript.Instance.TextureStartNote [0];
		noteTextures [1] = MSGameScript.Instance.TextureStartNote [1];
		noteTextures [2] = MSGameScript.Instance.TextureStartNote [2];
		noteTextures [3] = MSGameScript.Instance.TextureStartNote [3];
		noteTextures [4] = MSGameScript.Instance.TextureStartNote [4];
		noteTextures [5] = MSGameScript.Instance.TextureStartNote [5];
		noteTextures [6] = MSGameScript.Instance.TextureStartNote [6];
	}

	/// <summary>
	/// Swaps the note list without rebuilding pieces. The next FixedUpdate reapplies brand textures
	/// to START pieces from the new list and skips that step's skill check.
	/// </summary>
	public void changeNoteData(List<MSNote> note){
		_note = note;
		_isNoteColorChange = true;
	}

	public void refreshNoteColor(){
		_isNoteColorChange = true;
	}

	/// <summary>
	/// Only null slots are filled, so prefabs stay cached until some group's OnDestroy clears them.
	/// </summary>
	private void fillNotePrefabs()
	{
		if(ShortNote == null) ShortNote = MSGameScript.Instance.NotePrefabs[0];
		if(LongNote == null) LongNote = MSGameScript.Instance.NotePrefabs[1];
		if(LeftBottomNote == null) LeftBottomNote = MSGameScript.Instance.NotePrefabs[2];
		if(RightBottomNote == null) RightBottomNote = MSGameScript.Instance.NotePrefabs[3];
		if(TopLeftNote == null) TopLeftNote = MSGameScript.Instance.NotePrefabs[4];
		if(TopRightNote == null) TopRightNote = MSGameScript.Instance.NotePrefabs[5];
		if(MidNote == null) MidNote = MSGameScript.Instance.NotePrefabs[6];
		if(EndNote == null) EndNote = MSGameScript.Instance.NotePrefabs[7];
	}

	void Start ()
	{
		// A holder whose list was never set builds no pieces.
		if(_note == null) return;

		fillNotePrefabs();
		
		// Walks the notes from last to first. Each branch instantiates the prefab for the note's
		// category and parents it with its world position kept; initPosition then overwrites the
		// local position.
		for(int i = _note.Count-1; i>=0; i--)
		{
			MSNote note = _note[i];
			
			GameObject piece = null;
			anim = null;
			if(note.CurrentCategory == MSNote.eCategory.MID)
			{
				piece = Instantiate(MidNote) as GameObject;
				piece.transform.SetParent(transform);
				// Lowers this piece's own material instance's render queue by one, so the MID body
				// is queued ahead of materials that keep the prefab's queue.
				piece.renderer.material.renderQueue--;
				_tmpNoteObjList.Add(piece);

			}
			else if(note.CurrentCategory == MSNote.eCategory.LB)
			{
				piece = Instantiate(LeftBottomNote) as GameObject;
				piece.transform.SetParent(transform);
				_tmpNoteObjList.Add(piece);

			}
			else if(note.CurrentCategory == MSNote.eCategory.RB)
			{
				piece = Instantiate(RightBottomNote) as GameObject;
				piece.transform.SetParent(transform);
				_tmpNoteObjList.Add(piece);

			}
			else if(note.CurrentCategory == MSNote.eCategory.TL)
			{
				piece = Instantiate(TopLeftNote) as GameObject;
				piece.transform.SetParent(transform);
				_tmpNoteObjList.Add(piece);

			}
			else if(note.CurrentCategory == MSNote.eCategory.TR)
			{
				piece = Instantiate(TopRightNote) as GameObject;
				piece.transform.SetParent(transform);
				_tmpNoteObjList.Add(piece);

			}
			else if(note.CurrentCategory == MSNote.eCategory.END)
			{
				piece = Instantiate(EndNote) as GameObject;
				piece.transform.SetParent(transform);
				_tmpNoteObjList.Add(piece);

			}
			else if(note.CurrentCategory == MSNote.eCategory.START)
			{
				// A one-note group uses the short prefab, and a START in a longer group uses the
				// long-note head. Scale is set before parenting, so SetParent keeps this world
				// scale and derives the local scale from the holder.
				if(_note.Count == 1) // 하나짜리
				{
					piece = Instantiate(ShortNote,Vector3.zero,Quaternion.identity) as GameObject;
					piece.GetComponent<Transform>().localScale = new Vector3(1.665f, 1.665f, 1.665f);
					changeNoteColor(piece, _note[i]);
					piece.transform.SetParent(transform);
					_tmpNoteObjList.Add(piece);
				}
				else // 롱노트
				{
					piece = Instantiate(LongNote) as GameObject;
					piece.GetComponent<Transform>().localScale = new Vector3(1.665f, 1.665f, 1.665f);
					changeNoteColor (piece, _note[i]);
					piece.transform.SetParent(transform);
					_tmpNoteObjList.Add(piece);

				}
			}

			// Positions are relative to _note[0].StartTime, so a non-MID head sits at local z 0.
			// For example, on EXTREME (35) a note 0.5 s later sits at z 17.5.
			initPosition(piece, note, _note[0].StartTime);

			// Every piece gets a child component that binds it back to this group and to its own
			// note.
			MSNoteChildComponent childComp = piece.AddComponent<MSNoteChildComponent>();
			childComp.Init(this, note);
			noteChildComp.Add (childComp);
		}
		
		// Reversing the collected pieces restores note order, so _noteObjList[i] is the piece for
		// _note[i].
		for(int i = _tmpNoteObjList.Count-1; i>=0; i--)
		{
			_noteObjList.Add(_tmpNoteObjList[i]);
		}

		_tmpNoteObjList.Clear ();
	}
	
	/// <summary>
	/// Picks the texture for the note's own brand. A brand outside the seven listed sets the main
	/// texture to null.
	/// </summary>
	private void changeNoteColor(GameObject notePiece, MSNote note){
		Texture changeTexture = null;
		
		if(note.NoteBrand == PR.Brand.COOL)
		{
			changeTexture = noteTextures[0];
		}else if(note.NoteBrand == PR.Brand.ETHNIC)
		{
			changeTexture = noteTextures[1];
		}else if(note.NoteBrand == PR.Brand.FEMININ)
		{
			changeTexture = noteTextures[2];
		}else if(note.NoteBrand == PR.Brand.LOVELY)
		{
			changeTexture = noteTextures[3];
		}else if(note.NoteBrand == PR.Brand.POP)
		{
			changeTexture = noteTextures[4];
		}else if(note.NoteBrand == PR.Brand.SEXY)
		{
			changeTexture = noteTextures[5];
		}else if(note.NoteBrand == PR.Brand.STAR)
		{
			changeTexture = noteTextures[6];
		}
		
		notePiece.GetComponent<MeshRenderer>().material.mainTexture = changeTexture;
	}

	/// <summary>
	/// Same brand-to-texture mapping, used by FixedUpdate when _isNoteColorChange is set.
	/// </summary>
	private void changeNoteSkillColor(GameObject notePiece, MSNote note){
		Texture changeTexture = null;		
		if(note.NoteBrand == PR.Brand.COOL)
		{
			changeTexture = noteTextures[0];
		}else if(note.NoteBrand == PR.Brand.ETHNIC)
		{
			changeTexture = noteTextures[1];
		}else if(note.NoteBrand == PR.Brand.FEMININ)
		{
			changeTexture = noteTextures[2];
		}else if(note.NoteBrand == PR.Brand.LOVELY)
		{
			changeTexture = noteTextures[3];
		}else if(note.NoteBrand == PR.Brand.POP)
		{
			changeTexture = noteTextures[4];
		}else if(note.NoteBrand == PR.Brand.SEXY)
		{
			changeTexture = noteTextures[5];
		}else if(note.NoteBrand == PR.Brand.STAR)
		{
			changeTexture = noteTextures[6];
		}
		
		notePiece.GetComponent<MeshRenderer>().material.mainTexture = changeTexture;
	}


	//색 바꿀 때만 호출됨.
	private void changeToTargetColorAtTime(GameObject notePiece, PR.Brand targetBrand){
		// Same mapping, keyed by a given brand rather than the note's own, and used while a
		// CHANGE_TIME skill is active.
		if(notePiece!=null && notePiece.gameObject!=null)
		{	
			Texture changeTexture = null;		
			if(targetBrand == PR.Brand.COOL)
			{
				changeTexture = noteTextures[0];
			}else if(targetBrand == PR.Brand.ETHNIC)
			{
				changeTexture = noteTextures[1];
			}else if(targetBrand == PR.Brand.FEMININ)
			{
				changeTexture = noteTextures[2];
			}else if(targetBrand == PR.Brand.LOVELY)
			{
				changeTexture = noteTextures[3];
			}else if(targetBrand == PR.Brand.POP)
			{
				changeTexture = noteTextures[4];
			}else if(targetBrand == PR.Brand.SEXY)
			{
				changeTexture = noteTextures[5];
			}else if(targetBrand == PR.Brand.STAR)
			{
				changeTexture = noteTextures[6];
			}
			
			notePiece.GetComponent<MeshRenderer>().material.mainTexture = changeTexture;
		}
	}

	/// <summary>
	/// Shared with ChangeMidStartTime, which reuses the x and y of 0 set here and rewrites only z.
	/// </summary>
	private Vector3 localPos;
	void initPosition(GameObject obj, MSNote piece, float startTime)
	{
		float tempTime = piece.StartTime - startTime;
		tempTime = getYPos(tempTime);
		localPos = new Vector3(0, 0, tempTime);

		// A MID piece is a stretched body: its z scale covers Duration and its centre sits halfway
		// through. For example, on HARD (30), starting 2 s after the head with Duration 1 s: scale
		// z 3, local z (2 + 0.5) * 30 = 75.
		if(piece.CurrentCategory == MSNote.eCategory.MID)
		{
			Vector3 tempScale = obj.transform.localScale;
			tempScale.z = piece.Duration * (posOfaSec / defaultPosOfSec);
			obj.transform.localScale = tempScale;

			tempTime = piece.StartTime - startTime;
			tempTime += piece.Duration / 2f;
			tempTime = getYPos(tempTime);
			
			localPos.z = tempTime;
		}
		obj.transform.localPosition = localPos;
	}

	/// <summary>
	/// The result is used as a z offset: seconds times posOfaSec.
	/// </summary>
	float getYPos(float delta)
	{
		return delta * posOfaSec;
	}

	/// <summary>
	/// Runs on every Update. Only groups whose head is a HOLD are checked, and only MID pieces
	/// currently TOUCHING are reshaped.
	/// </summary>
	public void ChangeMidStartTime()
	{
		float tempYpos = 0;
		float currentDuration = MSGameScript.Instance.duration;
        // 홀드 노트가 미드일 때만 실행됨
		if(_note[0].Type == (int)MS.Type.HOLD)
		{
			for(int i = _note.Count-1; i>=0; i--)
			{
				if(_note[i].CurrentStatus == MSNote.eNoteStatus.TOUCHING&&				// 터치중이고
				   _note[i].CurrentCategory == MSNote.eCategory.MID) 					// 중간노트면
				{
                        GameObject midObjectTemp = _noteObjList[i];
                        // Remaining time of the body, clamped to at least 0 and at most Duration.
                        // EndTime 7, play time 5 and Duration 3 give 2.
                        float tempMidDuraiton = (_note[i].EndTime - currentDuration > 0 ? _note[i].EndTime - currentDuration : 0);
                            
                        tempMidDuraiton = (_note[i].Duration < tempMidDuraiton ? _note[i].Duration : tempMidDuraiton);

                        Vector3 tempScale = midObjectTemp.transform.localScale;

                        // Once play time passes StartTime, z scale is the smaller of the full and
                        // the remaining length, both times posOfaSec / 10; before that it is the
                        // full length.
                        if(_note[i].StartTime < currentDuration)
                        {
                            float leftTime = (_note[i].EndTime - _note[i].StartTime) * (posOfaSec / defaultPosOfSec);
                            float nowTime = (_note[i].EndTime - currentDuration) * (posOfaSec / defaultPosOfSec);
                            if(leftTime >= nowTime)
                            {
                                 tempScale.z = nowTime;                           
                            }else{
                                 tempScale.z = leftTime;                    
                            }
                            
                        }else{
                            tempScale.z = (_note[i].EndTime - _note[i].StartTime) * (posOfaSec / defaultPosOfSec);
                        }
                        

                        // Once play time is past EndTime the scale would be negative, so it is
                        // clamped to 0.
                        if(tempScale.z <= 0)
                        {
                            tempScale.z = 0;
                        }

                        midObjectTemp.transform.localScale = tempScale;

                        // Local z is (play time minus head start, at least 0) plus half the
                        // remaining time, times posOfaSec. The holder's own z is (head start minus
                        // play time) times posOfaSec, so after the head the two cancel. For
                        // example, head 4, now 5, remaining 2, posOfaSec 30 gives local 60 and
                        // holder -30.
                        tempYpos = (currentDuration - _note[0].StartTime) > 0 ? currentDuration - _note[0].StartTime : 0;

                        tempYpos += tempMidDuraiton / 2f;
                        tempYpos = getYPos(tempYpos);

                        localPos.z = tempYpos;
                        
                        midObjectTemp.transform.localPosition = localPos;

						// This adds a child component to the mid piece only if it has none yet.
						if(midObjectTemp.GetComponent<MSNoteChildComponent>() == null)
						{
							MSNoteChildComponent childComp = midObjectTemp.AddComponent<MSNoteChildComponent>();
							childComp.Init(this, _note[i]);
						}
				}
			}
		}
	}

	void FixedUpdate()
    {
		// 현재 플레이 타임을 현재시간에 갱신해준다.
		duration = MSGameScript.Instance.duration;

		if(_note == null) return;

		// Holder z is the head's time-to-go times posOfaSec. A head at 3 s with play time 1 s on
		// EASY gives 40; z reaches 0 when play time equals the head's start and goes negative
		// after that.
		float pos = getYPos(_note[0].StartTime - duration);

		this.pos.x = 0;
		this.pos.y = 0;
		this.pos.z = pos;

		this.transform.localPosition = this.pos;
        // long note Touching
        if(_noteObjList.Count > 1 && _note[0].CurrentStatus == MSNote.eNoteStatus.TOUCHING)									// 손으로 찍히고 있을 때
        {
            // Only multi-piece groups get these texture swaps. Destroyed pieces compare equal to
            // null in Unity and are removed while walking backwards, so a removal never skips an
            // index.
            for(int i = _noteObjList.Count-1; i>=0; i--)
            {
                if(_noteObjList[i] == null)
                {
                    _noteObjList.RemoveAt(i);
                }else{
					MSNoteChildComponent childComp = noteChildComp[i];
					if(childComp!=null){
						childComp.touchingLongNoteTextureChange();
					}
				}
            }
		// long note Normal
        }else if(_noteObjList.Count > 1 && _note[0].CurrentStatus == MSNote.eNoteStatus.NORMAL)						// 손으로 찍히고 있지 않을 때
        {
            // Same walk as above, applying the untouched texture while the head is NORMAL.
            for(int i = _noteObjList.Count-1; i>=0; i--)
            {
                if(_noteObjList[i] == null)
                {
                    _noteObjList.RemoveAt(i);
                }else{
					MSNoteChildComponent childComp = noteChildComp[i];
					if(childComp!=null){
						childComp.normalLongNoteTextureChange();
					}
				}
            }
        }
		// The group is removed once play time passes the last note's EndTime by the GOOD limit
		// plus 0.1 s.
		float removeTime = _note[_note.Count - 1].EndTime;

		// endNote last destory
		if(MSGameScript.Instance.duration > removeTime + GameConst.PLAYSCORE_GOOD_LIMIT + 0.1f)
		{
			// lastDestroyNoteIdx only ever grows, keeping the highest group index removed so far.
			if(MSGameScript.Instance.lastDestroyNoteIdx < this.noteIndex)
			{
				MSGameScript.Instance.lastDestroyNoteIdx = this.noteIndex;
			}
			// Destroy is deferred to the end of the frame, so the rest of this method still runs
			// this step.
			Destroy(this.gameObject);
		}
		
		// A pending recolor reapplies brand textures to START pieces and returns, so the skill
		// check waits until the next step.
		if(_isNoteColorChange){
			for(int i = _noteObjList.Count-1; i>=0; i--)
			{
				MSNote note = _note[i];

				if(note.CurrentCategory == MSNote.eCategory.START)
				{
					if(_note.Count == 1) // 하나짜리
					{
						changeNoteSkillColor(_noteObjList[i], _note[i]);
					}else{			
						changeNoteSkillColor(_noteObjList[i], _note[i]);
					}
				}
			}
			_isNoteColorChange = false;
			return;
		}
		
		PRDeck.Skill activeSkill = PRCardSkillManager.Instance.ActiveSkill;
		if(activeSkill == null) return;
		
		// With TargetBrand 0, CHANGE_TIME recolors START pieces in any group whose head brand
		// differs from the effect brand. A nonzero TargetBrand limits this to groups whose head
		// brand equals it. The textures are reapplied on every step while the skill stays active.
		if(activeSkill.Type == PRDeck.Skill.Group.CHANGE_TIME){
			int targetBrand = activeSkill.TargetBrand;
			if(targetBrand == 0 && activeSkill.EffectBrand != _note[0].NoteBrand){
				PR.Brand effBrand = activeSkill.EffectBrand;
				for(int i = _noteObjList.Count-1; i>=0; i--)
				{
					MSNote note = _note[i];
					
					if(note.CurrentCategory == MSNote.eCategory.START)
					{
						if(_note.Count == 1) // 하나짜리
						{
							changeToTargetColorAtTime(_noteObjList[i], effBrand);
						}else{			
							changeToTargetColorAtTime(_noteObjList[i], effBrand);
						}
					}
				}		
			} else if (targetBrand != 0 && activeSkill.EffectBrand != _note[0].NoteBrand && activeSkill.TargetBrand == (int)_note[0].NoteBrand){
				PR.Brand effBrand = activeSkill.EffectBrand;
				for(int i = _noteObjList.Count-1; i>=0; i--)
				{
					MSNote note = _note[i];
					
					if(note.CurrentCategory == MSNote.eCategory.START)
					{
						if(_note.Count == 1) // 하나짜리
						{
							changeToTargetColorAtTime(_noteObjList[i], effBrand);
						}else{			
							changeToTargetColorAtTime(_noteObjList[i], effBrand);
						}
					}
				}				
			}
		}
	}

	void Update()
	{
		ChangeMidStartTime ();
	}

	/// <summary>
	/// Also clears the shared static prefabs, so any surviving or new group refills them through
	/// fillNotePrefabs.
	/// </summary>
	protected void OnDestroy()
	{
            ShortNote = null;
	        LongNote = null;
	        LeftBottomNote = null;
	        RightBottomNote = null;
	        TopLeftNote = null;
	        TopRightNote = null;
	        MidNote = null;
	        EndNote = null;
			_note = null;

        for(int i=0; i<noteChildComp.Count; i++)
        {
            noteChildComp[i] = null;
        }
        for(int i=0; i<_tmpNoteObjList.Count; i++)
        {
            _tmpNoteObjList[i] = null;
        }
			for(int i=0; i<_noteObjList.Count; i++)
			{
				_noteObjList[i] = null;
			}
		_noteObjList = null;
			_tmpNoteObjList = null;
		noteChildComp = null;
			_longNoteStartTouchEff = null;

			for(int i=0; i<noteTextures.Length; i++)
			{
				noteTextures [i] = null;
			}
		anim = null;
	}

	/// <summary>
	/// Reports the whole group as failed. A child calls it when its note has stayed NORMAL past its
	/// EndTime plus the GOOD limit.
	/// </summary>
	public void FailAdjudge()	
	{
		MSGameScript.Instance.FailAdjudge (_note);
	}

	/// <summary>
	/// Forwards a single touched note, not the whole group.
	/// </summary>
	public void TouchedAdjudge(MSNote piece)
	{
		MSGameScript.Instance.TouchedAdjudge (piece);
	}

	
	public void Successdjudge(float selTime)
	{
		MSGameScript.Instance.SuccessAdjudge (_note, selTime, true);
	}

    /// <summary>
    /// Attached to each piece by Start or ChangeMidStartTime. Init runs right after AddComponent,
    /// before Unity calls this Start, which reads piece.
    /// </summary>
    private class MSNoteChildComponent : MonoBehaviour
    {		
		private Texture noteTouchTextures;
		private Texture[] prismLiveTextures;

		private MSNoteComponent comp;
		private MSNote piece;

		private Animator anim;
		private bool isChangedTouchingTextureNormal;
		private bool isChangedTouchingTexturePrismLive;
		private Material material;

		private float tempComboTime;
		private bool successStart;

		/// <summary>
		/// Tints applied by status: dark gray for FAIL, white with zero alpha for SUCCESS and
		/// TOUCHED, opaque white at start.
		/// </summary>
		private Color FailColor = new Color(0.09803922f, 0.09803922f, 0.09803922f);
		private Color SuccessColor = new Color(1f, 1f, 1f, 0f);
		private Color TouchedColor = new Color(1f, 1f, 1f, 0f);
		private Color InitColor = Vector4.one;

		public void Init(MSNoteComponent parent, MSNote piece)
		{
			this.comp = parent;
			this.piece = piece;
		}

		void Start ()
		{
			this.isChangedTouchingTextureNormal = false;
			this.isChangedTouchingTexturePrismLive = false;

            Vector3 pos = transform.localPosition;
            
            // 트랙위치에 거의 근접
            float x = 0;
            
            // Lane x is -2.9 for Left, 0 for Middle and 2.9 for Right; any other Position leaves x
            // at 0.
            switch(piece.Position)
            {
            case (int)MS.Position.Left:
                x = -2.9f;
                break;
            case (int)MS.Position.Middle:
                x = 0.0f;
                break;
            case (int)MS.Position.Right:
                x = 2.9f;
                break;
            }

            pos.x = x;
            transform.localPosition = pos;

			// Reading .material gives this piece its own material instance, so tint and texture
			// changes stay per piece.
			material = GetComponent<MeshRenderer>().material;
			material.color = InitColor;

			this.prismLiveTextures = new Texture[2]; // 0 : normal / 1 : Touching

			// Non-START pieces take three textures from their category's array: index 0 for
			// touching in normal mode, and 1 and 2 for the untouched and touching looks when
			// StageStatusStep is above 0. START pieces only take their Animator.
			switch(piece.CurrentCategory)
			{
			case MSNote.eCategory.START:
				anim = GetComponent<Animator>();
				break;
			case MSNote.eCategory.TR:
				noteTouchTextures = MSGameScript.Instance.TextureTR[0];
				prismLiveTextures[0] = MSGameScript.Instance.TextureTR[1];
				prismLiveTextures[1] = MSGameScript.Instance.TextureTR[2];
				break;
			case MSNote.eCategory.TL:
				noteTouchTextures = MSGameScript.Instance.TextureTL[0];
				prismLiveTextures[0] = MSGameScript.Instance.TextureTL[1];
				prismLiveTextures[1] = MSGameScript.Instance.TextureTL[2];
				break;
			case MSNote.eCategory.LB:
				noteTouchTextures = MSGameScript.Instance.TextureLB[0];
				prismLiveTextures[0] = MSGameScript.Instance.TextureLB[1];
				prismLiveTextures[1] = MSGameScript.Instance.TextureLB[2];
				break;
			case MSNote.eCategory.RB:
				noteTouchTextures = MSGameScript.Instance.TextureRB[0];
				prismLiveTextures[0] = MSGameScript.Instance.TextureRB[1];
				prismLiveTextures[1] = MSGameScript.Instance.TextureRB[2];
				break;
			case MSNote.eCategory.MID:
				noteTouchTextures = MSGameScript.Instance.TextureMID[0];
				prismLiveTextures[0] = MSGameScript.Instance.TextureMID[1];
				prismLiveTextures[1] = MSGameScript.Instance.TextureMID[2];
				break;
			case MSNote.eCategory.END:
				noteTouchTextures = MSGameScript.Instance.TextureEnd[0];
				prismLiveTextures[0] = MSGameScript.Instance.TextureEnd[1];
				prismLiveTextures[1] = MSGameScript.Instance.TextureEnd[2];
				break;
			default:
				break;
			}

			this.successStart = false;
		}


		/// <summary>
		/// The isChanged flags are never cleared, so each touching texture is applied at most once
		/// per piece.
		/// </summary>
		public void touchingLongNoteTextureChange()
		{
			// if Prism-Live Mode
			if(piece!=null && piece.CurrentCategory != MSNote.eCategory.START && MSGameScript.Instance.msGameValueStoreData.StageStatusStep() > 0) 
			{
				if(prismLiveTextures != null && prismLiveTextures[1] != null && !isChangedTouchingTexturePrismLive)
				{
					isChangedTouchingTexturePrismLive = true;
					material.mainTexture = prismLiveTextures[1];
				}
			}else if(piece.CurrentCategory != MSNote.eCategory.START) // if Normal Mode
			{
				if(noteTouchTextures != null && !isChangedTouchingTextureNormal)
				{
					isChangedTouchingTextureNormal = true;
					material.mainTexture = noteTouchTextures;
				}
			}
		}
		
		/// <summary>
		/// Has no effect unless StageStatusStep is above 0, and then reassigns the texture on every
		/// call.
		/// </summary>
		public void normalLongNoteTextureChange()
		{
			// if Prism-Live Mode
			if(piece!=null && piece.CurrentCategory != MSNote.eCategory.START && MSGameScript.Instance.msGameValueStoreData.StageStatusStep() > 0) 
			{
				if(prismLiveTextures != null && prismLiveTextures[0] != null)
				{
					material.mainTexture = prismLiveTextures[0];
				}
			}
		}

		void Update()
		{			
			switch(piece.CurrentStatus){
			case MSNote.eNoteStatus.NORMAL:
				// Checked every frame while the note is NORMAL; FailAdjudge reports the parent's
				// whole list.
				if(MSGameScript.Instance.duration > (piece.EndTime + GameConst.PLAYSCORE_GOOD_LIMIT))
				{
					comp.FailAdjudge();
				}

			break;
			case MSNote.eNoteStatus.TOUCHING:
				if(piece.CurrentCategory == MSNote.eCategory.START)
				{
                    // A HOLD's head piece is hidden while it is touched.
                    if(piece.Type == (int)MS.Type.HOLD)
                    {
					this.gameObject.SetActive(false);
                    }
                    
				}else if(piece.CurrentCategory == MSNote.eCategory.RB
					|| piece.CurrentCategory == MSNote.eCategory.LB)
				{
					material.color = this.TouchedColor;
				}else if(piece.CurrentCategory == MSNote.eCategory.MID)
				{
					// A touched MID keeps its StartTime at the current play time, every frame.
					piece.setStartTime (MSGameScript.Instance.duration);
				}
				break;
			case MSNote.eNoteStatus.SUCCESS:
				material.color = SuccessColor;
					// For a TIP head, start and end are pushed 0.015 s past play time every frame,
					// so while this piece lives its EndTime keeps moving ahead of the parent's
					// removal check. The first such frame reactivates the piece, plays START_01
					// and schedules destruction after 0.15 s.
					if(piece.CurrentCategory == MSNote.eCategory.START && piece.Type == (int)MS.Type.TIP)
					{
						piece.setStartTime (MSGameScript.Instance.duration + 0.015f);
						piece.setEndTime (MSGameScript.Instance.duration + 0.015f);
						if(!successStart)
						{
							this.gameObject.SetActive(true);
							successStart = true;
							anim.SetInteger("NoteStatus", (int)MS.NoteAnim.START_01);
							Destroy(this.gameObject, 0.15f);				
						}
					}				
				break;
			case MSNote.eNoteStatus.FAIL:
				material.color = FailColor;
				break;
			case MSNote.eNoteStatus.TOUCHED:
				material.color = TouchedColor;
			break;
			}
		}

		/// <summary>
		/// Destroying this component also destroys its piece's GameObject.
		/// </summary>
		protected void OnDestroy()
		{
			noteTouchTextures = null;
			if(prismLiveTextures != null)
			{
				for(int i=0; i<prismLiveTextures.Length; i++)
				{
					prismLiveTextures[i] = null;
				}
			}
			comp = null;
			piece = null;
			anim = null;
			material = null;

			Destroy(this.gameObject);
		}

	}
}
