/*
 * Offers a revive after the player fails, with a ten-second countdown that falls back to the main
 * panel. The revive button spends a stored revive card if there is one, otherwise offers a
 * rewarded ad (AdList[2]), and is hidden if neither is available. A successful revive calls
 * PlayingCol.Revivie, flags the game panel's tip as opened, shows the game panel and hides this
 * one. Restart and give-up reset the player with enemy shooting on or off, and the JiShi coroutine
 * started by OnEnable calls the give-up path itself when time reaches zero.
 */
using DG.Tweening;
using lygame;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WaterShooty_RevivePanel : MonoBehaviour
{
    public Button reviveBtn;
    public Button noReviveBtn;
    public Button reStartBtn;
    public GameObject imgQuan;
    public GameObject gamePanel;
    public Text currentLvTxt;
    public Text coinCountTxt;
    public Text reviveCardTxt;
    public Text jinduTxt;
    /// <summary>
    /// Seconds left; reset to 10 on each enable and counted down by JiShi.
    /// </summary>
    int time = 10;

    private Transform player;
    private WaterShooty_GameData data;
    private void OnEnable()
    {        
        // The game panel stays hidden while this panel is open and is shown again only on revive
        // or restart.
        gamePanel.SetActive(false);
        data = Singleton<WaterShooty_DataManager>.Instance.data;
        player = MonoSingleton<PlayingCol>.Instance.player.transform;
        currentLvTxt.text = "" + data.currentLv;
        coinCountTxt.text = data.coinsCount.ToString();
        time = 10;
        StartCoroutine("JiShi");
        LyAds.openAd(Singleton<Const>.Instance.AdList[6]);
        reviveBtn.gameObject.SetActive(true);
        // Child 2 shows the card count and child 1 marks the ad option; a card takes priority over
        // an ad.
        if (data.reviveCard > 0)
        {
            reviveBtn.transform.GetChild(1).gameObject.SetActive(false);
            reviveBtn.transform.GetChild(2).gameObject.SetActive(true);
            reviveCardTxt.text = data.reviveCard.ToString();
        }
        else if (LyAds.isAdReady(Singleton<Const>.Instance.AdList[2]))
        {
            reviveBtn.transform.GetChild(1).gameObject.SetActive(true);
            reviveBtn.transform.GetChild(2).gameObject.SetActive(false);
        }
        else
        {
            reviveBtn.gameObject.SetActive(false);
        }
        // The pulse starts even when the revive button is hidden; OnDisable kills it.
        PlayTweenToBig();
    }
    private void Start()
    {
        reviveBtn.onClick.AddListener(ReviveBtnClick);
        noReviveBtn.onClick.AddListener(NoReviveBtnClick);
        reStartBtn.onClick.AddListener(ReSartGame);
    }

    private void Update()
    {
        // Turns 2.5 degrees per frame, so the spin speed follows the frame rate.
        imgQuan.transform.Rotate(Vector3.back*2.5f,Space.World);
    }


    IEnumerator JiShi()
    {
        while (time >= 0)
        {
            // Real-time waits keep the countdown running even at a time scale of 0. Starting from
            // 10, the tenth wait brings time to 0 and triggers the give-up path.
            yield return new WaitForSecondsRealtime(1);
            time--;
            if (time == 0)
            {
                StopCoroutine("JiShi");
                NoReviveBtnClick();
            }
        }
    }
    void ReviveBtnClick()
    {
        AudioManager.Instance.PlaySound(20, 1.0f);
        // A card revives at once with no ad; it is spent and saved before the revive.
        if (data.reviveCard > 0)
        {
            StopCoroutine("JiShi");
            data.reviveCard--;
            Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
            Debug.Log(data.reviveCard);
            MonoSingleton<PlayingCol>.Instance.Revivie();
            MonoSingleton<WaterShooty_GamePanel>.Instance.isOpenedTip = true;
            gamePanel.SetActive(true);
            this.gameObject.SetActive(false);
            return;
        }

        // The countdown stops only once the ad actually opens; if it fails to open, a toast shows
        // and the countdown keeps running.
        OpenAdResultCallback cb = delegate (bool isSuccess)
        {
            if (isSuccess)
            {
                StopCoroutine("JiShi");
                //统计点击视频复活
                LyAnalytics.eventNum("count_video_num");
            }
            else
                LyGames.showToast("暂无视频广告，请稍后再试");
        };
        // Without a reward only a toast shows; the countdown stopped when the ad opened and is not
        // restarted, so the panel then waits for a button.
        OnAdCloseCallback closeCb = delegate (bool isRewarded)
        {
            if (isRewarded)
            {
                MonoSingleton<WaterShooty_GamePanel>.Instance.isOpenedTip = true;
                gamePanel.SetActive(true);
                MonoSingleton<PlayingCol>.Instance.Revivie();
                this.gameObject.SetActive(false);
            }
            else
            {
                LyGames.showToast("需要看完视频才能复活");
            }
        };
        LyAds.openAd(Singleton<Const>.Instance.AdList[2], cb, closeCb);
    }

    private void ReSartGame()
    {
        AudioManager.Instance.PlaySound(20, 1.0f);
        gamePanel.SetActive(true);
        // Restart turns enemy shooting on, while giving up turns it off and opens the main panel
        // instead.
        Singleton<WaterShooty_DataManager>.Instance.isEmeyShoot = true;
        player.GetComponent<PlayerCol>().InitInfo();
        MonoSingleton<WaterShooty_MainPanel>.Instance.StartGameClick();      
        this.gameObject.SetActive(false);
    }

    private void NoReviveBtnClick()
    {
        AudioManager.Instance.PlaySound(20, 1.0f);        
        MonoSingleton<WaterShooty_MainPanel>.Instance.OpenMainPanel();
        Singleton<WaterShooty_DataManager>.Instance.isEmeyShoot = false;
        player.GetComponent<PlayerCol>().InitInfo();
        this.gameObject.SetActive(false);
    }

    public void PlayTweenToBig()
    {
        reviveBtn.transform.DOScale(1f, 1.5f).SetEase(Ease.InOutCirc).OnComplete(() =>
        {
            PlayTweenToSmall();
        }).Play();
    }

    public void PlayTweenToSmall()
    {
        reviveBtn.transform.DOScale(0.85f, 1.5f).SetEase(Ease.InOutCirc).OnComplete(() =>
        { 
            PlayTweenToBig();
        }).Play();
    }

    /// <summary>
    /// Stops the pulse and resets its scale so the button is not left mid-tween size when shown
    /// again; OnEnable starts the pulse anew.
    /// </summary>
    private void OnDisable()
    {
        reviveBtn.transform.DOKill();
        reviveBtn.transform.localScale = new Vector3(1, 1, 1);
    }
}
