/*
 * Forwards pause, resume and exit UI actions to the matching handlers on the MSGameScript
 * singleton.
 */
using UnityEngine;

public class InputDialog : MonoBehaviour
{
	public void OnPause()
	{
		MSGameScript.Instance.onPause();
	}

	public void OnResume()
	{
		MSGameScript.Instance.onResume();
	}

	public void OnExit()
	{
		MSGameScript.Instance.onExit();
	}
}
