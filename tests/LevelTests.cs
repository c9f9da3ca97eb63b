/*
 * Checks the scene StartLevel builds for level 2: the UI root, the player clone named Player_2000
 * and its spawn point, and the two enemies under Enemys with the first as the player's target. It
 * also checks the camera's field of view and the single weapon under QiangPos.
 */
using System.Linq;
using PathologicalGames;
using UnityEngine;
using Xunit;

public class LevelTests : World
{
    [Fact]
    public void J2_LevelStartSpawnsPlayerAndEnemies()
    {
        Data.currentLv = 2;
        Data.index = 2;
        WaterShooty_ScenceLoad load = StartLevel();

        Assert.True(ui.activeSelf);
        Assert.Equal("Player_2000(Clone)", load.player.name);
        Assert.Same(load.player, playing.player);
        PlayerCol player = load.player.GetComponent<PlayerCol>();
        Assert.Equal(new Vector3(5, 0, 0), player.transform.position);
        Transform enemys = GameObject.Find("Enemys").transform;
        Assert.Equal(2, enemys.childCount);
        Assert.Equal(new Vector3(5, 0, 12), enemys.GetChild(0).position);
        Assert.InRange(enemys.GetChild(0).GetComponent<EnemyCol>().Hp, 10, 20);
        Assert.Same(enemys.GetChild(0).gameObject, player.Enemy);
        Assert.Equal(50f, Camera.main.fieldOfView);
        Assert.Equal(1, player.QiangPos.childCount);
        Assert.True(player.isInit);
    }
}
