/*
 * Builds a persistent @SoundRoot hierarchy with one main AudioSource per Sound type, pools of 30
 * speech and 30 effect sources, and a dedicated menu-click source. Play routes by type to the main
 * sources. The "Only" methods match the path against fixed name lists to pick a pool slot, so each
 * listed clip has its own source and cannot restart over itself. Non-Bgm clips load through
 * IVManagers.Resource and are cached by path. Init must run before any play or stop call.
 */
using System.Collections.Generic;
using UnityEngine;

public class IVSoundManagerEx
{
    // 풀링할 오디 오소스 배열
    AudioSource[] _audioSources = new AudioSource[(int)IVDefine.Sound.MaxCount];
    /// <summary>
    /// A pool slot is chosen by the position of the matching name in GetIndexSpeech or
    /// GetIndexEffect. Those lists hold 22 and 27 names, so the later slots stay unused.
    /// </summary>
    private AudioSource[] _speechAudioSources = new AudioSource[30];
    private AudioSource[] _effectAudioSources = new AudioSource[30];

    // 오디오 클립 보관 Dictionary
    Dictionary<string, AudioClip> _audioClips = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Used only by PlayMenuClickOnly; Stop and StopAll never touch it.
    /// </summary>
    private AudioSource _onlyMenuClickAudioSource;
    GameObject _soundRoot;

    // SoundManager 초기화
    public void Init()
    {
        // Setup runs only while _soundRoot is unset. Sources are created only when the root is
        // created here; an existing @SoundRoot found by name is reused as is.
        if (_soundRoot == null)
        {
            _soundRoot = GameObject.Find("@SoundRoot");
            if (_soundRoot == null)
            {
                _soundRoot = new GameObject { name = "@SoundRoot" };
   
				// Object here is UnityEngine.Object; the root and all child sources survive scene
				// loads.
				Object.DontDestroyOnLoad(_soundRoot);

                string[] soundNames = System.Enum.GetNames(typeof(IVDefine.Sound));
                // The last enum name is skipped. One child GameObject and main source are created
                // for each earlier name, stored at that name's position.
                for (int i = 0; i < soundNames.Length - 1; i++)
                {
                    GameObject go = new GameObject { name = soundNames[i] };
                    _audioSources[i] = go.AddComponent<AudioSource>();
                    go.transform.parent = _soundRoot.transform;

                    // The Speech and Effect children also parent their pools, and the Effect child
                    // parents the menu click source.
                    if (i == (int)IVDefine.Sound.Speech)
                    {
                        for (int j = 0; j < _speechAudioSources.Length; j++)
                        {
                            GameObject speechGo = new GameObject { name = $"SpeechAudioSource_{j + 1}" };
                            _speechAudioSources[j] = speechGo.AddComponent<AudioSource>();
                            speechGo.transform.parent = go.transform;
                        }

                    }
                    else if (i == (int)IVDefine.Sound.Effect)
                    {
                        GameObject effectClickGo = new GameObject { name = $"MenuEffectAudioSource" };
                        _onlyMenuClickAudioSource = effectClickGo.AddComponent<AudioSource>();
                        effectClickGo.transform.parent = go.transform;

                        for (int j = 0; j < _effectAudioSources.Length; j++)
                        {
                            GameObject effectGo = new GameObject { name = $"EffectAudioSource_{j + 1}" };
                            _effectAudioSources[j] = effectGo.AddComponent<AudioSource>();
                            effectGo.transform.parent = go.transform;
                        }
                    }

                }
                // Only the Bgm source loops.
                _audioSources[(int)IVDefine.Sound.Bgm].loop = true;    // Bgm 재생기는 무한 루프 재생 옵션
            }
        }
    }

    public void Clear()
    {
        // Stops the main sources only, leaving the pools playing. It also empties the clip cache,
        // so later requests reload from resources.
        foreach (AudioSource audioSource in _audioSources)
        {
            audioSource.Stop();
        }
        _audioClips.Clear();
    }
    // 음계 수치 조정(배속용)
    public void SetPitch(IVDefine.Sound type, float pitch = 1.0f)
    {
        AudioSource audioSource = _audioSources[(int)type];
        if (audioSource == null)
            return;

        audioSource.pitch = pitch;
    }
    public void PauseBgm()
    {
        var audioSource = _audioSources[(int)IVDefine.Sound.Bgm];
        if (audioSource.isPlaying)
        {
            audioSource.Pause();
        }
    }

