/*
 * Handles one skin button in the skin panel, whose skin ID is 2000 + itemId. Clicking an owned
 * skin selects it, shows its name, saves and tells the main panel to change skin; clicking a
 * locked one asks the skin panel to show its info. On each enable it checks PlayerPrefs for a
 * time-limit entry and, if one is set, shows a countdown refreshed by a one-second looping timer
 * that OnDisable clears.
 */
using Timers;
using UnityEngine;
using UnityEngine.UI;

public class WaterShooty_PlayerSkinItems : MonoBehaviour
{
    public int itemId;
    public WaterShooty_SkinPanel skinPanel;

    public GameObject daojishi;
    public Text timeTxt;

    private WaterShooty_GameData data;

    /// <summary>
    /// Set only when a countdown starts; OnDisable uses it to stop the loop.
    /// </summary>
    Timer timer;

    public void OnEnable()
    {
        data = Singleton<WaterShooty_DataManager>.Instance.data;
        CheackTime();
    }

    public void Start()
    {
        GetComponent<Button>().onClick.AddListener(ChooseGunClick);
    }

    void ChooseGunClick()
    {
        AudioManager.Instance.PlaySound(20, 1.0f);
        // playerSkinList is indexed by itemId, so it must hold an entry for every item in the
        // panel.
        if (data.playerSkinList[itemId])
        {
            data.skinID = 2000 + itemId;
            skinPanel.CheackCurrentSkinChoose(data.skinID);
            // The second child holds, in its own first child, the Text that shows the chosen
            // skin's name, so the button's child order must stay fixed.
            transform.GetChild(1).gameObject.SetActive(true);
            transform.GetChild(1).GetChild(0).GetComponent<Text>().text = Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(data.skinID).SkinName;
            Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
            skinPanel.getSkinTip.SetActive(false);
            MonoSingleton<WaterShooty_MainPanel>.Instance.ChangeSkin();
        }
        else
        {
            skinPanel.ShowSkinInfo(itemId + 2000);
        }
    }

    public void CheackTime()
    {
        // With itemId 3 the key is "LimitSkin_skin2003" and the timer id is "skin2003", matching
        // skin ID 2003; a missing or empty entry hides the countdown.
        if (PlayerPrefs.HasKey("LimitSkin_skin200" + itemId))
        {
            if (PlayerPrefs.GetString("LimitSkin_skin200" + itemId) != string.Empty)
            {
                
                daojishi.SetActive(true);
                timeTxt.text = Singleton<LimitTimeMgr>.Instance.GetRemainingTime("skin200" + itemId);
                timer = MonoSingleton<TimersManager>.Instance.SetLoopableTimer(this, 1, delegate ()
                {
                    timeTxt.text = Singleton<LimitTimeMgr>.Instance.GetRemainingTime("skin200" + itemId);
                    // At zero the countdown is hidden, but the timer keeps looping until OnDisable
                    // clears it.
                    if (Singleton<LimitTimeMgr>.Instance.GetTime("skin200" + itemId) == 0)
                    {
                        daojishi.SetActive(false);
                    }
                });
                return;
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
        Debug.Log("11");
        // Each enable with a limit set makes a new timer, so clearing it here keeps loops from
        // piling up across enables.
        if (timer != null)
        {
            MonoSingleton<TimersManager>.Instance.ClearTimer(timer.Delegate());
        }
    }

}
