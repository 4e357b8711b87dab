/*
 * Fills a progress image while game data loads, then switches to the game scene. The Start
 * coroutine may first swap in tutorial data, then loads notes, audio and textures in turn. It
 * yields one frame after each so Update can draw fills of 0.33, 0.66 and 1.0.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class MSGameLoadingScene : dScene 
{

	public Image			imgProgress;

	protected override void 					Active()
	{
	}

	private float percentage;

	private MSStoreData _storeData;

	IEnumerator Start()
	{
		if ( PRAccount.Instance.TutorialStep != -1 )
		{
			// Only tutorial step 2 replaces the game data; other steps use whatever GameData
			// already holds.
			switch ( PRAccount.Instance.TutorialStep )
			{
			case 2:
				PRCatalog.Instance.DeserializeGame("tutorial");
				break;
			}
		}
		_storeData = PRCatalog.Instance.GameData;

		percentage = 0.0f;

		_storeData.LoadNote();
		percentage = 0.33f;

		yield return null;

		_storeData.LoadAudio();
		percentage = 0.66f;

		yield return null;

		_storeData.LoadTexture();
		percentage = 1.0f;

		yield return null;

		PlayGame();
	}

	private void PlayGame()
	{
		Application.LoadLevel("PRGameScene");
	}

	void						Update()
	{
		imgProgress.fillAmount = percentage;
	}

	void						OnDestroy()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}
}
