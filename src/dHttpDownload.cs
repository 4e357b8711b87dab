/*
 * Download progress screen: callers write Percentage as a 0–1 fraction, and every Update copies it
 * to the filled image and to the label. Awake binds three canvases to the main camera, and Start
 * hides the children for one frame before showing them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class dHttpDownload : MonoBehaviour
{
	public Image ProgressSprite;
	public Text ProgressText;
	public float Percentage;
	
	public Canvas Particle;
	public Canvas UI;
	public Canvas Background;
	
	public RectTransform Panel;
	
	void Awake()
	{
		Percentage = 0.0f;
		ProgressText.text = "0%";
		
		Particle.worldCamera = Camera.main;
		UI.worldCamera = Camera.main;
		Background.worldCamera = Camera.main;
	}
	
	void OnDestroy()
	{
	}
	
	IEnumerator Start()
	{
		setActiveForChild(false);

		yield return null;
		setActiveForChild(true);
	}
	
	void setActiveForChild( bool isVisible )
	{
		for( int i = 0 ; i < transform.childCount ; i++ )
		{
			transform.GetChild(i).gameObject.SetActive(isVisible);
		}
	}
	
	void Update()
	{
		ProgressSprite.fillAmount = Percentage;
		// Two decimals: a Percentage of 0.4567 shows "45.67%", and 1 shows "100.00%".
		ProgressText.text = string.Format("{0:F2}%", Percentage*100.0f );
	}
}
