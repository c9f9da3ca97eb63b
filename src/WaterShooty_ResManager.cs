/*
 * Wraps Resources.Load with one folder prefix for each kind of asset; a name with no matching
 * asset gives null.
 */
using UnityEngine;

/// <summary>
/// 资源加载，每类资源一个 Resources 目录
/// </summary>
public class WaterShooty_ResManager : Singleton<WaterShooty_ResManager>
{
    //人物：Player/Player_2000、Enemy/Enemy_1、Boss/Boss_1
    public GameObject LoadPeople(string path)
    {
        // Here path carries its own subfolder, such as Enemy/Enemy_1, while the other loaders add
        // a fixed one.
        return Resources.Load<GameObject>("Prefabs/" + path);
    }

    public GameObject LoadWeapon(string name)
    {
        return Resources.Load<GameObject>("Prefabs/Weapon/" + name);
    }

    public GameObject LoadSkin(string name)
    {
        return Resources.Load<GameObject>("Prefabs/PlayerSkin/" + name);
    }

    public Material LoadeMaterial(string name)
    {
        return Resources.Load<Material>("Materials/" + name);
    }

    public Sprite LoadSprits(string name)
    {
        return Resources.Load<Sprite>("Sprites/" + name);
    }
}
