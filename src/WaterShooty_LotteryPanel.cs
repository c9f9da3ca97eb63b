/*
 * Runs a six-sector prize wheel that the player can spin once a day for free, for 300 coins, or
 * after a rewarded video. OnEnable compares the Year, Month and Day keys in PlayerPrefs with today
 * and stores the result as LotteryFreeCount. Lottery uses up that free spin and writes today's
 * date back. All three entry points end in TurnTurntable, which picks a sector with randRate,
 * tweens the dial and grants the prize when the tween finishes. Rewards go into the shared
 * WaterShooty_GameData and are saved to JSON only after the wheel stops.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using PathologicalGames;
using Timers;

public class WaterShooty_LotteryPanel : MonoBehaviour
{
    public Button closeBtn;
    public Button lotteryBtn;
    //广告
    public Button byAdsBtn;
    //确认Btn
    public Button lingquBtn;
    public Image skin1;
    public Transform _dial;
    public Transform prizeImg;
    public Text _hintText;
    public Text coinCountTxt;
    public GameObject getPrizePanel;
    /// <summary>
    /// True while the dial is idle. TurnTurntable clears it to refuse another spin, and the tween's
    /// completion callback sets it back.
    /// </summary>
    private bool _isPause = true;
    /// <summary>
    /// Full turns added before the final sector offset; _duration below is the tween length in
    /// seconds.
    /// </summary>
    private int _cyclesNum = 10;
    private float _duration = 3;
    private int _last;

    private List<int> skinIndex = new List<int>();
    private bool isGun = true;
    WaterShooty_GameData data;

    int currentSkinID;
    public void Awake()
    {
        closeBtn.onClick.AddListener(CloseCurrentPage);
        lotteryBtn.onClick.AddListener(Lottery);
        byAdsBtn.onClick.AddListener(LotteryByVideo);
        // The confirm button only hides the prize panel; the reward was already applied when the
        // dial stopped.
        lingquBtn.onClick.AddListener(()=> {
            AudioManager.Instance.PlaySound(Sound.dianji, 1.0f);
            getPrizePanel.SetActive(false);
        });
    }
    void OnEnable()
    {
       
        data = Singleton<WaterShooty_DataManager>.Instance.data;
        coinCountTxt.text = data.coinsCount.ToString();
        // The free spin counts as used only when the saved Year, Month and Day all match today.
        // Any mismatch, or no saved date, reopens it. Child 1 of the lottery button shows while a
        // free spin is open and child 0 shows otherwise.
        if (PlayerPrefs.HasKey("Year"))
        {
            if(PlayerPrefs.GetInt("Year") == DateTime.Now.Year)
            {
                if (PlayerPrefs.GetInt("Month") == DateTime.Now.Month)
                {
                    if (PlayerPrefs.GetInt("Day") == DateTime.Now.Day)
                    {
                        PlayerPrefs.SetInt("LotteryFreeCount", 0);
                        lotteryBtn.transform.GetChild(0).gameObject.SetActive(true);
                        lotteryBtn.transform.GetChild(1).gameObject.SetActive(false);
                    }
                    else
                    {
                        PlayerPrefs.SetInt("LotteryFreeCount", 1);
                        lotteryBtn.transform.GetChild(1).gameObject.SetActive(true);
                        lotteryBtn.transform.GetChild(0).gameObject.SetActive(false);
                    }
                }
                else
                {
                    PlayerPrefs.SetInt("LotteryFreeCount", 1);
                    lotteryBtn.transform.GetChild(1).gameObject.SetActive(true);
                    lotteryBtn.transform.GetChild(0).gameObject.SetActive(false);
                }
            }
            else
            {
                PlayerPrefs.SetInt("LotteryFreeCount", 1);
                lotteryBtn.transform.GetChild(1).gameObject.SetActive(true);
                lotteryBtn.transform.GetChild(0).gameObject.SetActive(false);
            }
          
        }  
        else
        {
            PlayerPrefs.SetInt("LotteryFreeCount", 1);
            lotteryBtn.transform.GetChild(1).gameObject.SetActive(true);
            lotteryBtn.transform.GetChild(0).gameObject.SetActive(false);
        }

        // The video button is shown only if the ad at AdList[1] is ready when the panel opens; it
        // is not rechecked while the panel stays open.
        if (lygame.LyAds.isAdReady(Singleton<Const>.Instance.AdList[1]))
        {
            byAdsBtn.gameObject.SetActive(true);
        }
        else
        {
            byAdsBtn.gameObject.SetActive(false);
        }

    }

    void Lottery()
    {
        AudioManager.Instance.PlaySound(Sound.dianji, 1.0f);
        // A free spin spends the day's allowance and stores today's date, which both OnEnable here
        // and the main panel's lottery dot compare against.
        if (PlayerPrefs.GetInt("LotteryFreeCount") == 1)
        {
            TurnTurntable();
            PlayerPrefs.SetInt("LotteryFreeCount", 0);
            PlayerPrefs.SetInt("Year", DateTime.Now.Year);
            PlayerPrefs.SetInt("Month", DateTime.Now.Month);
            PlayerPrefs.SetInt("Day", DateTime.Now.Day);
            // The button face swaps to its paid state 0.6 seconds after the free spin starts.
            MonoSingleton<TimersManager>.Instance.SetTimer(this, 0.6f, delegate {
                lotteryBtn.transform.GetChild(0).gameObject.SetActive(true);
                lotteryBtn.transform.GetChild(1).gameObject.SetActive(false);
            });
            
        }
        else
        {
            // Paid spins take 300 coins up front, and the new balance is saved only with the prize
            // in the completion callback. Below 300 coins, a tip is spawned from the Tips pool and
            // nothing spins.
            if (data.coinsCount >= 300)
            {
                data.coinsCount = data.coinsCount - 300;
                coinCountTxt.text = data.coinsCount.ToString();
                TurnTurntable();
            }
            else
            {
                PoolManager.Pools["Tips"].Spawn("tipTxt");
            }
        }    
    }
    public void LotteryByVideo()
    {
        AudioManager.Instance.PlaySound(Sound.dianji, 1.0f);
        // A failed open shows a toast. The spin is granted only when the close callback reports a
        // reward, and it costs neither coins nor the free spin.
        lygame.OpenAdResultCallback openResult = (isSucces => {
            if (!isSucces)
            {
                lygame.LyGames.showToast("暂无视频广告，请稍后再试");
            }
        });
        lygame.OnAdCloseCallback closeResult = (isReward => {
            if (isReward)
            {
                TurnTurntable();
            }
        });
        lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[1], openResult, closeResult);
    }
    /// <summary>
    /// 转转盘
    /// </summary>
    void TurnTurntable()
    {
        // A call that arrives while the dial is still turning does nothing. The close and lottery
        // buttons are disabled for the spin, but the video button is left as it is.
        if (_isPause)
        {
            _isPause = false;
            closeBtn.interactable = false;
            lotteryBtn.interactable = false;
            int r = 0;
            // randRate returns index 0 to 5, shifted here to sector 1 to 6. The weights total 100,
            // so in 100 draws sector 1 comes up 1 time, sector 2 16 times, sector 3 23, sector 4
            // 2, sector 5 23 and sector 6 35.
            int rotNum = randRate(new int[] { 1, 16, 23,2,23,35 },100) + 1;
            // Each sector spans 60 degrees. For sector 3 the angle is 10 × 360 + 3 × 60 = 3780
            // degrees, which is ten full turns plus 180.
            r = _cyclesNum  * 360 + rotNum*60;
            Debug.Log("本次旋转的度数： "+r + "\r\n本次随机的结果： "+ rotNum);
            // The angle is negated so the dial turns clockwise. FastBeyond360 keeps the full turns
            // instead of reducing the angle modulo 360, and OutQuad slows the dial into its stop.
            _dial.DORotate(new Vector3(0, 0, -r), _duration, RotateMode.FastBeyond360).SetEase(Ease.OutQuad).OnComplete(delegate
            {
                _isPause = true;
                getPrizePanel.SetActive(true);
                AudioManager.Instance.PlaySound(Sound.huodejiangli, 1.0f);
                // Prize image child 0 shows revive cards, child 1 shows coins and child 2 shows
                // skill cards, and each case turns on one of them. Sector numbers must line up
                // with the artwork on the dial.
                switch (rotNum)
                {
                    case 1:
                        prizeImg.GetChild(0).gameObject.SetActive(false);
                        prizeImg.GetChild(1).gameObject.SetActive(true);
                        prizeImg.GetChild(2).gameObject.SetActive(false);
                        _hintText.text = "恭喜获得1500金币";
                        data.coinsCount += 1500;
                        break;
                    case 2:
                        prizeImg.GetChild(0).gameObject.SetActive(false);
                        prizeImg.GetChild(1).gameObject.SetActive(true);
                        prizeImg.GetChild(2).gameObject.SetActive(false);
                        _hintText.text = "恭喜获得450金币";
                        data.coinsCount += 450;
                        break;
                    case 3:
                        prizeImg.GetChild(0).gameObject.SetActive(true);
                        prizeImg.GetChild(1).gameObject.SetActive(false);
                        prizeImg.GetChild(2).gameObject.SetActive(false);
                        _hintText.text = "恭喜获得2张复活卡";
                        data.reviveCard += 2;
                        break;
                    case 4:
                        prizeImg.GetChild(0).gameObject.SetActive(false);
                        prizeImg.GetChild(1).gameObject.SetActive(true);
                        prizeImg.GetChild(2).gameObject.SetActive(false);
                        _hintText.text = "恭喜获得800金币";
                        data.coinsCount += 800;
                        break;
                    case 5:
                        prizeImg.GetChild(0).gameObject.SetActive(false);
                        prizeImg.GetChild(1).gameObject.SetActive(false);
                        prizeImg.GetChild(2).gameObject.SetActive(true);
                        _hintText.text = "恭喜获得2张技能卡";
                        data.invincibleCard += 2;
                        break;
                    case 6:
                        prizeImg.GetChild(0).gameObject.SetActive(false);
                        prizeImg.GetChild(1).gameObject.SetActive(true);
                        prizeImg.GetChild(2).gameObject.SetActive(false);
                        _hintText.text = "恭喜获得150金币";
                        data.coinsCount += 150;
                        break;
                }
                coinCountTxt.text = data.coinsCount.ToString();
                closeBtn.interactable = true;
                lotteryBtn.interactable = true;
                // This save covers both the prize and any coins spent on a paid spin.
                Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
            });
        }
    }
    /// <summary>
    /// 权重概率计算抽奖
    /// </summary>
    public static int randRate(int[] rate, int total)
    {
        // The int overload of Random.Range excludes its upper bound, so the value is 1..total
        // inclusive.
        int randomValue = UnityEngine.Random.Range(1, total + 1);//随机数
        for (int i = 0; i < rate.Length; i++)
        {
            // This walks cumulative weights. For example, 20 with {1,16,23,...} goes 19, then 3,
            // then -20, giving index 2. Only a value of 1 returns index 0.
            randomValue -= rate[i];
            if (randomValue <= 0)
            {
                return i;
            }
        }
        // Reached only when the weights sum to less than the draw; the last sector index is
        // returned then.
        return 5;
    }
    private void CloseCurrentPage()
    {
        AudioManager.Instance.PlaySound(Sound.dianji, 1.0f);
        // Control goes back to the main panel singleton, which hides the game panel and
        // reactivates itself, before this panel is hidden.
        MonoSingleton<WaterShooty_MainPanel>.Instance.OpenMainPanel();
        gameObject.SetActive(false);
    }
}
