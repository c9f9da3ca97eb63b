/*
 * Runs the red-packet panel. ActiveRedPanel records a packet type and a follow-up panel and shows
 * this panel. The open button plays a rewarded video and, on reward, adds a random amount to the
 * shared game data and saves it. The close button hides the panel, sets timeScale back to 1 and
 * shows the follow-up panel.
 */
using lygame;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 红包类型：幸运红包、现金红包、新人红包
/// </summary>
public enum RedTypes
{
    xyRed,
    xjRed,
    newPeopleRed
}

/// <summary>
/// 红包面板：看 "hongbao_game" 视频领红包，金额累加到 data.allMoney。
/// </summary>
public class RedPacketPanelCol : MonoSingleton<RedPacketPanelCol>
{
    public Button openBtn;
    public Button closeBtn;

    //单个红包金额范围（元）
    private const float MinMoney = 0.3f;
    private const float MaxMoney = 0.8f;

    private RedTypes redType;
    //红包关闭后打开的面板
    private GameObject nextPanel;

    /// <summary>
    /// base.Awake runs first so that Instance is registered and Init runs; openBtn and closeBtn
    /// must already be assigned when the object wakes, or adding the listeners throws.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        openBtn.onClick.AddListener(OpenRedClick);
        closeBtn.onClick.AddListener(CloseRedClick);
    }

    protected override void Init()
    {
    }

    protected override void UnInit()
    {
    }

    /// <summary>
    /// 打开红包面板
    /// </summary>
    /// <param name="type">红包类型</param>
    /// <param name="next">关闭后打开的面板，可为 null</param>
    public void ActiveRedPanel(RedTypes type, GameObject next)
    {
        redType = type;
        nextPanel = next;
        gameObject.SetActive(true);
    }

    //拆红包：看视频，看完发钱
    void OpenRedClick()
    {
        AudioManager.Instance.PlaySound(Sound.dianji, 1.0f);
        OpenAdResultCallback cb = (isSucces) =>
        {
            if (!isSucces)
            {
                LyGames.showToast("暂无视频广告，请稍后再试");
            }
        };
        OnAdCloseCallback closeCb = (isReward) =>
        {
            if (isReward)
            {
                WaterShooty_GameData data = Singleton<WaterShooty_DataManager>.Instance.data;
                // The float overload of Random.Range gives a value from 0.3 to 0.8, both ends
                // included.
                data.allMoney += Random.Range(MinMoney, MaxMoney);
                if (redType == RedTypes.newPeopleRed)
                {
                    // Only the new-player type marks the first packet as taken; redType is
                    // whatever the last ActiveRedPanel call set.
                    data.isFirstRedPacket = true;
                }
                Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
            }
        };
        LyAds.openAd("hongbao_game", cb, closeCb);
    }

    //关闭红包：恢复时间，打开后续面板
    void CloseRedClick()
    {
        AudioManager.Instance.PlaySound(Sound.dianji, 1.0f);
        gameObject.SetActive(false);
        Time.timeScale = 1;
        if (nextPanel != null)
        {
            nextPanel.SetActive(true);
        }
    }
}
