using UnityEngine;

public class WaterShooty_ScenceLoad : MonoBehaviour {
    public GameObject player;
    WaterShooty_GameData gameData;
    GameObject people;//人物
    // Use this for initialization
    void Start()
    {
        // Saved data must load first, because skinID picks the player prefab.
        gameData = Singleton<WaterShooty_DataManager>.Instance.ReadJsonData();
        //初始化人物
        player = Instantiate(Singleton<WaterShooty_ResManager>.Instance.LoadPeople("Player/Player_" + gameData.skinID));
        MonoSingleton<PlayingCol>.Instance.player = player;

        // The player is registered on PlayingCol before InitInfo, which also sets it.
        player.GetComponent<PlayerCol>().InitInfo();
        // The UI is shown once the player stands, as the menu may rebuild it for an expired trial skin.
        WaterShooty_GameLoder.uiObj.SetActive(true);
        Camera.main.fieldOfView = 50f;

    }
    // Update is called once per frame
    void Update () {
		
	}
}
