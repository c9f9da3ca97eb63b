/*
 * Exercises the menu and the panels around a level through the World host. StartMenu loads the
 * level in Data.currentLv and caches the main panel and player, while Play sets level 2 and
 * presses start, so the tests that call it begin in play. Output swaps Console.Out to capture
 * lines such as "[ad] inter_pause". Coin totals are read from Saved() after the 1.1 s coin flight
 * and add up within each test, so every figure is the previous total plus that claim.
 */
using System;
using System.Globalization;
using System.IO;
using PathologicalGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu and the panels around a level: J3, J4, J11 to J14 and J22.</summary>
public class PanelTests : World
{
    WaterShooty_MainPanel main;
    PlayerCol player;

    /// <summary>
    /// main and player are refreshed on each call, which J3 needs because it loads twice around
    /// Host.Clear.
    /// </summary>
    void StartMenu()
    {
        StartLevel();
        main = Panel<WaterShooty_MainPanel>();
        player = playing.player.GetComponent<PlayerCol>();
    }

    /// <summary>Starts a level past the tutorial (level 2) and plays it from the menu.</summary>
    void Play()
    {
        Data.currentLv = 2;
        StartMenu();
        main.StartGameClick();
        // One step lets the start take effect before the test clicks.
        Host.Step();
    }

    static bool Shown(Component panel)
    {
        return panel.gameObject.activeSelf;
    }

