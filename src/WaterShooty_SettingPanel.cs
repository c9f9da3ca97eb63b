/*
 * Edits the player's nickname, sex and audio volumes. On each enable, InitData fills the fields
 * from the rank service's self info when it returns one. Otherwise it reads PlayerPrefs, creating
 * a guest name and a sex of 0 when they are missing. Volumes come from PlayerPrefs keys named by
 * AudioManager. Confirming checks the name, submits name and sex to GameRank, writes name, sex and
 * volumes to PlayerPrefs, and returns to the main panel.
 */
using lygame;
using UnityEngine;
using UnityEngine.UI;

public class WaterShooty_SettingPanel : MonoBehaviour
{
    public Button closeBtn;
    public Image icon;

    public Slider musicSld;
    public Slider soundSld;

    public InputField nameInput;
    public Toggle man;
    public Toggle woman;

    /// <summary>
    /// Stored as ints: Male is 0 and Female is 1, the same numbers used in PlayerPrefs and
    /// UserInfo.sex.
    /// </summary>
    private enum SexType
    {
        /// <summary>
        /// 男
        /// </summary>
        Male,
        /// <summary>
        /// 女
        /// </summary>
        Female
    }

    UserInfo userInfo;
    /// <summary>
    /// Set only by ChooseMale and ChooseFemale; OnConfirmClicked submits and saves it.
    /// </summary>
    private int curSex;

    void OnEnable()
    {
        InitData();
    }

    private void Start()
    {
        closeBtn.onClick.AddListener(OnConfirmClicked);
    }

    void InitData()
    {
        userInfo = GameRank.getSelfInfo(Singleton<Const>.Instance.modeId);
        if (userInfo == null)
        {
            if (PlayerPrefs.HasKey("SQDZ_SETNAME"))
            {
                nameInput.text = PlayerPrefs.GetString("SQDZ_SETNAME");
            }
            else
            {
                // Integer Random.Range excludes its max, so the number runs from 1000 to 9998, for
                // example "游客4821"; it is saved at once so the same guest name shows next time.
                nameInput.text = "游客" + Random.Range(1000, 9999);
                PlayerPrefs.SetString("SQDZ_SETNAME", nameInput.text);
            }

            if (!PlayerPrefs.HasKey("SQDZ_SETSEX"))
            {
                PlayerPrefs.SetInt("SQDZ_SETSEX", 0);
            }

            Debug.Log(PlayerPrefs.GetInt("SQDZ_SETSEX"));
            // Any stored value other than 0 or 1 falls back to male.
            switch (PlayerPrefs.GetInt("SQDZ_SETSEX"))
            {
                case 0:
                    man.isOn = true;
                    woman.isOn = false;
                    ChooseMale();
                    break;
                case 1:
                    man.isOn = false;
                    woman.isOn = true;
                    ChooseFemale();
                    break;
                default:
                    man.isOn = true;
                    woman.isOn = false;
                    ChooseMale();
                    break;
            }

            // Writes curSex back, so an unknown stored value is saved as 0.
            PlayerPrefs.SetInt("SQDZ_SETSEX", curSex);
        }
        else
        {
            // Values from the rank service are shown here but reach PlayerPrefs only on confirm.
            nameInput.text = userInfo.userName;
            int sex = userInfo.sex;
            Debug.Log(sex);
            switch (sex)
            {
                case 0:
                    man.isOn = true;
                    woman.isOn = false;
                    ChooseMale();
                    break;
                case 1:
                    man.isOn = false;
                    woman.isOn = true;
                    ChooseFemale();
                    break;
                default:
                    man.isOn = true;
                    woman.isOn = false;
                    ChooseMale();
                    break;
            }

        }

        // With no saved value, music starts at 0.5 and sound at 1.
        if (PlayerPrefs.HasKey(AudioManager.Instance.musicVolumePrefs))
        {
            musicSld.value = PlayerPrefs.GetFloat(AudioManager.Instance.musicVolumePrefs);
        }
        else
        {
            musicSld.value = 0.5f;
        }
        if (PlayerPrefs.HasKey(AudioManager.Instance.soundVolumePrefs))
        {
            soundSld.value = PlayerPrefs.GetFloat(AudioManager.Instance.soundVolumePrefs);
        }
        else
        {
            soundSld.value = 1f;
        }
    }


    /// <summary>
    /// 改变音量大小
    /// </summary>
    public void ChangeMusicValue()
    {
        // Applies the slider value through AudioManager; this class writes it to PlayerPrefs only
        // on confirm.
        AudioManager.Instance.ChangeMusicVolume(musicSld.value);
    }

    /// <summary>
    /// 改变音效大小
    /// </summary>
    public void ChangeSoundValue()
    {
        AudioManager.Instance.ChangeSoundVolume(soundSld.value);
    }

    public void ChooseFemale()
    {
        // The sprite name is the sex number as a string, the same value later sent as headImgUrl.
        icon.sprite = Singleton<WaterShooty_ResManager>.Instance.LoadSprits("1");
        curSex = (int)SexType.Female;
    }

    public void ChooseMale()
    {
        icon.sprite = Singleton<WaterShooty_ResManager>.Instance.LoadSprits("0");
        curSex = (int)SexType.Male;
    }

    private void OnConfirmClicked()
    {
        AudioManager.Instance.PlaySound(20, 1.0f);
        // The bad-word check runs before the empty check; either failure leaves the panel open and
        // saves nothing.
        if (LyGames.isBadWord(nameInput.text))
        {
            LyGames.showToast("请勿输入非法字符");
            return;
        }
        if (string.IsNullOrEmpty(nameInput.text))
        {
            LyGames.showToast("昵称不能为空");
            return;
        }
        UserInfo info = new UserInfo
        {
            userName = nameInput.text,
            sex = curSex,
            headImgUrl = "" + curSex
        };
        // The local saves below don't depend on the retcode; only a retcode of 0 shows the success
        // toast.
        GameRank.submitUserInfo(Singleton<Const>.Instance.modeId, info, (retcode0) =>
        {
            if (retcode0 == 0)
            {
                Debug.Log("submit USER INFO SUCCESS");
                LyGames.showToast("设置成功");
            }
            else
            {
                Debug.Log("submit USER INFO NOT SUCCESS!!!!");
            }
        });
        PlayerPrefs.SetString("SQDZ_SETNAME", nameInput.text);
        PlayerPrefs.SetInt("SQDZ_SETSEX", curSex);

        Debug.Log(musicSld.value);
        // Volumes are saved here on confirm, not while the sliders move.
        PlayerPrefs.SetFloat(AudioManager.Instance.musicVolumePrefs, musicSld.value);
        PlayerPrefs.SetFloat(AudioManager.Instance.soundVolumePrefs, soundSld.value);
        Debug.Log(PlayerPrefs.GetFloat(AudioManager.Instance.musicVolumePrefs));
        MonoSingleton<WaterShooty_MainPanel>.Instance.OpenMainPanel();
        this.gameObject.SetActive(false);
    }
}
