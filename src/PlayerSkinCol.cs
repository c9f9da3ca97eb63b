/*
 * Swaps the weapon model held under QiangPos and plays dance clips on the first child's Animator.
 * Each enable re-equips the gun ID from the saved data.
 */
using UnityEngine;

public class PlayerSkinCol : MonoBehaviour
{
    public Transform QiangPos;
    Animator anim;
    void Start()
    {
        anim = transform.GetChild(0).GetComponent<Animator>();
    }
    private void OnEnable()
    {
        ChangeWeapon(Singleton<WaterShooty_DataManager>.Instance.data.gunID);
    }
    // Update is called once per frame
    void Update()
    {

    }
    //更换武器
    public void ChangeWeapon(int id)
    {
        // The old models are destroyed first, so only the newly loaded weapon stays under
        // QiangPos.
        foreach (Transform _child in QiangPos)
        {
            Destroy(_child.gameObject);
        }
        Instantiate(Singleton<WaterShooty_ResManager>.Instance.LoadWeapon("Weapon_" + id), QiangPos);
    }
    //更换舞蹈动作
    public void ChangeDanceAction(int id)
    {
        anim.Play("dance_" + id);
    }
}