    public void ResumeBgm()
    {
        var audioSource = _audioSources[(int)IVDefine.Sound.Bgm];
        if (audioSource != null)
            audioSource.UnPause();
    }
    // path : 풀 경로, 오디오 재생 함수
    public bool Play(IVDefine.Sound type, string path, float volume = 1.0f, float pitch = 1.0f)
    {
        if (string.IsNullOrEmpty(path))
            return false;

        AudioSource audioSource = _audioSources[(int)type];

        // 경로에 Sound 포함되지 않았으면 Sound 경로 붙여줌
        if (path.Contains("Sound/") == false)
            path = $"Sound/{path}";

        // Volume is applied before the type check, so it changes even when loading fails and false
        // is returned.
        audioSource.volume = volume;

        if (type == IVDefine.Sound.Bgm)
        {
            // Bgm loads through the resource manager on every call and bypasses the clip cache.
            AudioClip audioClip = IVManagers.Resource.Load<AudioClip>(path);
            if (audioClip == null)
                return false;

            if (audioSource.isPlaying)
                audioSource.Stop();

            audioSource.clip = audioClip;
            audioSource.pitch = pitch;
            audioSource.Play();
            return true;
        }
        else if (type == IVDefine.Sound.Effect)
        {
            AudioClip audioClip = GetAudioClip(path);
            if (audioClip == null)
                return false;

            audioSource.pitch = pitch;
            // PlayOneShot lets effects overlap on the main Effect source instead of replacing its
            // clip.
            audioSource.PlayOneShot(audioClip);
            return true;
        }
        else if (type == IVDefine.Sound.Speech)
        {
            AudioClip audioClip = GetAudioClip(path);
            if (audioClip == null)
                return false;

            // Speech stops and replaces whatever the main Speech source was playing.
            if (audioSource.isPlaying)
                audioSource.Stop();

            audioSource.clip = audioClip;
            audioSource.pitch = pitch;
            audioSource.Play();
            return true;
        }

        // Any other type returns false without playing.
        return false;
    }

    public bool PlayEffectSoundOnly(IVDefine.Sound type, string path, float volume = 1.0f, float pitch = 1.0f)
    {
        // Plays a listed effect on its own pool slot. The slot is found from the raw path before
        // the Sound/ prefix is added, and paths not in the effect list return false.
        if (string.IsNullOrEmpty(path))
            return false;

        int idx = GetIndexEffect(path);    // 채점 사운드일경우 해당 인덱스 값, 아니면 -1 반환 (채점사운드는 중복채생 불가하기 때문에 따로 관리)
        if (idx == -1)
            return false;

        AudioSource audioSource = _effectAudioSources[idx];

        // 경로에 Sound 포함되지 않았으면 Sound 경로 붙여줌
        if (path.Contains("Sound/") == false)
            path = $"Sound/{path}";

        // Returns false unless type is Effect, even though a slot was already chosen.
        if (type == IVDefine.Sound.Effect)
        {
            AudioClip audioClip = GetAudioClip(path);
            if (audioClip == null)
                return false;

            // 사운드 재생중일 경우 추가 재탭에 의한 사운드 재생하지 않음
            if (!audioSource.isPlaying)
            {
                // A slot that is still playing ignores the request, yet the method still returns
                // true, so the same effect never stacks on itself.
                audioSource.volume = volume;
                audioSource.clip = audioClip;
                audioSource.pitch = pitch;
                audioSource.PlayOneShot(audioClip);
            }
         

            return true;
        }

        return false;
    }
    private int GetIndexEffect(string path)  // 채점 사운드일 경우 해당 인덱스 반환, 아닐경우 -1 반환
    {
        // Matches by substring and returns the first hit, so list order decides the slot when one
        // name is contained in another. The array is rebuilt from IVManagers.Data on each call.
        string[] effectSoundPaths =
        {
            IVManagers.Data.Sound.effect_ready_zone,
            IVManagers.Data.Sound.effect_ready,
            IVManagers.Data.Sound.effect_blow_driver,
            IVManagers.Data.Sound.effect_blow_wood,        
            IVManagers.Data.Sound.effect_blow_iron,           
            IVManagers.Data.Sound.effect_blow_wedge,        
            IVManagers.Data.Sound.effect_blow_bunker_shot,  
            IVManagers.Data.Sound.effect_blow_putter,
            IVManagers.Data.Sound.effect_hole_in,
            IVManagers.Data.Sound.effect_collision_green,
            IVManagers.Data.Sound.effect_collision_fairway,
            IVManagers.Data.Sound.effect_collision_rough,  
            IVManagers.Data.Sound.effect_collision_bunker,
            IVManagers.Data.Sound.effect_collision_rock_road, 
            IVManagers.Data.Sound.effect_collision_tree,    
            IVManagers.Data.Sound.effect_collision_leaf,   
            IVManagers.Data.Sound.effect_collision_water, 
            IVManagers.Data.Sound.effect_ob,                 
            IVManagers.Data.Sound.effect_hazard,              
            IVManagers.Data.Sound.effect_score_par,
            IVManagers.Data.Sound.effect_score_birdie,
            IVManagers.Data.Sound.effect_score_eagle,
            IVManagers.Data.Sound.effect_score_albatross,
            IVManagers.Data.Sound.effect_score_holeinone,
            IVManagers.Data.Sound.effect_move_cursor ,
            IVManagers.Data.Sound.effect_perfect ,
            IVManagers.Data.Sound.effect_good ,
        };
        for (int i = 0; i < effectSoundPaths.Length; i++)
        {
            if (path.Contains(effectSoundPaths[i]))
                return i;
        }
        return -1;
    }
    public bool PlayMenuClickOnly(string path, float volume = 1.0f, float pitch = 1.0f)
    {
        // Applies the same no-restart rule as the pooled effects on the single menu click source.
        // It returns true even when a click is ignored because one is already playing.
        if (string.IsNullOrEmpty(path))
            return false;

        AudioSource audioSource = _onlyMenuClickAudioSource;


        // 경로에 Sound 포함되지 않았으면 Sound 경로 붙여줌
        if (path.Contains("Sound/") == false)
            path = $"Sound/{path}";

        audioSource.volume = volume;

        AudioClip audioClip = GetAudioClip(path);
        if (audioClip == null)
            return false;

        // 사운드 재생중일 경우 추가 재탭에 의한 사운드 재생하지 않음
        if (!audioSource.isPlaying)
        {
            audioSource.clip = audioClip;
            audioSource.pitch = pitch;
            audioSource.PlayOneShot(audioClip);
        }

        return true;

    }

