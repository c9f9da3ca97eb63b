/*
 * Loss screen. Each opening refreshes the coin total, requests the interstitial ad, and shows the
 * video-reward button only if the video ad is ready. Restart pays 80 coins and a finished rewarded
 * video pays 240. Both fly the coin icon from the restart button to the coin counter over one
 * second. Coins are added, saved and shown only when that flight completes, and then the panel
 * hides itself. The back button returns to mainPanel without paying. PlayTweenToSmall and
 * PlayTweenToBig start each other on completion, which gives an endless pulse between scale 0.85
 * and 1.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using lygame;

public class WaterShooty_FailPanel : MonoBehaviour
{

    public Text coinCountTxt;
    public Text txtGetCoinCount;

    public Button reStartBtn;
    public Button getByAdsBtn;
    public Button backBtn;

    public Transform getCoinImg;
    public Transform coinCountImg;

    //左下角主界面
    public GameObject mainPanel;

    WaterShooty_GameData data;

    private void Awake()
    {
        reStartBtn.onClick.AddListener(StartNextGame);
        getByAdsBtn.onClick.AddListener(GetMoreDiaByVideo);
        backBtn.onClick.AddListener(ReturnMainScene);

    }

    private void OnEnable()
    {
        data = Singleton<WaterShooty_DataManager>.Instance.data;


        // Both buttons are re-enabled on every opening because a claim disables them until the
        // panel closes.
        reStartBtn.interactable = true;
        getByAdsBtn.interactable = true;

        coinCountTxt.text = data.coinsCount.ToString();

        lygame.LyAds.openAd(Singleton<Const>.Instance.AdList[(int)WaterShooty_AdPosition.INTER]);
        // The last opening's pulse loop is stopped before a new one starts.
        getByAdsBtn.transform.DOKill();
        //检测视频广告是否完成了加载
        if (lygame.LyAds.isAdReady(Singleton<Const>.Instance.AdList[(int)WaterShooty_AdPosition.VIDEO]))
        {
            getByAdsBtn.gameObject.SetActive(true);
            // The pulse runs only while the video button is visible.
            PlayTweenToSmall();

        }
        else
        {
            getByAdsBtn.gameObject.SetActive(false);
        }

    }

    void StartNextGame()
    {
        getCoinImg.gameObject.SetActive(true);
        txtGetCoinCount.text = "x" + 80;
        getCoinImg.transform.position = reStartBtn.transform.position;
        // Both claims are disabled so a second tap cannot start a second coin flight and pay twice.
        reStartBtn.interactable = false;
        getByAdsBtn.interactable = false;

        //执行动画
        getCoinImg.transform.DOMove(coinCountImg.transform.position, 1).SetEase(Ease.InOutCirc).OnComplete(() =>
        {
            getCoinImg.gameObject.SetActive(false);
            // The payout sits inside OnComplete, so it happens once the flight ends, not when the
            // button is pressed.
            data.coinsCount += 80;
            Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
            coinCountTxt.text = data.coinsCount.ToString();

            gameObject.SetActive(false);
        });

    }

    void GetMoreDiaByVideo()
    {
        // This callback only reports a failed ad opening; it grants nothing.
        OpenAdResultCallback openAdResultCallback = (bool isSucces) =>
        {
            if (!isSucces)
            {
                LyGames.showToast("暂无视频广告，请稍后再试");
            }
        };

        // Coins are granted only when isReward is true; closing the video early pays nothing and
        // leaves both buttons usable.
        OnAdCloseCallback onAdCloseCallback = isReward =>
        {
            if (isReward)
            {
                getCoinImg.gameObject.SetActive(true);
                txtGetCoinCount.text = "x" + 240;
                // The flight starts from the restart button even for the video reward, so both
                // payouts animate along the same path.
                getCoinImg.transform.position = reStartBtn.transform.position;
                reStartBtn.interactable = false;
                getByAdsBtn.interactable = false;

                getCoinImg.transform.DOMove(coinCountImg.transform.position, 1).SetEase(Ease.InOutCirc).OnComplete(() =>
                {
                    getCoinImg.gameObject.SetActive(false);
                    data.coinsCount += 240;
                    Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                    coinCountTxt.text = data.coinsCount.ToString();

                    gameObject.SetActive(false);
                });
            }

        };

        LyAds.openAd(Singleton<Const>.Instance.AdList[(int)WaterShooty_AdPosition.VIDEO], openAdResultCallback, onAdCloseCallback);
    }


    /// <summary>
    /// Backing out hides this panel and opens the main panel without adding coins.
    /// </summary>
    void ReturnMainScene()
    {
        mainPanel.SetActive(true);
        gameObject.SetActive(false);
    }

    public void PlayTweenToBig()
    {
        // Play() starts the tween, and its completion calls PlayTweenToSmall; the two methods keep
        // calling each other until DOKill stops the loop.
        getByAdsBtn.transform.DOScale(1f, 1.5f).SetEase(Ease.InOutCirc).OnComplete(() =>
        {
            PlayTweenToSmall();
        }).Play();
        
    }

    public void PlayTweenToSmall()
    {
        getByAdsBtn.transform.DOScale(0.85f, 1.5f).SetEase(Ease.InOutCirc).OnComplete(() =>
        {
            PlayTweenToBig();
        }).Play();
    }

}
