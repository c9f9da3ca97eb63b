/*
 * Drives the main menu. Each time it is shown, it refreshes coins, level and reminder dots, and it
 * opens the skin, sign, lottery and settings panels. A level starts when fire is pressed. OnEnable
 * also revokes skins, guns and dances that were unlocked for a limited time by video, and falls
 * back to the base item if one was equipped. After a level, PassLv chooses between the comment,
 * new-skin and pass panels, sending each through the red packet panel when red packets are on and
 * the hongbao_game ad is ready. Other panels and game code reach it through the MonoSingleton
 * instance.
 */
using PathologicalGames;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class WaterShooty_MainPanel : MonoSingleton<WaterShooty_MainPanel>
{
    public Button promoBtn1;
    public Button promoBtn2;
    public Button skinBtn;
    public Button signBtn;
    public Button lotteryBtn;
    public Button settingBtn;
    public Button startBtn;
    public Button btnLingHB;
    public Button btnTX;
    //每日签到按钮下的红标
    public GameObject signTipImg;
    public GameObject lotteryTipImg;
    public GameObject skinPanel;
    public GameObject signPanel;
    public GameObject lotteryPanel;
    public GameObject settingPanel;
    public GameObject gamePanel;
    public GameObject passPanel;
    public GameObject failPanel;
    public GameObject revivePanel;
    public GameObject getNewSkinPanel;
    public GameObject commentPanel;

    public Text cointCount;
    public Text currentLvTxt;
    public Camera uiCamera;

    /// <summary>
    /// Promotion data for the two promo buttons, refetched by CheckSDKButtonStatus at startup and
    /// after each click.
    /// </summary>
    private lygame.IPromoteAppData iPromoteAppData_1;
    private lygame.IPromoteAppData iPromoteAppData_2;
    WaterShooty_GameData data;
    private int lvId;

    //当前角色
    GameObject player;

    void OnEnable()
    {

        data = Singleton<WaterShooty_DataManager>.Instance.data;
        cointCount.text = data.coinsCount.ToString();

        //判断是否已经使用过视频能使用的免费皮肤,让他不能使用
        for (int i=0;i<data.playerSkinList.Count;i++)
        {
            int skinID = 2000 + i;
            if (Singleton<LimitTimeMgr>.Instance.CheckVideoSkin("skin"+ skinID))
            {
                Singleton<LimitTimeMgr>.Instance.SetVideoSkinDeadline("skin" + skinID, "");
                data.playerSkinList[i] = false;
                if(data.skinID == (skinID))
                {
                    data.skinID = 2000;
                    Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                    ChangeSkin();
                }
            }
        }

        // Same pass for guns, rebuilding only the weapon when the equipped gun is revoked.
        for (int i = 0; i < data.gunSkinList.Count; i++)
        {
            int skinID = 1000 + i;
            if (Singleton<LimitTimeMgr>.Instance.CheckVideoSkin("gun"+ skinID))
            {
                Singleton<LimitTimeMgr>.Instance.SetVideoSkinDeadline("gun" + skinID, "");
                data.gunSkinList[i] = false;
                if (data.gunID == (skinID))
                {
                    data.gunID = 1000;
                    Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                    ChangeWeapon();
                }
            }
        }

        // Dances have no model to rebuild, so only the ID is reset and saved.
        for (int i = 0; i < data.danceList.Count; i++)
        {
            int skinID = 3000 + i;
            if (Singleton<LimitTimeMgr>.Instance.CheckVideoSkin("dance"+ skinID))
            {
                Singleton<LimitTimeMgr>.Instance.SetVideoSkinDeadline("dance" + skinID, "");
                data.danceList[i] = false;
                if (data.danceID == (skinID))
                {
                    data.danceID = 3000;
                    Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                }
            }
        }

        CheackSignStatus();

        currentLvTxt.text = data.currentLv + "";
        // The lottery dot reads the same saved date that the lottery panel writes for its free
        // spin.
        UpdataZuanPanRed();

        lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[7]);
        // OnEnable runs before the first Start, so isOpenRedPacket is already set when Start
        // checks for the new-player red packet.
        HB_Col();
    }

    public void HB_Col()
    {
        // Red packets are on only while allMoney is below maxMoney and the loader's static switch
        // is set. The second test then reduces to the flag just written, so both red packet
        // buttons follow it together.
        if (Singleton<WaterShooty_DataManager>.Instance.data.allMoney < Singleton<Const>.Instance.maxMoney && WaterShooty_GameLoder.isOpenRedPacket)
        {
            Singleton<WaterShooty_DataManager>.Instance.data.isOpenRedPacket = true;
        }
        else
        {
            Singleton<WaterShooty_DataManager>.Instance.data.isOpenRedPacket = false;
        }

        if (Singleton<WaterShooty_DataManager>.Instance.data.allMoney >= Singleton<Const>.Instance.maxMoney || !Singleton<WaterShooty_DataManager>.Instance.data.isOpenRedPacket)
        {
            btnLingHB.gameObject.SetActive(false);
            btnTX.gameObject.SetActive(false);
        }
        else
        {
            btnLingHB.gameObject.SetActive(true);
            btnTX.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// 更换皮肤
    /// </summary>
    public void ChangeSkin()
    {
        //释放到当前角色
        player = PlayingCol.Instance.player;

        //新建添加到
        PlayingCol.Instance.player = GameObject.Instantiate(Singleton<WaterShooty_ResManager>.Instance.LoadPeople("Player/Player_" + data.skinID));
        //销毁当前角色
       
        GameObject.Destroy(player);

        // The new player, built from Player/Player_ plus the skin ID (Player/Player_2000 for ID
        // 2000), has replaced the old one, which is destroyed. The skin holder is then updated to
        // match.
        PlayingCol.Instance.PlayerSkin.GetComponent<PlayerSkinPosCol>().ChangeSkin(data.skinID);
        // Clearing isEmeyShoot makes the next StartGameClick restart enemy shooting for the new
        // player, and InitInfo sets up that player.
        Singleton<WaterShooty_DataManager>.Instance.isEmeyShoot = false;
        PlayingCol.Instance.player.GetComponent<PlayerCol>().InitInfo();
    }

    /// <summary>
    /// Rebuilds the player model the same way as ChangeSkin, but leaves isEmeyShoot and the
    /// player's info untouched.
    /// </summary>
    public void GetNewSkin()
    {
        player = PlayingCol.Instance.player;

        //新建添加到
        PlayingCol.Instance.player = GameObject.Instantiate(Singleton<WaterShooty_ResManager>.Instance.LoadPeople("Player/Player_" + data.skinID));
        //销毁当前角色

        GameObject.Destroy(player);

        PlayingCol.Instance.PlayerSkin.GetComponent<PlayerSkinPosCol>().ChangeSkin(data.skinID);

    }
    /// <summary>
    /// 更换武器
    /// </summary>
    public void ChangeWeapon()
    {
        //更换皮肤跳舞 本来也是单纯更换武器 所以这里就不在重新写一个单纯更换武器的脚本了
        PlayingCol.Instance.PlayerSkin.GetComponent<PlayerSkinPosCol>().ChangeWeapon(data.gunID);
        // The skin holder swaps the weapon model first, then the player component is told of the
        // change.
        PlayingCol.Instance.player.GetComponent<PlayerCol>().PlayerChangeWeaon();
    }
    public void DownFire()
    {
        // Pressing fire from the menu caches the player, starts the level and begins firing.
        // UpFire relies on this cached player, so it must follow a DownFire.
        print("按下开火");
        player = PlayingCol.Instance.player;
        StartGameClick();
        player.GetComponent<PlayerCol>().PointDownFire();
    }

    public void UpFire()
    {
        print("抬起开火");
        player.GetComponent<PlayerCol>().PointUpFire();
    }

    void Start()
    {

        // Skin, lottery and settings replace the menu and hide it, while the sign panel opens over
        // the menu without hiding it.
        skinBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySound(Sound.dianji, 1.0f);
            skinPanel.SetActive(true);
            gameObject.SetActive(false);
        });

        signBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySound(Sound.dianji, 1.0f);
            signPanel.SetActive(true);
        });


        lotteryBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySound(Sound.dianji, 1.0f);
            lotteryPanel.SetActive(true);
            gameObject.SetActive(false);
        });

        settingBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySound(Sound.dianji, 1.0f);
            settingPanel.SetActive(true);
            gameObject.SetActive(false);
        });

        // Promo data are fetched once before the click handlers are added.
        CheckSDKButtonStatus();
        //游戏推广素材-图标1
        promoBtn1.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySound(Sound.dianji, 1.0f);
            Dictionary<string, string> reportInfo = new Dictionary<string, string>();
            if (iPromoteAppData_1.open())
            {
                reportInfo.Add("success", "1");
            }
            else
            {
                reportInfo.Add("success", "0");
            }
            // Refetching after the click can swap the icon or hide the button.
            CheckSDKButtonStatus();
        });
        //游戏推广素材-图标2
        promoBtn2.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySound(Sound.dianji, 1.0f);
            Dictionary<string, string> reportInfo = new Dictionary<string, string>();
            if (iPromoteAppData_2.open())
            {
                reportInfo.Add("success", "1");
            }
            else
            {
                reportInfo.Add("success", "0");
            }
            CheckSDKButtonStatus();
        });
        // The sign panel opens by itself at startup whenever GameSign reports that a sign-in is
        // due for modeId.
        if (lygame.GameSign.isNeedSign(Singleton<Const>.Instance.modeId))
        {
            signPanel.SetActive(true);
        }
        else
        {
            signPanel.SetActive(false);
        }

        // A new-player red packet is offered at startup only while red packets are on,
        // isFirstRedPacket is false and the hongbao_game ad is ready.
        if (Singleton<WaterShooty_DataManager>.Instance.data.isOpenRedPacket)
        {
            if (!Singleton<WaterShooty_DataManager>.Instance.data.isFirstRedPacket)
            {
                if (lygame.LyAds.isAdReady("hongbao_game"))
                {
                    RedPacketPanelCol.Instance.ActiveRedPanel(RedTypes.newPeopleRed, null);
                }
            }
        }


    }
    /// <summary>
    /// 开始游戏
    /// </summary>
    public void StartGameClick()
    {
        PlayingCol.Instance.isPlaying = true;
        gamePanel.SetActive(true);
        // Enemy shooting starts once per player. isEmeyShoot stays set until ChangeSkin clears it,
        // so returning from the menu does not start shooting twice.
        if (!Singleton<WaterShooty_DataManager>.Instance.isEmeyShoot)
        {
            Singleton<WaterShooty_DataManager>.Instance.isEmeyShoot = true;
            PlayingCol.Instance.player.GetComponent<PlayerCol>().EmeyStartShooty();
        }
        gameObject.SetActive(false);
    }

    public void PassLv()
    {
        gamePanel.SetActive(false);
        // At level 1 the comment panel may open, through the red packet panel when possible. This
        // runs in addition to the pass flow below, not instead of it.
        if (data.currentLv == 1)
        {
            bool isNeedComment = lygame.LyGames.isComment();
            if (isNeedComment)
            {
                if (data.isOpenRedPacket)
                {
                    if (lygame.LyAds.isAdReady("hongbao_game"))
                    {
                        RedPacketPanelCol.Instance.ActiveRedPanel(RedTypes.xjRed, commentPanel);
                    }
                    else
                    {
                        commentPanel.SetActive(true);
                    }
                }
                else
                {
                    commentPanel.SetActive(true);
                }
            }
        }


        // On every third level (currentLv 3, 6, 9…) with the AdList[4] ad ready, the first unowned
        // skin hides the pass panel and opens the new-skin panel. If every skin is owned, the last
        // index opens the pass panel instead. With an empty skin list, the loop does not run and
        // no panel opens.
        if (lygame.LyAds.isAdReady(Singleton<Const>.Instance.AdList[4]))
        {
            if (data.currentLv % 3 == 0)
            {
                for (int i = 0; i < data.playerSkinList.Count; i++)
                {
                    if (!data.playerSkinList[i])
                    {
                        passPanel.SetActive(false);
                        if (data.isOpenRedPacket)
                        {
                            if (lygame.LyAds.isAdReady("hongbao_game"))
                            {
                                RedPacketPanelCol.Instance.ActiveRedPanel(RedTypes.xjRed, getNewSkinPanel);
                            }
                            else
                            {
                                getNewSkinPanel.SetActive(true);
                            }
                        }
                        else
                        {
                            getNewSkinPanel.SetActive(true);
                        }

                        break;
                    }
                    else if (i == data.playerSkinList.Count - 1)
                    {
                        if (data.isOpenRedPacket)
                        {
                            if (lygame.LyAds.isAdReady("hongbao_game"))
                            {
                                RedPacketPanelCol.Instance.ActiveRedPanel(RedTypes.xjRed, passPanel);
                            }
                            else
                            {
                                passPanel.SetActive(true);
                            }
                        }
                        else
                        {
                            passPanel.SetActive(true);
                        }

                    }
                 
                }
            }
            else
            {
                // Other levels go straight to the pass panel, as does any level when the ad is not
                // ready. It opens through the red packet panel when red packets are on and that ad
                // is ready.
                if (data.isOpenRedPacket)
                {
                    if (lygame.LyAds.isAdReady("hongbao_game"))
                    {
                        RedPacketPanelCol.Instance.ActiveRedPanel(RedTypes.xjRed, passPanel);
                    }
                    else
                    {
                        passPanel.SetActive(true);
                    }
                }
                else
                {
                    passPanel.SetActive(true);
                }
 
            }
        }
        else
        {
            if (data.isOpenRedPacket)
            {
                if (lygame.LyAds.isAdReady("hongbao_game"))
                {
                    RedPacketPanelCol.Instance.ActiveRedPanel(RedTypes.xjRed, passPanel);
                }
                else
                {
                    passPanel.SetActive(true);
                }
            } 
            else
            {
                passPanel.SetActive(true);
            }
  
        }

    }
    /// <summary>
    /// 打开红包
    /// </summary>
    /// <param name="type"></param>
    /// <param name="panel">红包结束后出现的面板</param>
    public void OpenHongBao(RedTypes type,GameObject panel=null)
    {
        // The follow-up panel is optional and is shown directly whenever no red packet appears.
        // Opening a red packet also sets Time.timeScale to 0, which pauses time-scaled play.
        if (data.isOpenRedPacket)
        {
            if (lygame.LyAds.isAdReady("hongbao_game"))
            {
                RedPacketPanelCol.Instance.ActiveRedPanel(type, panel);
                Time.timeScale = 0;
            }
            else
            {
                if (panel != null)
                {
                    panel.SetActive(true);
                }
            }
        }
        else
        {
            if (panel != null)
            {
                panel.SetActive(true);
            }
        }
    }
    /// <summary>
    /// 再来一次 回到游戏界面
    /// </summary>
    public void OpenMainPanel()
    {
        // Other panels call this to come back to the menu; it also hides the game panel.
        gamePanel.SetActive(false);
        gameObject.SetActive(true);
    }
    /// <summary>
    /// 刷新转盘红点
    /// </summary>
    private void UpdataZuanPanRed()
    {
        // The dot is shown unless the saved Year, Month and Day all equal today, and it is also
        // shown when no date has been saved.
        if (PlayerPrefs.HasKey("Year"))
        {
            if (PlayerPrefs.GetInt("Year") == DateTime.Now.Year)
            {
                if (PlayerPrefs.GetInt("Month") == DateTime.Now.Month)
                {
                    if (PlayerPrefs.GetInt("Day") == DateTime.Now.Day)
                    {
                        lotteryTipImg.SetActive(false);
                    }
                    else
                    {
                        lotteryTipImg.SetActive(true);
                    }
                }
                else
                {
                    lotteryTipImg.SetActive(true);
                }
            }
            else
            {
                lotteryTipImg.SetActive(true);
            }
        }
        else
        {
            lotteryTipImg.SetActive(true);
        }
    }

    public void CheackSignStatus()
    {
        // The sign reminder dot follows GameSign's check for modeId.
        if (lygame.GameSign.isNeedSign(Singleton<Const>.Instance.modeId))
        {
            signTipImg.SetActive(true);
        }
        else
        {
            signTipImg.SetActive(false);
        }
    }

    private void CheckSDKButtonStatus()
    {
        // Slots 1 and 2 are fetched each time. A null result hides that button; otherwise the
        // button is shown and its icon is downloaded in a coroutine.
        iPromoteAppData_1 = lygame.LyGames.fetchPromoteAppData("1");
        iPromoteAppData_2 = lygame.LyGames.fetchPromoteAppData("2");
        if (iPromoteAppData_1 != null)
        {
            promoBtn1.gameObject.SetActive(true);
            //图片主体部分开始
            string imageUrl1 = iPromoteAppData_1.getIconPath(); //获取推广广告图片链接
            StartCoroutine(CheckSDKButtonCoroutine(promoBtn1, imageUrl1));
        }
        else
        {
            promoBtn1.gameObject.SetActive(false);
        }

        if (iPromoteAppData_2 != null)
        {
            promoBtn2.gameObject.SetActive(true);
            //图片主体部分开始
            string imageUrl2 = iPromoteAppData_2.getIconPath(); //获取推广广告图片链接
            StartCoroutine(CheckSDKButtonCoroutine(promoBtn2, imageUrl2));
        }
        else
        {
            promoBtn2.gameObject.SetActive(false);
        }
    }

    private IEnumerator CheckSDKButtonCoroutine(Button button, string url)
    {
        // Waits for the download with no timeout, then makes a sprite that covers the whole
        // texture with its pivot at the centre.
        WWW targetFile = new WWW(url);
        yield return new WaitUntil(() => targetFile.isDone);

        Texture2D tex = targetFile.texture;
        Sprite sprite = Sprite.Create(targetFile.texture, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));//坐标
        // The download is let go once its icon is made.
        targetFile.Dispose();
        Image image = button.GetComponent<Image>();
        image.sprite = sprite;
        // SetNativeSize resizes the button image to the texture's pixel size. activeInHierarchy is
        // also false when a parent is inactive, and then activating the button itself does not
        // make it visible.
        image.SetNativeSize();
        if (!button.gameObject.activeInHierarchy)
        {
            button.gameObject.SetActive(true);
            Debug.Log(button.name + " enabled.");
        }
    }

    /// <summary>
    /// Left empty, so this singleton does no setup or teardown beyond what OnEnable and Start do.
    /// </summary>
    protected override void Init()
    {

    }

    protected override void UnInit()
    {

    }
}