    public bool PlaySpeechSoundOnly(IVDefine.Sound type, string path, float volume = 1.0f, float pitch = 1.0f)
    {
        // Speech counterpart of PlayEffectSoundOnly, using the speech pool and the speech name
        // list.
        if (string.IsNullOrEmpty(path))
            return false;

        int idx = GetIndexSpeech(path);    // 스피치 사운드일경우 해당 인덱스 값, 아니면 -1 반환
        if (idx == -1)
            return false;

        AudioSource audioSource = _speechAudioSources[idx];


        // 경로에 Sound 포함되지 않았으면 Sound 경로 붙여줌
        if (path.Contains("Sound/") == false)
            path = $"Sound/{path}";

        if (type == IVDefine.Sound.Speech)
        {
            AudioClip audioClip = GetAudioClip(path);
            if (audioClip == null)
                return false;

            // 사운드 재생중일 경우 추가 재탭에 의한 사운드 재생하지 않음
            if (!audioSource.isPlaying)
            {
                audioSource.volume = volume;
                audioSource.clip = audioClip;
                audioSource.pitch = pitch;
                audioSource.PlayOneShot(audioClip);
            }

            return true;
        }

        return false;
    }
    public bool IsPlaySpeechSound(IVDefine.Sound type, string path)
    {
        // Reports whether this path's pool slot is playing. It still loads and caches the clip,
        // and it returns false for unlisted paths, a failed load or a non-Speech type.
        if (string.IsNullOrEmpty(path))
            return false;

        int idx = GetIndexSpeech(path);    // 스피치 사운드일경우 해당 인덱스 값, 아니면 -1 반환
        if (idx == -1)
            return false;

        AudioSource audioSource = _speechAudioSources[idx];


        // 경로에 Sound 포함되지 않았으면 Sound 경로 붙여줌
        if (path.Contains("Sound/") == false)
            path = $"Sound/{path}";

        if (type == IVDefine.Sound.Speech)
        {
            AudioClip audioClip = GetAudioClip(path);
            if (audioClip == null)
                return false;

            return audioSource.isPlaying;
        }
        return false;
    }
    private int GetIndexSpeech(string path)  // 스피치 사운드일 경우 해당 인덱스 반환, 아닐경우 -1 반환
    {
        // Applies the same first-substring-match rule as GetIndexEffect, over 22 speech names.
        string[] speechSoundPaths =
        {
            IVManagers.Data.Sound.speech_ball_flight,
            IVManagers.Data.Sound.speech_bird1_1,        
            IVManagers.Data.Sound.speech_bird1_2,          
            IVManagers.Data.Sound.speech_bird1_3,        
            IVManagers.Data.Sound.speech_bird2_1,  
            IVManagers.Data.Sound.speech_bird2_2,
            IVManagers.Data.Sound.speech_bird2_3,
            IVManagers.Data.Sound.speech_bird3_1,
            IVManagers.Data.Sound.speech_bird3_2,
            IVManagers.Data.Sound.speech_bird3_3,
            IVManagers.Data.Sound.speech_bird4_1,
            IVManagers.Data.Sound.speech_bird4_2,  
            IVManagers.Data.Sound.speech_bird4_3,
            IVManagers.Data.Sound.speech_bird5_1, 
            IVManagers.Data.Sound.speech_bird5_2,    
            IVManagers.Data.Sound.speech_bird5_3,   
            IVManagers.Data.Sound.speech_bird6_1, 
            IVManagers.Data.Sound.speech_bird6_2,                 
            IVManagers.Data.Sound.speech_bird6_3,              
            IVManagers.Data.Sound.speech_fanfare_birdie,
            IVManagers.Data.Sound.speech_fanfare_eagle ,
            IVManagers.Data.Sound.speech_fanfare_victory ,

        };
        for (int i = 0; i < speechSoundPaths.Length; i++)
        {
            if (path.Contains(speechSoundPaths[i]))
                return i;
        }
        return -1;
    }

