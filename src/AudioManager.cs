using UnityEngine;

/// <summary>
/// 声音：音效 id 对应 Resources/Sounds/ 下的同名音频
/// </summary>
public enum Sound
{
    dianji = 20,        //点击
    huodejiangli = 21   //获得奖励
}

/// <summary>
/// 音频管理：一个音乐 AudioSource，一个音效 AudioSource；音量从 PlayerPrefs 读取，设置界面负责保存。
/// </summary>
public class AudioManager : MonoSingleton<AudioManager>
{
    //PlayerPrefs 里的音量键
    public string musicVolumePrefs = "WaterShooty_MusicVolume";
    public string soundVolumePrefs = "WaterShooty_SoundVolume";

    //当前音量
    public float musicVolume;
    public float soundVolume;

    private AudioSource musicSource;
    private AudioSource soundSource;

    protected override void Init()
    {
        DontDestroyOnLoad(gameObject);

        musicVolume = PlayerPrefs.HasKey(musicVolumePrefs) ? PlayerPrefs.GetFloat(musicVolumePrefs) : 0.5f;
        soundVolume = PlayerPrefs.HasKey(soundVolumePrefs) ? PlayerPrefs.GetFloat(soundVolumePrefs) : 1f;

        // The sound source first, so GetComponent<AudioSource>() is the one the sounds play on.
        soundSource = gameObject.AddComponent<AudioSource>();
        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.volume = musicVolume;
    }

    protected override void UnInit()
    {
    }

    /// <summary>
    /// 播放一次音效，音量 = 音效音量 * volume
    /// </summary>
    public void PlaySound(int id, float volume = 1)
    {
        soundSource.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + id), soundVolume * volume);
    }

    public void PlaySound(Sound sound, float volume)
    {
        PlaySound((int)sound, volume);
    }

    public void ChangeMusicVolume(float volume)
    {
        musicVolume = volume;
        musicSource.volume = musicVolume;
    }

    public void ChangeSoundVolume(float volume)
    {
        soundVolume = volume;
    }
}
