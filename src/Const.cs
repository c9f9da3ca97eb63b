/// <summary>
/// 常量配置：排行榜/签到模式、广告位、红包上限。
/// </summary>
public class Const : Singleton<Const>
{
    //排行榜和签到的模式ID
    public string modeId = "watershooty";

    //广告位，下标见 WaterShooty_AdPosition
    public string[] AdList = new string[]
    {
        "video_invincible",     //0 无敌
        "video_lottery",        //1 转盘
        "video_revive",         //2 复活
        "video_newskin",        //3 新皮肤
        "video_skin",           //4 皮肤试用/解锁
        "video_pass",           //5 通关多倍奖励
        "inter_revive",         //6 复活界面插屏
        "inter_main",           //7 主界面插屏
        "inter_pause",          //8 暂停插屏
        "inter_pass"            //9 通关/失败插屏
    };

    //红包累计金额上限（元）
    public float maxMoney = 20f;
}
