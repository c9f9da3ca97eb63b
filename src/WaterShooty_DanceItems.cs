/*
 * A button in the dance list. When the dance is owned, a click equips it, saves, and makes the
 * player model play its action; otherwise the click asks skinPanel to show the dance's details.
 * Each enable reloads the shared game data and checks PlayerPrefs for a limit-time entry for this
 * dance. A non-empty entry shows a countdown that refreshes once per tick of a loopable timer, and
 * OnDisable clears that timer.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class WaterShooty_DanceItems : MonoBehaviour
{
    public int itemId;
    //我的装扮界面
    public WaterShooty_SkinPanel skinPanel;

    //倒计时GameObject
    public GameObject daojishi;
    //倒计时Text
    public Text timeTxt;

    private WaterShooty_GameData data;

    //定时器
    private Timers.Timer timer;

    public void OnEnable()
    {
        data = Singleton<WaterShooty_DataManager>.Instance.data;
        //检测剩余时间
        CheackTime();
    }

    public void Start()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(ChooseDanceClick);
    }

    public void ChooseDanceClick()
    {
        AudioManager.Instance.PlaySound(20, 1f);
        Debug.Log(itemId + 3000);
        //表示皮肤已拥有
        if (data.danceList[itemId])
        {
            // Dance ids are 3000 plus the list index, so itemId 2 gives 3002.
            data.danceID = 3000 + itemId;
            skinPanel.CheackCurrentDanceChoose(data.danceID);
            // The label is found by position (child 1, then its child 0), so reordering the item's
            // children breaks this lookup.
            transform.GetChild(1).GetChild(0).GetComponent<Text>().text = Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(data.danceID).SkinName;
            Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
            //隐藏Tip
            skinPanel.getSkinTip.SetActive(false);
            MonoSingleton<PlayingCol>.Instance.PlayerSkin.GetComponent<PlayerSkinPosCol>().ChangeDanceAction(data.danceID);

        }
        else
        {
            skinPanel.ShowSkinInfo(itemId + 3000);
        }

    }

    //检测限时皮肤
    public void CheackTime()
    {
        // For itemId 0 to 9 the built key ends in the dance id, e.g. itemId 4 gives
        // "LimitSkin_dance3004"; itemId 12 would give "dance30012".
        if (PlayerPrefs.HasKey("LimitSkin_dance300" + itemId))
        {
            if (PlayerPrefs.GetString("LimitSkin_dance300" + itemId) != string.Empty)
            {
                daojishi.SetActive(true);
                timeTxt.text = Singleton<LimitTimeMgr>.Instance.GetRemainingTime("dance300" + itemId);
                // The callback hides the countdown once GetTime reports 0 but does not stop the
                // timer itself; only OnDisable clears it.
                timer = MonoSingleton<Timers.TimersManager>.Instance.SetLoopableTimer(this, 1, delegate
                {
                    timeTxt.text = Singleton<LimitTimeMgr>.Instance.GetRemainingTime("dance300" + itemId);
                    if (Singleton<LimitTimeMgr>.Instance.GetTime("dance300" + itemId) == 0)
                    {
                        daojishi.SetActive(false);
                    }
                });
            }
            else
            {
                daojishi.SetActive(false);
            }
        }
        else
        {
            daojishi.SetActive(false);
        }

    }

    private void OnDisable()
    {
        //关闭定时器
        if (timer != null)
        {
            // The timer is cleared through its delegate, so a countdown started on one enable does
            // not keep running while the item is hidden.
            MonoSingleton<Timers.TimersManager>.Instance.ClearTimer(timer.Delegate());
        }
    }


}
