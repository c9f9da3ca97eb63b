/*
 * A button in the gun list, built the same way as the dance items. Guns use id 1000 + itemId and
 * ownership from gunSkinList, and equipping one refreshes the main panel's weapon. Each enable
 * reloads the data and shows a timer-driven countdown when a limit-time entry exists for this gun.
 * OnDisable clears that timer.
 */
using UnityEngine;
using UnityEngine.UI;



public class WaterShooty_GunSkinItems : MonoBehaviour
{

    public int itemId;
    //我的装扮界面
    public WaterShooty_SkinPanel skinPanel;

    //倒计时GameObject
    public GameObject daojishi;
    //倒计时Text
    public Text timeTxt;

    WaterShooty_GameData data;
    //定时器
    Timers.Timer timer;

    public void OnEnable()
    {
        data = Singleton<WaterShooty_DataManager>.Instance.data;
        //检测剩余时间
        CheackTime();
    }


    public void Start()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(ChooseGunClick);
    }

    public void ChooseGunClick()
    {
        AudioManager.Instance.PlaySound(20, 1f);
        Debug.Log(itemId + 1000);
        //表示皮肤已拥有
        if (data.gunSkinList[itemId])
        {
            // With itemId 3 the equipped gun becomes 1003; the panel highlight, label and saved
            // data all use this id.
            data.gunID = 1000 + itemId;
            skinPanel.CheackCurrentGunChoose(data.gunID);
            // The label is found by child position (1, then 0), so the item's hierarchy must keep
            // that order.
            transform.GetChild(1).GetChild(0).GetComponent<Text>().text = Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(data.gunID).SkinName;
            Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
            //隐藏Tip
            skinPanel.getSkinTip.SetActive(false);
            MonoSingleton<WaterShooty_MainPanel>.Instance.ChangeWeapon();
        }
        else
        {
            skinPanel.ShowSkinInfo(itemId + 1000);
        }
    }


    //检测限时皮肤
    public void CheackTime()
    {

        // For itemId 0 to 9 the key ends in the gun id, e.g. itemId 3 gives "LimitSkin_gun1003".
        if (PlayerPrefs.HasKey("LimitSkin_gun100" + itemId))
        {
            if (PlayerPrefs.GetString("LimitSkin_gun100" + itemId) != string.Empty)
            {
                daojishi.SetActive(true);
                timeTxt.text = Singleton<LimitTimeMgr>.Instance.GetRemainingTime("gun100" + itemId);
                // The countdown hides when GetTime reaches 0, but the timer keeps its slot until
                // OnDisable clears it.
                timer = MonoSingleton<Timers.TimersManager>.Instance.SetLoopableTimer(this, 1, delegate
                {
                    timeTxt.text = Singleton<LimitTimeMgr>.Instance.GetRemainingTime("gun100" + itemId);
                    if (Singleton<LimitTimeMgr>.Instance.GetTime("gun100" + itemId) == 0)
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
        if (timer != null)
        {
            // The timer is cleared through its delegate, so the countdown stops while the item is
            // hidden.
            MonoSingleton<Timers.TimersManager>.Instance.ClearTimer(timer.Delegate());
        }
    }
}
