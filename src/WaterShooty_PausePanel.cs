/*
 * Pauses the game while open and offers continue, restart or return to the main panel. OnEnable
 * freezes time and caches the player transform. Each button sets the time scale back to 1 first;
 * restart and return then reset the player, with enemy shooting turned on or off to match the
 * chosen path.
 */
using lygame;
using UnityEngine;
using UnityEngine.UI;

public class WaterShooty_PausePanel : MonoBehaviour
{
    public Button continueBtn;
    public Button reStartBtn;
    public Button backHomeBtn;

    private Transform player;

    private void OnEnable()
    {
        LyAds.openAd(Singleton<Const>.Instance.AdList[8]);
        player = MonoSingleton<PlayingCol>.Instance.player.transform;
        // Freezes everything driven by scaled time; each handler below restores it to 1 before
        // hiding the panel.
        Time.timeScale = 0;
    }

    private void Start()
    {
        continueBtn.onClick.AddListener(ContinueGame);
        reStartBtn.onClick.AddListener(ReStartGame);
        backHomeBtn.onClick.AddListener(ReturnMainPanel);
    }


    void ReturnMainPanel()
    {
        Time.timeScale = 1;
        AudioManager.Instance.PlaySound(20, 1.0f);
        // Marks play as stopped and turns enemy shooting off before the player is reset for the
        // main panel.
        MonoSingleton<PlayingCol>.Instance.isPlaying = false;
        MonoSingleton<WaterShooty_MainPanel>.Instance.OpenMainPanel();
        Singleton<WaterShooty_DataManager>.Instance.isEmeyShoot = false;
        player.GetComponent<PlayerCol>().InitInfo();
        this.gameObject.SetActive(false);
    }

    void ReStartGame()
    {
        Time.timeScale = 1;
        AudioManager.Instance.PlaySound(20, 1.0f);
        // Enemy shooting is turned on before the player reset and StartGameClick begin the level
        // again.
        Singleton<WaterShooty_DataManager>.Instance.isEmeyShoot = true;
        player.GetComponent<PlayerCol>().InitInfo();
        MonoSingleton<WaterShooty_MainPanel>.Instance.StartGameClick();
        this.gameObject.SetActive(false);
    }

    void ContinueGame()
    {
        Time.timeScale = 1;
        this.gameObject.SetActive(false);
    }
    
}
