/*
 * Popup describing one item, chosen by setting currentID before the panel is activated. OnEnable
 * fills the name and description and picks the unlock option from the config's Condition.
 * Conditions 1 and 2 offer a video or coin button, and 3 and 4 show only a text. A rewarded ad or
 * a payment of 240 coins marks the item owned in the gun ownership list, refreshes the skin
 * panel's lists and closes the popup.
 */
using lygame;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

public class WaterShooty_UnlockTipPanel : MonoSingleton<WaterShooty_UnlockTipPanel>
{
    /// <summary>
    /// Must be set before the panel is enabled, because OnEnable reads it at once.
    /// </summary>
    public int currentID;

    public Button unlockBtn;
    public Button closeBtn;

    public Text skinNameTxt;
    public Text descriptionTxt;
    public Text conditionTxt;

    private WaterShooty_GameData data;

    void OnEnable()
    {
        // Re-read on every enable, then InitPanel configures the panel for the current ID.
        data = Singleton<WaterShooty_DataManager>.Instance.data;
        InitPanel();
    }

    void Start()
    {
        unlockBtn.onClick.AddListener(UnlockSkinClick);
        closeBtn.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });
    }

    private void InitPanel()
    {
        skinNameTxt.text = Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(currentID).SkinName;
        descriptionTxt.text = Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(currentID).Introduction;

        switch (Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(currentID).Condition)
        {
            case 1:
                //广告解锁
                if (LyAds.isAdReady(Singleton<Const>.Instance.AdList[4]))
                {
                    unlockBtn.gameObject.SetActive(true);
                    conditionTxt.gameObject.SetActive(false);
                    // The unlock button's children are alternative faces: child 1 for video and
                    // child 0 for coins.
                    unlockBtn.transform.GetChild(0).gameObject.SetActive(false);
                    unlockBtn.transform.GetChild(1).gameObject.SetActive(true);

                }
                else
                {
                    unlockBtn.gameObject.SetActive(false);
                }
                break;
            case 2:
                //金币解锁
                unlockBtn.gameObject.SetActive(true);
                conditionTxt.gameObject.SetActive(false);
                unlockBtn.transform.GetChild(0).gameObject.SetActive(true);
                unlockBtn.transform.GetChild(1).gameObject.SetActive(false);
                break;
            case 3:
                //签到解锁
                conditionTxt.gameObject.SetActive(true);
                unlockBtn.gameObject.SetActive(false);
                // Condition 3 shows this fixed text and no button, so clicking cannot unlock it.
                conditionTxt.text = "通过第10关解锁";
                break;
            case 4:
                //活动解锁
                conditionTxt.gameObject.SetActive(true);
                unlockBtn.gameObject.SetActive(false);
                conditionTxt.text = "抽奖可获得";
                break;

        }

    }

    private void UnlockSkinClick()
    {

        int unLockType = Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(currentID).Condition;  //解锁方式

        // Only conditions 1 and 2 have cases; other values do nothing, and InitPanel hides the
        // button for 3 and 4 anyway.
        switch (unLockType)
        {
            case 1:
                OpenAdResultCallback OpenAdResultCallback = (isSucces) =>
                {
                    if (!isSucces)
                    {
                        LyGames.showToast("暂无视频广告，请稍后再试");
                    }
                };
                OnAdCloseCallback onAdCloseCallback = (isReward) =>
                {
                    if (isReward)
                    {
                        // Ownership is written at index currentID - 1000, e.g. 1005 becomes index
                        // 5.
                        data.gunSkinList[currentID - 1000] = true;
                        MonoSingleton<WaterShooty_SkinPanel>.Instance.UpdateListInfo();
                        gameObject.SetActive(false);
                    }
                };

                LyAds.openAd(Singleton<Const>.Instance.AdList[4], OpenAdResultCallback, onAdCloseCallback);
                break;
            case 2:
                //金币解锁
                if (data.coinsCount >= 240)
                {
                    data.coinsCount -= 240;
                    data.gunSkinList[currentID - 1000] = true;
                    MonoSingleton<WaterShooty_SkinPanel>.Instance.coinCountTxt.text = data.coinsCount.ToString();
                    Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                    MonoSingleton<WaterShooty_SkinPanel>.Instance.UpdateListInfo();
                    gameObject.SetActive(false);
                }
                else
                {
                    // The popup stays open and only the floating tip appears.
                    PoolManager.Pools["Tips"].Spawn("tipTxt");
                }

                break;
        }
    }

    protected override void Init()
    {

    }

    protected override void UnInit()
    {

    }

}
