// Stand-in for the publisher SDK (lygame): GameRank, UserInfo, GameSign, LyAnalytics and SdkLoader. Kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace lygame
{
    public class UserInfo
    {
        public string userName;
        public int sex;
        public string headImgUrl;
        public string score_all;
        public string score_week;
    }

    public static class GameRank
    {
        // What submitUserInfo stored, by mode id.
        private static readonly Dictionary<string, UserInfo> submitted = new Dictionary<string, UserInfo>();

        internal static void Forget()
        {
            submitted.Clear();
        }

        public static void setDefaultUserInfo(string modeId, UserInfo user)
        {
            Debug.Log("[rank] default user of mode " + modeId + ": " + user.userName);
        }

        // Test knob: the code that updateRankInfo answers (0, success, by default).
        public static int updateRankRetCode = 0;

        public static void updateRankInfo(string modeId, string type, Action<int> cb)
        {
            cb(updateRankRetCode);
        }

        public static UserInfo getSelfInfo(string modeId)
        {
            UserInfo user;
            submitted.TryGetValue(modeId, out user);
            return user;
        }

        public static void submitUserInfo(string modeId, UserInfo user, Action<int> cb)
        {
            submitted[modeId] = user;
            cb(0);
        }
    }

    public static class GameSign
    {
        public static bool isNeedSign(string modeId)
        {
            return true;
        }
    }

    public static class LyAnalytics
    {
        public static void eventNum(string eventName)
        {
            Debug.Log("[analytics] " + eventName);
        }
    }

    public static class SdkLoader
    {
        public static void init()
        {
            Debug.Log("[lygame] SDK init");
        }
    }
}
