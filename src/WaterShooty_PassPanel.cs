/*
 * Shows the level-clear reward screen and lets the player take 80 coins and go on, take 240 coins
 * after a rewarded ad (AdList[5]), or go back with 80 coins. Both "go on" claims disable the three
 * buttons and fly getCoinImg from the next button to the coin counter over one second. When the
 * image lands, they call ReturnMainScene and then the main panel's StartGameClick. ReturnMainScene
 * reads the model and isSanBei fields set just before it: isSanBei picks the coin amount and model
 * picks whether enemies shoot. It then saves, hides this panel, reuses or loads the level's map
 * scene and shows the main panel.
 */
using DG.Tweening;
using lygame;
using UnityEngine;
using UnityEngine.UI;

public class WaterShooty_PassPanel : MonoBehaviour
{
    public Text coinCountTxt;
    public Text txtGetCoinCount;
    public Button nextBtn;
    public Button videoNextBtn;
    public Button backBtn;
    public Transform getCoinImg;
    public Transform coinCountImg;
    public GameObject mainPanel;
    public GameObject gamePanel;
    /// <summary>
    /// Cached in OnEnable from PlayingCol; ReturnMainScene uses it to reset the player when the
    /// level's map scene is already active.
    /// </summary>
    private GameObject player;
    private WaterShooty_GameData data;
    /// <summary>
    /// 0 is the plain claim, 1 the video claim and 2 the back button; only the switch in
    /// ReturnMainScene reads it.
    /// </summary>
    int model;
    /// <summary>
    /// True only on the rewarded video path, where ReturnMainScene adds 240 coins instead of 80.
    /// </summary>
    bool isSanBei;
    int currentLv;

    private void Awake()
    {
        nextBtn.onClick.AddListener(StartNextGame);
        videoNextBtn.onClick.AddListener(GetMoreDiaByVideo);
        backBtn.onClick.AddListener(BackMainPanel);
    }

    private void OnEnable()
    {
        data = Singleton<WaterShooty_DataManager>.Instance.data;
        nextBtn.interactable = true;
        videoNextBtn.interactable = true;
        backBtn.interactable = true;
        coinCountTxt.text = data.coinsCount.ToString();
        player = MonoSingleton<PlayingCol>.Instance.player;
        // Buttons are made interactable again here because a previous claim disables them until
        // the coin tween ends.
        LyAds.openAd(Singleton<Const>.Instance.AdList[9]);
        // The triple-coin button shows only if AdList[5] is ready when the panel opens; its pulse
        // loop starts only in that case, after the last opening's loop is stopped.
        videoNextBtn.transform.DOKill();
        if (LyAds.isAdReady(Singleton<Const>.Instance.AdList[5]))
        {
            videoNextBtn.gameObject.SetActive(true);
            PlayTweenToSmall();
        }
        else
        {
            videoNextBtn.gameObject.SetActive(false);
        }
        gamePanel.SetActive(false);
    }

    /// <summary>
    /// 开始下一关
    /// </summary>
    void StartNextGame()
    {
        AudioManager.Instance.PlaySound(20, 1.0f);
        getCoinImg.gameObject.SetActive(true);
        model = 0;
        txtGetCoinCount.text = "x" + 80;
        getCoinImg.transform.position = nextBtn.transform.position;
        // Disabling the buttons stops a second claim from starting another tween and awarding
        // coins twice.
        nextBtn.interactable = false;
        videoNextBtn.interactable = false;
        backBtn.interactable = false;
        isSanBei = false;
        // The reward is held back until this one-second tween ends, because coins are added only
        // in ReturnMainScene inside OnComplete.
        getCoinImg.transform.DOMove(coinCountImg.transform.position, 1).SetEase(Ease.InOutCirc).OnComplete(delegate () {
            getCoinImg.gameObject.SetActive(false);
            ReturnMainScene();
            // StartGameClick runs after ReturnMainScene, so the level is already reset or loading
            // and the main panel is active when the next game starts.
            MonoSingleton<WaterShooty_MainPanel>.Instance.StartGameClick();
        });
    }

