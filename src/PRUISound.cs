/*
 * Keeps one persistent sound player, created on first use from a Resources prefab, with AudioFx
 * for one-shot effects and AudioBgm for music. Effects and music are picked by enum value used as
 * an index into _effects and _musics, so each array must follow its enum's order. Music is played
 * with PlayOneShot and replayed from a dTimer callback timed to the clip's length, and the
 * Play...Music methods stop the previous _timer before starting their own. The tutorial steps
 * chain clips through _timer and a second _tutorialTimer.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PRUISound : MonoBehaviour
{
    private static PRUISound _instance = null; // singletone
    private dTimer _timer;

    public AudioSource AudioBgm;
    public AudioSource AudioFx;
    public bool isLoginPlayBgm;
    public AudioClip[] _musics;
    public AudioClip[] _effects;

    public static PRUISound Instance
    {
        get
        {
            // After Release destroys the object, Unity's overloaded null check makes _instance
            // compare equal to null, so the next access builds a new one.
            if(_instance == null)
            {
                GameObject pefab = Instantiate(Resources.Load("Prefab/PRUISound")) as GameObject;
                DontDestroyOnLoad(pefab);
                _instance = pefab.GetComponent<PRUISound>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Destroys the whole singleton object, including both audio sources; Instance recreates it
    /// when next used.
    /// </summary>
    public void Release()
    {
        if(_instance != null)
        {
            Destroy(_instance.gameObject);
        }
    }

    #region Effect

    public enum Effect 
    {
        Btn_main,  // 메인 확장 버튼.
        Btn_back,  // 뒤로가기 버튼.
        Btn_sub,  // 서브 버튼.
        Eft_playlist_gamestart, // 게임시작버튼.
        Eft_result_exp , // 결과 exp
        Eft_result_move, // 결과 이동횟수
        Eft_result_rankup, // 결과 다음 단계 문구
        Eft_result_score, // 결과 점수 숫자 올라가는 롤링 사운드
        Eft_evlove_1, // 진화 연출 1
        Eft_evlove_2, // 진화 연출 2
        Eft_deco_rotateCard, // 카드 돌릴 때 (플레잉 카드 포함)
        Eft_deco_prsLv, // 진행도 계산
        Eft_deco_3, // 추가 3카드.
        Eft_deco_bigHit, // 대박 !
        Eft_deco_lvUp, // 카드 진화, 레벨 업
        Eft_deco_touchStone, // 터치 스톤 (개수상관없이)
        Eft_gacha_card_1, // 카드 뽑기 카드 펼치기, 작은 폭죽 모션
        Eft_gacha_card_2, // 카드 펼치기 1번식 클릭
        Eft_gacha_card_3, // SSR 카드 뽑기  
        Eft_gacha_card_4, // SSR 카드 뽑기 
        Eft_gacha_equip, // 펫 장비
        Eft_gacha_rotate, // 도깨비 카드 돌리기
        Eft_Gacha_pet_click_1, // 펫 클릭
        Eft_Gacha_pet_click_2, // 펫 클릭
        Eft_Gacha_pet_click_3, // 펫 클릭
        Eft_Gacha_pet_appear, // 펫 두근두근
        Eft_Gacha_pet_first, // 펫 첫 뽑기
        Eft_Gacha_pet_jump, // 펫 다른 펫 나타날 때
        Eft_Gacha_card_pr, // 카드 뽑기 터치 모션
        Eft_new_stat, // 추가동작 슈퍼 스타 !!
        Eft_pet_equip, // 펫 장비
        Eft_stamp, // 도장찍기
    };

    public void playEffect(Effect effectType)
    {
        playEffect(effectType, 1f);
    }

    public void playEffect(Effect effectType, float volume)
    {
        AudioClip sound = _effects[(int)effectType];
        AudioFx.PlayOneShot(sound,7);
        AudioFx.volume = PlayerPrefs.GetFloat("volume_FX", 1);

    }

    public void StopEffect()
    {
        AudioFx.Stop();
    }
    #endregion

    #region Music
    public enum Music
    {
        BGM_Main,//메인음.
        BGM_Deco,// 데코
        BGM_Gacha_Card,// 카드 뽑기 배경음
        BGM_Gacha_Pet,// 펫 뽑기 배경음
    };

    public void playMusic(Music musicType)
    {
        AudioClip music = _musics[(int)musicType];
        AudioBgm.volume = PlayerPrefs.GetFloat("volume_BGM", 1);
        AudioBgm.PlayOneShot(music,7);
    }
    
    public void PlayDecoMusic()
    {
        // stopMainMusic stops any running timers, and AudioBgm when a music timer was running, so
        // the previous music does not keep re-triggering.
        stopMainMusic();
        AudioClip music = _musics[(int)Music.BGM_Deco];
        playMusic(Music.BGM_Deco);
        if (_timer != null)
        {
            _timer.Stop();
            _timer = null;
        }

        // The callback replays the clip each time the timer fires, standing in for a loop.
        _timer = new dTimer(music.length, true, (int repeatCount, dTimer timer) =>
        {
            playMusic(Music.BGM_Deco);
        });
        StartCoroutine(_timer.Start());
    }

    public void PlayGachaCardMusic()
    {
        stopMainMusic();
        AudioClip music = _musics[(int)Music.BGM_Gacha_Card];
        playMusic(Music.BGM_Gacha_Card);
        if (_timer != null)
        {
            _timer.Stop();
            _timer = null;
        }

        _timer = new dTimer(music.length, true, (int repeatCount, dTimer timer) =>
        {
            playMusic(Music.BGM_Gacha_Card);
        });
        StartCoroutine(_timer.Start());
    }

    public void PlayGachaPetMusic()
    {
        stopMainMusic();
        AudioClip music = _musics[(int)Music.BGM_Gacha_Pet];
        playMusic(Music.BGM_Gacha_Pet);
        if (_timer != null)
        {
            _timer.Stop();
            _timer = null;
        }

        _timer = new dTimer(music.length, true, (int repeatCount, dTimer timer) =>
        {
            playMusic(Music.BGM_Gacha_Pet);
        });
        StartCoroutine(_timer.Start());
    }

    /// <summary>
    /// Steps are expected in order: start_3 stops _tutorialTimer only if an earlier step has
    /// started that timer.
    /// </summary>
    public void PlayTutorialMusic(string step)
    {
        // Steps are compared as exact strings; any other value does nothing.
        if (step == "start_1") //TUTORIAL_START_1
        {
            stopMainMusic();

            AudioClip music = Resources.Load<AudioClip>("Tutorial/tutorial_start_1");
            
            // tutorial_start_1 plays on AudioFx, so stopping AudioBgm does not cut it off.
            AudioFx.PlayOneShot(music, 7);
            
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }
            // Fires one second before tutorial_start_1 ends, then plays tutorial_start_2 on
            // AudioBgm and keeps replaying it through _tutorialTimer.
            _timer = new dTimer(music.length - 1, false, (int repeatCount, dTimer runTimer) =>
               {
                   AudioClip sound = Resources.Load<AudioClip>("Tutorial/tutorial_start_2");

                   AudioBgm.PlayOneShot(sound, 7);
                   _tutorialTimer = new dTimer(sound.length, true, (int repeatCount2, dTimer runTimer2) =>
                      {
                          AudioBgm.PlayOneShot(sound, 7);
                      });
                   StartCoroutine(_tutorialTimer.Start());
               }
                );
            StartCoroutine(_timer.Start());
        }
        else if (step == "start_2") //TUTORIAL_START_2
        {
            AudioClip music = Resources.Load<AudioClip>("Tutorial/tutorial_start_3");
            // The fade runs alongside the new clip; at 7/1.5 volume per second a full-volume track
            // reaches 0 in about 0.21 s, after which the start_2 loop and its timer are stopped.
            StartCoroutine(FadeOutMusic());
            
            AudioFx.PlayOneShot(music, 7);
            
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }
            _timer = new dTimer(music.length - 2, false, (int repeatCount, dTimer timer) =>
            {
                // Volume is reset to 1 because the fade left AudioBgm at or below 0.
                AudioBgm.volume = 1;
                AudioClip sound = Resources.Load<AudioClip>("Tutorial/tutorial_start_4");

                AudioBgm.PlayOneShot(sound, 7);
                // Replays tutorial_start_4 every length minus 4 seconds, so successive copies
                // overlap.
                _tutorialTimer = new dTimer(sound.length - 4, true, (int repeatCount2, dTimer runTimer2) =>
                      {
                          AudioBgm.PlayOneShot(sound, 7);
                      });
                StartCoroutine(_tutorialTimer.Start());
            }
                );
            StartCoroutine(_timer.Start());
        }
        else if (step == "start_3") //TUTORIAL_START_3
        {
            // Ends both tutorial loops before starting tutorial_start_2 again, this time held in
            // _timer so stopMainMusic or the Play...Music methods can end it.
            AudioBgm.Stop();
            if (_tutorialTimer != null) _tutorialTimer.Stop();
            _tutorialTimer = null;
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }

            AudioBgm.volume = 1;
            AudioClip sound = Resources.Load<AudioClip>("Tutorial/tutorial_start_2");
            AudioBgm.PlayOneShot(sound, 7);
            _timer = new dTimer(sound.length, true, (int repeatCount, dTimer timer) =>
            {
                AudioBgm.PlayOneShot(sound, 7);
            });
            StartCoroutine(_timer.Start());
        }
    }

    private System.Collections.IEnumerator FadeOutMusic()
    {
        while (AudioBgm.volume > 0)
        {
            AudioBgm.volume -= Time.deltaTime * 7 /1.5f;
            yield return null;
        }

        AudioBgm.Stop();
        if (_tutorialTimer != null) _tutorialTimer.Stop();
        _tutorialTimer = null;
    }

    public void playMainMusic()
    {
        stopMainMusic();
        AudioClip music = _musics[(int)Music.BGM_Main];
        playMusic(Music.BGM_Main);
        if (_timer != null)
        {
            _timer.Stop();
            _timer = null;
        }
        // Replays 4 seconds before the clip ends; for a 60 s track the next copy starts at 56 s,
        // overlapping the tail.
        _timer = new dTimer(music.length-4, true, (int repeatCount, dTimer timer) =>
        {
            playMusic(Music.BGM_Main);
        });
        StartCoroutine(_timer.Start());
    }

    public void stopMainMusic()
    {
        // AudioBgm is stopped only while a music timer exists; the tutorial timer is cleared
        // separately below.
        if(_timer!=null)
        {
            AudioBgm.Stop();
            _timer.Stop();
            _timer = null;
        }

        if(_tutorialTimer != null)
        {
            _tutorialTimer.Stop();
            _tutorialTimer = null;
        }
    }
    #endregion

    /// <summary>
    /// Holds the repeating tutorial loop so it can run beside the delay kept in _timer;
    /// FadeOutMusic, start_3 and stopMainMusic clear it.
    /// </summary>
    private dTimer _tutorialTimer;
}
