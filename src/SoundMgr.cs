/*
 * Audio player that adds two AudioSources to its own object in Awake: one for background music and
 * one for sound effects. Each channel plays one clip at a time, so a new PlayBGM or PlaySound call
 * replaces whatever that source was playing. Clips can be passed directly or loaded from Resources
 * by path. Each channel can be muted, and a saved permanent-mute setting overrides any request to
 * unmute.
 */
using UnityEngine;
using UnityEngine.Audio;

public class SoundMgr: MonoSinglton<SoundMgr>
{
    private const string SOUND_PATH = "Sound/";
    private AudioSource bgmSource;
    private AudioSource soundSource;
    private bool _isBgmMute;
    private bool _isSountMute;
    public bool isMute
    {
        get
        {
            // True only when both channels are muted.
            return _isBgmMute && _isSountMute;
        }
    }
    public override void Awake()
    {
        base.Awake();
        bgmSource = gameObject.AddComponent<AudioSource>();
        bgmSource.playOnAwake = false;
        // The flags are still false at this point, so both sources start unmuted until a
        // Set...Mute call runs.
        bgmSource.mute = _isBgmMute;
        soundSource = gameObject.AddComponent<AudioSource>();
        soundSource.playOnAwake = false;
        soundSource.mute = _isSountMute;
    }


    public void PlayBGM(string file_path, float volume = 1, bool loop = true)
    {
        // The prefix is added only when "Sound/" appears nowhere in the path. So "Click" loads
        // "Sound/Click", while "Sound/Click" is used as given.
        if (!file_path.Contains(SOUND_PATH))
        {
            file_path = SOUND_PATH + file_path;
        }
        AudioClip a = Resources.Load<AudioClip>(file_path);
        // A missing clip is logged and ignored, and the current music keeps playing.
        if(a == null)
        {
            Debug.Log("Audio Clip id Null,path = " + file_path);
            return;
        }
        PlayBGM(a, volume, loop);
    }
    public void PlayBGM(AudioClip audioClip, float volume = 1, bool loop = true)
    {
        bgmSource.clip = audioClip;
        bgmSource.volume = volume;
        bgmSource.loop = loop;
        bgmSource.Play();
    }


    public void PlaySound(string file_path, float volume = 1, bool loop = false)
    {
        if (!file_path.Contains(SOUND_PATH))
        {
            file_path = SOUND_PATH + file_path;
        }
        AudioClip a = Resources.Load<AudioClip>(file_path);
        if(a == null)
        {
            Debug.Log("Audio Clip id Null,path = " + file_path);
            return;
        }
        PlaySound(a, volume, loop);
    }
    //背景音乐开关
    public bool isBgmMute
    {
        get
        {
            return _isBgmMute;
        }
    }
    public void SetBgmMute(bool isMute)
    {
        
        // The saved permanent mute wins: with it set, SetBgmMute(false) still leaves the music
        // muted.
        if(MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().BgmMute)//开启永久静音
        {
            _isBgmMute = true;
        }
        else
        {
            _isBgmMute = isMute;
        }
        bgmSource.mute = _isBgmMute;
    }
    //音效开关
    public bool isSoundMute
    {
        get
        {
            return _isSountMute;
        }
    }
    public void SetSountMute(bool isMute)
    {
        if (MonoSinglton<GameManager>.Instance.GetFixSaveDataPart1().SoundMute)
        {
            _isSountMute = true;
        }
        else
        {
            _isSountMute = isMute;
        }
        // The sound-effect channel follows the same rule, using the saved SoundMute flag.
        soundSource.mute = _isSountMute;
    }
    public void PlaySound(AudioClip audioClip, float volume = 1, bool loop = false)
    {
        soundSource.clip = audioClip;
        soundSource.volume = volume;
        soundSource.loop = loop;
        // Play restarts this single source, so a new effect cuts off any effect still sounding.
        soundSource.Play();
    }
}
