/*
 * Loads the level and skin tables from JSON text assets on first use and keeps them for later
 * calls. Levels are kept both as a list sorted by ID and as a lookup by ID, and skins only as a
 * lookup by ID. Looking up an unknown ID returns null instead of throwing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 配置表读取：关卡表和皮肤表，来自 Resources/Config 下的 JSON，第一次用到时加载。
/// </summary>
public class WaterShooty_BinDataReader : Singleton<WaterShooty_BinDataReader>
{
    //循环关卡的ID从100开始
    private const int LoopLevelID = 100;

    private List<LevelConfigData> levelList;
    private Dictionary<int, LevelConfigData> levelDic;
    private Dictionary<int, SkinConfigData> skinDic;

    /// <summary>
    /// 关卡 1..N，按顺序
    /// </summary>
    public List<LevelConfigData> GetLevelConfigList()
    {
        LoadLevelConfig();
        return levelList;
    }

    /// <summary>
    /// 关卡 1..N；循环关卡 100+k 即第 k 关，100 即第 N 关
    /// </summary>
    public LevelConfigData GetLevelConfigData(int id)
    {
        LoadLevelConfig();
        // Loop IDs map back onto the table: with 30 levels, 105 gives level 5 and 100 gives level
        // 30, while 130 and above, or anything below 100, is looked up unchanged.
        if (id >= LoopLevelID && id < LoopLevelID + levelList.Count)
        {
            id -= LoopLevelID;
            if (id == 0)
            {
                id = levelList.Count;
            }
        }
        LevelConfigData config;
        levelDic.TryGetValue(id, out config);
        return config;
    }

    /// <summary>
    /// 武器 1000+，外观 2000+，舞蹈 3000+；没有配置时为 null
    /// </summary>
    public SkinConfigData GetSkinConfigData(int id)
    {
        if (skinDic == null)
        {
            skinDic = new Dictionary<int, SkinConfigData>();
            string json = Resources.Load<TextAsset>("Config/SkinConfig").text;
            foreach (SkinConfigData config in JsonConvert.DeserializeObject<List<SkinConfigData>>(json))
            {
                // Assigning through the indexer means a duplicate ID keeps the last row, where Add
                // would throw.
                skinDic[config.ID] = config;
            }
        }
        SkinConfigData data;
        skinDic.TryGetValue(id, out data);
        return data;
    }

    private void LoadLevelConfig()
    {
        if (levelList != null)
        {
            return;
        }
        string json = Resources.Load<TextAsset>("Config/LevelConfig").text;
        List<LevelConfigData> list = JsonConvert.DeserializeObject<List<LevelConfigData>>(json);
        // Sorting fixes the order that GetLevelConfigList returns, whatever the row order in the
        // JSON.
        list.Sort((a, b) => a.ID.CompareTo(b.ID));
        levelDic = new Dictionary<int, LevelConfigData>();
        foreach (LevelConfigData config in list)
        {
            levelDic[config.ID] = config;
        }
        // levelList is assigned last because it is the loaded flag checked above, so levelDic is
        // already filled by the time the list becomes non-null.
        levelList = list;
    }
}

/// <summary>
/// 关卡配置
/// </summary>
public class LevelConfigData
{
    public int ID;
    //场景名
    public string MapID;
    public int EnemiesCount;
    public int EnemyLifeValue;
    public bool isBossLevel;
    //出生点最大编号，下一关的出生点在 [1, MaxIndex - 2]
    public int MaxIndex;
}

/// <summary>
/// 皮肤配置（武器、外观、舞蹈）
/// </summary>
public class SkinConfigData
{
    public int ID;
    public string SkinName;
    public string Introduction;
    //解锁方式：1 视频，2 金币，3 第10关（商店只显示这三种）
    public int Condition;
    public int Prices;
    public string SkinPicPath;
}
