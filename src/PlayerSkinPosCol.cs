using UnityEngine;

/// <summary>
/// Holds the preview skin; Awake puts on the saved skin, so ChangeWeapon and ChangeDanceAction
/// always find one.
/// </summary>
public class PlayerSkinPosCol : MonoBehaviour
{
    public Transform skinPos;
    GameObject playerSkin;
    void Awake()
    {
        ChangeSkin(Singleton<WaterShooty_DataManager>.Instance.data.skinID);
    }
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// 改变皮肤
    /// </summary>
    /// <param name="id"></param>
    public void ChangeSkin(int id)
    {
        foreach (Transform _child in skinPos)
        {
            Destroy(_child.gameObject);
        }
        // The new skin is given the saved gun directly rather than relying on its own OnEnable.
        playerSkin = Instantiate(Singleton<WaterShooty_ResManager>.Instance.LoadSkin("PlayerSkin_" + id), skinPos);
        playerSkin.GetComponent<PlayerSkinCol>().ChangeWeapon(Singleton<WaterShooty_DataManager>.Instance.data.gunID);
    }
    //更换武器
    public void ChangeWeapon(int id)
    {
        playerSkin.GetComponent<PlayerSkinCol>().ChangeWeapon(id);
    }
    //更换舞蹈动作
    public void ChangeDanceAction(int id)
    {
        playerSkin.GetComponent<PlayerSkinCol>().ChangeDanceAction(id);
    }
}
