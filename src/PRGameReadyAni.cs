/*
 * Plays the opening rail intro once. IsReady is set in Start, so the first Update places RailRail
 * at z -63, tweens it to z 0 over 2 s, starts the particles, and plays the ready sound 0.2 s
 * later. iTween then calls EndAnim, which clears IsReady, stops the intro particles and starts the
 * rail animation. 1.4 s later it hides EffectParticle2 and moves the sound status to PLAY.
 */
using UnityEngine;

public class PRGameReadyAni : MonoBehaviour {

	public GameObject RailRail;
	public ParticleSystem EffectParticle;
	public ParticleSystem EffectParticle1;
	public ParticleSystem EffectParticle2;
	private PRGameRailAnimation railAnim;

	public AudioClip readySound;

	public bool IsReady;

	private int state;

	Vector3 pos;
	Vector3 pos1;
	Vector3 pos2;

	// Use this for initialization
	void Start () 
	{		
		EffectParticle.gameObject.SetActive(false);
		IsReady = true;
		state = 1;
		RailRail.SetActive(false);
		railAnim = RailRail.GetComponent<PRGameRailAnimation>();
		pos = new Vector3(0, -1.2f, -63);
		pos1 = new Vector3(0, -1.2f, 00);
		pos2 = new Vector3(0, -1.2f, 65);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(IsReady && state != 0)
		{
			RailRail.SetActive(true);
			EffectParticle.gameObject.SetActive(true);

			// state is only set here and in Start, so the intro cannot replay even if IsReady is
			// set again.
			state = 0;
			RailRail.transform.position = pos;
			iTween.MoveTo(RailRail, iTween.Hash("oncompletetarget", gameObject, "oncomplete", "EndAnim", "position", pos1, "time", 2.0f, "easetype", iTween.EaseType.easeInExpo));
			
			EffectParticle.Play();
			EffectParticle1.Play();

			//ready sound 추가 0.2초 딜레이
			StartCoroutine(dTimer.Start(0.2f, false, (repeatCount, runTimer) =>  
			                            { 

				audio.PlayOneShot(readySound, 0.3f);
				
			}));		
		}
	}

	public void StartAnim()
	{
		
	}
	
	public void EndAnim()
	{
		IsReady = false;
		EffectParticle.gameObject.SetActive(false);
		EffectParticle.Stop();
		EffectParticle1.gameObject.SetActive(false);
		EffectParticle1.Stop();
		railAnim.StartAnim();		

		EffectParticle2.Play();

		StartCoroutine(dTimer.Start(1.4f, false, (repeatCount, runTimer) =>  
		{ 
			EffectParticle2.gameObject.SetActive(false);
			EffectParticle2.Stop();

			// A paused status is left as it is, so sound does not resume while the game is paused.
			if(MSGameScript.Instance.curSoundStatus != MSSound.SoundStatus.PAUSE)
			{		
				MSGameScript.Instance.curSoundStatus = MSSound.SoundStatus.PLAY;
			}
		}));
	}

	void OnDestroy(){
		RailRail = null;
		EffectParticle = null;
		EffectParticle1 = null;
		EffectParticle2 = null;
		readySound = null;
		railAnim = null;
	}
}
