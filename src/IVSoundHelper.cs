/*
 * Routes every game sound through IVManagers.Sound on three channels: background music, short
 * effects, and a speech channel that also carries bird calls, the ball-flight sound and fanfares.
 * Two static flags, BgmOn and EffectOn, gate all playback. Init loads them from IVGameSetting, and
 * GameSettingEvent keeps them current because the static constructor subscribes it to the settings
 * delegate. When EffectOn is false, each effect or speech method stops the speech and effect
 * channels instead of playing. Two endless coroutines serve a shot: one plays occasional bird
 * calls before the shot starts, and the other plays the flight sound until PlayCollisionSound
 * raises the bounce counter that PlayShotEffectSound resets to zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class IVSoundHelper
{
    /// <summary>
    /// Backing value for BgmOn; it is written only through the property, so every change also
    /// starts or stops the music.
    /// </summary>
    private static bool _bgmOn;
    private static bool _effectOn;
    /// <summary>
    /// Counts collisions since the last PlayShotEffectSound. The flight coroutine plays only while
    /// this is 0, so the first bounce ends the flight sound.
    /// </summary>
    private static int _ballBounceCount;

    #region Sound on shotting
    /// <summary>
    /// Endless coroutine polled once a second; the caller has to stop it. On each tick it asks for
    /// a nature sound with a 10 percent chance, but only if the shot has not started, loading has
    /// reached 1 and nothing is playing on the speech channel. That averages about one bird call
    /// every ten idle seconds.
    /// </summary>
    public static IEnumerator CoTrySoundPlayForShotWaitTime(IVShot ivShot)
    {
        while (true)
        {
            if (ivShot != null && !ivShot.m_start && IVUtil._loadingProgressValue >= 1f)
            {
                if (!IsPlayingSpeechSound())
                {
                    PlayRandomNatureSound(10f);
                }
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Endless per-frame coroutine that keeps the ball-flight sound in step with the shot; the
    /// caller has to stop it. The Ball_speed game data value is read once here, so a change made
    /// while the coroutine runs is not seen.
    /// </summary>
    public static IEnumerator CoSoundPlayWhileBallFlight(IVShot ivShot, Camera[] cameras, GameObject ball)
    {
        // The ball must carry a Rigidbody; it is looked up once and reused every frame.
        Rigidbody rb = ball.GetComponent<Rigidbody>();
        float ballSpeed = IVUtil.GetGameData(IVGameData.GameDataEnum.Ball_speed);

        while (true)
        {
            if (ivShot != null && ivShot.m_start)
            {
                Vector3 velocity = rb.velocity;
                // All three must hold: ball speed of at least 10 units per second, no bounce since
                // the shot reset, and a Ball_speed setting of at least 25. If any one fails, the
                // sound is stopped on this frame.
                if (velocity.magnitude >= 10f && _ballBounceCount < 1 && 25f <= ballSpeed)
                {
                    Camera activeCamera = GetActiveCamera(cameras);
                    if(activeCamera != null)
                    {
                        Vector3 cameraPos = activeCamera.transform.position;
                        float distance = Vector3.Distance(ball.transform.position, cameraPos);
                        // Worked numbers: at distance 18 the raw value is 0.9, which clamps to
                        // 0.075; at distance 171 it is exactly 0.05. So the volume only varies
                        // between about 166.5 and 171 units and stays at 0.075 for anything
                        // closer.
                        float volume = Mathf.Clamp(1 - (distance / 180), 0.05f, 0.075f);

                        // Prevents the clip from restarting every frame. The volume stays at the
                        // value computed when playback started.
                        if (!IsPlayBallFlight())
                        {
                            PlayBallFlight(volume);
                        }
                    }
                }
                else
                {
                    // Reached on every frame after the first bounce or once speed drops below 10,
                    // so the flight sound ends within one frame.
                    StopBallFlight();
                }
            }
            else
            {
                // A null shot, or one whose m_start is false, also silences the flight sound.
                StopBallFlight();
            }
            yield return null;
        }
    }

    /// <summary>
    /// Returns the first camera in array order whose own GameObject is active; activeSelf ignores
    /// parent objects. When none is active, the caller neither plays nor stops the sound for that
    /// frame. Array elements must be non-null.
    /// </summary>
    private static Camera GetActiveCamera(Camera[] cameras)
    {
        foreach (Camera cam in cameras)
        {
            if (cam.gameObject.activeSelf)
            {
                return cam;
            }
        }
        return null; // 활성화된 카메라가 없을 경우 null 반환
    }

    #endregion

    /// <summary>
    /// Assigning the flag applies it at once: PlayRandomBgmSound starts a track if the flag is on
    /// and none is playing, or stops the music channel if it is off.
    /// </summary>
    public static bool BgmOn { 
        get => _bgmOn; 
        set
        {
            _bgmOn = value;
            PlayRandomBgmSound();
        }
    }

    /// <summary>
    /// Every assignment stops the speech and effect channels, including one that turns effects on,
    /// so anything currently playing is cut off.
    /// </summary>
    public static bool EffectOn { 
        get => _effectOn; 
        set
        {
            _effectOn = value;
            StopSpeechAndEffect();
        }
    }

    /// <summary>
    /// Runs once, before the first access to any member of the class, so settings changes reach
    /// GameSettingEvent from then on.
    /// </summary>
    static IVSoundHelper()
    {
        IVGameSetting._gameSettingDelegate += GameSettingEvent;
    }

    /// <summary>
    /// Loads both flags from the stored settings. The setters' side effects run here too, so Init
    /// can start the background music.
    /// </summary>
    public static void Init()
    {
        BgmOn = CanSoundPlay(IVGameSetting._background_sound);
        EffectOn = CanSoundPlay(IVGameSetting._sound_effect);
    }

    static void GameSettingEvent(IVGameSetting.GameSettingEnum key, object value)
    {
        switch (key)
        {
            case IVGameSetting.GameSettingEnum.Background_sound:
                // Only the Main scene follows the stored background setting. In any other scene,
                // CanSoundPlay(1) returns false, so music is forced off.
                if(SceneManager.GetActiveScene().name.Equals("Main")) {
                    BgmOn = CanSoundPlay(value);
                } else {
                    BgmOn = CanSoundPlay(1);    // Intro
                }
                break;
            case IVGameSetting.GameSettingEnum.Sound_effect:
                EffectOn = CanSoundPlay(value);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// A setting value of 0 means sound on, and any other int means off. The value must be a boxed
    /// int, because unboxing any other type or null throws.
    /// </summary>
    public static bool CanSoundPlay(object value)
    {
        if ((int)value == 0)
            return true;

        return false;
    }

    #region BACKGROUND
    public static void PlayRandomBgmSound()
    {
        // In the Intro scene this returns without touching the music, even when BgmOn is false.
        if (SceneManager.GetActiveScene().name.Equals("Intro"))
            return;

        if (BgmOn)
        {
            // A track that is already playing is left running, so repeated calls neither restart
            // nor switch the music.
            if (IVManagers.Sound.IsPlaying(IVDefine.Sound.Bgm))
                return;

            try
            {
                List<string> bgmList = new List<string>
                {
                    IVManagers.Data.Sound.bgm_tempo_slow,
                    IVManagers.Data.Sound.bgm_tempo_fast,
                };

                // Random.Range with int bounds excludes the upper bound, so rand is 0 or 1 and
                // each of the two tracks is equally likely.
                int rand = Random.Range(0, bgmList.Count);
                IVManagers.Sound.Play(IVDefine.Sound.Bgm, bgmList[rand], 0.6f, 1f);

            }
            catch (System.Exception e)
            {
                // Any failure while building the list or starting playback is only logged, and the
                // music channel is left as it was.
                Debug.Log(e.StackTrace);
            }
        }
        else
        {
            IVManagers.Sound.Stop(IVDefine.Sound.Bgm);
        }
    }
    #endregion

    #region UI
    public static void PlayMoveCursor()
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlayEffectSoundOnly(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_move_cursor, 0.375f, 1f);
        }
        else
        {
            // Every play method in this class follows the same pattern: with effects off, a call
            // clears the speech and effect channels instead of playing anything.
            StopSpeechAndEffect();
        }
    }

    public static void PlayMenuClick()
    {
        try
        {
            if (EffectOn)
            {
                IVManagers.Sound.PlayMenuClickOnly(IVManagers.Data.Sound.effect_click_menu, 0.375f, 1f);
            }
            else
            {
                StopSpeechAndEffect();
            }            
        }
        catch (System.Exception e)
        {
            Debug.Log(e.StackTrace ?? "");
        }        
    }

    public static void PlayGetPoints()
    {
        if (EffectOn)
        {
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_get_point, 1f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayGameModeChangeDir()
    {
        if (EffectOn)
        {
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_change_dir, 0.375f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }
    #endregion

    #region SHOTTING
    /// <summary>
    /// Chooses bird clips by scene name. The three practice scenes share one set of three clips,
    /// while the Game scene first picks one of two sets and then one clip from it. Volume is random
    /// between 0.03 and 0.075.
    /// </summary>
    public static void PlayRandomNatureSound(float targetPercent)
    {
        if (EffectOn)
        {
            Dictionary<int, List<string>> birdSounds = new Dictionary<int, List<string>>();
            string totalComeOnFilename = string.Empty;

            if (SceneManager.GetActiveScene().name.Equals("DrivingRange"))
            {
                List<string> birdNormal = new List<string>
                {
                IVManagers.Data.Sound.speech_bird1_1,
                IVManagers.Data.Sound.speech_bird1_2,
                IVManagers.Data.Sound.speech_bird1_3,
                };
                birdSounds.Add(0, birdNormal);
                totalComeOnFilename = GetRandomFilename(birdSounds);
            }
            else if (SceneManager.GetActiveScene().name.Equals("Mode_NearPin"))
            {
                List<string> birdNormal = new List<string>
                {
                IVManagers.Data.Sound.speech_bird1_1,
                IVManagers.Data.Sound.speech_bird1_2,
                IVManagers.Data.Sound.speech_bird1_3,
                };
                birdSounds.Add(0, birdNormal);
                totalComeOnFilename = GetRandomFilename(birdSounds);
            }
            else if (SceneManager.GetActiveScene().name.Equals("Mode_Putting"))
            {
                List<string> birdNormal = new List<string>
                {
                IVManagers.Data.Sound.speech_bird1_1,
                IVManagers.Data.Sound.speech_bird1_2,
                IVManagers.Data.Sound.speech_bird1_3,
                };
                birdSounds.Add(0, birdNormal);
                totalComeOnFilename = GetRandomFilename(birdSounds);
            }
            else if (SceneManager.GetActiveScene().name.Equals("Game"))
            {
                List<string> birdNormal = new List<string>
                {
                    IVManagers.Data.Sound.speech_bird2_1,
                    IVManagers.Data.Sound.speech_bird2_2,
                    IVManagers.Data.Sound.speech_bird2_3,
                };
                List<string> birdChirp = new List<string>
                {
                    IVManagers.Data.Sound.speech_bird6_1,
                    IVManagers.Data.Sound.speech_bird6_2,
                    IVManagers.Data.Sound.speech_bird6_3,
                };
                birdSounds.Add(0, birdNormal);
                birdSounds.Add(1, birdChirp);
                // The set is chosen first and the clip second, so each of the six Game clips has a
                // 1 in 2 times 1 in 3, or 1 in 6, chance.
                totalComeOnFilename = GetRandomFilename(birdSounds);
            }


            
            float rand = Random.value;
            float randomVolume = Random.Range(0.03f, 0.075f);

            // targetPercent is a percentage: 10 becomes 0.1 here. Because Random.value lies in [0,
            // 1], about one call in ten plays, 100 or more always plays, and 0 plays only when
            // Random.value is exactly 0.
            if (targetPercent / 100 >= rand)
            {
                IVManagers.Sound.PlaySpeechSoundOnly(IVDefine.Sound.Speech, totalComeOnFilename, randomVolume, 1f);
            }
        } else
        {
            StopSpeechAndEffect();
        }
    }

    /// <summary>
    /// Expects keys 0 to Count-1 with no gaps and a non-empty list under each key. A missing key
    /// leaves birdTypes null, and the next line then throws.
    /// </summary>
    static string GetRandomFilename(Dictionary<int, List<string>> birdSounds)
    {
        int rand = Random.Range(0, birdSounds.Count);
        birdSounds.TryGetValue(rand, out var birdTypes);

        int randPick = Random.Range(0, birdTypes.Count);
        return birdTypes[randPick];
    }

    public static bool IsPlayingSpeechSound()
    {
        return IVManagers.Sound.IsPlaying(IVDefine.Sound.Speech);
    }

    public static void PlayStickBallReady()
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlayEffectSoundOnly(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_ready_zone, 1f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayShotReady()
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlayEffectSoundOnly(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_ready_shot, 0.3f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayBallReady()
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlayEffectSoundOnly(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_ready, 1f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayShotEffectSound(float speed = 1f)
    {
        // Call this at the start of each shot. Zeroing the bounce counter lets
        // CoSoundPlayWhileBallFlight play the flight sound again.
        BallBounceCount = 0;
    }

    public static void PlayBunkerShot()
    {
        if (EffectOn)
        {
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_blow_bunker_shot, 1f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayBallFlight(float volume = 1f)
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlaySpeechSoundOnly(IVDefine.Sound.Speech, IVManagers.Data.Sound.speech_ball_flight, volume, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayDatamodeResult()
    {
        if (EffectOn)
        {
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.datamode_result, 1f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static bool IsPlayBallFlight()
    {
        return IVManagers.Sound.IsPlaySpeechSound(IVDefine.Sound.Speech, IVManagers.Data.Sound.speech_ball_flight);
    }

    public static void StopBallFlight()
    {
        IVManagers.Sound.StopBallFlightSound();
    }
    #endregion

    #region IN HOLE
    public static void PlayHoleIn()
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlayEffectSoundOnly(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_hole_in, 0.075f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayPerfect()
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlayEffectSoundOnly(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_perfect, 0.525f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayGood()
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlayEffectSoundOnly(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_good, 0.525f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }
    #endregion

    #region COLLISION
    public static int BallBounceCount
    {
        get => _ballBounceCount;
        set => _ballBounceCount = value;
    }

    public static void PlayCollisionSound(int hitMask, GameObject ball, Camera camera)
    {
        // The counter is incremented before the effects check, so bounces are counted even with
        // effects muted, and the flight coroutine still stops its sound at first contact.
        _ballBounceCount++;

        if (EffectOn)
        {        
            float distance = Vector3.Distance(ball.transform.position, camera.transform.position);

            // Declaring variables for volume control
            float minVolume = 0.075f;
            float maxVolume = 0.75f;
            // Volume rises with ball speed relative to camera distance, and Mathf.Lerp clamps t to
            // the range 0 to 1. Example: speed 20 at distance 40 gives t = 0.5, so volume = 0.075
            // + 0.5 × 0.675 = 0.4125. Any speed at or above the distance gives 0.75.
            float complexVolume = Mathf.Clamp(Mathf.Lerp(minVolume, maxVolume, ball.GetComponent<Rigidbody>().velocity.magnitude / distance), minVolume, maxVolume);

            switch (hitMask)
            {
                // Fairway and in-green hits share the green clip, which is passed as a delegate
                // through SendAgentCollisionSound.
                case IVDefine.Layer.Fairway_Mask:
                case IVDefine.Layer.Ingreen_Hole_Mask:
                    SendAgentCollisionSound(complexVolume, PlayCollisionGreen);
                    break;
                case IVDefine.Layer.Rough_Mask:
                case IVDefine.Layer.RoughBottom_Mask:
                    PlayCollisionRough(complexVolume);
                    break;
                case IVDefine.Layer.Bunker_Mask:
                    PlayCollisionBunker(complexVolume);
                    break;
                // Hits on this edge layer count as a bounce but make no sound.
                case IVDefine.Layer.DREdge_Mask:
                    break;
                case IVDefine.Layer.Rock_Mask:
                    PlayCollisionRockOrRoad(complexVolume);
                    break;
                case IVDefine.Layer.OB_Mask:
                    // OB hits ignore the computed volume and always play the water clip at the
                    // minimum of 0.075.
                    complexVolume = 0.075f;
                    PlayCollisionWater(complexVolume);
                    break;
                case IVDefine.Layer.Tree_Mask:
                    PlayCollisionTree(complexVolume);
                    break;
                case IVDefine.Layer.Tree_Falling_Mask:
                    PlayCollisionLeaf(complexVolume);
                    break;
                case IVDefine.Layer.Cart_Road_Mask:
                case IVDefine.Layer.Pillar_Mask:
                case IVDefine.Layer.Deco_Mask:
                    PlayCollisionRockOrRoad(complexVolume);
                    break;
                default:
                    break;
            }   
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    private static void SendAgentCollisionSound(float volume, System.Action<float> playCollisionSound)
    {
        playCollisionSound?.Invoke(volume);
    }

    public static void PlayCollisionGreen(float volume = 1f)
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlayEffectSoundOnly(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_collision_green, volume, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayCollisionFairway(float volume = 1f)
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlayEffectSoundOnly(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_collision_fairway, volume, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayCollisionRough(float volume = 1f)
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlayEffectSoundOnly(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_collision_rough, volume, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayCollisionBunker(float volume = 1f)
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlayEffectSoundOnly(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_collision_bunker, volume, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayCollisionRockOrRoad(float volume = 1f)
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlayEffectSoundOnly(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_collision_rock_road, volume, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayCollisionTree(float volume = 1f)
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlayEffectSoundOnly(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_collision_tree, volume, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayCollisionLeaf(float volume = 1f)
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlayEffectSoundOnly(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_collision_leaf, volume, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayCollisionWater(float volume = 1f)
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlayEffectSoundOnly(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_collision_water, volume, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayOb(float volume = 2f)
    {
        if (EffectOn)
        {
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_ob, 0.75f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayHazard()
    {
        if (EffectOn)
        {
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_hazard, 0.75f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayFairway()
    {
        if (EffectOn)
        {
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_fairway, 0.75f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayRough()
    {
        if (EffectOn)
        {
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_rough, 0.75f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayBunker()
    {
        if (EffectOn)
        {
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_bunker, 0.75f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }
    #endregion

    #region SCOREBOARD
    /// <summary>
    /// Must be run with StartCoroutine. Par-or-better results play at once, over-par results wait
    /// one second first, and unknown strings play nothing.
    /// </summary>
    public static IEnumerator PlayScoreSound(string score)
    {
        if (EffectOn)
        {
            switch (score)
            {
                case "PAR":
                    PlayScorePar();
                    break;
                case "BIRDIE":
                    PlayScoreBirdie();                    
                    break;
                case "EAGLE":
                    PlayScoreEagle();
                    break;
                case "ALBATROSS":
                    PlayScoreAlbatross();
                    break;
                case "HOLE IN ONE":
                    PlayScoreHoleInOne();
                    break;
                case "BOGEY":
                    yield return IVUtil.YieldInstructionCache.WaitForSeconds(1f);
                    PlayScoreBogey();
                    break;
                case "DOUBLE BOGEY":
                    yield return IVUtil.YieldInstructionCache.WaitForSeconds(1f);
                    PlayScoreDoubleBogey();
                    break;
                case "TRIPLE BOGEY":
                    yield return IVUtil.YieldInstructionCache.WaitForSeconds(1f);
                    PlayScoreTripleBogey();
                    break;
                case "QUADRUPLE BOGEY":
                    yield return IVUtil.YieldInstructionCache.WaitForSeconds(1f);
                    // After the one-second wait, this waits two more seconds (three in total) and
                    // calls the method by name through MonoBehaviour.Invoke. Unity looks that name
                    // up on the class of IVManagers.Instance, not on this static class.
                    IVManagers.Instance.Invoke("PlayScoreQuardrupleBogey", 2f);
                    break;
                case "DOUBLE PAR":
                    yield return IVUtil.YieldInstructionCache.WaitForSeconds(1f);
                    PlayScoreDoublepar();
                    break;
                default:
                    break;
            }
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayScorePar()
    {
        if (EffectOn)
        {
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_score_par, 0.225f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayScoreBirdie()
    {
        if (EffectOn)
        {
            // The speech-channel fanfare is layered under the effect clip. Eagle, albatross and
            // hole-in-one all reuse the eagle fanfare.
            PlayFanfareBirdie();
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_score_birdie, 0.225f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayScoreEagle()
    {
        if (EffectOn)
        {
            PlayFanfareEagle();
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_score_eagle, 0.225f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayScoreAlbatross()
    {
        if (EffectOn)
        {
            PlayFanfareEagle();
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_score_albatross, 0.15f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayScoreHoleInOne()
    {
        if (EffectOn)
        {
            PlayFanfareEagle();
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_score_holeinone, 0.75f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayScoreBogey()
    {
        if (EffectOn)
        {
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_score_bogey, 0.75f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayScoreDoubleBogey()
    {
        if (EffectOn)
        {
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_score_double_bogey, 0.75f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }
    public static void PlayScoreTripleBogey()
    {
        if (EffectOn)
        {
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_score_triple_bogey, 0.75f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayScoreQuardrupleBogey()
    {
        if (EffectOn)
        {
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_score_quardruple_bogey, 0.75f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayScoreDoublepar()
    {
        if (EffectOn)
        {
            IVManagers.Sound.Play(IVDefine.Sound.Effect, IVManagers.Data.Sound.effect_score_doublepar, 0.75f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayFanfareBirdie()
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlaySpeechSoundOnly(IVDefine.Sound.Speech, IVManagers.Data.Sound.speech_fanfare_birdie, 0.075f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayFanfareEagle()
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlaySpeechSoundOnly(IVDefine.Sound.Speech, IVManagers.Data.Sound.speech_fanfare_eagle, 0.075f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    public static void PlayFanfareVictory()
    {
        if (EffectOn)
        {
            IVManagers.Sound.PlaySpeechSoundOnly(IVDefine.Sound.Speech, IVManagers.Data.Sound.speech_fanfare_victory, 0.15f, 1f);
        }
        else
        {
            StopSpeechAndEffect();
        }
    }
    #endregion

    /// <summary>
    /// With effects on, everything the manager controls is stopped. With effects off, only speech
    /// and effects stop, so the background music keeps playing.
    /// </summary>
    public static void StopAll()
    {
        if (EffectOn)
        {
            IVManagers.Sound.StopAll();
        }
        else
        {
            StopSpeechAndEffect();
        }
    }

    /// <summary>
    /// Shared by every effect-off branch and by the EffectOn setter; it never touches the music
    /// channel.
    /// </summary>
    private static void StopSpeechAndEffect()
    {
        IVManagers.Sound.Stop(IVDefine.Sound.Speech);
        IVManagers.Sound.Stop(IVDefine.Sound.Effect);
    }
}
