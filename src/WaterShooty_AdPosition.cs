/// <summary>
/// 广告位在 Const.AdList 中的下标
/// </summary>
public enum WaterShooty_AdPosition
{
    INVICIBLE = 0,
    NEWSKIN = 3,
    VIDEO = 5,
    INTER = 9
}
