/*
 * Boots the game from the first scene. Awake locks portrait, keeps this object across scene loads
 * and runs Init whether or not the signature check passes. Init starts the SDK, uncaps the frame
 * rate, seeds the leaderboard and fetches a remote switch. GetText sets the static isOpenRedPacket
 * from that response and always goes on to LoadNextScence, which picks the scene from the saved
 * level. LoadScene loads that scene asynchronously while Update mirrors _currProgress into the
 * slider and text, and activation waits until the bar reaches 100.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using lygame;

public class WaterShooty_GameLoder : MonoBehaviour
{
    /// <summary>
    /// Static, so other scenes can read it; GetText sets it true only when the response's data
    /// field is exactly "1".
    /// </summary>
    public static bool isOpenRedPacket;

    public struct ResultObj
    {
        public string code;
        public string data;
    }

    //网址
    private string _url ;
    private string projectID;

    //进度值
    public Slider _proSlider;
    public Text txtLoad;

    //异步加载对象
    private AsyncOperation _async;
    //当前进度
    private int _currProgress;

    public static GameObject uiObj;

    private float delaty = 0.3f;
    private WaterShooty_GameData gameData;
    private string scenceName;
    void Awake()
    {
        Screen.orientation = ScreenOrientation.Portrait;

        DontDestroyOnLoad(this);

        // Init runs on both branches; only the log or toast differs.
        if (LyGames.checkSignature())
        {
            Init();
            print("SDK 初始化");
        }
        else
        {
            Init();
            LyGames.showToast("签名无效");
        }
    }
    void Start()
    {

        _currProgress = 0;
        _async = null;
    }

    void Init()
    {
        SdkLoader.init();

        // vSync is turned off so that targetFrameRate takes effect; Unity ignores the target while
        // vSync is on.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 120;

        //每次进入刷新本关卡排行榜成绩，防止玩家杀进程
        //设置排行榜信息
        InitRank();

        projectID = LyGames.getPrjectId();
        _url = "https://switch.example/lwgame/get_game_switch?game="+ projectID;
        
        Debug.Log(projectID);
        StartCoroutine("GetText");
    }

    void LoadNextScence()
    {

        gameData = Singleton<WaterShooty_DataManager>.Instance.ReadJsonData();
        // Levels past the end of the config list wrap to configs keyed from 100 up: with 50
        // configs, level 53 reads key 53 % 50 + 100 = 103, while level 50 still reads key 50
        // directly.
        if (gameData.currentLv > Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count)
        {
            scenceName = Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(gameData.currentLv % Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count + 100).MapID;
        }
        else
        {
            scenceName = Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(gameData.currentLv).MapID;
        }
        
        // Started by name, so it can only run after GetText has filled scenceName through this
        // method.
        StartCoroutine("LoadScene");
    }

    /// <summary>
    /// 初始化关卡排行榜信息
    /// </summary>
    void InitRank()
    {
        // Random.Range with ints excludes the upper bound, so guest names end in 1000 to 9998.
        UserInfo user = new UserInfo()
        {
            userName = "游客" + Random.Range(1000, 9999),
            sex = 1,
            headImgUrl = "" + 1,
            score_all = "" + 0,
            score_week = "" + 0
        };
        GameRank.setDefaultUserInfo(Const.Instance.modeId, user);

        GameRank.updateRankInfo(Const.Instance.modeId, "all", (retCode) =>
        {
            Debug.Log("UpdateRankInfo retCode: " + retCode);
            // Any nonzero code retries after 60 seconds by rerunning InitRank, which also builds a
            // new guest name and registers it again.
            if (retCode != 0)
            {
                StartCoroutine(UpdateRankInfoDelay());
            }
        });
    }

    IEnumerator GetText(){
        WWW getData = new WWW(_url);
        yield return getData;
        // On a request error the flag keeps its value, false unless set earlier; the scene loads
        // in every case, also when the body is not JSON (then the switch is off).
        if (getData.error != null){
            Debug.Log(getData.error);
        }
        else
        {
            ResultObj obj = new ResultObj();
            try
            {
                obj = JsonConvert.DeserializeObject<ResultObj>(getData.text);
            }
            catch (JsonException e)
            {
                Debug.Log(e.Message);
            }
            Debug.Log(obj.data);
            if (obj.data == "0")
            {
                isOpenRedPacket = false;
            }
            else if (obj.data == "1")
            {
                isOpenRedPacket = true;
            }
            else
            {
                isOpenRedPacket = false;
            }
        }

        LoadNextScence();
    }
    
    IEnumerator UpdateRankInfoDelay()
    {
        yield return new WaitForSeconds(60);
        InitRank();
    }

    private void Update(){

        if (_proSlider != null)
        {
            // _currProgress runs from 0 to 100 and is mapped onto the slider's 0 to 1 range;
            // nothing is shown until a slider is assigned.
            _proSlider.value = _currProgress / 100f;
            txtLoad.text = "加载中。。。" + _currProgress + "%";
        }
        

    }

    IEnumerator LoadScene()
    {
        //开始异步加载
        _async = SceneManager.LoadSceneAsync(scenceName);
        // With activation held back, Unity stops the load's progress at 0.9, which is why the loop
        // waits for that value and not for 1.
        _async.allowSceneActivation = false;
        while (_async.progress < 0.9f)
        {
           

            //让滚动条渐渐的跑到指定进度
            int toProgress = (int)(_async.progress * 100);
            while (_currProgress < toProgress)
            {
                ++_currProgress;
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }


        // Once the load stops at 0.9, the bar fills the remaining steps to 100 one frame at a time
        // before the scene may switch.
        int temp = 100;
        while (_currProgress < temp)
        {
            ++_currProgress;
            yield return new WaitForEndOfFrame();
        }
        //允许场景加载完成后切换场景
        _async.allowSceneActivation = true;
        // Created right after activation is allowed and left inactive, reachable later through the
        // static uiObj; kept across scene loads, as the loading scene it is made in unloads.
        uiObj = Instantiate(Resources.Load<GameObject>("Prefabs/UI"));
        DontDestroyOnLoad(uiObj);
        uiObj.SetActive(false);
    }

}
