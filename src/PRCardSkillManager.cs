/*
 * Keeps registered card skills and activates at most one at a time through a queue. RollTheDice
 * (random pick plus the skill's own roll) or RollTheGod (first skill, no roll) enqueues a skill
 * and marks it ACTIVE. Time skills expire in Update once MSGameScript.Instance.duration has moved
 * past ApplyTime. Count skills expire in IsActiveSkill after ApplyCount uses. An expired skill
 * stays at the front until DequeueSkill removes it, and ActiveSkill returns null while it does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PRCardSkillManager : MonoBehaviour
{
	private List<PRDeck.Skill>  _list;
	private Queue<PRDeck.Skill>  _activeSkill;

	/// <summary>
	/// Length of the current time skill and the game duration reading taken when it started.
	/// </summary>
	private float _activeTime;
	private float _saveTime;
	
	/// <summary>
	/// Use limit of the current count skill and the uses counted so far.
	/// </summary>
	private int _activeCount;
	private int _saveCount;
	
	private static PRCardSkillManager    instance = null;
	
	// 임시..
	private bool					useTime = true;
	
	private  PRCardSkillManager()
	{	
		_list = new List<PRDeck.Skill>();
		_activeSkill = new Queue<PRDeck.Skill>();
	}
	
	~PRCardSkillManager()
	{		
		_list.Clear();
		_activeSkill.Clear();
	}
	
	/// <summary>
	/// Returns an existing component in the scene, or creates one on a new object named
	/// SkillManager.
	/// </summary>
	public static PRCardSkillManager Instance 
	{
		get
		{
			if ( instance == null)
			{
				instance = FindObjectOfType (typeof(PRCardSkillManager)) as PRCardSkillManager;
				if (instance ==null)
				{
					GameObject go = new GameObject();
					instance = go.AddComponent<PRCardSkillManager>();
					go.name = "SkillManager";
				}
			}
			return instance;
		}
	}
	public Queue<PRDeck.Skill> SkillQueue
	{
		get { return _activeSkill; }
	}
	
	/// <summary>
	/// Only the queue front is checked, so an active skill behind an idle front is not returned.
	/// </summary>
	public PRDeck.Skill ActiveSkill
	{
		get
		{
			if( _activeSkill.Count > 0 )
			{
				PRDeck.Skill activeSkill = _activeSkill.Peek();
				if( activeSkill.CurrentActivity == PRDeck.Skill.Activity.ACTIVE )
				{
					return activeSkill;
				}
			}
			return null;
		}
	}
	
	public void RegistSkill( PRDeck.Skill prCardSkill )
	{
		_list.Add(prCardSkill);
	}

	public bool IsActiveSkill()
	{
		float selTime = 0.0f;
		return IsActiveSkill(ref selTime);
	}
	
	
	/// <summary>
	/// For a count skill, each call adds one use. With ApplyCount 3, calls 1 to 3 return true and
	/// call 4 sets IDLE and returns false. selTime is set to 0 for time skills and
	/// PERFECT_PLAY_COUNT skills.
	/// </summary>
	public bool IsActiveSkill(ref float selTime)
	{
	    // 아직 사용 되고 있다면 적용 시키고 return
		// 시간이냐 갯수냐 판별 
		if(ActiveSkill != null )
		{
			if(useTime == false)
			{
				if(++_saveCount > _activeCount)
				{
					ActiveSkill.CurrentActivity = PRDeck.Skill.Activity.IDLE;
					return false;
				}
				// 타임 리셋..
				if(ActiveSkill.Type == PRDeck.Skill.Group.PERFECT_PLAY_COUNT)
				{ 
					selTime = 0.0f;
				}
			}
			else
			{
				selTime = 0.0f;
			}
			return true;
		}
		return false;
	}
	
	
	public void RollTheDice()
	{	
		// Does nothing while a skill is active or nothing is registered.
		if(ActiveSkill == null && _list.Count > 0 )
		{
			int randomTarget = Random.Range(0, _list.Count);		
			PRDeck.Skill skill = _list[ randomTarget ];
			
			if( skill.RollTheDice())
			{
				_activeSkill.Enqueue(skill);
				
				// 시간
				if( skill.Type == PRDeck.Skill.Group.BOOST_TIME ||
				    skill.Type == PRDeck.Skill.Group.CHANGE_TIME ||
				    skill.Type == PRDeck.Skill.Group.HEAL_TIME ||
				    skill.Type == PRDeck.Skill.Group.PERFECT_PLAY_TIME)
				{
					skill.CurrentActivity = PRDeck.Skill.Activity.ACTIVE;
					_activeTime = skill.ApplyTime;
					
					_saveTime = MSGameScript.Instance.duration;
					useTime = true;
				}
				else
				{
					skill.CurrentActivity = PRDeck.Skill.Activity.ACTIVE;
					_activeCount = skill.ApplyCount;
					_saveCount = 0;
					useTime = false;
				}
			}
		}
	}
	
	
	public void RollTheGod()
	{	
		// Fires only when TutorialStep is not -1, and always takes the first registered skill.
		if( PRAccount.Instance.TutorialStep != -1 && ActiveSkill == null && _list.Count > 0 )
		{
			PRDeck.Skill skill = _list[0];
			_activeSkill.Enqueue(skill);
				
			if( skill.Type == PRDeck.Skill.Group.BOOST_TIME ||
			   skill.Type == PRDeck.Skill.Group.CHANGE_TIME ||
			   skill.Type == PRDeck.Skill.Group.HEAL_TIME ||
			   skill.Type == PRDeck.Skill.Group.PERFECT_PLAY_TIME)
			{
				skill.CurrentActivity = PRDeck.Skill.Activity.ACTIVE;
				_activeTime = skill.ApplyTime;
					
				_saveTime = MSGameScript.Instance.duration;
				useTime = true;
			}
			else
			{
				skill.CurrentActivity = PRDeck.Skill.Activity.ACTIVE;
				_activeCount = skill.ApplyCount;
				_saveCount = 0;
				useTime = false;
			}
		}
	}
	
	public void DequeueSkill()
	{
		if( _activeSkill != null )
		{
			if( _activeSkill.Count > 0 )
			{
				_activeSkill.Dequeue();
	        }
		}
	}
	
	
	void Update()
	{
		if(ActiveSkill != null && useTime)
		{
			float duration = MSGameScript.Instance.duration;
			// Example: ApplyTime 5 started at duration 10, so at 15.1 the gap is 5.1 and the skill
			// goes IDLE.
			if( (duration - _saveTime) > _activeTime )
			{
				ActiveSkill.CurrentActivity = PRDeck.Skill.Activity.IDLE;
			}	
		}
	}
	
	
	void onDestory()
	{
		_list = null;
		_activeSkill = null;
	}
}
