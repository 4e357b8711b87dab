/*
 * Application lifecycle singleton that loads cached game info from a writable JSON file on wake.
 * It hands the getgameinfo object to the account, shop, deck and catalog singletons and sets the
 * two CDN bases. On start it clears pending Android local notifications and logs in automatically
 * when no login has happened yet and the tutorial step is -1. On stop it schedules a stamina-full
 * reminder while stamina is below its maximum.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.IO;

public class MSApplication : dApplication
{
	private const string PREF_LOCAL_NOTIFY = "pref_local_notify";

	/// <summary>
	/// Creates into the base class's shared instance slot, so dApplication and MSApplication hand
	/// out the same object.
	/// </summary>
	public static new MSApplication Instance
	{
        get
        {
            if(dApplication.instance == null){
                dApplication.instance = new MSApplication();
            }
            return (MSApplication)dApplication.instance;
        }
	}
	
	public MSApplication()
	{
		
	}
	
	public override void Awake()
	{
		base.Awake ();

		dLog.Debug ("MSApplication Awake");
        RefreshData();
	}
    private bool _refreshData = false;
    /// <summary>
    /// True until RefreshData has read the cached file completely.
    /// </summary>
    public bool RequireAssetDownload()
    {
        return _refreshData ? false : true;
    }
	public virtual void RefreshData()
	{
        dLog.Debug("Application - RefreshData");

        try
        {
            String path = dUtils.GetWritablePath(MS.AssetPath);
            // A missing file returns early and leaves _refreshData false, so RequireAssetDownload
            // keeps reporting true.
            if (!File.Exists(path))
                return;

            using (StreamReader reader = File.OpenText(path))
            {
                using (JsonTextReader jsonreader = new JsonTextReader(reader))
                {
                    JObject info = (JObject)JToken.ReadFrom(jsonreader);

                    MSAccount.Instance.RefreshData(info["data"]["getgameinfo"].Value<JObject>());

                    MSShop.Instance.RefreshData(info["data"]["getgameinfo"].Value<JObject>());

                    MSDeck.Instance.RefreshData(info["data"]["getgameinfo"].Value<JObject>());

                    MSCatalog.Instance.RefreshData(info["data"]["getgameinfo"].Value<JObject>());

                    MS.CDN = info["data"]["getgameinfo"]["cdn"].Value<string>();

                    MS.ASSET_CDN = info["data"]["getgameinfo"]["asset_cdn"].Value<string>();
                }
            }
            // Reached only when every read above succeeded; an exception skips it and is only
            // logged.
            _refreshData = true;
        }
        catch(Exception e)
        {
            dLog.Warning(e);
        }
	}

	public override void OnStart ()
	{
        SA_Singleton<AndroidNotificationManager>.instance.CancelAllLocalNotifications ();

        if (!MSAccount.Instance.IsFirstLogin() && PRAccount.Instance.TutorialStep == -1) {
			MSAccount.Instance.Login (null);
		}

		base.OnStart ();
	}

	public override void OnStop ()
	{
		base.OnStop ();

		if (MSAccount.Instance.MaximalStamina > MSAccount.Instance.CurrentStamina) {
			long remain = MSAccount.Instance.RemainStamina - MSAccount.Instance.RealTime;
            string str = "スタミナフルチャージ！メンバー達が待ってるよ！";
			string title = "プリシェイ";
            // The delay has a floor of 1800. If RealTime is already past maxDate, remain is
            // negative and becomes 1800.
            if (remain < 1800) {
				remain = 1800;
			}

            SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification(title, str, (int)remain);
		}
	}
}