    /// <summary>
    /// 看视频得到更多金币
    /// </summary>
    void GetMoreDiaByVideo()
    {

        AudioManager.Instance.PlaySound(20, 1.0f);
        // Only shows a toast when the ad can't open; nothing else changes, so the buttons stay
        // usable.
        OpenAdResultCallback cb = delegate (bool isSucces)
        {
            if (!isSucces)
                LyGames.showToast("暂无视频广告，请稍后再试");
        };
        // Runs when the ad closes; without a reward nothing happens and the panel stays as it was.
        OnAdCloseCallback closeCb = delegate (bool isReward)
        {
            if (isReward)
            {
                getCoinImg.gameObject.SetActive(true);
                model = 1;
                txtGetCoinCount.text = "x" + 80 * 3;
                // Starts from the next button rather than the video button, so both claims fly
                // along the same path.
                getCoinImg.transform.position = nextBtn.transform.position;
                nextBtn.interactable = false;
                videoNextBtn.interactable = false;
                backBtn.interactable = false;
                isSanBei = true;
                getCoinImg.transform.DOMove(coinCountImg.transform.position, 1).SetEase(Ease.InOutCirc).OnComplete(delegate () {
                    getCoinImg.gameObject.SetActive(false);
                    ReturnMainScene();
                    MonoSingleton<WaterShooty_MainPanel>.Instance.StartGameClick();
                });
            }
        };
        LyAds.openAd(Singleton<Const>.Instance.AdList[5], cb, closeCb);
    }

    void BackMainPanel()
    {
        // Going back skips the tween but still adds the plain 80 coins, since isSanBei is reset to
        // false here.
        model = 2;
        isSanBei = false;
        ReturnMainScene();
    }

    void ReturnMainScene()
    {
        AudioManager.Instance.PlaySound(20, 1.0f);
        // Copied into a field so a wrapped index can be looked up without changing the saved
        // level.
        currentLv = data.currentLv;
        if (isSanBei)
        {
            data.coinsCount += 80 * 3;
        }
        else
        {
            data.coinsCount += 80;
        }
        // Saved before the panel hides, so the new total is already stored when a scene load
        // follows.
        Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
        coinCountTxt.text = data.coinsCount.ToString();
        // Plain and video claims turn enemy shooting on and the back button turns it off; any
        // other model value leaves the flag unchanged.
        switch (model)
        {
            case 0:
                Singleton<WaterShooty_DataManager>.Instance.isEmeyShoot = true;
                break;
            case 1:
                Singleton<WaterShooty_DataManager>.Instance.isEmeyShoot = true;
                break;
            case 2:
                Singleton<WaterShooty_DataManager>.Instance.isEmeyShoot = false;
                break;
        }
        this.gameObject.SetActive(false);
        // Past the last configured level the index wraps and is offset by 100: with 50 configs and
        // level 53, 53 % 50 + 100 = 103. A level equal to the count is not wrapped.
        if (data.currentLv > Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count)
        {
            currentLv = data.currentLv % Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count + 100;
        }
        // When the level's map scene is already active it is reused and only the player is reset;
        // otherwise the map scene is loaded by name.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(currentLv).MapID)
        {
            player.GetComponent<PlayerCol>().InitInfo();
        }
        else
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(currentLv).MapID);
        }
        mainPanel.SetActive(true);
    }

    /// <summary>
    /// With PlayTweenToSmall this forms an endless pulse between scale 1 and 0.85, 1.5 seconds each
    /// way, which ends only when the transform's tweens are killed.
    /// </summary>
    public void PlayTweenToBig()
    {
        videoNextBtn.transform.DOScale(1f, 1.5f).SetEase(Ease.InOutCirc).OnComplete(() =>
        {
            PlayTweenToSmall();
        }).Play();
    }

    public void PlayTweenToSmall()
    {
        videoNextBtn.transform.DOScale(0.85f, 1.5f).SetEase(Ease.InOutCirc).OnComplete(() =>
        {
            PlayTweenToBig();
        }).Play();
    }
}
