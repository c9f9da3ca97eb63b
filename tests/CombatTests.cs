/*
 * Drives whole levels through the World test host and checks combat. It covers player shots that
 * wound and kill enemies, enemy and boss bursts, the shield charge, grenades, the first-run
 * tutorial, the HUD, and the rules for when the player loses hp. Each test sets Data, calls
 * StartLevel to load a level and cache the game and main panels, and then presses fire through the
 * panels or the player. It advances the clock with Seconds or Host.StepUntil before asserting on
 * components. Enemies and Active read the live scene: the children of the Enemys object and the
 * active clones in the "Pool" pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test reaches the game through the World base: Data, playing, Panel&lt;T&gt;, Click, Saved
/// and the stepped clock.
/// </summary>
public class CombatTests : World
{
    /// <summary>
    /// Set by StartLevel(int, bool). Every test that reads these two fields calls it first.
    /// </summary>
    WaterShooty_GamePanel game;
    WaterShooty_MainPanel main;

    /// <summary>The level scene started on that level (tutorial done unless said otherwise).</summary>
    PlayerCol StartLevel(int level, bool tutorialDone = true)
    {
        // Writing 0 to the first-player key skips the tutorial. J9 passes false so the key is left
        // alone and the lead tips appear.
        if (tutorialDone)
        {
            PlayerPrefs.SetInt("WaterShooty_isFirstPlayer", 0);
        }
        // Set before the load, because the scene that StartLevel builds is the one for
        // Data.currentLv.
        Data.currentLv = level;
        StartLevel();
        game = Panel<WaterShooty_GamePanel>();
        main = Panel<WaterShooty_MainPanel>();
        // The PlayerCol on the player that the level spawned, which is the one playing holds.
        return playing.player.GetComponent<PlayerCol>();
    }

    /// <summary>
    /// Returns component T from each direct child of the Enemys object, in child order, so index 0
    /// is the player's first target (J2 checks this). A child without T gives a null entry.
    /// </summary>
    static T[] Enemies<T>() where T : Component
    {
        List<T> list = new List<T>();
        foreach (Transform t in GameObject.Find("Enemys").transform)
        {
            list.Add(t.GetComponent<T>());
        }
        return list.ToArray();
    }

    /// <summary>The active instances of a prefab of the "Pool" pool.</summary>
    static List<Transform> Active(string prefab)
    {
        // Clones carry Unity's "(Clone)" suffix. Despawned instances stay in the pool as inactive
        // children, so the activeSelf check leaves them out.
        List<Transform> list = new List<Transform>();
        foreach (Transform t in PoolManager.Pools["Pool"].transform)
        {
            if (t.name == prefab + "(Clone)" && t.gameObject.activeSelf)
            {
                list.Add(t);
            }
        }
        return list;
    }

    /// <summary>
    /// True when the given child under the object's second child (index 1) is active. The tests use
    /// it for the invincible button's icons and the lead tip's pages.
    /// </summary>
    static bool Shown(GameObject go, int child)
    {
        return go.transform.GetChild(1).GetChild(child).gameObject.activeSelf;
    }

    [Fact]
    public void J5_ShootingClearsTheLevel()
    {
        PlayerCol player = StartLevel(3);
        EnemyCol[] enemies = Enemies<EnemyCol>();
        // Level 3 spawns three enemies. With Hp 2 each, one hit wounds and a second kills, which
        // makes the first hit observable as Hp 1.
        Assert.Equal(3, enemies.Length);
        foreach (EnemyCol enemy in enemies)
        {
            enemy.Hp = 2;
        }

        // DownFire leaves the game panel active and fire held in a single call.
        main.DownFire();
        Assert.True(game.gameObject.activeSelf);
        // The wait ends on the first hit, so exactly one hit has landed and Hp is 1.
        Assert.True(Host.StepUntil(() => enemies[0].Hp < 2, 100));
        Assert.Equal(1, enemies[0].Hp);
        List<PlayerBulletCol> bullets = Active("bullet_1000").Select(t => t.GetComponent<PlayerBulletCol>()).ToList();
        Assert.NotEmpty(bullets);
        // enemyPos is compared with the enemy's GameObject. Every bullet in flight must aim at
        // enemy 0, not at the ones further on.
        Assert.All(bullets, b => Assert.Same(enemies[0].gameObject, b.enemyPos));
        // Assert.Single also fails on a second splash, which ties the splash to the one hit.
        Transform splash = Assert.Single(Active("ShuiZi_1000"));

        // The kill moves the player to the next stand, facing the next enemy.
        Seconds(1);
        Assert.False(splash.gameObject.activeSelf);
        Assert.True(enemies[0].isDie);
        Assert.Equal(State.stand, player.currentState);
        Assert.Equal(new Vector3(5, 0, 0), player.transform.position);
        Assert.Same(enemies[1].gameObject, player.Enemy);

        // Enemies 1 and 2 are fought in turn: wait for the stand, press once, then wait for that
        // enemy to die. k gives each closure its own copy of the index.
        for (int i = 1; i < 3; i++)
        {
            Assert.True(Host.StepUntil(() => player.currentState == State.stand, 100));
            game.PointDown();
            int k = i;
            Assert.True(Host.StepUntil(() => enemies[k].isDie, 100));
        }

        // Clearing level 3 moves Data and the saved file both to level 4.
        Assert.Equal(4, Data.currentLv);
        WaterShooty_GameData saved = Saved();
        Assert.Equal(4, saved.currentLv);
        // index must be saved as 1 or 2 and must match the live value.
        Assert.InRange(saved.index, 1, 2);
        Assert.Equal(Data.index, saved.index);
        Assert.Equal(State.dance, player.currentState);
        Assert.Equal("dance_3000", player.transform.GetChild(0).GetComponent<Animator>().playedState);
        Assert.False(game.gameObject.activeSelf);
        // Every third level, with a skin still locked, offers the new skin instead of the pass panel.
        Assert.True(Panel<WaterShooty_GetNewSkinPanel>().gameObject.activeSelf);
        Assert.False(Panel<WaterShooty_PassPanel>().gameObject.activeSelf);
    }

    // A bullet that hit is the next shot's: its first flight's 2 s despawn does not cut the second one short.
    [Fact]
    public void J5_AReusedBulletFliesItsWholeWay()
    {
        // Level 2's first enemy gets Hp 1000 so it survives both shots.
        StartLevel(2);
        EnemyCol enemy = Enemies<EnemyCol>()[0];
        enemy.Hp = 1000;

        // The timeline runs: hold 0.3 s, release 1.5 s, hold 0.3 s, wait 1 s. The second hold
        // starts 1.8 s after the first, so the first flight's 2 s despawn falls during the second
        // flight. Ending on 998 means one hit per hold, with neither flight cut short.
        main.DownFire();
        Seconds(0.3f);
        game.PointUp();
        Seconds(1.5f);
        game.PointDown();
        Seconds(0.3f);
        game.PointUp();
        Seconds(1);
        Assert.Equal(998, enemy.Hp);
    }

    // A kill mid-burst ends the burst; a restart within the 1.5 s of the dying keeps the new enemies' labels.
    [Fact]
    public void J6_AKilledEnemyStopsFiringAndLeavesTheNewLabelsAlone()
    {
        StartLevel(2);
        WaterShooty_DataManager manager = Singleton<WaterShooty_DataManager>.Instance;
        WaterShooty_PausePanel pause = Panel<WaterShooty_PausePanel>();

        main.StartGameClick();
        // The kill is set directly to Hp 0 once a burst has begun.
        Assert.True(Host.StepUntil(() => manager.isEmeyShooting, 200));
        Enemies<EnemyCol>()[0].Hp = 0;
        Seconds(1);
        // One second later no enemy bullet is active and the shooting flag has cleared.
        Assert.Empty(Active("bullet_enemy"));
        Assert.False(manager.isEmeyShooting);

        // Pause, then restart within the 1 s after the death.
        Click(game.pauseBtn);
        Host.Step();
        Click(pause.reStartBtn);
        Seconds(1);
        // Active children of HpPool are the hp labels. Level 2 has two enemies (see J2), so
        // exactly two must still be showing after the restart.
        Assert.Equal(2, PoolManager.Pools["HpPool"].transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));
    }

    [Fact]
    public void J6_EnemyBurstsKillTheShootingPlayer()
    {
        PlayerCol player = StartLevel(1);
        foreach (EnemyCol enemy in Enemies<EnemyCol>())
        {
            enemy.Hp = 1000;
        }
        WaterShooty_DataManager manager = Singleton<WaterShooty_DataManager>.Instance;

        main.StartGameClick();
        // Bursts are timed from StartGameClick: the first at 2.5 s, then one every 3.5 s, each
        // within ±0.02 s. For example, burst 2 must begin between 9.48 and 9.52 s.
        float start = Time.time;
        for (int burst = 0; burst < 3; burst++)
        {
            Assert.True(Host.StepUntil(() => manager.isEmeyShooting, 200));
            Assert.InRange(Time.time - start, 2.48f + 3.5f * burst, 2.52f + 3.5f * burst);
            // Fire is held during each burst so its hits count. Hp falls from 3 to 2, 1 and 0, one
            // per burst.
            game.PointDown();
            Seconds(1.5f);
            if (burst == 0)
            {
                // Only the first burst is counted: 3 to 6 enemy bullets are still active 1.5 s
                // after it began.
                Assert.InRange(Active("bullet_enemy").Count, 3, 6);
            }
            Assert.Equal(2 - burst, player.CurrentHp);
            // Released before the next wait. The damage test below shows that a player who isn't
            // firing loses no hp.
            game.PointUp();
        }

        // The third hit ends play: the die state, the animator's die flag and the revive panel.
        Assert.Equal(State.die, player.currentState);
        Assert.False(playing.isPlaying);
        Assert.True(player.transform.GetChild(0).GetComponent<Animator>().GetBool("die"));
        Assert.True(Panel<WaterShooty_RevivePanel>().gameObject.activeSelf);
    }

    [Fact]
    public void J7_FiringAndTheInvincibleButtonRaiseTheShield()
    {
        // One card, so the button later shows the card icon with X1.
        Data.invincibleCard = 1;
        PlayerCol player = StartLevel(2);
        foreach (EnemyCol enemy in Enemies<EnemyCol>())
        {
            enemy.Hp = 1000;
        }
        GameObject bar = game.invincibleSldImg.transform.parent.gameObject;

        main.DownFire();
        // After 1.5 s of holding, the bar is shown and half full, so a full charge takes about 3
        // s. The shield is still down at this point.
        Seconds(1.5f);
        Assert.True(bar.activeSelf);
        Assert.InRange(game.invincibleSldImg.fillAmount, 0.49f, 0.51f);
        Assert.False(player.San.gameObject.activeSelf);
        // 1.56 s more, 3.06 s in total, passes the full charge and raises the shield and its tip.
        Seconds(1.56f);
        Assert.True(player.isOpenSan);
        Assert.True(player.San.gameObject.activeSelf);
        Assert.True(game.invincibleTip.activeSelf);

        // Released, the charge drains at 0.66 a second and the shield drops at 0.
        game.PointUp();
        // XuLiTime holds the charge. One second after release it must have dropped by 0.66,
        // compared to 2 decimals.
        float charge = player.XuLiTime;
        Seconds(1);
        Assert.Equal(charge - 0.66f, player.XuLiTime, 2);
        Assert.True(player.isOpenSan);
        // Up to 250 steps are allowed for the rest of the charge to drain. The shield object hides
        // one step after the flag clears.
        Assert.True(Host.StepUntil(() => !player.isOpenSan, 250));
        Host.Step();
        Assert.False(player.San.gameObject.activeSelf);
        Assert.False(bar.activeSelf);

        // A card first (spent and saved), then a rewarded video; without either the button hides.
        Assert.Equal("X1", game.cardCount.text);
        // With a card, the button shows icon 1. The click spends the card, saves 0, raises the
        // shield and switches the button to icon 0.
        Assert.True(Shown(game.invincibleBtn.gameObject, 1));
        Click(game.invincibleBtn);
        Assert.Equal(0, Saved().invincibleCard);
        Assert.True(player.isOpenSan);
        Assert.True(player.San.gameObject.activeSelf);
        Assert.True(Shown(game.invincibleBtn.gameObject, 0));
        Assert.False(Shown(game.invincibleBtn.gameObject, 1));
        Seconds(1);
        // With no card left, this second click goes the video way and refills XuLiTime to
        // maxNuQiZhi.
        Click(game.invincibleBtn);
        Assert.Equal(player.maxNuQiZhi, player.XuLiTime);
        Assert.True(game.invincibleBtn.gameObject.activeSelf);

        lygame.LyAds.hasVideo = false;
        // Toggling the panel reruns its enable logic, which now finds no video.
        game.gameObject.SetActive(false);
        game.gameObject.SetActive(true);
        Assert.False(game.invincibleBtn.gameObject.activeSelf);
    }

    [Fact]
    public void J8_BossLevelPassesOnce()
    {
        // Red packets are switched on so the lucky packet can appear mid-fight.
        WaterShooty_GameLoder.isOpenRedPacket = true;
        Data.isFirstRedPacket = true;
        PlayerCol player = StartLevel(5);
        BossCol boss = Assert.Single(Enemies<BossCol>());
        // Level 5 holds a single boss with 60 Hp at (-3, 0, 15), already the player's target.
        // Dropping it to 30 reaches the Hp 20 packet after 10 hits.
        Assert.Equal(60, boss.Hp);
        Assert.Same(boss.gameObject, player.Enemy);
        Assert.Equal(new Vector3(-3, 0, 15), boss.transform.position);
        GameObject redPacket = Panel<RedPacketPanelCol>().gameObject;
        Assert.False(redPacket.activeSelf);
        boss.Hp = 30;

        main.DownFire();
        // The lucky red packet comes once the boss is down to 20.
        Assert.True(Host.StepUntil(() => redPacket.activeSelf, 200));
        Assert.Equal(20, boss.Hp);
        // After its first burst the boss walks on to its next point.
        Assert.True(Host.StepUntil(() => boss.transform.position == new Vector3(0, 0, 15), 200));
        // 14 to 17 boss bullets are still active after its first burst.
        Assert.InRange(Active("bullet_boss").Count, 14, 17);

        // The 20th hit throws a grenade: -10 and a blast.
        Assert.True(Host.StepUntil(() => Active("ShouLei").Count == 1, 200));
        // hp is read when the grenade appears, so the -10 is measured from the throw.
        int hp = boss.Hp;
        Assert.True(Host.StepUntil(() => Active("ShouLei_bao").Count == 1, 100));
        Assert.Equal(hp - 10, boss.Hp);

        // Two seconds on, the boss is destroyed. Unity's bool operator makes a destroyed object
        // false, which Assert.False checks.
        Seconds(2);
        Assert.Equal(6, Data.currentLv);
        Assert.Equal(6, Saved().currentLv);
        Assert.Equal(State.dance, player.currentState);
        Assert.False(boss);
    }

    // Likewise a grenade that hit: its first flight's 3 s despawn does not cut the next one short.
    [Fact]
    public void J8_AReusedGrenadeFliesItsWholeWay()
    {
        PlayerCol player = StartLevel(5);
        BossCol boss = Assert.Single(Enemies<BossCol>());
        boss.Hp = 1000;

        main.StartGameClick();
        // RengLei throws a grenade directly, and each hit takes 10.
        player.RengLei();
        Seconds(2.9f);
        Assert.Equal(990, boss.Hp);
        // The second throw comes 2.9 s after the first. Landing by 4.4 s passes the first throw's
        // 3 s despawn, so reaching 980 shows the reused grenade was not despawned mid-flight.
        player.RengLei();
        Seconds(1.5f);
        Assert.Equal(980, boss.Hp);
    }

    [Fact]
    public void J9_TutorialOnTheFirstRun()
    {
        PlayerCol player = StartLevel(1, false);
        foreach (EnemyCol enemy in Enemies<EnemyCol>())
        {
            enemy.Hp = 1000;
        }
        GameObject lead = game.LeadTip;

        main.StartGameClick();
        float start = Time.time;
        // With the tutorial pending, starting freezes time, shows lead page 0 and sets the
        // first-player key to 1.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(lead.activeSelf);
        Assert.True(Shown(lead, 0));
        Assert.False(Shown(lead, 1));
        Assert.Equal(1, PlayerPrefs.GetInt("WaterShooty_isFirstPlayer"));
        // Three seconds of host time at scale 0 must leave Time.time unchanged.
        Seconds(3);
        Assert.Equal(start, Time.time);

        // A press resumes time and starts shooting.
        game.PointDown();
        Assert.Equal(1f, Time.timeScale);
        Assert.True(playing.isPlaying);
        Assert.Equal(State.Shoot, player.currentState);
        // The first enemy shot while held: the second hint, time frozen.
        Assert.True(Host.StepUntil(() => Time.timeScale == 0f, 200));
        // The second freeze comes 2.5 s of game time after start, matching the first enemy burst
        // in J6, and swaps to page 1.
        Assert.InRange(Time.time - start, 2.48f, 2.52f);
        Assert.True(Shown(lead, 1));
        Assert.False(Shown(lead, 0));

        // Release resumes time. Page 2 appears between 1.9 and 2.1 s later and freezes time again.
        game.PointUp();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(State.stand, player.currentState);
        Seconds(1.9f);
        Assert.False(Shown(lead, 2));
        Seconds(0.2f);
        Assert.True(Shown(lead, 2));
        Assert.Equal(0f, Time.timeScale);

        // The last press closes the lead and resets the key to 0.
        game.PointDown();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(lead.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("WaterShooty_isFirstPlayer"));

        // Level 1 plays on in the same session: a press fires and hits, a release freezes nothing.
        game.PointUp();
        // The sum of all enemy Hp, so that a hit on any enemy counts.
        float hp = Enemies<EnemyCol>().Sum(e => e.Hp);
        game.PointDown();
        Assert.True(Host.StepUntil(() => Enemies<EnemyCol>().Sum(e => e.Hp) < hp, 100));
        game.PointUp();
        // 2.1 s is past the delay that brought page 2 earlier, yet time stays at scale 1.
        Seconds(2.1f);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void J10_HudShowsTheGame()
    {
        // 123 coins, level 5 and two cards give HUD values that can be told apart.
        Data.coinsCount = 123;
        Data.invincibleCard = 2;
        PlayerCol player = StartLevel(5);

        main.StartGameClick();
        Assert.Equal("123", game.coinCount.text);
        Assert.Equal("5", game.lvTxt.text);
        Assert.Equal("X2", game.cardCount.text);
        Assert.True(game.bossTip.activeSelf);

        // PlayerDie only costs hp while fire is held, so it is pressed around the call: 3 hp
        // becomes 2 and the bar shows 2/3.
        game.PointDown();
        player.PlayerDie();
        game.PointUp();
        Seconds(2);
        Assert.Equal(2f / 3f, game.hpImg.fillAmount, 3);
        // The screen point 2 units above the player. The hp background must sit within 3 pixels of
        // it on each axis.
        Vector3 head = Camera.main.WorldToScreenPoint(player.transform.position + new Vector3(0, 2, 0));
        // The camera eases after the HUD's Update, so the bar lags it by a pixel or so.
        Assert.InRange(game.HpBg.position.x - head.x, -3f, 3f);
        Assert.InRange(game.HpBg.position.y - head.y, -3f, 3f);

        // Once seen (a revive on the boss level marks it), the boss tip stays hidden.
        game.isOpenedTip = true;
        game.gameObject.SetActive(false);
        game.gameObject.SetActive(true);
        Assert.False(game.bossTip.activeSelf);
    }

    [Fact]
    public void DamageTakesOneHpOnlyWhenShootingUnshieldedAndOutOfGrace()
    {
        PlayerCol player = StartLevel(2);
        // Play is switched on directly, without the start button.
        playing.isPlaying = true;
        string[] names = { "not shooting", "shield up", "shooting", "grace", "grace over", "third hit" };
        // The steps run in order on one player, so hp and timers carry over. Each step runs its
        // setup and then calls PlayerDie once.
        Action[] before =
        {
            () => { },
            () => { player.PointDownFire(); player.isOpenSan = true; },
            () => player.isOpenSan = false,
            () => { player.PointUpFire(); Seconds(2.4f); player.PointDownFire(); },
            () => Seconds(0.12f),
            () => { player.PointUpFire(); Seconds(2.5f); player.PointDownFire(); },
        };
        // Hits land at "shooting" (3 to 2), at "grace over" (2.52 s after that hit, 2 to 1) and at
        // "third hit" (2.5 s later, 1 to 0). A hit 2.4 s after the last one is ignored, so the
        // grace ends between 2.4 and 2.52 s.
        float[] hp = { 3, 3, 2, 2, 1, 0 };
        for (int i = 0; i < names.Length; i++)
        {
            before[i]();
            player.PlayerDie();
            // The message names the failing step and the hp found.
            Assert.True(hp[i] == player.CurrentHp, names[i] + ": hp " + player.CurrentHp);
        }
        Assert.Equal(State.die, player.currentState);
    }
}
