/*
 * Drives the menu's shop, new-skin offer, unlock tip, prize wheel, settings and rating panels
 * through clicks and simulated frames. Each test then checks what is left in the live Data, the
 * saved JSON file, PlayerPrefs and the UI. Each test sets Data first, and then StartMenu saves it
 * and builds the level and UI, so the panels load the prepared values. Clicks go through
 * World.Click, which ignores hidden or non-interactable buttons. Host.Step and Seconds advance the
 * frame loop so timers and deferred destroys run. Trial deadlines are written through LimitTimeMgr
 * before a panel opens, so its expiry and countdown logic sees them.
 */
using System;
using System.Globalization;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : World
{
    /// <summary>
    /// Set by StartMenu; any test reading menu or shop must call StartMenu first.
    /// </summary>
    WaterShooty_MainPanel menu;
    WaterShooty_SkinPanel shop;

    void StartMenu()
    {
        // StartLevel saves Data before building anything, so whatever a test wrote into Data
        // beforehand is what the panels load.
        StartLevel();
        // Panel searches inactive objects too, so the shop is found although the UI builds it
        // hidden.
        menu = Panel<WaterShooty_MainPanel>();
        shop = Panel<WaterShooty_SkinPanel>();
    }

    void OpenShop()
    {
        // One step after the click lets the shop finish opening before its lists are read.
        Click(menu.skinBtn);
        Host.Step();
    }

    /// <summary>
    /// Local time in round-trip ("o") form, offset from now; a negative argument gives a deadline
    /// already past, e.g. Deadline(-1) is one second ago and forces expiry.
    /// </summary>
    static string Deadline(double seconds)
    {
        return DateTime.Now.AddSeconds(seconds).ToString("o", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Grandchild-level lookup into a shop list; the assertions treat index 1 as the equipped
    /// marker and index 3 as the lock marker, e.g. the lock on gun item 2 clears once it is tried.
    /// </summary>
    static GameObject Badge(Transform list, int item, int child)
    {
        return list.GetChild(item).GetChild(child).gameObject;
    }

    static GameObject Tip()
    {
        // First child of the Tips pool, i.e. the first tip spawned; the coin test shows a failed
        // unlock leaves exactly one child there.
        return PoolManager.Pools["Tips"].transform.GetChild(0).gameObject;
    }

    [Fact]
    public void J15_NewSkinOfferAlternatesAndGrantsTrial()
    {
        // Owns guns 0, 1, 2 and 4 and outfits 0, 1, 3 and 4, so gun 1003 and outfit 2002 are the
        // only candidates of each kind.
        for (int i = 0; i < 5; i++)
        {
            Data.gunSkinList[i] = i != 3;
            Data.playerSkinList[i] = i != 2;
        }
        StartMenu();
        WaterShooty_GetNewSkinPanel offer = Panel<WaterShooty_GetNewSkinPanel>();

        // The first showing is a gun turn: the preview swaps its weapon to 1003 while the preview
        // outfit stays 2000.
        offer.gameObject.SetActive(true);
        Assert.Equal("烈焰喷射枪", offer.skinName.text);
        Assert.Equal("看着吓人，喷出来的还是水。", offer.descriptionTxt.text);
        Assert.Equal("Weapon_1003(Clone)", PreviewWeapon());
        Assert.Equal("PlayerSkin_2000(Clone)", playing.PlayerSkin.GetComponent<PlayerSkinPosCol>().skinPos.GetChild(0).name);
        // Giving up goes to the pass panel and leaves the equipped gun at 1000, so the offered gun
        // was only previewed.
        Click(offer.giveUpBtn);
        Assert.True(offer.passPanel.activeSelf);
        Assert.False(offer.gameObject.activeSelf);
        Assert.Equal(1000, Data.gunID);

        // Reopening gives the other kind, outfit 2002, which replaces the preview skin.
        offer.passPanel.SetActive(false);
        offer.gameObject.SetActive(true);
        Host.Step();
        Assert.Equal("忍者装束", offer.skinName.text);
        Assert.Equal("PlayerSkin_2002(Clone)", playing.PlayerSkin.GetComponent<PlayerSkinPosCol>().skinPos.GetChild(0).name);
        // Taking the offer equips and saves 2002, marks it owned and starts a trial: GetTime must
        // sit within 10 s under 86400, one day.
        Click(offer.getNewBtn);
        Host.Step();

        Assert.True(offer.passPanel.activeSelf);
        Assert.False(offer.gameObject.activeSelf);
        Assert.Equal(2002, Saved().skinID);
        Assert.True(Saved().playerSkinList[2]);
        Assert.False(Singleton<LimitTimeMgr>.Instance.CheckVideoSkin("skin2002"));
        Assert.InRange(Singleton<LimitTimeMgr>.Instance.GetTime("skin2002"), 86390, 86400);

        // A gun turn with every gun owned offers an outfit.
        offer.passPanel.SetActive(false);
        // The turn after the outfit is a gun turn; owning gun 3 leaves no gun to offer, and
        // unowning outfit 4 supplies the outfit it turns to.
        Data.gunSkinList[3] = true;
        Data.playerSkinList[4] = false;
        offer.gameObject.SetActive(true);
        Assert.Equal("超级英雄", offer.skinName.text);
    }

    // Also the trial expiry rule: gun 1002's deadline is past (relocked, the equipped gun falls back to 1000 and is
    // saved), gun 1003's is still ahead (kept).
    [Fact]
    public void J16_ShopRelocksShowsBadgesEquipsAndTries()
    {
        // Guns 1002 and 1003 are owned with 1002 equipped, and dance 3001 (index 1) is owned and
        // equipped; the deadlines below are set before OpenShop so the shop's opening check finds
        // them.
        Data.gunSkinList[2] = true;
        Data.gunSkinList[3] = true;
        Data.gunID = 1002;
        Data.danceList[1] = true;
        Data.danceID = 3001;
        StartMenu();
        Singleton<LimitTimeMgr>.Instance.SetVideoSkinDeadline("gun1002", Deadline(-1));
        Singleton<LimitTimeMgr>.Instance.SetVideoSkinDeadline("gun1003", Deadline(3600));
        OpenShop();

        // Opening has already applied expiry: the saved gun is 1000, gun 2 is unowned and its
        // deadline pref is emptied, while gun 3 stays owned.
        Assert.True(shop.gameObject.activeSelf);
        Assert.Equal(1000, Saved().gunID);
        Assert.False(Data.gunSkinList[2]);
        Assert.True(Data.gunSkinList[3]);
        Assert.Equal("", PlayerPrefs.GetString("LimitSkin_gun1002"));
        // Relocked 1002 shows its lock and the trial 1003 does not; base gun 1000 carries the
        // equipped marker with its name label, and outfit and dance lists mark their equipped and
        // locked items the same way.
        Assert.True(Badge(shop.weaponList, 2, 3).activeSelf);
        Assert.False(Badge(shop.weaponList, 3, 3).activeSelf);
        Assert.True(Badge(shop.weaponList, 0, 1).activeSelf);
        Assert.Equal("基础水枪", Badge(shop.weaponList, 0, 1).transform.GetChild(0).GetComponent<Text>().text);
        Assert.False(Badge(shop.weaponList, 3, 1).activeSelf);
        Assert.True(Badge(shop.skinList, 0, 1).activeSelf);
        Assert.True(Badge(shop.skinList, 1, 3).activeSelf);
        Assert.True(Badge(shop.danceList, 1, 1).activeSelf);
        Assert.False(Badge(shop.danceList, 1, 3).activeSelf);
        Assert.True(Badge(shop.danceList, 2, 3).activeSelf);

        // The two tab buttons swap which list view is shown.
        Click(shop.skinBtn);
        Assert.True(shop.skinListView.activeSelf);
        Assert.False(shop.gunListView.activeSelf);
        Click(shop.weaponBtn);
        Assert.True(shop.gunListView.activeSelf);

        // Tapping an owned item equips and saves it at once and moves the equipped marker from
        // item 0 to item 3.
        Click(shop.weaponList.GetChild(3).GetComponent<Button>());
        Assert.Equal(1003, Saved().gunID);
        Assert.True(Badge(shop.weaponList, 3, 1).activeSelf);
        Assert.False(Badge(shop.weaponList, 0, 1).activeSelf);
        Assert.Equal("Weapon_1003(Clone)", PreviewWeapon());

        // Tapping a locked coin item only previews it, showing its price (300 for 1001), the
        // unlock button and the get-skin tip.
        Click(shop.weaponList.GetChild(1).GetComponent<Button>());
        Assert.Equal("金币解锁", shop.conditionTxt.text);
        Assert.Equal("300", shop.priceTxt.text);
        Assert.True(shop.unlockBtn.gameObject.activeSelf);
        Assert.True(shop.getSkinTip.activeSelf);
        Assert.Equal("Weapon_1001(Clone)", PreviewWeapon());

        // A locked video item hides the unlock button and offers try; trying owns, equips and
        // saves it with a one-day trial, clears its lock and marks it equipped.
        Click(shop.weaponList.GetChild(2).GetComponent<Button>());
        Assert.Equal("视频解锁", shop.conditionTxt.text);
        Assert.False(shop.unlockBtn.gameObject.activeSelf);
        Assert.True(shop.tryBtn.gameObject.activeSelf);
        Click(shop.tryBtn);
        Assert.Equal(1002, Saved().gunID);
        Assert.True(Saved().gunSkinList[2]);
        Assert.InRange(Singleton<LimitTimeMgr>.Instance.GetTime("gun1002"), 86390, 86400);
        Assert.False(Badge(shop.weaponList, 2, 3).activeSelf);
        Assert.True(Badge(shop.weaponList, 2, 1).activeSelf);
        Assert.Equal("Weapon_1002(Clone)", PreviewWeapon());

        // Gun 1004 after outfit 2004: its own way and price, which 50 coins don't reach.
        Data.coinsCount = 50;
        // The outfit tap comes first, so the gun tap must replace the condition and price text it
        // set.
        Click(shop.skinList.GetChild(4).GetComponent<Button>());
        Click(shop.weaponList.GetChild(4).GetComponent<Button>());
        Assert.Equal("金币解锁", shop.conditionTxt.text);
        Assert.Equal("1500", shop.priceTxt.text);
        // Short of the 1500 price, unlocking only spawns a tip; coins and ownership stay as they
        // were.
        Click(shop.unlockBtn);
        Assert.True(Tip().activeSelf);
        Assert.Equal(50, Data.coinsCount);
        Assert.False(Data.gunSkinList[4]);
    }

    // The coin checks through the shop's unlock button: gun 1001 costs 300.
    [Theory]
    [InlineData(450, true)]
    [InlineData(300, true)]
    [InlineData(299, false)]
    public void ShopCoinUnlock_NeedsThePrice(int coins, bool unlocks)
    {
        // Coins are set before StartMenu so the save and the shop's label start from them: 450
        // leaves 150, exactly 300 leaves 0, and 299 fails and keeps 299.
        Data.coinsCount = coins;
        StartMenu();
        OpenShop();
        Click(shop.weaponList.GetChild(1).GetComponent<Button>());
        Click(shop.unlockBtn);

        // Results come from the saved file, so passing proves the unlock was saved, and the coin
        // label is parsed to the same number.
        WaterShooty_GameData saved = Saved();
        Assert.Equal(unlocks, saved.gunSkinList[1]);
        Assert.Equal(unlocks ? 1001 : 1000, saved.gunID);
        Assert.Equal(unlocks ? coins - 300 : coins, saved.coinsCount);
        Assert.Equal(unlocks ? coins - 300 : coins, int.Parse(shop.coinCountTxt.text));
        Assert.Equal(!unlocks, Badge(shop.weaponList, 1, 3).activeSelf);
        // A failed unlock spawns exactly one tip; a successful one spawns none.
        Assert.Equal(!unlocks, PoolManager.Pools["Tips"].transform.childCount == 1);
        if (!unlocks)
        {
            Assert.True(Tip().activeSelf);
            Assert.Equal("金币不足", Tip().GetComponent<Text>().text);
            // Half a second in, the tip has moved up to a y between 100 and 499; by one second it
            // is hidden.
            Seconds(0.5f);
            Assert.InRange(Tip().transform.localPosition.y, 100f, 499f);
            Seconds(0.5f);
            Assert.False(Tip().activeSelf);
        }
    }

    [Fact]
    public void J17_TrialCountdownTicksAndStopsWhenDisabled()
    {
        // Gun 1002 alone gets a trial deadline, about an hour ahead.
        Data.gunSkinList[2] = true;
        StartMenu();
        Singleton<LimitTimeMgr>.Instance.SetVideoSkinDeadline("gun1002", Deadline(3600.5));
        OpenShop();
        WaterShooty_GunSkinItems item = shop.weaponList.GetChild(2).GetComponent<WaterShooty_GunSkinItems>();

        // Only an item with a running trial shows daojishi; gun 1000 has no deadline.
        Assert.False(shop.weaponList.GetChild(0).GetComponent<WaterShooty_GunSkinItems>().daojishi.activeSelf);
        Assert.True(item.daojishi.activeSelf);
        Assert.Matches(@"^\d\d:\d\d:\d\d$", item.timeTxt.text);
        Assert.InRange(TimeSpan.Parse(item.timeTxt.text).TotalSeconds, 3590, 3601);

        // The deadline moves to about 65 s ahead, but the text keeps the old value at 0.9 s and
        // changes by 1.0 s, so the item refreshes once a second rather than each frame.
        Singleton<LimitTimeMgr>.Instance.SetVideoSkinDeadline("gun1002", Deadline(65.5));
        Seconds(0.9f);
        Assert.InRange(TimeSpan.Parse(item.timeTxt.text).TotalSeconds, 3590, 3601);
        Seconds(0.1f);
        Assert.InRange(TimeSpan.Parse(item.timeTxt.text).TotalSeconds, 50, 66);

        // At the next refresh a past deadline reads 00:00:00 and hides daojishi.
        Singleton<LimitTimeMgr>.Instance.SetVideoSkinDeadline("gun1002", Deadline(-1));
        Seconds(1);
        Assert.Equal("00:00:00", item.timeTxt.text);
        Assert.False(item.daojishi.activeSelf);

        // Once the item is inactive, a new future deadline leaves the text at 00:00:00, so ticking
        // stops with the object.
        item.gameObject.SetActive(false);
        Singleton<LimitTimeMgr>.Instance.SetVideoSkinDeadline("gun1002", Deadline(30.5));
        Seconds(1);
        Assert.Equal("00:00:00", item.timeTxt.text);
    }

    [Fact]
    public void J18_UnlockTipShowsTheWayAndUnlocksByVideoOrCoins()
    {
        // Through this tip gun 1001 costs 240, so 239 is one short and 240 later leaves exactly 0.
        Data.coinsCount = 239;
        StartMenu();
        OpenShop();
        WaterShooty_UnlockTipPanel tip = Panel<WaterShooty_UnlockTipPanel>();

        // currentID is set before activation so the panel reads it when shown; 2003 unlocks by a
        // level condition, so the condition text shows and there is no unlock button.
        tip.currentID = 2003;
        tip.gameObject.SetActive(true);
        Host.Step();
        Assert.Equal("宇航服", tip.skinNameTxt.text);
        Assert.Equal("通过第10关解锁，太空来的水枪手。", tip.descriptionTxt.text);
        Assert.Equal("通过第10关解锁", tip.conditionTxt.text);
        Assert.True(tip.conditionTxt.gameObject.activeSelf);
        Assert.False(tip.unlockBtn.gameObject.activeSelf);

        tip.gameObject.SetActive(false);
        // Gun 1002, a video item in the shop, shows the button's child 1 and hides child 0; one
        // tap owns it, clears the shop's lock marker and closes the tip.
        tip.currentID = 1002;
        tip.gameObject.SetActive(true);
        Assert.True(tip.unlockBtn.gameObject.activeSelf);
        Assert.True(tip.unlockBtn.transform.GetChild(1).gameObject.activeSelf);
        Assert.False(tip.unlockBtn.transform.GetChild(0).gameObject.activeSelf);
        Click(tip.unlockBtn);
        Assert.True(Data.gunSkinList[2]);
        Assert.False(Badge(shop.weaponList, 2, 3).activeSelf);
        Assert.False(tip.gameObject.activeSelf);

        // Gun 1001, a coin item, shows child 0 and hides the condition text; at 239 coins the tap
        // spawns a tip, leaves it locked and keeps the panel open.
        tip.currentID = 1001;
        tip.gameObject.SetActive(true);
        Assert.True(tip.unlockBtn.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(tip.conditionTxt.gameObject.activeSelf);
        Click(tip.unlockBtn);
        Assert.True(Tip().activeSelf);
        Assert.False(Data.gunSkinList[1]);
        Assert.True(tip.gameObject.activeSelf);

        Data.coinsCount = 240;
        // With exactly 240 the unlock spends everything, saves, updates the shop's coin label and
        // lock marker, and closes.
        Click(tip.unlockBtn);
        Assert.Equal(0, Saved().coinsCount);
        Assert.True(Saved().gunSkinList[1]);
        Assert.Equal("0", shop.coinCountTxt.text);
        Assert.False(Badge(shop.weaponList, 1, 3).activeSelf);
        Assert.False(tip.gameObject.activeSelf);
    }

    /// <summary>What a prize text gives: its sector (1 to 6), coins, revive cards, skill cards.</summary>
    static int[] Prize(string hint)
    {
        // Sector n is the one the dial must stop on at 360 - 60n degrees, as Spin checks.
        switch (hint)
        {
            case "恭喜获得1500金币": return new[] { 1, 1500, 0, 0 };
            case "恭喜获得450金币": return new[] { 2, 450, 0, 0 };
            case "恭喜获得2张复活卡": return new[] { 3, 0, 2, 0 };
            case "恭喜获得800金币": return new[] { 4, 800, 0, 0 };
            case "恭喜获得2张技能卡": return new[] { 5, 0, 0, 2 };
            case "恭喜获得150金币": return new[] { 6, 150, 0, 0 };
        }
        // An unknown hint text throws, so a prize outside this table fails the test instead of
        // passing unchecked.
        throw new Exception("no such prize: " + hint);
    }

    /// <summary>Waits out a spin: nothing before 3 s, then the prize shown, added and saved where the dial stops.</summary>
    static void Spin(WaterShooty_LotteryPanel wheel, int coins)
    {
        // 2.9 s then 0.1 s is 145 then 150 steps of 0.02 s: the prize panel must still be hidden
        // at 145 and shown by 150.
        Seconds(2.9f);
        Assert.False(wheel.getPrizePanel.activeSelf);
        Seconds(0.1f);
        Assert.True(wheel.getPrizePanel.activeSelf);
        int[] prize = Prize(wheel._hintText.text);
        // Adding 60 per sector must bring the dial to a whole turn: sector 2 stops at 240°, and
        // (240 + 120) % 360 = 0; within 0.5° of 0 or 360 passes to allow for float error.
        float off = (wheel._dial.eulerAngles.z + 60 * prize[0]) % 360f;
        Assert.True(off < 0.5f || off > 359.5f, "dial at " + wheel._dial.eulerAngles.z);
        WaterShooty_GameData saved = Saved();
        // coins is the balance just before this spin's reward; card counts are compared as
        // absolute values.
        Assert.Equal(coins + prize[1], saved.coinsCount);
        Assert.Equal(prize[2], saved.reviveCard);
        Assert.Equal(prize[3], saved.invincibleCard);
        Assert.Equal(saved.coinsCount.ToString(), wheel.coinCountTxt.text);
        Click(wheel.lingquBtn);
        Assert.False(wheel.getPrizePanel.activeSelf);
        // Zeroing both card counts lets the next Spin compare its prize to absolute counts again.
        Data.reviveCard = 0;
        Data.invincibleCard = 0;
    }

    // Also the one free spin a calendar day.
    [Fact]
    public void J19_PrizeWheelFreeDailyThenCoinsOrVideo()
    {
        StartMenu();
        WaterShooty_LotteryPanel wheel = Panel<WaterShooty_LotteryPanel>();
        // Hidden first so the before-3-s check starts from a hidden prize panel.
        wheel.getPrizePanel.SetActive(false);
        Click(menu.lotteryBtn);
        // Before the day's free spin, the spin button shows child 1 (after it, child 0) and the
        // video button is offered.
        Assert.True(wheel.lotteryBtn.transform.GetChild(1).gameObject.activeSelf);
        Assert.True(wheel.byAdsBtn.gameObject.activeSelf);
        // The free spin stores today's day of month in the Day pref and costs nothing, so Spin
        // starts from 0 coins.
        Click(wheel.lotteryBtn);
        Assert.Equal(DateTime.Now.Day, PlayerPrefs.GetInt("Day"));
        Spin(wheel, 0);
        Assert.True(wheel.lotteryBtn.transform.GetChild(0).gameObject.activeSelf);

        Click(wheel.closeBtn);
        Assert.True(menu.gameObject.activeSelf);
        // 299 is one short of the 300 spin price: the tap spawns a tip, the dial's rotation stays
        // put over a frame, and coins are unchanged.
        Data.coinsCount = 299;
        Click(menu.lotteryBtn);
        Assert.True(wheel.lotteryBtn.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(wheel.lotteryBtn.transform.GetChild(1).gameObject.activeSelf);
        Quaternion still = wheel._dial.rotation;
        Click(wheel.lotteryBtn);
        Assert.True(Tip().activeSelf);
        Host.Step();
        Assert.Equal(still, wheel._dial.rotation);
        Assert.Equal(299, Data.coinsCount);

        // At exactly 300 the coin label drops to 0 as soon as the spin starts.
        Data.coinsCount = 300;
        Click(wheel.lotteryBtn);
        Assert.Equal("0", wheel.coinCountTxt.text);
        Spin(wheel, 0);

        // The video spin takes no coins; its prize adds to what the previous spins left.
        int coins = Data.coinsCount;
        Click(wheel.byAdsBtn);
        Spin(wheel, coins);

        // Backdating the Year pref makes the stored date differ even though Day matches, so the
        // free face returns; taking it writes the current year, costs nothing, and turns the dial
        // on the next frame.
        PlayerPrefs.SetInt("Year", DateTime.Now.Year - 1);
        Click(wheel.closeBtn);
        Click(menu.lotteryBtn);
        Assert.True(wheel.lotteryBtn.transform.GetChild(1).gameObject.activeSelf);
        coins = Data.coinsCount;
        Click(wheel.lotteryBtn);
        Assert.Equal(DateTime.Now.Year, PlayerPrefs.GetInt("Year"));
        Assert.Equal(coins, Data.coinsCount);
        Host.Step();
        Assert.NotEqual(still, wheel._dial.rotation);
    }

    // Weights {1,16,23,2,23,35} over a draw of 1 to 100: the shares are the weights in 100.
    [Fact]
    public void RandRate_SharesFollowTheWeights()
    {
        // The weights sum to 100, matching the draw range passed to randRate.
        int[] weights = { 1, 16, 23, 2, 23, 35 };
        double[] expected = { 1, 16, 23, 2, 23, 35 };
        int[] counts = new int[6];
        // Each share must land within 0.006 of weight/100; for weight 1 that is 0.4% to 1.6%, i.e.
        // 808 to 3232 of 202000 hits, and for weight 35 the margin is about five and a half
        // standard deviations.
        const int draws = 202000;
        for (int i = 0; i < draws; i++)
        {
            // An index outside 0 to 5 would throw on counts and fail the test.
            counts[WaterShooty_LotteryPanel.randRate(weights, 100)]++;
        }
        for (int i = 0; i < 6; i++)
        {
            Assert.InRange((double)counts[i] / draws, expected[i] / 100 - 0.006, expected[i] / 100 + 0.006);
        }
    }

    [Fact]
    public void J20_SettingsNameGenderVolumesAndConfirm()
    {
        StartMenu();
        WaterShooty_SettingPanel set = Panel<WaterShooty_SettingPanel>();
        Click(menu.settingBtn);
        Host.Step();
        // A fresh save gets a generated guest name (a fixed prefix and four digits), male, music
        // 0.5 and sound 1; reopening keeps the same name.
        string guest = set.nameInput.text;
        Assert.Matches("^游客\\d{4}$", guest);
        Assert.True(set.man.isOn);
        Assert.Equal(0.5f, set.musicSld.value);
        Assert.Equal(1f, set.soundSld.value);
        set.gameObject.SetActive(false);
        set.gameObject.SetActive(true);
        Assert.Equal(guest, set.nameInput.text);

        // Each change handler pushes its slider value to AudioManager at once, before any confirm.
        set.musicSld.value = 0.2f;
        set.ChangeMusicValue();
        set.soundSld.value = 0.3f;
        set.ChangeSoundValue();
        Assert.Equal(0.2f, AudioManager.Instance.musicVolume);
        Assert.Equal(0.3f, AudioManager.Instance.soundVolume);
        // Choosing female swaps the icon to the sprite named "1".
        set.woman.isOn = true;
        set.ChooseFemale();
        Assert.Equal("1", set.icon.sprite.name);

        // Close validates the name: a filtered word and an empty name each toast their message and
        // keep the panel open, and no rank info is written.
        set.nameInput.text = "我是傻逼";
        Click(set.closeBtn);
        Assert.Equal("请勿输入非法字符", lygame.LyGames.lastToast);
        set.nameInput.text = "";
        Click(set.closeBtn);
        Assert.Equal("昵称不能为空", lygame.LyGames.lastToast);
        Assert.True(set.gameObject.activeSelf);
        Assert.Null(lygame.GameRank.getSelfInfo(Singleton<Const>.Instance.modeId));

        // A valid name on close stores name and sex (1, from the female choice) in the rank info
        // and PlayerPrefs, saves both volumes, hides settings and shows the menu.
        set.nameInput.text = "水枪王";
        Click(set.closeBtn);
        lygame.UserInfo info = lygame.GameRank.getSelfInfo(Singleton<Const>.Instance.modeId);
        Assert.Equal("水枪王", info.userName);
        Assert.Equal(1, info.sex);
        Assert.Equal("水枪王", PlayerPrefs.GetString("SQDZ_SETNAME"));
        Assert.Equal(1, PlayerPrefs.GetInt("SQDZ_SETSEX"));
        Assert.Equal(0.2f, PlayerPrefs.GetFloat(AudioManager.Instance.musicVolumePrefs));
        Assert.Equal(0.3f, PlayerPrefs.GetFloat(AudioManager.Instance.soundVolumePrefs));
        Assert.False(set.gameObject.activeSelf);
        Assert.True(menu.gameObject.activeSelf);

        // Reopening ignores these rewritten prefs and shows the last confirmed name and sex, so
        // the panel does not reread them on opening.
        PlayerPrefs.SetString("SQDZ_SETNAME", "别人");
        PlayerPrefs.SetInt("SQDZ_SETSEX", 0);
        Click(menu.settingBtn);
        Assert.Equal("水枪王", set.nameInput.text);
        Assert.True(set.woman.isOn);
        Assert.Equal(0.2f, set.musicSld.value);
    }

    [Fact]
    public void J21_RatingAddsCoinsAndCloseHides()
    {
        // Rating adds 500 to the 20 set here, saves 520 and hides the panel; closing hides it and
        // adds nothing.
        Data.coinsCount = 20;
        StartMenu();
        WaterShooty_CommentPanel comment = Panel<WaterShooty_CommentPanel>();
        comment.gameObject.SetActive(true);
        Click(comment.commentBtn);
        Assert.Equal(520, Saved().coinsCount);
        Assert.False(comment.gameObject.activeSelf);

        comment.gameObject.SetActive(true);
        Click(comment.btnClose);
        Assert.False(comment.gameObject.activeSelf);
        Assert.Equal(520, Data.coinsCount);
    }
}
