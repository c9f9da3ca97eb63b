// Stand-in for the publisher SDK (lygame): LyGames (signature, toasts, project id, safe insets, bad words, rating,
// exit dialog, promotion), with the Rect and IPromoteAppData types it hands out. Plain answers, no network.
using System;
using System.IO;
using UnityEngine;

namespace lygame
{
    public class Rect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public interface IPromoteAppData
    {
        bool open();
        string getIconPath();
    }

    public static class LyGames
    {
        // Test knob: what getSafeInsets answers (no insets by default).
        public static Rect safeInsets = new Rect();

        // The text of the last showToast, null before any.
        public static string lastToast { get; private set; }

        private static readonly string[] badWords = { "fuck", "shit", "bitch", "傻逼", "操你" };

        // Puts the stand-in back to its defaults: the knobs of LyAds and LyGames, the stored rank info and its
        // answer code, the last toast.
        public static void ResetStandIn()
        {
            LyAds.hasVideo = true;
            LyAds.closeEarly = false;
            safeInsets = new Rect();
            lastToast = null;
            GameRank.Forget();
            GameRank.updateRankRetCode = 0;
        }

        // The publisher's check that this is its signed build: a stand-in never passes it.
        public static bool checkSignature()
        {
            return false;
        }

        public static void showToast(string msg)
        {
            lastToast = msg;
            Debug.Log("[toast] " + msg);
        }

        public static string getPrjectId()
        {
            return "watershooty";
        }

        public static Rect getSafeInsets()
        {
            return safeInsets;
        }

        public static bool isBadWord(string name)
        {
            if (name == null)
            {
                return false;
            }
            foreach (string word in badWords)
            {
                if (name.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        // The player rates the game at once.
        public static void openComment(Action done)
        {
            Debug.Log("[lygame] comment done");
            done();
        }

        public static bool isComment()
        {
            return true;
        }

        // The player confirms the exit dialog at once.
        public static void openExitGame(Action<bool> onResult)
        {
            Debug.Log("[lygame] exit confirmed");
            onResult(true);
        }

        // Slots "1" and "2" have an entry; any other slot has none.
        public static IPromoteAppData fetchPromoteAppData(string slot)
        {
            if (slot == "1" || slot == "2")
            {
                return new PromoteAppData(slot);
            }
            return null;
        }
    }

    internal class PromoteAppData : IPromoteAppData
    {
        private static readonly object writeLock = new object();

        // A 2x2 orange PNG.
        private static readonly byte[] iconPng =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
            0x00, 0x00, 0x00, 0x02, 0x00, 0x00, 0x00, 0x02, 0x08, 0x06, 0x00, 0x00, 0x00, 0x72, 0xB6, 0x0D,
            0x24, 0x00, 0x00, 0x00, 0x11, 0x49, 0x44, 0x41, 0x54, 0x78, 0xDA, 0x63, 0xF8, 0x7F, 0x82, 0xE1,
            0x3F, 0x08, 0x33, 0xC0, 0x18, 0x00, 0x65, 0x7A, 0x0B, 0x19, 0xB5, 0x39, 0x22, 0xD2, 0x00, 0x00,
            0x00, 0x00, 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82
        };

        private readonly string slot;

        internal PromoteAppData(string slot)
        {
            this.slot = slot;
        }

        public bool open()
        {
            Debug.Log("[lygame] promoted app " + slot + " opened");
            return true;
        }

        // A file:// address of the placeholder icon, written once into a temp folder.
        public string getIconPath()
        {
            string path = Path.Combine(Path.GetTempPath(), "lygame-standin", "promote_icon.png");
            lock (writeLock)
            {
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    string part = path + "." + Environment.ProcessId + ".tmp";
                    File.WriteAllBytes(part, iconPng);
                    File.Move(part, path, true);
                }
            }
            return "file://" + path;
        }
    }
}
