using System.Collections.Generic;

/// <summary>
/// 存档数据
/// </summary>
public class WaterShooty_GameData
{
    //当前关卡
    public int currentLv = 1;
    //出生点位置（从1开始）
    public int index = 1;
    //当前角色皮肤、武器、舞蹈
    public int skinID = 2000;
    public int gunID = 1000;
    public int danceID = 3000;
    //金币
    public int coinsCount;
    //复活卡、无敌卡
    public int reviveCard;
    public int invincibleCard;
    //是否拥有，下标 = ID - 基数
    public List<bool> playerSkinList = new List<bool>();
    public List<bool> gunSkinList = new List<bool>();
    public List<bool> danceList = new List<bool>();
    //红包累计金额
    public float allMoney;
    public bool isOpenRedPacket;
    //新人红包是否已领
    public bool isFirstRedPacket;
}
