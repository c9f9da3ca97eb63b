/*
 * Holds one game-data object for the whole run and saves it as indented JSON in the persistent
 * data folder. Reading refills that same object in place, first from a fresh new game and then
 * from the file. As a result, fields missing from the file keep their new-game values, and
 * references to data held elsewhere stay valid.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// 存档管理：data 始终存在，读档时写回同一个对象（各面板持有它的引用）。
/// </summary>
public class WaterShooty_DataManager : Singleton<WaterShooty_DataManager>
{
    public WaterShooty_GameData data;

    //敌人是否开火、是否正在开火
    public bool isEmeyShoot;
    public bool isEmeyShooting;

    /// <summary>
    /// Replace makes PopulateObject put in new lists instead of appending to the existing ones, so
    /// the ownership lists do not grow on every read.
    /// </summary>
    private static readonly JsonSerializerSettings populateSettings = new JsonSerializerSettings
    {
        ObjectCreationHandling = ObjectCreationHandling.Replace
    };

    public WaterShooty_DataManager()
    {
        data = NewGame();
    }

    private string SavePath
    {
        get { return Application.persistentDataPath + "/WaterShooty_GameData.json"; }
    }

    /// <summary>
    /// 读档：先重置为新游戏，再用存档覆盖；没有存档就是新游戏
    /// </summary>
    public WaterShooty_GameData ReadJsonData()
    {
        JsonConvert.PopulateObject(JsonConvert.SerializeObject(NewGame()), data, populateSettings);
        if (File.Exists(SavePath))
        {
            JsonConvert.PopulateObject(File.ReadAllText(SavePath), data, populateSettings);
        }
        return data;
    }

    /// <summary>
    /// 存档
    /// </summary>
    public void SaveByJson()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(SavePath, JsonConvert.SerializeObject(data, Formatting.Indented));
    }

    private WaterShooty_GameData NewGame()
    {
        WaterShooty_GameData game = new WaterShooty_GameData();
        game.gunSkinList = NewOwnedList(1000);
        game.playerSkinList = NewOwnedList(2000);
        game.danceList = NewOwnedList(3000);
        return game;
    }

    //一个配置项一个位置，只有第一个默认拥有
    private List<bool> NewOwnedList(int firstID)
    {
        List<bool> list = new List<bool>();
        while (Singleton<WaterShooty_BinDataReader>.Instance.GetSkinConfigData(firstID + list.Count) != null)
        {
            // Counts consecutive skin IDs from firstID until the table has a gap, and only the
            // first one is owned: configured weapons 1000 to 1002 give [true, false, false].
            list.Add(list.Count == 0);
        }
        return list;
    }
}
