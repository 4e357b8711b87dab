/*
 * Plays the track's AudioClip as directed by MSGameScript.Instance.curSoundStatus, and each frame
 * writes a smoothed playback time back to MSGameScript.Instance.duration. While the status is
 * PLAY, Update starts the clip at duration if it is not playing, and otherwise advances the time
 * estimate; under PAUSE it pauses the source. Every start or pause resets referenceTime to -1, so
 * the next playing frame re-anchors the estimate. The static PauseImmediately and
 * ResumeImmediately act on the MSSound that FindObjectOfType returns.
 */
using System;
using UnityEngine;

public class MSSound : MonoBehaviour
{
    private AudioSource src = null;

    private float lastTime = 0.0f;//이전 프레임의 시간
    private float inputTime = 0.0f;//현재 프레임의 시간

    public string songName = string.Empty;
    public string curSongName = string.Empty;

    public enum SoundStatus
    {
        READY = 0,
        PLAY = 1,
        PAUSE = 2,
        STOP = 3,
    }

    /// <summary>
    /// A value of -1 means there is no anchor yet; otherwise these hold realtimeSinceStartup
    /// readings in milliseconds.
    /// </summary>
    private long referenceTime = -1;
    private long referenceInputTime = -1;

    void Start()
    {
        referenceTime = -1;

        if (null == src)
        {
            src = base.gameObject.AddComponent<AudioSource>();
        }

        src.clip = PRCatalog.Instance.GameData.Track.AudioClip;

    }

    void Update()
    {
        if (MSGameScript.Instance.curSoundStatus == SoundStatus.PLAY)
        {
            if (!src.isPlaying) //not playing
            {
                srcPlay();
            }
            else // use playing
            {
                srcPlayElse();
            }
        }
        else if (MSGameScript.Instance.curSoundStatus == SoundStatus.PAUSE)
        {
            srcPause();
        }
    }

    void srcPause()
    {
        if (src.clip != null && src.isPlaying)
        {
            referenceTime = -1;

            src.Pause();
        }
    }

    void srcPlay()
    {
        referenceTime = -1;

        if (src.clip != null)
        {
            dLog.Debug("play Time : " + MSGameScript.Instance.duration);
            // Starting at duration resumes from the last published time, so playback picks up
            // where the estimate stopped.
            src.time = MSGameScript.Instance.duration;
            src.Play();
            MSGameScript.Instance.musicLength = src.clip.length;
        }
    }

    /// <summary>
    /// Each time src.time changes, the estimate re-anchors on the wall clock and extrapolates from
    /// there, and inputTime is pulled toward that extrapolated audio time by at most 2 ms per
    /// frame. For example, lastTime 10.000 anchored 16 ms ago gives calcAudioTime 10.016; if
    /// inputTime has run on to 10.020, the gap is -0.004, so inputTime becomes 10.018.
    /// </summary>
    void srcPlayElse()
    {
        float audioTime = src.time;
        var ticksTime = (long)(Time.realtimeSinceStartup * 1000);
        if (referenceTime < 0)
        {
            // The first anchor waits until src.time has moved past zero; until then duration
            // simply mirrors src.time.
            if (audioTime > 0.0)
            {
                referenceTime = ticksTime;
                referenceInputTime = ticksTime;
                lastTime = audioTime;
                inputTime = audioTime;
            }
            inputTime = audioTime;
        }
        else
        {
            if (audioTime != lastTime)
            {
                referenceTime = ticksTime;
                lastTime = audioTime;
            }

            var calcAudioTime = lastTime + (ticksTime - referenceTime) / 1000.0f;
            var calcInputTime = inputTime + (ticksTime - referenceInputTime) / 1000.0f;
            var calcTime = calcAudioTime - calcInputTime;
            // Within ±2 ms the estimate snaps to the audio time; a larger gap is closed 2 ms per
            // frame, which keeps the published time from jumping.
            if (-0.002f < calcTime && calcTime < 0.002f)
            {
                inputTime = calcAudioTime;
            }
            else if (calcTime < 0.000f)
            {
                inputTime = calcInputTime - 0.002f;
            }
            else
            {
                inputTime = calcInputTime + 0.002f;
            }
            referenceInputTime = ticksTime;
        }

        MSGameScript.Instance.duration = inputTime;
    }

    void OnDestroy()
    {
        src.Stop();
        src = null;
    }

    public static void PauseImmediately()
    {
        var mss = GameObject.FindObjectOfType<MSSound>();
        if (mss != null)
        {
            mss.referenceTime = -1;
            mss.src.Pause();
        }
    }

    public static void ResumeImmediately()
    {
        var mss = GameObject.FindObjectOfType<MSSound>();
        if (mss != null)
        {
            mss.referenceTime = -1;
            mss.src.Play();
        }
    }
}
