/*
 * Drives the shop panel for guns, player skins and dance emotes. Item IDs come in bands: 1000 and
 * up for guns, 2000 and up for skins, 3000 and up for dances. An ID minus its band base indexes
 * both the matching ownership list in the shared game data and the row in the matching list
 * transform. On each enable, the panel revokes video trials that LimitTimeMgr reports as expired
 * and refreshes every list. ShowSkinInfo then sets currentID, and UnlockClick and TrySkinByAds act
 * on that ID, saving and calling UpdateListInfo afterwards.
 */
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

public class WaterShooty_SkinPanel : MonoSingleton<WaterShooty_SkinPanel>
{

    public Transform weaponList;                //武器列表
    public Transform skinList;                  //玩家外观列表
    public Transform danceList;                 //玩家表情列表

    public GameObject getSkinTip;               //获得皮肤提示
    public GameObject gunListView;              //武器
    public GameObject skinListView;             //角色
    public GameObject danceListView;            //表情

    public Button closeBtn;
    public Button unlockBtn;
    public Button weaponBtn;
    public Button skinBtn;
    public Button danceBtn;
    public Button tryBtn;                       //试用皮肤按钮

    public Image gunImg; 
    
    public Text coinCountTxt;                   //金币数
    public Text conditionTxt;                   //解锁条件
    public Text priceTxt;                       //皮肤解锁金币数

    /// <summary>
    /// Set only by ShowSkinInfo; the unlock and trial handlers act on whatever it last held.
    /// </summary>
    private int currentID;                      //当前查看的对象ID
    /// <summary>
    /// Taken once in Awake, which Unity runs before the first OnEnable, so OnEnable can read it on
    /// first show.
    /// </summary>
    private WaterShooty_GameData data;
    private int listID;


    protected override void Init()
    {

    }

    protected override void UnInit()
    {

    }

    void Awake()
    {
        data = Singleton<WaterShooty_DataManager>.Instance.data;
    }

    void OnEnable()
    {
        coinCountTxt.text = data.coinsCount.ToString();

        // Trial keys are the kind name plus the ID, e.g. i = 3 gives "gun1003", the same form that
        // TrySkinByAds stores when a trial starts.
        for (int i = 0;i < data.gunSkinList.Count; i++)
        {
            int videoId = 1000 + i;
            // A true result is treated as an ended trial: the deadline is cleared, ownership is
            // dropped and, if the item was equipped, the base item 1000 is equipped and saved.
            if (Singleton<LimitTimeMgr>.Instance.CheckVideoSkin("gun"+videoId))
            {
                Singleton<LimitTimeMgr>.Instance.SetVideoSkinDeadline("gun" + videoId,string.Empty);

                data.gunSkinList[i] = false;

                if (data.gunID == (i + 1000))
                {
                    data.gunID = 1000;
                    Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                }
            }
        }

        for (int i = 0; i < data.playerSkinList.Count; i++)
        {
            int videoId = 2000 + i;
            // Same revocation for player skins, with key "skin" plus 2000 + i and a fallback to
            // skin 2000.
            if (Singleton<LimitTimeMgr>.Instance.CheckVideoSkin("skin" + videoId))
            {
                Singleton<LimitTimeMgr>.Instance.SetVideoSkinDeadline("skin" + videoId, string.Empty);

                data.playerSkinList[i] = false;
                if (data.skinID == (i + 2000))
                {
                    data.skinID = 2000;
                    Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                }
            }
        }

        for (int i = 0; i < data.danceList.Count; i++)
        {
            int videoId = 3000 + i;
            // Same revocation for dances, with key "dance" plus 3000 + i and a fallback to dance
            // 3000.
            if (Singleton<LimitTimeMgr>.Instance.CheckVideoSkin("dance" + videoId))
            {
                Singleton<LimitTimeMgr>.Instance.SetVideoSkinDeadline("dance" + videoId, string.Empty);

                data.danceList[i] = false;
                if (data.danceID == (i + 3000))
                {
                    data.danceID = 3000;
                    Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                }
            }
        }

        // Each opening resets to the gun tab. The lists are then redrawn after the revocations
        // above, and the main panel's model is refreshed in case the equipped skin was reset.
        OpenWeaponView();
        UpdateListInfo();
        MonoSingleton<WaterShooty_MainPanel>.Instance.ChangeSkin();

        // The trial button's visibility is decided only here, from whether ad slot 4 is ready when
        // the panel opens.
        if (lygame.LyAds.isAdReady(Singleton<Const>.Instance.AdList[4]))
        {
            tryBtn.gameObject.SetActive(true);
        }
        else
        {
            tryBtn.gameObject.SetActive(false);
        }
    }

