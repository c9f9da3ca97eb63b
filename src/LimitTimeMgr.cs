/*
 * Keeps one trial deadline per key in PlayerPrefs as a round-trip ("o") date string under KeyHead
 * + key. SetVideoSkinTime writes now plus one day, and SetVideoSkinDeadline stores the caller's
 * string as is. CheckVideoSkin and GetTime, and GetRemainingTime through GetTime, all read the
 * deadline through GetDeadline, so a value that does not parse counts as no deadline and is then
 * compared with the local clock.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 视频试用皮肤的限时：截止时间存在 PlayerPrefs 的 "LimitSkin_" + key 下，空字符串表示没有。
/// </summary>
public class LimitTimeMgr : Singleton<LimitTimeMgr>
{
    private const string KeyHead = "LimitSkin_";

    /// <summary>
    /// 试用一天：截止时间为现在 + 1 天
    /// </summary>
    public void SetVideoSkinTime(string key)
    {
        PlayerPrefs.SetString(KeyHead + key, DateTime.Now.AddDays(1).ToString("o", CultureInfo.InvariantCulture));
    }

    public void SetVideoSkinDeadline(string key, string value)
    {
        PlayerPrefs.SetString(KeyHead + key, value);
    }

    /// <summary>
    /// 有截止时间且已经过了
    /// </summary>
    public bool CheckVideoSkin(string key)
    {
        DateTime deadline;
        return GetDeadline(key, out deadline) && DateTime.Now >= deadline;
    }

    /// <summary>
    /// 剩余整秒数（不足一秒按一秒），没有或已过为 0
    /// </summary>
    public int GetTime(string key)
    {
        DateTime deadline;
        if (!GetDeadline(key, out deadline))
        {
            return 0;
        }
        double seconds = (deadline - DateTime.Now).TotalSeconds;
        // A deadline 2.3 seconds away gives 3, and a deadline already past gives 0 instead of a
        // negative count.
        return seconds > 0 ? (int)Math.Ceiling(seconds) : 0;
    }

    /// <summary>
    /// 剩余时间 "hh:mm:ss"
    /// </summary>
    public string GetRemainingTime(string key)
    {
        int time = GetTime(key);
        // Hours are not wrapped at 24, so a deadline set through SetVideoSkinDeadline that is
        // 90061 seconds away shows as 25:01:01.
        return string.Format("{0:D2}:{1:D2}:{2:D2}", time / 3600, time / 60 % 60, time % 60);
    }

    private bool GetDeadline(string key, out DateTime deadline)
    {
        string value = PlayerPrefs.GetString(KeyHead + key);
        // AssumeLocal reads a string with no offset as local time; the strings written by
        // SetVideoSkinTime carry their own offset.
        return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out deadline);
    }
}
