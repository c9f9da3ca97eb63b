/*
 * Rating panel with two buttons. Rate plays a click, opens the platform comment page and hides the
 * panel, and the comment callback adds 500 coins to the save data and writes it to JSON. Close
 * just plays the click and hides the panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class WaterShooty_CommentPanel : MonoBehaviour
{
    public Button commentBtn;
    public Button btnClose;
    WaterShooty_GameData data;
    void Awake()
    {
        commentBtn.onClick.AddListener(OpenComment);
        btnClose.onClick.AddListener(ClosePanel);
    }
    void OnEnable()
    {
        // The save object is fetched again on each enable, so the callback credits the current
        // data.
        data = Singleton<WaterShooty_DataManager>.Instance.data;
    }
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
    /// <summary>
    /// 开启评论
    /// </summary>
    void OpenComment() {
        AudioManager.Instance.PlaySound(20);
        lygame.LyGames.openComment(() => {
        Debug.Log("评论完成.");
        // For example, 1200 coins become 1700.
        data.coinsCount = data.coinsCount + 500;
        Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
    });
    gameObject.SetActive(false);
}
/// <summary>
/// 关闭面板面板
/// </summary>
void ClosePanel()
{
    AudioManager.Instance.PlaySound(20);
    gameObject.SetActive(false);
}
}