    // 재생중인 오디오 소스 확인
    public bool IsPlaying(IVDefine.Sound type)
    {
        // For Speech, every pool slot is ORed with the main source. For Bgm and Effect only the
        // main source counts, so pooled effects and menu clicks are not reported. Any other type
        // gives false.
        bool isPlaying = false;
        AudioSource audioSource = _audioSources[(int)type];
        if (audioSource == null)
            return false;

        if (type == IVDefine.Sound.Bgm || type == IVDefine.Sound.Effect)
            isPlaying = audioSource.isPlaying;
        else if (type == IVDefine.Sound.Speech)
        {
            for (int i = 0; i < _speechAudioSources.Length; i++)
            {
                isPlaying |= _speechAudioSources[i].isPlaying;
            }
            isPlaying |= audioSource.isPlaying;
        }
        return isPlaying;
    }

    public void StopSpeechSoundOnly()
    {
        // Stops only the main Speech source; pooled speech keeps playing.
        AudioSource audioSource = _audioSources[(int)IVDefine.Sound.Speech];
        if (audioSource != null)
            audioSource.Stop();
    }

    public void StopBallFlightSound()
    {
        // speech_ball_flight is first in the speech list and matches itself, so this resolves to
        // slot 0.
        int idx = GetIndexSpeech(IVManagers.Data.Sound.speech_ball_flight);
        AudioSource audioSource = _speechAudioSources[idx];
        if (audioSource != null)
            audioSource.Stop();
    }

    // type에 해당하는 오디오 중지
    public void Stop(IVDefine.Sound type)
    {
        // Stopping Speech stops the main source and the speech pool. Any other type also stops
        // both pools, so stopping Bgm silences pooled speech and effects too.
        if (type == IVDefine.Sound.Speech)
        {
            AudioSource audioSource = _audioSources[(int)IVDefine.Sound.Speech];
            if (audioSource != null)
                audioSource.Stop();

            foreach (var item in _speechAudioSources)
            {
                if (item != null)
                    item.Stop();
            }

        }
        else
        {
            var speeches = _speechAudioSources;
            foreach (var item in speeches)
            {
                if (item != null)
                    item.Stop();
            }

            AudioSource audioSource = _audioSources[(int)type];
            if (audioSource != null)
                audioSource.Stop();

            var efects = _effectAudioSources;
            foreach (var item in efects)
            {
                if (item != null)
                    item.Stop();
            }
        }
    }

    // 모든 오디오 중지
    public void StopAll()
    {
        // Calls Stop once per value below MaxCount, so the pools are stopped several times over
        // while the menu click source is left playing.
        for (int i = 0; i < (int)IVDefine.Sound.MaxCount; i++)
            Stop((IVDefine.Sound)i);
    }

    

    AudioClip GetAudioClip(string path)
    {
        // On a cache miss, loads through the resource manager and caches the result even when it
        // is null. A missing clip is therefore not retried until Clear empties the cache.
        AudioClip audioClip = null;
        if (_audioClips.TryGetValue(path, out audioClip))
            return audioClip;

        audioClip = IVManagers.Resource.Load<AudioClip>(path);
        _audioClips.Add(path, audioClip);

        return audioClip;
    }
}
