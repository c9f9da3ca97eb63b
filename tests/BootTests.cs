using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using lygame;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BootTests : World
{
    /// <summary>
    /// The switch service on 127.0.0.1 that WWW is pointed at: every request gets the status and
    /// body given. With status 0 nothing listens on the port, so the request is refused.
    /// </summary>
    sealed class Switch : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Path and query of the latest request, written by the listener thread. J1 reads it only
        /// after Boot has finished.
        /// </summary>
        public string asked;

        public Switch(int status, string body)
        {
            // Port 0 lets the system pick a free port. The port is read and released at once so
            // the HttpListener can take it, or, with status 0, so nothing is listening at that
            // address.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string root = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // WWW reads this variable at each fetch, so every http(s) request made after this
            // point goes to this root instead of its own host.
            Environment.SetEnvironmentVariable("WATERSHOOTY_WWW_BASE", root);
            if (status == 0)
            {
                return;
            }
            listener.Prefixes.Add(root + "/");
            listener.Start();
            // Answers requests one after another on a background thread until Dispose closes the
            // listener, which makes GetContext throw and ends the loop.
            Task.Run(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext c = listener.GetContext();
                        asked = c.Request.Url.PathAndQuery;
                        // Every answer has the same status and body. A non-2xx status makes WWW
                        // report an error even when the body is the usual JSON.
                        c.Response.StatusCode = status;
                        byte[] b = Encoding.UTF8.GetBytes(body);
                        c.Response.OutputStream.Write(b, 0, b.Length);
                        c.Response.Close();
                    }
                }
                catch (Exception) { } // closed
            });
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    readonly List<string> shown = new List<string>();

    /// <summary>The loading scene's object as example/Program.cs builds it, run until the level scene is active.</summary>
    WaterShooty_GameLoder Boot()
    {
        SceneManager.LoadScene("Loading");
        GameObject go = new GameObject("GameLoder");
        // Created inactive so the loader is given its slider and text before it is switched on.
        go.SetActive(false);
        WaterShooty_GameLoder loader = go.AddComponent<WaterShooty_GameLoder>();
        loader._proSlider = new GameObject("Slider").AddComponent<Slider>();
        loader.txtLoad = new GameObject("TxtLoad").AddComponent<Text>();
        go.SetActive(true);
        // Records the loading text once per frame and fails after 1000 frames, which is 20 s of
        // game time. The Step afterwards lets the new scene run one frame.
        Assert.True(Host.StepUntil(() =>
        {
            shown.Add(loader.txtLoad.text);
            return SceneManager.GetActiveScene().name != "Loading";
        }, 1000));
        Host.Step();
        return loader;
    }

    [Fact]
    public void J1_BootLoadsTheSavedLevelsScene()
    {
        Data.currentLv = 20; // past the 10 levels: 20 % 10 + 100 = 100, level 10 on Map_2
        Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
        // Makes the first rank update answer 1, a failure, so that the retry below can be timed.
        GameRank.updateRankRetCode = 1;
        TextWriter stdout = Console.Out;
        StringWriter log = new StringWriter();
        // Debug.Log writes to Console, so this writer captures the SDK and rank lines counted
        // later.
        Console.SetOut(log);
        using (Switch server = new Switch(200, "{\"code\":\"0\",\"data\":\"1\"}"))
        {
            WaterShooty_GameLoder loader = Boot();

            Assert.Equal("/lwgame/get_game_switch?game=watershooty", server.asked);
            Assert.Equal("Map_2", SceneManager.GetActiveScene().name);
            Assert.Equal("加载中。。。100%", loader.txtLoad.text);
            Assert.Equal(1f, loader._proSlider.value);
            // The 50% entry shows the text passed through a middle value rather than jumping
            // straight to 100%.
            Assert.Contains("加载中。。。50%", shown);
            Assert.False(WaterShooty_GameLoder.uiObj.activeSelf);
            Assert.Equal("UI(Clone)", WaterShooty_GameLoder.uiObj.name);

            // The failed rank update is made again 60 s after the first; a successful one is not.
            GameRank.updateRankRetCode = 0;
            Func<string, int> count = pattern => Regex.Matches(log.ToString(), pattern).Count;
            Assert.Equal(1, count("UpdateRankInfo retCode: 1"));
            // 4000 frames is 80 s of game time, room for one retry at 60 s. The range then allows
            // two frames of 0.02 s past the 60 s mark.
            Assert.True(Host.StepUntil(() => count("UpdateRankInfo retCode: 0") == 1, 4000));
            Assert.InRange(Time.time, 60f, 60.05f);
            // A further 61 s with only two retCode lines in total shows that a successful update
            // is not repeated.
            Seconds(61);
            Console.SetOut(stdout);
            Assert.Equal(1, count(@"\[lygame\] SDK init"));
            Assert.Equal(2, count("default user of mode watershooty: 游客\\d{4}"));
            Assert.Equal(2, count("UpdateRankInfo retCode"));
        }
    }

    [Theory]
    [InlineData(200, "1", true)]
    [InlineData(200, "0", false)]
    [InlineData(200, "2", false)]
    [InlineData(500, "1", false)]
    [InlineData(0, "1", false)]
    [InlineData(200, null, false)] // a body that is not JSON
    public void SwitchAnswersSetRedPacketsAndTheSceneLoads(int status, string data, bool on)
    {
        // Status 0 starts no listener, so in that row the request is refused.
        using (new Switch(status, data == null ? "<html>busy</html>" : "{\"code\":\"0\",\"data\":\"" + data + "\"}"))
        {
            Boot();
        }
        // Only status 200 with data "1" turns red packets on. A wrong value, a server error, a
        // refused request or an unreadable body all leave them off, and the boot still reaches
        // Map_1.
        Assert.Equal(on, WaterShooty_GameLoder.isOpenRedPacket);
        Assert.Equal("Map_1", SceneManager.GetActiveScene().name);
    }

    [Theory]
    [InlineData(17, 3, 40)]   // level 7: 35 + (7 / 40 + 1) * 5, +-5
    [InlineData(136, 2, 50)]  // level 6: 30 + (126 / 40 + 1) * 5, +-5
    [InlineData(55, 0, 100)]  // boss of level 5: 60 + (45 / 40 + 1) * 20
    [InlineData(50, 0, 140)]  // 50 % 10 + 100 = 100: boss of level 10, 100 + (40 / 40 + 1) * 20
    public void LevelsPastTheTableWrapAndGrowInHp(int level, int enemies, int hp)
    {
        Data.currentLv = level;
        StartLevel();

        Transform enemys = GameObject.Find("Enemys").transform;
        // Rows with 0 enemies expect a boss level: one child carrying BossCol with exactly that
        // Hp.
        if (enemies == 0)
        {
            Assert.Equal(1, enemys.childCount);
            Assert.Equal(hp, enemys.GetChild(0).GetComponent<BossCol>().Hp);
            return;
        }
        Assert.Equal(enemies, enemys.childCount);
        for (int i = 0; i < enemies; i++)
        {
            // Ordinary enemies may differ by 5 either way, so only a range is checked. For
            // example, level 17 gives 35 + (7 / 40 + 1) * 5 = 40 with integer division, so 35 to
            // 45.
            Assert.InRange(enemys.GetChild(i).GetComponent<EnemyCol>().Hp, hp - 5, hp + 5);
        }
    }

    [Fact]
    public void J23_AndroidBackQuitsOnConfirm()
    {
        new GameObject("PlayingCol").AddComponent<PlayingCol>();
        Host.Step();
        Assert.False(Host.Quitted);
        Host.PressKey(KeyCode.Escape);
        Host.Step();
        Assert.True(Host.Quitted);
    }

    [Fact]
    public void J24_SafeAreaPullsEachEdgeIn()
    {
        LyGames.safeInsets = new lygame.Rect { left = 10, top = 20, right = 30, bottom = 40 };
        GameObject go = new GameObject("Panel");
        RectTransform rect = go.AddComponent<RectTransform>();
        rect.offsetMin = new Vector2(1, 2);
        rect.offsetMax = new Vector2(-3, -4);
        go.AddComponent<FitSafeArea>();
        Host.Step();
        // Left and bottom insets add to offsetMin: (1 + 10, 2 + 40). Right and top insets subtract
        // from offsetMax: (-3 - 30, -4 - 20).
        Assert.Equal(new Vector2(11, 42), rect.offsetMin);
        Assert.Equal(new Vector2(-33, -24), rect.offsetMax);
    }

    [Fact]
    public void J25_SaveSurvivesRestartAndSoundsPlayAtStoredVolume()
    {
        Data.currentLv = 4;
        Data.coinsCount = 321;
        Data.reviveCard = 2;
        Data.invincibleCard = 3;
        Data.gunSkinList[2] = true;
        Data.playerSkinList[1] = true;
        Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
        PlayerPrefs.SetFloat(AudioManager.Instance.soundVolumePrefs, 0.4f);

        Host.Clear();
        // Reads the save back after the clear, as a fresh start would. Index 0 of both skin lists
        // is expected true without being set here.
        WaterShooty_GameData data = Singleton<WaterShooty_DataManager>.Instance.ReadJsonData();
        Assert.Equal(new[] { 4, 321, 2, 3 }, new[] { data.currentLv, data.coinsCount, data.reviveCard, data.invincibleCard });
        Assert.Equal(new[] { true, false, true }, data.gunSkinList.GetRange(0, 3));
        Assert.Equal(new[] { true, true, false }, data.playerSkinList.GetRange(0, 3));

        StartLevel();
        AudioSource source = AudioManager.Instance.GetComponent<AudioSource>();
        Action<string> played = clip =>
        {
            // Each check reads only the last clip played, so it must come right after the action
            // that plays it and before any other sound.
            Assert.Equal(clip, source.lastPlayedClip.name);
            Assert.Equal(0.4f, source.lastPlayedVolume);
        };

        WaterShooty_CommentPanel comment = Panel<WaterShooty_CommentPanel>();
        comment.gameObject.SetActive(true);
        Click(comment.btnClose);
        played("20");

        Panel<WaterShooty_MainPanel>().DownFire();
        // The waits give the held fire button, and later the lottery spin, enough game time to
        // play their clips.
        Seconds(0.26f);
        played("10");
        Panel<WaterShooty_MainPanel>().UpFire();

        WaterShooty_LotteryPanel lottery = Panel<WaterShooty_LotteryPanel>();
        lottery.gameObject.SetActive(true);
        Click(lottery.lotteryBtn);
        Seconds(3.1f);
        played("21");
    }
}
