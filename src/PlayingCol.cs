/*
 * Scene-wide singleton that holds the player object and the isPlaying flag other scripts check. It
 * forwards level pass and revive to the player's PlayerCol and re-initializes the player when
 * returning to the main page. On Android it turns the Escape key into an exit prompt.
 */
using UnityEngine;

public class PlayingCol : MonoSingleton<PlayingCol>
{
    public GameObject player;
    public GameObject PlayerSkin;
    public bool isPlaying = false;
    void Start()
    {

    }
    /// <summary>
    /// 玩家死亡
    /// </summary>
    public void PlayerDie()
    {
    }
    /// <summary>
    /// 通关
    /// </summary>
    public void PassLv()
    {
        player.GetComponent<PlayerCol>().PlayerPass();
    }
    /// <summary>
    /// 切换到下一个敌人
    /// </summary>
    public void NextEnemy()
    {
    }
    /// <summary>
    /// 加载PLAYER
    /// </summary>
    public void LoadPlayer()
    {
    }
    public void Revivie()
    {
        player.GetComponent<PlayerCol>().PlayerRevive();
    }
    public void BackMainPage()
    {
        // The player is looked up again by tag. Enemy shooting is cleared before InitInfo, because
        // InitInfo reads isEmeyShoot.
        player = GameObject.FindGameObjectWithTag("Player");
        Singleton<WaterShooty_DataManager>.Instance.isEmeyShoot = false;
        player.GetComponent<PlayerCol>().InitInfo();
    }
    protected override void Init()
    {
    }
    protected override void UnInit()
    {

    }

    private void Update()
    {
        //退出处理
        //判断android
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape))
        {
            OnGameExit();
        }
    }


    //安卓返回按键
    public void OnGameExit()
    {
        // The game quits only if the dialog callback reports a confirmed exit.
        lygame.LyGames.openExitGame((bool isConfirmExit) =>
        {
			if (isConfirmExit)
			{
				Application.Quit(); 
			}
		});
    }
}