    void Start()
    {
        // Listeners are added in Start, which runs once, so reopening the panel does not stack
        // duplicate handlers.
        weaponBtn.onClick.AddListener(OpenWeaponView);
        skinBtn.onClick.AddListener(OpenSkinView);
        danceBtn.onClick.AddListener(OpenDanceView);

        closeBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySound(20,1);
            MonoSingleton<WaterShooty_MainPanel>.Instance.OpenMainPanel();
            gameObject.SetActive(false);
        });

        unlockBtn.onClick.AddListener(UnlockClick);
        tryBtn.onClick.AddListener(TrySkinByAds);
    }

    public void OpenWeaponView()
    {
        AudioManager.Instance.PlaySound(20, 1);
        gunListView.SetActive(true);
        skinListView.SetActive(false);
        danceListView.SetActive(false);

        // Child 2 of each tab button is its selected marker; each Open*View shows it on one tab
        // and hides it on the other two.
        weaponBtn.transform.GetChild(2).gameObject.SetActive(true);
        skinBtn.transform.GetChild(2).gameObject.SetActive(false);
        danceBtn.transform.GetChild(2).gameObject.SetActive(false);
    }

    public void OpenSkinView()
    {
        AudioManager.Instance.PlaySound(20, 1);
        gunListView.SetActive(false);
        skinListView.SetActive(true);
        danceListView.SetActive(false);

        weaponBtn.transform.GetChild(2).gameObject.SetActive(false);
        skinBtn.transform.GetChild(2).gameObject.SetActive(true);
        danceBtn.transform.GetChild(2).gameObject.SetActive(false);
    }

    public void OpenDanceView()
    {
        AudioManager.Instance.PlaySound(20, 1);
        gunListView.SetActive(false);
        skinListView.SetActive(false);
        danceListView.SetActive(true);

        weaponBtn.transform.GetChild(2).gameObject.SetActive(false);
        skinBtn.transform.GetChild(2).gameObject.SetActive(false);
        danceBtn.transform.GetChild(2).gameObject.SetActive(true);
    }

    public void UpdateListInfo()
    {
        for (int i = 0;i < weaponList.childCount; i++)
        {
            // A row's itemId is used directly as the index into the ownership list, so it is
            // zero-based within its band. Child 3 is shown when the item is not owned and hidden
            // when it is.
            if(data.gunSkinList[weaponList.GetChild(i).GetComponent<WaterShooty_GunSkinItems>().itemId])
            {
                weaponList.GetChild(i).GetChild(3).gameObject.SetActive(false);
            }
            else
            {
                weaponList.GetChild(i).GetChild(3).gameObject.SetActive(true);
            }
        }

        for (int i = 0; i < skinList.childCount; i++)
        {
            if (data.playerSkinList[skinList.GetChild(i).GetComponent<WaterShooty_PlayerSkinItems>().itemId])
            {
                skinList.GetChild(i).GetChild(3).gameObject.SetActive(false);
            }
            else
            {
                skinList.GetChild(i).GetChild(3).gameObject.SetActive(true);
            }
        }

        for (int i = 0; i < danceList.childCount; i++)
        {
            if (data.danceList[danceList.GetChild(i).GetComponent<WaterShooty_DanceItems>().itemId])
            {
                danceList.GetChild(i).GetChild(3).gameObject.SetActive(false);
            }
            else
            {
                danceList.GetChild(i).GetChild(3).gameObject.SetActive(true);
            }
        }

        //更新当前武器皮肤表情显示
        CheackCurrentGunChoose(data.gunID);
        // Refreshes the selected markers from the equipped IDs before hiding the not-owned tip;
        // ShowSkinInfo shows that tip again when needed.
        CheackCurrentSkinChoose(data.skinID);
        CheackCurrentDanceChoose(data.danceID);

        getSkinTip.SetActive(false);

    }

    /// <summary>
    /// 更新武器列表当前选中对象
    /// </summary>
    /// <param name="gunID"></param>
    public void CheackCurrentGunChoose(int gunID)
    {
        for (int i = 0; i < weaponList.childCount; i++)
        {
            // Row i stands for ID 1000 + i, so row order must follow the config IDs. If gunID
            // matches no row, every marker stays hidden.
            if (i + 1000 == gunID)
            {
                weaponList.GetChild(i).GetChild(1).gameObject.SetActive(true);
                // Child 1 of a row is its selected badge, and that badge's first child holds the
                // configured name.
                weaponList.GetChild(i).GetChild(1).GetChild(0).GetComponent<Text>().text = Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(gunID).SkinName;
            }
            else
            {
                weaponList.GetChild(i).GetChild(1).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 更新玩家皮肤列表当前选中对象
    /// </summary>
    /// <param name="skinID"></param>
    public void CheackCurrentSkinChoose(int skinID)
    {
        for (int i = 0; i < skinList.childCount; i++)
        {
            // Row i stands for ID 2000 + i; this method marks it the same way as the gun method.
            if (i + 2000 == skinID)
            {
                skinList.GetChild(i).GetChild(1).gameObject.SetActive(true);
                skinList.GetChild(i).GetChild(1).GetChild(0).GetComponent<Text>().text =  Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(skinID).SkinName;
            }
            else
            {
                skinList.GetChild(i).GetChild(1).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 更新玩家表情列表当前选中对象
    /// </summary>
    /// <param name="danceID"></param>
    public void CheackCurrentDanceChoose(int danceID)
    {
        for (int i = 0; i < danceList.childCount; i++)
        {
            // Row i stands for ID 3000 + i; this method marks it the same way as the gun method.
            if (i + 3000 == danceID)
            {
                danceList.GetChild(i).GetChild(1).gameObject.SetActive(true);
                danceList.GetChild(i).GetChild(1).GetChild(0).GetComponent<Text>().text = Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(danceID).SkinName;
            }
            else
            {
                danceList.GetChild(i).GetChild(1).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 展示皮肤模型
    /// </summary>
    /// <param name="id"></param>
    public void ShowSkinInfo(int id)
    {
        currentID = id;
        
        // The preview sprite is loaded from the config's picture path for every band before the
        // band-specific preview below.
        gunImg.sprite = Singleton<WaterShooty_ResManager>.Instance.LoadSprits(Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(currentID).SkinPicPath);
        //展示武器
        if (currentID < 2000)
        {
            MonoSingleton<PlayingCol>.Instance.PlayerSkin.GetComponent<PlayerSkinPosCol>().ChangeWeapon(currentID);

            if (data.gunSkinList[currentID - 1000])
            {
                getSkinTip.SetActive(false);
            }
            else
            {
                getSkinTip.SetActive(true);
            }
        }
        //展示玩家皮肤
        else if (currentID >= 2000 && currentID < 3000)
        {
            MonoSingleton<PlayingCol>.Instance.PlayerSkin.GetComponent<PlayerSkinPosCol>().ChangeSkin(currentID);

            if (data.playerSkinList[currentID - 2000])
            {
                getSkinTip.SetActive(false);
            }
            else
            {
                getSkinTip.SetActive(true);
            }
        }
        //播放表情动作
        else if (currentID >= 3000)
        {
            MonoSingleton<PlayingCol>.Instance.PlayerSkin.GetComponent<PlayerSkinPosCol>().ChangeDanceAction(currentID);

            if (data.danceList[currentID - 3000])
            {
                getSkinTip.SetActive(false);
            }
            else
            {
                getSkinTip.SetActive(true);
            }
        }

        // Condition 1 is video, 2 is coins, 3 is sign-in. Any other value leaves the condition
        // text and unlock button as the previous item left them. The price text changes only for
        // coin items.
        switch (Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(currentID).Condition)
        {
            case 1:
                //广告解锁
                conditionTxt.text = "视频解锁";
                unlockBtn.gameObject.SetActive(false);
                break;
            case 2:
                //金币解锁
                conditionTxt.text = "金币解锁";
                unlockBtn.gameObject.SetActive(true);
                priceTxt.text = Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(currentID).Prices.ToString();
                break;
            case 3:
                //签到解锁
                conditionTxt.text = "签到解锁";
                unlockBtn.gameObject.SetActive(false);
                break;
        }

    }

    /// <summary>
    /// 金币解锁按钮点击
    /// </summary>
    private void UnlockClick()
    {
        AudioManager.Instance.PlaySound(20, 1);
        // The price is looked up again for each use. Example: 500 coins and price 300 leave 200.
        if (data.coinsCount >= Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(currentID).Prices)
        {
            data.coinsCount -= Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(currentID).Prices;
            coinCountTxt.text = data.coinsCount.ToString();

            // Buying also equips the item. Gun and skin purchases refresh the main panel, and
            // dance purchases do not.
            if (currentID < 2000)
            {
                data.gunID = currentID;
                data.gunSkinList[currentID - 1000] = true;
                Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                MonoSingleton<WaterShooty_MainPanel>.Instance.ChangeWeapon();
            }

            else if(currentID >= 2000 && currentID < 3000)
            {
                data.skinID = currentID;
                data.playerSkinList[currentID - 2000] = true;
                Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                MonoSingleton<WaterShooty_MainPanel>.Instance.ChangeSkin();
            }

            else
            {
                data.danceID = currentID;
                data.danceList[currentID - 3000] = true;
                Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
            }

            UpdateListInfo();
            
        }
        else
        {
            // With too few coins, a floating tip from the Tips pool is spawned and nothing else
            // changes; the save below still runs.
            PoolManager.Pools["Tips"].Spawn("tipTxt");
        }
        Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
    }

    /// <summary>
    /// 视频试用皮肤
    /// </summary>
    public void TrySkinByAds()
    {
        //视频解锁皮肤
        AudioManager.Instance.PlaySound(20, 1);
        // Reports only a failure to open the ad; the reward is handled in the close callback.
        lygame.OpenAdResultCallback OpenAdResultCallback = (isSucces) =>
        {
            if (!isSucces)
            {
                lygame.LyGames.showToast("暂无视频广告，请稍后再试");
            }
        };
        lygame.OnAdCloseCallback onAdCloseCallback = (isReward) =>
        {
            // A close without reward changes nothing. A rewarded close starts the trial timer that
            // OnEnable later checks, then equips, marks owned and saves.
            if (isReward)
            {
                //解锁或者使用皮肤
                if (currentID < 2000)
                {
                    Singleton<LimitTimeMgr>.Instance.SetVideoSkinTime("gun" + currentID);
                    data.gunID = currentID;
                    data.gunSkinList[currentID - 1000] = true;
                    Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                    MonoSingleton<WaterShooty_MainPanel>.Instance.ChangeWeapon();

                    // The row is found by child index currentID - 1000, so a row's position must
                    // match its ID offset for CheackTime to reach the right item.
                    weaponList.GetChild(currentID - 1000).GetComponent<WaterShooty_GunSkinItems>().CheackTime();
                }

                else if (currentID >= 2000 && currentID < 3000)
                {
                    Singleton<LimitTimeMgr>.Instance.SetVideoSkinTime("skin" + currentID);
                    data.skinID = currentID;
                    data.playerSkinList[currentID - 2000] = true;
                    Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                    MonoSingleton<WaterShooty_MainPanel>.Instance.ChangeSkin();

                    // The skin row is found by child index currentID - 2000, following the same
                    // position rule as guns.
                    skinList.GetChild(currentID - 2000).GetComponent<WaterShooty_PlayerSkinItems>().CheackTime();
                }

                else
                {
                    Singleton<LimitTimeMgr>.Instance.SetVideoSkinTime("dance" + currentID);
                    data.danceID = currentID;
                    data.danceList[currentID - 3000] = true;
                    Singleton<WaterShooty_DataManager>.Instance.SaveByJson();

                    // The dance row is found by child index currentID - 3000, following the same
                    // position rule.
                    danceList.GetChild(currentID - 3000).GetComponent<WaterShooty_DanceItems>().CheackTime();
                }

                UpdateListInfo();
            }
        };

        lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[4], OpenAdResultCallback, onAdCloseCallback);
    }
}
