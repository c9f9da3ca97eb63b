/*
 * In-level HUD singleton. On enable it shows coins and level, sets up the invincibility button,
 * and decides whether the boss tip shows. On level 1 it may also start a first-run tutorial that
 * freezes time. Each frame, Update draws the charge bar from PlayerCol, moves HpBg above the
 * player and fills the health bar. It also advances the tutorial while the PlayerPrefs flag is 1.
 * The tutorial steps through PointDown, NextLead, PointUp and FinalLead. They share isDown,
 * isSecondLead, putDownModel and Time.timeScale, and the order is fixed: press, enemy fire while
 * held, release, a delay of 2, then a final press.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using lygame;

public class WaterShooty_GamePanel : MonoSingleton<WaterShooty_GamePanel>
{
    //GamePanel上的UI组件
    public Text coinCount;
    public Text lvTxt;
    public Text cardCount;
    public Button invincibleBtn;
    public Button pauseBtn;
    public Image invincibleSldImg;
    public Transform enemyHpTxts;
    //点击暂停按钮出现的面板
    public GameObject pausePanel;
    //boss关出现的船TIp
    public GameObject bossTip;
    //boss关出现的敌人TIp已被点击过
    public bool isOpenedTip;
    //开启无敌按钮出现的tip
    public GameObject invincibleTip;
    //新手指引
    public GameObject LeadTip;
    //开始游戏按钮
    public GameObject startGameBtn;
    //游戏页面按钮
    public GameObject gameColBtn;

    public Transform HpBg;
    public Image hpImg;

    /// <summary>
    /// Shared save data, re-read on every enable.
    /// </summary>
    WaterShooty_GameData data;
    //场上所有敌人的父物体
    Transform enemys;
    GameObject player;
    bool isDown;
    /// <summary>
    /// True from NextLead until the final press; it makes PointUp schedule FinalLead.
    /// </summary>
    bool isSecondLead;
    //指引枚举
    int putDownModel;
    //定时器
    Timers.Timer timer;

    #region 跟随玩家
    float bili;
    Vector3 v3WtS;
    Vector3 followPosition;
    #endregion

    private void OnEnable()
    {
        data = Singleton<WaterShooty_DataManager>.Instance.data;
        player = MonoSingleton<PlayingCol>.Instance.player;

        coinCount.text = data.coinsCount.ToString();
        lvTxt.text = data.currentLv.ToString();
        invincibleSldImg.transform.parent.gameObject.SetActive(false);

        //按钮有无金币/广告展示
        UpdateBtnInfo();

        //场上所有敌人的父物体
        enemys = GameObject.Find("Enemys").transform;
     

        int temLv = data.currentLv;
        // Levels past the config count wrap: with 50 configs, currentLv 73 looks up 73 % 50 + 100
        // = 123.
        if (temLv > Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count)
        {
            temLv = data.currentLv % Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count + 100;
        }
        if (Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(temLv).isBossLevel)
        {
            // isOpenedTip is public and is not set here, so once set elsewhere the boss tip stays
            // hidden on later boss levels; it is cleared as soon as a non-boss level opens.
            if (isOpenedTip)
            {
                bossTip.SetActive(false);
            }
            else
            {
                bossTip.SetActive(true);
            }
        }
        else
        {
            bossTip.SetActive(false);
            isOpenedTip = false;
        }
        //隐藏无敌Tip
        invincibleTip.SetActive(false);

        // The tutorial runs on level 1 when the key is absent (which then stores 1) or holds 1; a
        // stored 0 skips it.
        if (data.currentLv == 1)
        {
            if (PlayerPrefs.HasKey("WaterShooty_isFirstPlayer"))
            {
                if (PlayerPrefs.GetInt("WaterShooty_isFirstPlayer") == 1)
                {
                    putDownModel = 0;
                    LeadTip.SetActive(true);
                    LeadTip.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                    LeadTip.transform.GetChild(1).GetChild(1).gameObject.SetActive(false);
                    LeadTip.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
                    // Time stays frozen until the first PointDown.
                    Time.timeScale = 0;
                }
            }
            else
            {
                PlayerPrefs.SetInt("WaterShooty_isFirstPlayer", 1);
                LeadTip.SetActive(true);
                LeadTip.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                LeadTip.transform.GetChild(1).GetChild(1).gameObject.SetActive(false);
                LeadTip.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
                putDownModel = 0;
                Time.timeScale = 0;
            }
        }

    }

    // Use this for initialization
    void Start()
    {
        invincibleBtn.onClick.AddListener(OpenInvincibleClick);
        pauseBtn.onClick.AddListener(() =>
        {
            AudioManager.Instance.PlaySound(20, 1f);
            pausePanel.SetActive(true);
        });
    }

    // Update is called once per frame
    void Update()
    {
        // The charge bar shows only while playing and while the ratio XuLiTime / maxNuQiZhi is
        // above zero.
        if (MonoSingleton<PlayingCol>.Instance.isPlaying)
        {
            if (!player)
            {
                // The player reference is fetched again if it was destroyed or not yet set when
                // the panel opened.
                player = MonoSingleton<PlayingCol>.Instance.player;
            }
            bili = player.GetComponent<PlayerCol>().XuLiTime / player.GetComponent<PlayerCol>().maxNuQiZhi;
            if (bili > 0)
            {
                invincibleSldImg.fillAmount = bili;
                invincibleSldImg.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                invincibleSldImg.transform.parent.gameObject.SetActive(false);
            }
        }
        else
        {
            invincibleSldImg.transform.parent.gameObject.SetActive(false);
        }

        // This check runs every frame, so the tutorial can continue until PointDown's final step
        // stores 0.
        if (data.currentLv == 1 && PlayerPrefs.GetInt("WaterShooty_isFirstPlayer") == 1)
        {
            // Enemy fire hands over to NextLead, which acts only while the pointer is held.
            // Otherwise, releasing during the first step shows the press hint again and refreezes
            // time.
            if (Singleton<WaterShooty_DataManager>.Instance.isEmeyShooting)
            {
                NextLead();
            }

            else if (!isDown && !isSecondLead)
            {
                LeadTip.transform.GetChild(1).gameObject.SetActive(true);
                LeadTip.transform.GetChild(2).gameObject.SetActive(true);
                Time.timeScale = 0;
            }

        }

        #region 跟随玩家
        // The point 2 units above the player is converted to screen space and then onto HpBg's
        // plane through the main panel's UI camera; the bar moves only when that projection
        // succeeds.
        v3WtS = Camera.main.WorldToScreenPoint(player.transform.position + new Vector3(0, 2, 0)); //得到世界坐标到屏幕坐标的转换

        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(HpBg.GetComponent<RectTransform>(), v3WtS, MonoSingleton<WaterShooty_MainPanel>.Instance.uiCamera, out followPosition)) //返回在RectTransform的平面ray交叉点。
            HpBg.transform.position = followPosition;
        #endregion
        // Health is read as a fraction of 3, e.g. CurrentHp 2 fills two thirds.
        hpImg.fillAmount = player.GetComponent<PlayerCol>().CurrentHp / 3f;
    }

    public void PointDown()
    {
        // isDown is read by Update and NextLead to tell a held press from a release.
        isDown = true;
        // Step 0 is the plain press: it resumes time, starts play and fires. Step 1 is set by
        // FinalLead: the press ends the tutorial for good and goes back to step 0.
        switch (putDownModel)
        {
            case 0:
                Time.timeScale = 1;
                LeadTip.transform.GetChild(1).gameObject.SetActive(false);
                LeadTip.transform.GetChild(2).gameObject.SetActive(false);
                //此时开始游戏
                MonoSingleton<PlayingCol>.Instance.isPlaying = true;
                player.GetComponent<PlayerCol>().PointDownFire();
                break;
            case 1:
                Time.timeScale = 1;
                // Storing 0 ends the tutorial for good, because OnEnable and Update both check for
                // 1.
                PlayerPrefs.SetInt("WaterShooty_isFirstPlayer", 0);
                LeadTip.SetActive(false);
                putDownModel = 0;
                isSecondLead = false;
                break;
            default:
                break;
        }

    }

    public void PointUp()
    {
        isDown = false;
        // Firing stops on every release, whether or not the tutorial is running.
        player.GetComponent<PlayerCol>().PointUpFire();
        if (isSecondLead)
        {
            Time.timeScale = 1;
            startGameBtn.SetActive(false);
            gameColBtn.SetActive(false);
            LeadTip.transform.GetChild(1).gameObject.SetActive(false);
            LeadTip.transform.GetChild(2).gameObject.SetActive(false);
            // Invoke counts scaled time; timeScale was set to 1 just above, so FinalLead runs
            // after 2 seconds of play.
            Invoke("FinalLead", 2);
        }
    }

    void OpenInvincibleClick()
    {

        AudioManager.Instance.PlaySound(20, 1f);

        //先检测无敌卡，有无广告
        if (data.invincibleCard > 0)
        {
            // A card is spent and saved before the shield opens, so cards are used before any ad
            // is offered.
            data.invincibleCard -= 1;
            Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
            player.GetComponent<PlayerCol>().OpenSan();
            UpdateBtnInfo();

        }
        else
        {
            OpenAdResultCallback openAdResultCallback = isSucces =>
            {
                if (!isSucces)
                {
                    lygame.LyGames.showToast("暂无视频广告，请稍后再试");
                }
            };
            OnAdCloseCallback onAdCloseCallback = isReward =>
            {
                if (isReward)
                {
                    // The ad path opens the shield without touching the card count; UpdateBtnInfo
                    // then recomputes the button state.
                    player.GetComponent<PlayerCol>().OpenSan();
                    UpdateBtnInfo();
                }
            };
            LyAds.openAd(Singleton<Const>.Instance.AdList[(int)WaterShooty_AdPosition.INVICIBLE], openAdResultCallback, onAdCloseCallback);
        }

    }

    //按钮，有无广告金币
    public void UpdateBtnInfo()
    {
        // The button has three states: a card badge with the count (child 1/1), an ad icon (child
        // 1/0) when no card is left but the ad is ready, or hidden when neither is available.
        if (data.invincibleCard > 0)
        {
            invincibleBtn.gameObject.SetActive(true);
            invincibleBtn.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
            invincibleBtn.transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
            cardCount.text = "X" + data.invincibleCard.ToString();
        }
        else
        {
            if (LyAds.isAdReady(Singleton<Const>.Instance.AdList[(int)WaterShooty_AdPosition.INVICIBLE]))
            {
                invincibleBtn.gameObject.SetActive(true);
                invincibleBtn.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
                invincibleBtn.transform.GetChild(1).GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                invincibleBtn.gameObject.SetActive(false);
            }

        }

    }

    void showBtn()
    {
        invincibleBtn.interactable = true;
    }

    public void ChangeGamePanelStatus(bool open)
    {
        if (open)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void NextLead()
    {
        if (isDown)
        {
            // Clearing the flag consumes the enemy-fire event; without a held press the flag stays
            // set and Update retries every frame.
            Singleton<WaterShooty_DataManager>.Instance.isEmeyShooting = false;
            LeadTip.transform.GetChild(1).gameObject.SetActive(true);
            LeadTip.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
            LeadTip.transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
            LeadTip.transform.GetChild(1).GetChild(2).gameObject.SetActive(false);
            LeadTip.transform.GetChild(2).gameObject.SetActive(true);
            isSecondLead = true;
            // Freezes time at the second hint; PointUp resumes it.
            Time.timeScale = 0;
        }
    }

    public void FinalLead()
    {
        LeadTip.transform.GetChild(1).gameObject.SetActive(true);
        LeadTip.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
        LeadTip.transform.GetChild(1).GetChild(1).gameObject.SetActive(false);
        LeadTip.transform.GetChild(1).GetChild(2).gameObject.SetActive(true);
        LeadTip.transform.GetChild(2).gameObject.SetActive(true);
        if (timer != null)
        {
            MonoSingleton<Timers.TimersManager>.Instance.ClearTimer(timer.Delegate());
        }
        // The next PointDown now takes the tutorial-ending branch instead of starting play.
        putDownModel = 1;
        // These buttons were hidden in PointUp and come back for the final hint.
        startGameBtn.SetActive(true);
        gameColBtn.SetActive(true);
        Time.timeScale = 0;
    }

    protected override void Init()
    {
    }

    protected override void UnInit()
    {
    }
}