    /// <summary>What the action wrote to the console (ads and the SDK log there).</summary>
    static string Output(Action action)
    {
        // Restored in finally, so a throwing action can't leave the console redirected for later
        // tests.
        TextWriter old = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(old);
        }
        return log.ToString();
    }

    [Fact]
    public void J3_MainMenu()
    {
        Data.coinsCount = 345;
        Data.currentLv = 4;
        // Outfit 2001, gun 1002 and dance 3002 are marked owned and equipped as trials. Each
        // deadline is a minute past, so the menu must revoke all three.
        Data.playerSkinList[1] = Data.gunSkinList[2] = Data.danceList[2] = true;
        Data.skinID = 2001;
        Data.gunID = 1002;
        Data.danceID = 3002;
        Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
        // Round-trip "o" format in the invariant culture.
        string past = DateTime.Now.AddMinutes(-1).ToString("o", CultureInfo.InvariantCulture);
        foreach (string key in new[] { "skin2001", "gun1002", "dance3002" })
        {
            Singleton<LimitTimeMgr>.Instance.SetVideoSkinDeadline(key, past);
        }
        // Today's free spin is taken.
        PlayerPrefs.SetInt("Year", DateTime.Now.Year);
        PlayerPrefs.SetInt("Month", DateTime.Now.Month);
        PlayerPrefs.SetInt("Day", DateTime.Now.Day);
        WaterShooty_GameLoder.isOpenRedPacket = true;
        StartMenu();

        Assert.Equal("345", main.cointCount.text);
        Assert.Equal("4", main.currentLvTxt.text);
        // Expired trials are locked again, their deadline key is cleared, and the save falls back
        // to 2000, 1000 and 3000.
        Assert.False(Data.playerSkinList[1] || Data.gunSkinList[2] || Data.danceList[2]);
        Assert.Equal("", PlayerPrefs.GetString("LimitSkin_gun1002"));
        WaterShooty_GameData saved = Saved();
        Assert.Equal(new[] { 2000, 1000, 3000 }, new[] { saved.skinID, saved.gunID, saved.danceID });
        Assert.True(main.signTipImg.activeSelf);
        Assert.False(main.lotteryTipImg.activeSelf);
        Assert.True(Shown(main.btnLingHB) && Shown(main.btnTX));
        // The sign panel opens by itself and, with red packets on, the red packet panel shows too.
        Assert.True(main.signPanel.activeSelf);
        Assert.True(Shown(Panel<RedPacketPanelCol>()));

        // At allMoney 20, HB_Col hides both red packet buttons and switches red packets off.
        Data.allMoney = 20;
        main.HB_Col();
        Assert.False(Shown(main.btnLingHB) || Shown(main.btnTX) || Data.isOpenRedPacket);

        main.signPanel.SetActive(false);
        Click(main.signBtn);
        Assert.True(main.signPanel.activeSelf);
        // Each button opens its panel and hides the menu. The loop closes the panel and reshows
        // the menu before the next button.
        foreach (Tuple<Button, GameObject> open in new[]
        {
            Tuple.Create(main.skinBtn, main.skinPanel),
            Tuple.Create(main.lotteryBtn, main.lotteryPanel),
            Tuple.Create(main.settingBtn, main.settingPanel),
        })
        {
            Click(open.Item1);
            Host.Step();
            Assert.True(open.Item2.activeSelf && !Shown(main));
            open.Item2.SetActive(false);
            main.gameObject.SetActive(true);
        }
        // The trial skin's rebuild leaves one player: the one PlayingCol holds.
        Assert.Same(playing.player, GameObject.FindGameObjectWithTag("Player"));

        // A one-day trial gun, back the next day, with an owned outfit on.
        Host.Clear();
        Data.playerSkinList[1] = Data.gunSkinList[2] = true;
        Data.skinID = 2001;
        Data.gunID = 1002;
        Singleton<LimitTimeMgr>.Instance.SetVideoSkinDeadline("gun1002", past);
        StartMenu();
        Assert.Equal("4", main.currentLvTxt.text);
        Assert.Equal(1000, Saved().gunID);
        Assert.Equal("Weapon_1000(Clone)", PreviewWeapon());
        Assert.Equal("PlayerSkin_2001(Clone)", playing.PlayerSkin.GetComponent<PlayerSkinPosCol>().skinPos.GetChild(0).name);
        Assert.Equal("Weapon_1000(Clone)", player.QiangPos.GetChild(0).name);
    }

    [Fact]
    public void J4_PromoIcons()
    {
        StartMenu();
        Host.Step(2);
        foreach (Button promo in new[] { main.promoBtn1, main.promoBtn2 })
        {
            Assert.True(Shown(promo));
            Assert.Equal(2, promo.GetComponent<Image>().sprite.texture.width);
        }

        // Clearing the sprite before the click shows that the click logs the open and, two steps
        // later, puts a sprite back.
        Image icon = main.promoBtn1.GetComponent<Image>();
        icon.sprite = null;
        Assert.Contains("promoted app 1 opened", Output(() => Click(main.promoBtn1)));
        Host.Step(2);
        Assert.Equal(2, icon.sprite.texture.width);
    }

    [Fact]
    public void J11_Pause()
    {
        Play();
        WaterShooty_GamePanel game = Panel<WaterShooty_GamePanel>();
        WaterShooty_PausePanel pause = Panel<WaterShooty_PausePanel>();

        // Pausing logs the pause interstitial, and time stops one step later.
        Assert.Contains("[ad] inter_pause", Output(() => Click(game.pauseBtn)));
        Host.Step();
        Assert.Equal(0f, Time.timeScale);
        Click(pause.continueBtn);
        Assert.True(Time.timeScale == 1f && !Shown(pause) && playing.isPlaying);

        Click(game.pauseBtn);
        // Hp is lowered first so the restart's reset to 3 is visible.
        player.CurrentHp = 1;
        Click(pause.reStartBtn);
        Assert.Equal(3f, player.CurrentHp);
        Assert.True(Time.timeScale == 1f && !Shown(pause) && Shown(game) && playing.isPlaying);

        Click(game.pauseBtn);
        Click(pause.backHomeBtn);
        Assert.True(Time.timeScale == 1f && !Shown(pause) && !Shown(game) && Shown(main));
        // Home ends play and stops enemy fire.
        Assert.False(playing.isPlaying || Singleton<WaterShooty_DataManager>.Instance.isEmeyShoot);
    }

    [Fact]
    public void J12_Revive()
    {
        Data.reviveCard = 1;
        Play();
        WaterShooty_GamePanel game = Panel<WaterShooty_GamePanel>();
        WaterShooty_RevivePanel revive = Panel<WaterShooty_RevivePanel>();
        // Fakes a death without combat: hp 0, play off, revive panel shown, and one step for its
        // enable.
        Action die = () =>
        {
            player.CurrentHp = 0;
            playing.isPlaying = false;
            revive.gameObject.SetActive(true);
            Host.Step();
        };

        // Nobody answers: declined after 10 s, back on the menu.
        die();
        // Still shown at 9.9 s and gone by 11.1 s. The 10 s timeout declines, back to the menu
        // with hp reset and enemy fire stopped.
        Seconds(9.9f);
        Assert.True(Shown(revive));
        Seconds(1.2f);
        Assert.True(!Shown(revive) && Shown(main) && player.CurrentHp == 3f);
        Assert.False(Singleton<WaterShooty_DataManager>.Instance.isEmeyShoot);

        main.StartGameClick();
        die();
        // The first revive spends the one card, saved as 0.
        Click(revive.reviveBtn);
        Assert.Equal(0, Saved().reviveCard);
        Assert.True(!Shown(revive) && Shown(game) && playing.isPlaying && player.CurrentHp == 3f);

        die();
        // With no card left, revive needs a video. Closing it early shows a toast and keeps the
        // panel, and a full view revives.
        lygame.LyAds.closeEarly = true;
        Click(revive.reviveBtn);
        Assert.Equal("需要看完视频才能复活", lygame.LyGames.lastToast);
        Assert.True(Shown(revive) && !playing.isPlaying);
        lygame.LyAds.closeEarly = false;
        Click(revive.reviveBtn);
        Assert.True(!Shown(revive) && Shown(game) && playing.isPlaying && player.CurrentHp == 3f);

        die();
        // Restart from the revive panel also resumes play at 3 hp.
        Click(revive.reStartBtn);
        Assert.True(!Shown(revive) && Shown(game) && playing.isPlaying && player.CurrentHp == 3f);

        // Hidden, the button stops pulsing at scale 1.
        Seconds(1);
        Assert.Equal(Vector3.one, revive.reviveBtn.transform.localScale);
    }

    [Fact]
    public void J13_Pass()
    {
        Play();
        SceneManager.LoadScene("Map_1");
        WaterShooty_PassPanel pass = Panel<WaterShooty_PassPanel>();
        WaterShooty_GamePanel game = Panel<WaterShooty_GamePanel>();

        // Next on the same map: coins after the flight, the player reset, playing again.
        main.PassLv();
        player.CurrentHp = 1;
        Click(pass.nextBtn);
        Assert.Equal(0, Data.coinsCount);
        Seconds(1.1f);
        Assert.Equal(80, Saved().coinsCount);
        Assert.True(player.CurrentHp == 3f && !Shown(pass) && Shown(game));

        main.PassLv();
        Click(pass.backBtn);
        // Back also pays 80, for 160 in total.
        Assert.Equal(160, Saved().coinsCount);
        Assert.True(!Shown(pass) && Shown(main));
        Assert.False(Singleton<WaterShooty_DataManager>.Instance.isEmeyShoot);

        // The video on a level of another map: three times the coins, that map loaded.
        Data.currentLv = 7;
        main.StartGameClick();
        main.PassLv();
        Click(pass.videoNextBtn);
        Seconds(1.1f);
        Assert.Equal(400, Saved().coinsCount);
        Assert.Equal("Map_2", SceneManager.GetActiveScene().name);

        // Back on the next pass pays 80 again, not the video's 240.
        main.PassLv();
        Click(pass.backBtn);
        Assert.Equal(480, Saved().coinsCount);

        // One claim a pass: taps during the coin flight pay nothing more.
        main.PassLv();
        Click(pass.nextBtn);
        Click(pass.videoNextBtn);
        Click(pass.backBtn);
        Seconds(1.1f);
        Assert.Equal(560, Saved().coinsCount);
        main.PassLv();
        Click(pass.videoNextBtn);
        Click(pass.videoNextBtn);
        Click(pass.backBtn);
        Seconds(1.1f);
        Assert.Equal(800, Saved().coinsCount);

        // Every third level with an outfit locked opens the offer alone, not the pass panel first.
        Data.currentLv = 9;
        Assert.DoesNotContain("[ad] inter_pass", Output(() => main.PassLv()));
        Assert.True(main.getNewSkinPanel.activeSelf && !Shown(pass));
    }

    [Fact]
    public void J14_Fail()
    {
        StartMenu();
        WaterShooty_FailPanel fail = Panel<WaterShooty_FailPanel>();
        main.gameObject.SetActive(false);

        fail.gameObject.SetActive(true);
        // Restart pays 80 after the flight, the same as a pass.
        Click(fail.reStartBtn);
        Assert.Equal(0, Data.coinsCount);
        Seconds(1.1f);
        Assert.Equal(80, Saved().coinsCount);
        Assert.False(Shown(fail));

        fail.gameObject.SetActive(true);
        // The ad claim pays 240, so the total reaches 80 + 240 = 320.
        Click(fail.getByAdsBtn);
        Seconds(1.1f);
        Assert.Equal(320, Saved().coinsCount);

        fail.gameObject.SetActive(true);
        Click(fail.backBtn);
        Assert.True(!Shown(fail) && Shown(main));
    }

    [Fact]
    public void J22_RedPackets()
    {
        WaterShooty_GameLoder.isOpenRedPacket = true;
        StartMenu();
        RedPacketPanelCol red = Panel<RedPacketPanelCol>();

        // The new player's packet that the menu opened.
        Click(red.openBtn);
        WaterShooty_GameData saved = Saved();
        Assert.InRange(saved.allMoney, 0.3f, 0.8f);
        Assert.True(saved.isFirstRedPacket);
        Click(red.closeBtn);
        Assert.False(Shown(red));

        // A packet the player runs into.
        Transform hb = PoolManager.Pools["Pool"].Spawn("HB");
        hb.position = player.transform.position + Vector3.up;
        Host.Step();
        Assert.True(Shown(red) && !hb.gameObject.activeSelf);
        Click(red.closeBtn);

        // A packet before a panel: time stands until it is closed, then the panel follows.
        main.OpenHongBao(RedTypes.xyRed, main.revivePanel);
        Assert.True(Time.timeScale == 0f && Shown(red));
        Click(red.closeBtn);
        Assert.True(Time.timeScale == 1f && !Shown(red) && main.revivePanel.activeSelf);
    }
}
