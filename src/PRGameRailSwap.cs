/*
 * Switches the visible rail between RailNormal and RailPrism when IsPrism changes. state remembers
 * the mode last started (1 for normal, 0 for prism), so Update starts a transition only once per
 * change. During a transition both rails are shown, particles play, and iTween moves RailPrism,
 * then calls EndAnim on this object when it finishes. EndAnim stops the transition particles,
 * starts the prism rail animation, leaves only the rail matching IsPrism active, and plays
 * EffectParticle2 for one second.
 */
using UnityEngine;

public class PRGameRailSwap : MonoBehaviour {

	public GameObject RailPrism;
	public GameObject RailNormal;
	public ParticleSystem EffectParticle;
	public ParticleSystem EffectParticle1;
	public ParticleSystem EffectParticle2;
	private PRGameRailAnimation prismAnim;
	private PRGameRailAnimation normalAnim;

	public bool IsPrism = false;

	private int state;

	Vector3 pos;
	Vector3 pos1;
	Vector3 pos2;

	// Use this for initialization
	void Start () 
	{
		EffectParticle.gameObject.SetActive(false);
		IsPrism = false;
		state = 1;

		RailPrism.SetActive(false);
		RailNormal.SetActive(true);
		prismAnim = RailPrism.GetComponent<PRGameRailAnimation>();
		normalAnim = RailNormal.GetComponent<PRGameRailAnimation>();
		
		pos = new Vector3(0, -1.1f, -74);
		pos1 = new Vector3(0, -1.1f, 00);
		pos2 = new Vector3(0, -1.1f, 65);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(IsPrism && state != 0)
		{
			RailPrism.SetActive(true);
			RailNormal.SetActive(true);
			EffectParticle.gameObject.SetActive(true);
			state = 0;
			// Entering prism mode, RailPrism is placed behind at z -74 and slides in to z 0 over
			// 1.5 s with an exponential ease-in.
			RailPrism.transform.position = pos;
			EffectParticle.gameObject.SetActive(true);
			EffectParticle.Play();
			EffectParticle1.gameObject.SetActive(true);
			EffectParticle1.Play();			
			iTween.MoveTo(RailPrism, iTween.Hash("oncompletetarget", gameObject, "oncomplete", "EndAnim", "position", pos1, "time", 1.5f, "easetype", iTween.EaseType.easeInExpo));
		}

		if(!IsPrism && state != 1)
		{
			RailPrism.SetActive(true);
			RailNormal.SetActive(true);
			EffectParticle.gameObject.SetActive(true);
			state = 1;
			// Leaving prism mode, RailPrism moves on from where it is to z 65, and the normal rail
			// becomes the only one shown in EndAnim.
			iTween.MoveTo(RailPrism, iTween.Hash("oncompletetarget", gameObject, "oncomplete", "EndAnim", "position", pos2, "time", 1.5f, "easetype", iTween.EaseType.linear));
			EffectParticle.gameObject.SetActive(true);
			EffectParticle.Play();
			EffectParticle1.gameObject.SetActive(true);
			EffectParticle1.Play();			
			iTween.MoveTo(RailPrism, iTween.Hash("oncompletetarget", gameObject, "oncomplete", "EndAnim", "position", pos2, "time", 1.5f, "easetype", iTween.EaseType.linear));
		}
	}

	public void StartAnim()
	{

	}

	public void EndAnim()
	{
		EffectParticle.gameObject.SetActive(false);
		EffectParticle.Stop();
		EffectParticle1.gameObject.SetActive(false);
		EffectParticle1.Stop();
		prismAnim.StartAnim();
		// IsPrism is read when the tween ends, so a flip during the 1.5 s tween picks the rail for
		// the newer value.
		if(IsPrism)
		{
			RailPrism.SetActive(true);
			RailNormal.SetActive(false);
		}
		else
		{
			RailPrism.SetActive(false);
			RailNormal.SetActive(true);
		}

		EffectParticle2.gameObject.SetActive(true);
		EffectParticle2.Play();

		// One-shot timer: after 1 s it hides and stops EffectParticle2.
		dTimer particleTimer = new dTimer(1.0f, false, (repeatCount, timer) => 
		{
			//particle 꺼주기
			EffectParticle2.gameObject.SetActive(false);
			EffectParticle2.Stop();
		});
		StartCoroutine(particleTimer.Start());
	}

	void OnDestroy(){
		RailPrism = null;
		RailNormal = null;
		EffectParticle = null;
		EffectParticle1 = null;
		EffectParticle2 = null;
		prismAnim = null;
		normalAnim = null;
	}
}
