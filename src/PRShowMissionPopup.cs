/*
 * Popup that shows one song's missions through the embedded mission view in PLAYLIST mode. The OK
 * button plays the back sound and removes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

/// <summary>
/// PlayList - show
/// </summary>
public class PRShowMissionPopup : dLayout
{
    /// <summary>
    /// 선택한 곡 정보..
    /// </summary>
    PRTrack _song;

    #region Component
    /// <summary>
    /// Assigned in the inspector; InitSong passes the song to it.
    /// </summary>
    public PRMissionViewComponent missionView;
    #endregion

    public void InitSong(PRTrack song)
    {
        _song = song;

        // Playlist에서는
        missionView.InitView(song, PRMissionViewComponent.ViewType.PLAYLIST, null);
    }

    public void btnOkTouch()
    {
        PRUISound.Instance.playEffect(PRUISound.Effect.Btn_back, 5f);
        PRUI.Instance.removePopup(gameObject);
    }

}
