/*
 * Offers one free outfit or gun after a win, paid for with a rewarded video. Each enable first
 * expires limit-time items: each outfit (2000 + index) or gun (1000 + index) that LimitTimeMgr
 * reports has lapsed gets its deadline cleared and is marked unowned. If that item was equipped,
 * the equipped id falls back to 2000 or 1000. The panel then picks a random unowned gun or outfit,
 * previews it on the player model, and shows its name and description. A finished video grants it
 * as a limit-time item and opens passPanel; giving up opens passPanel with nothing granted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using lygame;

public class WaterShooty_GetNewSkinPanel : MonoBehaviour
{
    public Button getNewBtn;
    public Button giveUpBtn;
    public Text skinName;
    public Text descriptionTxt;
    public Image skinImg;

    //胜利面板
    public GameObject passPanel;

    /// <summary>
    /// Starts true, so the first offer is a gun when one is missing.
    /// </summary>
    bool isGun = true;
    int id;

    WaterShooty_GameData data;
    List<int> idList;

    private void OnEnable()
    {
        data = Singleton<WaterShooty_DataManager>.Instance.data;
        //限时装扮检测
        for (int i = 0; i < data.playerSkinList.Count; i++)
        {
            int temId = 2000 + i;
            if (Singleton<LimitTimeMgr>.Instance.CheckVideoSkin("skin" + temId))
            {
                Singleton<LimitTimeMgr>.Instance.SetVideoSkinDeadline("skin" + temId, string.Empty);
                data.playerSkinList[i] = false;
                // For example, skinID 2003 and i 3 resets the outfit to 2000. Save is called only
                // in this case; the other ownership changes are written by the next save.
                if (data.skinID - 2000 == i)
                {
                    data.skinID = 2000;
                    Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                }
            }
        }
        for (int i = 0; i < data.gunSkinList.Count; i++)
        {
            int temId = 1000 + i;
            if (Singleton<LimitTimeMgr>.Instance.CheckVideoSkin("gun" + temId))
            {
                Singleton<LimitTimeMgr>.Instance.SetVideoSkinDeadline("gun" + temId, string.Empty);
                data.gunSkinList[i] = false;
                if (data.gunID - 1000 == i)
                {
                    data.gunID = 1000;
                    Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                }
            }
        }

        idList = new List<int>();
        // isGun flips on every enable, so offers alternate, starting with a gun; a gun turn with
        // every gun owned offers an outfit, and the next turn is a gun turn again.
        if (isGun && data.gunSkinList.Contains(false))
        {
            isGun = false;
            for (int i = 0; i < data.gunSkinList.Count; i++)
            {
                if (!data.gunSkinList[i])
                {
                    idList.Add(1000 + i);
                }
            }
            // Random.Range with integers excludes the upper bound, so any index from 0 to Count -
            // 1 can be picked.
            id = idList[Random.Range(0, idList.Count)];
            // A gun offer keeps the current outfit and swaps only the weapon to the offered gun.
            MonoSingleton<PlayingCol>.Instance.PlayerSkin.GetComponent<PlayerSkinPosCol>().ChangeSkin(data.skinID);
            MonoSingleton<PlayingCol>.Instance.PlayerSkin.GetComponent<PlayerSkinPosCol>().ChangeWeapon(id);
        }
        else
        {
            isGun = true;
            for (int i = 0; i < data.playerSkinList.Count; i++)
            {
                if (!data.playerSkinList[i])
                {
                    idList.Add(2000 + i);
                }
            }
            id = idList[Random.Range(0, idList.Count)];
            // An outfit offer shows the offered outfit in place of the equipped one.
            MonoSingleton<PlayingCol>.Instance.PlayerSkin.GetComponent<PlayerSkinPosCol>().ChangeSkin(id);
        }

        skinName.text = Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(id).SkinName;
        descriptionTxt.text = Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(id).Introduction;
    }
    void Start()
    {
        getNewBtn.onClick.AddListener(GetNewSkinByAds);
        giveUpBtn.onClick.AddListener(ContinueToNextLv);
    }


    void GetNewSkinByAds()
    {
        AudioManager.Instance.PlaySound(20, 1f);
        OpenAdResultCallback openAdResultCallback = isSuccess =>
        {
            if (!isSuccess)
            {
                LyGames.showToast("暂无视频广告，请稍后再试");
            }
        };
        OnAdCloseCallback onAdCloseCallback = isRewarded =>
        {
            if (isRewarded)
            {
                // Guns are numbered from 1000 and outfits from 2000, so id 1004 sets
                // gunSkinList[4] and id 2003 sets playerSkinList[3].
                if (id < 2000)
                {
                    // The key "gun" + id (e.g. "gun1004") is the same one OnEnable checks, so the
                    // grant expires through that check.
                    Singleton<LimitTimeMgr>.Instance.SetVideoSkinTime("gun" + id);
                    data.gunID = id;
                    data.gunSkinList[id - 1000] = true;
                    Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                    MonoSingleton<WaterShooty_MainPanel>.Instance.ChangeWeapon();
                }
                else
                {
                    Singleton<LimitTimeMgr>.Instance.SetVideoSkinTime("skin" + id);
                    data.skinID = id;
                    data.playerSkinList[id - 2000] = true;
                    Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                    MonoSingleton<WaterShooty_MainPanel>.Instance.GetNewSkin();
                }
                // The panel changes only after a rewarded close; an unrewarded close shows a toast
                // and leaves this panel open.
                passPanel.SetActive(true);
                gameObject.SetActive(false);
            }
            else
            {
                LyGames.showToast("需要看完视频才能复活");
            }

        };
        LyAds.openAd(Singleton<Const>.Instance.AdList[(int)WaterShooty_AdPosition.NEWSKIN], openAdResultCallback, onAdCloseCallback);
    }

    void ContinueToNextLv()
    {
        AudioManager.Instance.PlaySound(20, 1f);
        // Giving up changes no ownership and leaves the preview model as set in OnEnable.
        passPanel.SetActive(true);
        gameObject.SetActive(false);
    }
}
