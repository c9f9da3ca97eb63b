/*
 * Runs the player through a level. InitInfo resets state, finds the scene anchors, decides from
 * the level config whether the level is a boss level, and LoadEnemy spawns either the boss or a
 * row of enemies. Pressing and releasing start and stop a coroutine that fires pooled bullets;
 * while the player shoots, a charge builds that opens an umbrella giving invincibility. nextEnemy
 * walks the player over the NavMesh to the next stop, and Update detects arrival and sets the next
 * enemy shooting. LateUpdate eases the camera, PlayerDie counts hits, and PlayerPass saves the
 * data and dances.
 */
using DG.Tweening;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Player states that Update, LateUpdate, PlayerDie and the fire handlers branch on.
/// </summary>
public enum State
{
    stand,
    walk,
    Shoot,
    dance,
    die,
}
/// <summary>
/// Most members depend on InitInfo having run first: it sets gameData, the Animator, the NavMesh
/// agent and the scene anchors.
/// </summary>
public class PlayerCol : MonoBehaviour
{
    public State currentState = State.stand;    //玩家当前状态
    /// <summary>
    /// Amount of charge in XuLiTime needed to open the umbrella; Update adds 1 per second of
    /// shooting, so the default opens it after 3 seconds.
    /// </summary>
    public float maxNuQiZhi = 3f;
    public float maxLeiTime = 2f;
    public float force = 50f;                   //力量
    /// <summary>
    /// Seconds between bullets after the first one in PlayerShoot.
    /// </summary>
    public float fireTime = 0.1f;   //壶开炮时间
    /// <summary>
    /// Set to 1 for the left camera side, 2 for the right, and 3 for the middle or a boss level.
    /// </summary>
    public int HeadPos;
    [HideInInspector]
    public Transform EnemyPos;
    [HideInInspector]
    public Transform BossPos;
    [HideInInspector]
    public Transform Enemys;
    public GameObject Enemy;
    public Transform QiangPos;
    public Transform San;
    public Transform firePos;
    [HideInInspector]
    public Transform PlayerPos;          //玩家的位置
    /// <summary>
    /// Umbrella charge; it rises while shooting and drains otherwise.
    /// </summary>
    public float XuLiTime;
    public float leiXuLiTime;
    /// <summary>
    /// When true, Update treats a near-zero remaining NavMesh distance as arrival at the stop.
    /// </summary>
    public bool isOpenPanDuan = false;  //开启
    /// <summary>
    /// Added to gameData.index - 1 to choose the PlayerPos child for the current stop; InitInfo
    /// resets it to 0.
    /// </summary>
    public int killEnemyCount = 0;      //击杀的敌人数目
    public bool isInit = false;         //是否初始化
    /// <summary>
    /// Hits left; PlayerDie ends play when this reaches 0.
    /// </summary>
    public float CurrentHp = 3f;    //当前血量
    public bool isOpenSan = false;      //是否开启伞
    /// <summary>
    /// Hits count only while this is true; a non-fatal hit clears it for 2.5 seconds.
    /// </summary>
    public bool isOpenShouShang = true; //是否开启受伤
    /// <summary>
    /// Camera offsets along the player's own right, up and forward axes: right side, left side and
    /// centre, each 3 up and 7.36 behind.
    /// </summary>
    private Vector3 v3R = new Vector3(1.9f, 3, -7.36f);
    private Vector3 v3L = new Vector3(-1.9f, 3, -7.36f);
    private Vector3 v3Z = new Vector3(0, 3, -7.36f);
    private Animator animator;
    private NavMeshAgent nav;
    private GameObject buttle;
    /// <summary>
    /// Current camera offset, always one of v3R, v3L or v3Z; PointDownFire compares it by equality
    /// to choose the fire animation.
    /// </summary>
    private Vector3 offect;             //偏移向量工具 
    private Quaternion quaternion;      //坐标四元数
    private WaterShooty_GameData gameData;
    private GameObject people;
    private GameObject Boss;           //boss
    private Transform BossPlayerPos;
    private Camera camera_Main;
    public bool isBoss;                //是否是boss
    private Vector3 vector3;
    /// <summary>
    /// Set in InitInfo to 1 or 2, because Range(int, int) excludes its max.
    /// </summary>
    public int hb_Index;
    private Vector3 v3;
    private string buttleName;
    private Transform hb;
    private int num;
    void Awake()
    {

    }
    void OnEnable()
    {


    }
    //加载人物
    public bool LoadEnemy()
    {
        int colorIndex;
        int hp;
        int i;
        // Levels past the end of the config table wrap around: the config key is currentLv % count
        // + 100. For example, with 50 configs, level 57 reads key 107. Enemy HP then grows with
        // how far past the end the level is.
        if (gameData.currentLv > Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count)
        {
            if (Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(gameData.currentLv % Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count + 100).isBossLevel)
            {
                // The boss spawns at the first child of the BossPos entry for the saved index,
                // which is 1-based.
                Boss = (GameObject)Instantiate(Singleton<WaterShooty_ResManager>.Instance.LoadPeople("Boss/Boss_1"), BossPos.GetChild(gameData.index - 1).GetChild(0).position, Quaternion.identity);
                // Boss HP on a wrapped level is base + ((currentLv - count) / 40 + 1) * 20, using
                // integer division. With 50 configs, level 57 adds (7 / 40 + 1) * 20 = 20, and
                // level 95 adds (45 / 40 + 1) * 20 = 40.
                Boss.GetComponent<BossCol>().Hp = Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(gameData.currentLv % Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count + 100).EnemyLifeValue + ((gameData.currentLv - Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count) / 40 + 1) * 20;
                Boss.transform.SetParent(Enemys);
                Enemy = Boss;
                BossPlayerPos = GameObject.Find("BossPlayerPos").transform;
                // The player moves to the matching BossPlayerPos child, and then the boss and the
                // player turn to face each other.
                transform.position = BossPlayerPos.GetChild(gameData.index - 1).position;
                Boss.transform.LookAt(transform);
                transform.LookAt(Boss.transform.position);
                // The player is reactivated here because InitInfo deactivated it and, on the boss
                // path, leaves it to LoadEnemy to turn it back on. Returning true marks a boss
                // level.
                gameObject.SetActive(true);
                return true;
            }
            else
            {
                // One random tint, 1 to 5, is shared by every enemy in the level.
                colorIndex = UnityEngine.Random.Range(1, 6);
                for (i = 0; i < Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(gameData.currentLv % Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count + 100).EnemiesCount; i++)
                {
                    //把敌人加载出来
                    people = (GameObject)Instantiate(Singleton<WaterShooty_ResManager>.Instance.LoadPeople("Enemy/Enemy_1"));
                    // The first enemy spawned becomes the current target.
                    if (i == 0)
                    {
                        Enemy = people;
                    }
                    // Enemy i stands at EnemyPos child index - 1 + i, so the row starts at the
                    // saved index.
                    people.transform.position = EnemyPos.GetChild(gameData.index - 1 + i).position;
                    people.transform.LookAt(transform);
                    people.name = "Enemy_" + (i + 1);
                    // Base HP of a normal enemy on a wrapped level adds ((currentLv - count) / 40
                    // + 1) * 5; for example, 5 for the first 40 wrapped levels.
                    hp = Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(gameData.currentLv % Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count + 100).EnemyLifeValue + ((gameData.currentLv - Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count) / 40 + 1) * 5;
                    if (gameData.currentLv == 1)
                    {
                        people.GetComponent<EnemyCol>().Hp = hp;
                    }
                    else
                    {
                        people.GetComponent<EnemyCol>().Hp = Random.Range(hp - 5, hp + 6);
                    }
                    people.GetComponent<EnemyCol>().ChangeColor(colorIndex);
                    // Parenting under Enemys lets InitInfo clear the enemies on the next init and
                    // lets nextEnemy pick the next one by child order.
                    people.transform.SetParent(Enemys);
                }
                // The player faces the first enemy; returning false marks a normal level.
                transform.LookAt(Enemy.transform);
                return false;
            }
        }
        else
        {
            // Levels inside the table read their own config directly, with no HP growth.
            if (Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(gameData.currentLv).isBossLevel)
            {
                //是boss
                Boss = (GameObject)Instantiate(Singleton<WaterShooty_ResManager>.Instance.LoadPeople("Boss/Boss_1"), BossPos.GetChild(gameData.index - 1).GetChild(0).position, Quaternion.identity);
                Boss.GetComponent<BossCol>().Hp = Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(gameData.currentLv).EnemyLifeValue;
                Boss.transform.SetParent(Enemys);
                Enemy = Boss;
                BossPlayerPos = GameObject.Find("BossPlayerPos").transform;
                transform.position = BossPlayerPos.GetChild(gameData.index - 1).position;
                Boss.transform.LookAt(transform);
                transform.LookAt(Boss.transform.position);
                gameObject.SetActive(true);
                return true;
            }
            else
            {
                colorIndex = UnityEngine.Random.Range(1, 6);
                for (i = 0; i < Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(gameData.currentLv).EnemiesCount; i++)
                {
                    //把敌人加载出来
                    people = (GameObject)Instantiate(Singleton<WaterShooty_ResManager>.Instance.LoadPeople("Enemy/Enemy_1"));
                    if (i == 0)
                    {
                        Enemy = people;
                    }
                    people.transform.position = EnemyPos.GetChild(gameData.index - 1 + i).position;
                    people.transform.LookAt(transform);
                    people.name = "Enemy_" + (i + 1);
                    hp = Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(gameData.currentLv).EnemyLifeValue;
                    // Level 1 uses the exact configured HP. Later levels vary it by up to 5 either
                    // way, since Range(int, int) excludes its max: base 20 gives 15 to 25.
                    if (gameData.currentLv == 1)
                    {
                        people.GetComponent<EnemyCol>().Hp = hp;
                    }
                    else
                    {
                        people.GetComponent<EnemyCol>().Hp = UnityEngine.Random.Range(hp - 5, hp + 6);
                    }
                    people.GetComponent<EnemyCol>().ChangeColor(colorIndex);
                    people.transform.SetParent(Enemys);
                }
                transform.LookAt(Enemy.transform);
                return false;
            }
        }

    }
    //初始化
    public void InitInfo()
    {
        // Range(1, 3) yields 1 or 2.
        hb_Index = UnityEngine.Random.Range(1, 3);
        // Registers this object as PlayingCol's player so that other scripts reach it through the
        // singleton.
        MonoSingleton<PlayingCol>.Instance.player = transform.gameObject;
        isOpenSan = false;
        isOpenShouShang = true;
        // The player stays hidden while it is placed. The normal branch reactivates it before
        // LoadEnemy; the boss branch reactivates it inside LoadEnemy.
        gameObject.SetActive(false);
        CurrentHp = 3f;
        // gameData must be set before LoadEnemy and PlayerChangeWeaon, which both read it.
        gameData = Singleton<WaterShooty_DataManager>.Instance.data;
        XuLiTime = 0f;
        leiXuLiTime = 0f;
        killEnemyCount = 0;
        animator = transform.GetChild(0).GetComponent<Animator>();
        // Clearing and reassigning the controller restarts the Animator from the controller's
        // defaults, dropping the state left by a dance or death.
        animator.runtimeAnimatorController = null;
        animator.runtimeAnimatorController = Resources.Load("Animator/PlayerCol") as RuntimeAnimatorController;
        //开启判断
        isOpenPanDuan= false;   
        //当前状态
        currentState = State.stand;
        //敌人位置 通过位置移动控制角度
        EnemyPos = GameObject.Find("EnemyPos").transform;

        //人物实体
        Enemys = GameObject.Find("Enemys").transform;
        // Removes enemies left from a previous run before new ones are spawned under the same
        // parent.
        foreach (Transform item in Enemys)
        {
            Destroy(item.gameObject);
        }
        //boss位置
        BossPos = GameObject.Find("BossPos").transform;

        //寻路插件
        nav = GetComponent<NavMeshAgent>();
        // The same wrap rule as in LoadEnemy decides whether this is a boss level.
        if (gameData.currentLv > Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count)
        {
            isBoss = Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(gameData.currentLv % Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count + 100).isBossLevel;
        }
        else
        {
            isBoss = Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(gameData.currentLv).isBossLevel;
        }
        PlayerPos = GameObject.Find("PlayerPos").transform;
        if (isBoss)
        {
            // Boss levels use the centre camera offset and let LoadEnemy place the player.
            offect = v3Z;
            HeadPos = 3;
            LoadEnemy();
        }
        else
        {
            // On normal levels the player is placed before enemies spawn, because each enemy turns
            // to face the player's position.
            transform.position = PlayerPos.GetChild(gameData.index - 1).position;
            gameObject.SetActive(true);
            LoadEnemy();
            // The stop's PlayerPosCol direction sets the camera side and HeadPos; killEnemyCount
            // is 0 here, so this is the first stop.
            switch (PlayerPos.GetChild(gameData.index - 1 + killEnemyCount).GetComponent<PlayerPosCol>().driection)
            {
                case Driection.left:
                    offect = v3L;
                    HeadPos = 1;
                    break;
                case Driection.right:
                    offect = v3R;
                    HeadPos = 2;
                    break;
                case Driection.mid:
                    offect = v3Z;
                    HeadPos = 3;
                    break;
                default:
                    break;
            }
            //打开敌人发射
            if (Singleton<WaterShooty_DataManager>.Instance.isEmeyShoot)
            {
                // Enemies start shooting right away only if isEmeyShoot is set; otherwise they
                // start on arrival or through EmeyStartShooty.
                Enemy.GetComponent<EnemyCol>().StartUse();
            }
            // Points the agent at the first stop, where the player already stands.
            nav.SetDestination(PlayerPos.GetChild(gameData.index - 1 + killEnemyCount).position);
        }

        //准备工作
        vector3 = transform.position + transform.right * offect.x;
        // Builds the camera point from the offset along the player's axes; for example, v3L gives
        // 1.9 to the left, 3 up and 7.36 behind.
        vector3 += transform.up * offect.y;
        vector3 += transform.forward * offect.z;

        //摄像机
        camera_Main = Camera.main;
        // The camera is turned off while it is moved and aimed, then turned back on.
        camera_Main.gameObject.SetActive(false);
        camera_Main.transform.position = vector3;
        camera_Main.transform.LookAt(transform.position);
        camera_Main.gameObject.SetActive(true);
        // Clears pass, then isInit lets Update and the fire handlers act, and isBoss selects the
        // Animator's boss setup.
        animator.SetBool("pass", false);
        //是否已启动
        isInit = true;
        if (isBoss)
        {
            animator.SetBool("isBoss", true);
        }
        else
        {
            animator.SetBool("isBoss", false);
        }
        // The weapon model is rebuilt last, from gameData.gunID.
        PlayerChangeWeaon();
    }
    //更换武器
    public void PlayerChangeWeaon()
    {
        // The old weapon is destroyed so that only the new model stays under QiangPos.
        foreach (Transform _child in QiangPos)
        {
            Destroy(_child.gameObject);
        }
        Instantiate(Singleton<WaterShooty_ResManager>.Instance.LoadWeapon("Weapon_" + gameData.gunID), QiangPos);
    }
    //敌人射击  在玩家射完之后调用
    public void EmeyStartShooty()
    {
        // Only a normal enemy is told to start; boss targets are skipped.
        if (!isBoss)
        {
            Enemy.GetComponent<EnemyCol>().StartUse();
        }
    }
    private void Update()
    {
        //初始化后才可以进行移动控制
        if (isInit)
        {
            // Boss is a Unity object, so after it is destroyed this test fails and the player
            // stops turning toward it.
            if (isBoss && Boss)
            {
                transform.LookAt(Boss.transform.position);
            }
            if (MonoSingleton<PlayingCol>.Instance.isPlaying && isInit)
            {

                //刷新
                if (currentState == State.Shoot && !isOpenSan)
                {
                    // While shooting with the umbrella closed, the charge grows 1 per second. At
                    // maxNuQiZhi it is clamped, sound 13 plays, the invincibility tip is shown if
                    // hidden, and the umbrella opens.
                    XuLiTime += Time.deltaTime;
                    if (XuLiTime >= maxNuQiZhi)
                    {
                        XuLiTime = maxNuQiZhi;
                        AudioManager.Instance.PlaySound(13);
                        if (!MonoSingleton<WaterShooty_GamePanel>.Instance.invincibleTip.active)
                        {
                            Debug.Log("未显示");
                            MonoSingleton<WaterShooty_GamePanel>.Instance.invincibleTip.SetActive(true);
                        }
                        isOpenSan = true;
                    }
                }
                else if (currentState != State.walk)
                {
                    // This branch also runs while shooting with the umbrella open. The charge
                    // drains at 0.66 per second, so a full 3 lasts about 4.5 seconds, and the
                    // umbrella closes only when the charge reaches 0. No drain happens while
                    // walking.
                    XuLiTime -= Time.deltaTime * 0.66f;
                    if (XuLiTime <= 0)
                    {
                        XuLiTime = 0;
                        isOpenSan = false;
                    }
                }
                //移动控制
                if (nav.remainingDistance < 0.01f && isOpenPanDuan)
                {
                    // Arrival needs a near-zero remaining distance and isOpenPanDuan, which
                    // nextEnemy raises 0.1 seconds after setting the destination. On arrival the
                    // player faces the enemy, stands, stops the move animation, and the enemy
                    // starts shooting.
                    transform.LookAt(Enemy.transform.position);
                    currentState = State.stand;
                    Enemy.GetComponent<EnemyCol>().StartUse();
                    animator.SetBool("move", false);
                    isOpenPanDuan = false;
                }
            }
            // The umbrella's visibility follows isOpenSan every frame once initialized, even while
            // play is paused.
            San.gameObject.SetActive(isOpenSan);
        }
    }

    //打开伞无敌
    public void OpenSan()
    {
        // Fills the charge completely, so the umbrella stays open until Update drains it back to
        // 0.
        XuLiTime = maxNuQiZhi;
        AudioManager.Instance.PlaySound(13);
        MonoSingleton<WaterShooty_GamePanel>.Instance.invincibleTip.SetActive(true);
        isOpenSan = true;
        San.gameObject.SetActive(true);
    }
    //人雷
    public void RengLei()
    {
        print("reng lei ");
        // Firing stops first; the grenade itself spawns 0.8 seconds later in LoadShouLei.
        StopCoroutine("PlayerShoot");
        leiXuLiTime = 0;
        currentState = State.stand;

        //开始动画
        animator.Play("shoulei");
        animator.SetBool("fire", false);

        Invoke("LoadShouLei", 0.8f);
    }
    /// <summary>
    /// 加载手雷
    /// </summary>
    private void LoadShouLei()
    {
        GameObject obj = PoolManager.Pools["Pool"].Spawn("ShouLei").gameObject;
        // The spawn point is 1 unit ahead of the player and 1.8 units up; the grenade finds its
        // own target when it is enabled.
        Vector3 v = transform.position + transform.forward * 1f;
        v += transform.up * 1.8f;
        obj.transform.position = v;
    }
    /// <summary>
    /// 点击屏幕射击
    /// </summary>
    public void PointDownFire()
    {
        // Firing starts only from stand, so pressing again while shooting does nothing and at most
        // one PlayerShoot runs.
        if (MonoSingleton<PlayingCol>.Instance.isPlaying && isInit && currentState == State.stand)
        {
            //开始动画
            if (isBoss)
            {
                // The animation depends on the camera side: fire on a boss level, leftFire or
                // rightFire on the side offsets. The centre offset on a normal level sets none of
                // them.
                animator.SetBool("fire", true);
            }
            else if (offect == v3L)
            {
                animator.SetBool("leftFire", true);
            }
            else if (offect == v3R)
            {
                animator.SetBool("rightFire", true);
            }
            // The coroutine is started by name so that StopCoroutine("PlayerShoot") can end it
            // from other methods.
            StartCoroutine("PlayerShoot");
            currentState = State.Shoot;
        }
    }

    /// <summary>
    /// 点击屏幕停止射击
    /// </summary>
    public void PointUpFire()
    {
        //停止射击
        if (MonoSingleton<PlayingCol>.Instance.isPlaying && isInit && currentState == State.Shoot)
        {
            // All three fire flags are cleared because the side that started firing isn't stored.
            animator.SetBool("fire", false);
            animator.SetBool("leftFire", false);
            animator.SetBool("rightFire", false);
            StopCoroutine("PlayerShoot");
            currentState = State.stand;
        }
    }

    private void LateUpdate()
    {
        // Dance: the camera stays where it is and slowly turns toward the player. Each Slerp
        // covers 5% of the remaining gap per frame, so the easing speed depends on frame rate.
        if (currentState == State.dance)
        {
            Camera.main.transform.rotation = Quaternion.Slerp(Camera.main.transform.rotation, Quaternion.LookRotation((transform.position + new Vector3(0, 0, 0)) - Camera.main.transform.position), 0.05f);
        }
        else if (currentState == State.walk)
        {
            // Walking: the camera eases toward the offset point and looks at a spot 3 units above
            // the player.
            v3 = transform.position + transform.right * offect.x;
            v3 += transform.up * offect.y;
            v3 += transform.forward * offect.z;
            Camera.main.transform.position = Vector3.Slerp(Camera.main.transform.position, v3, 0.05f);
            Camera.main.transform.rotation = Quaternion.Slerp(Camera.main.transform.rotation, Quaternion.LookRotation((transform.position + new Vector3(0, 3, 0)) - Camera.main.transform.position), 0.05f);
        }
        else
        {
            // Other states aim at the enemy; once it is destroyed, only the position keeps easing.
            v3 = transform.position + transform.right * offect.x;
            v3 += transform.up * offect.y;
            v3 += transform.forward * offect.z;
            Camera.main.transform.position = Vector3.Slerp(Camera.main.transform.position, v3, 0.05f);
            if (Enemy)
            {
                Camera.main.transform.rotation = Quaternion.Slerp(Camera.main.transform.rotation, Quaternion.LookRotation(Enemy.transform.position - Camera.main.transform.position), 0.05f);
            }
        }
    }
    IEnumerator PlayerShoot()
    {
        // The first bullet comes after 0.25 seconds, then one every fireTime until stopped. At 0.1
        // seconds, holding for 1 second fires 8 bullets: at 0.25, then 0.35 through 0.95.
        yield return new WaitForSeconds(0.25f);
        // The bullet's pool name follows the equipped gun; for example, gunID 3 spawns bullet_3.
        buttleName = "bullet_" + gameData.gunID;
        AudioManager.Instance.PlaySound(10);
        buttle = PoolManager.Pools["Pool"].Spawn(buttleName).gameObject;
        buttle.transform.position = firePos.position;
        while (true)
        {
            yield return new WaitForSeconds(fireTime);
            AudioManager.Instance.PlaySound(10);
            buttle = PoolManager.Pools["Pool"].Spawn(buttleName).gameObject;
            buttle.transform.position = firePos.position;
        }
    }

    //下一个敌人 开始移动走路
    public void nextEnemy()
    {
        // Child 1 becomes the target, which expects the current enemy to still be child 0 of
        // Enemys when this runs.
        Enemy = Enemys.GetChild(1).gameObject;
        StopCoroutine("PlayerShoot");
        currentState = State.walk;
        // killEnemyCount chooses the next stop; for example, with index 2 and one kill, PlayerPos
        // child 2 is used.
        switch (PlayerPos.GetChild(gameData.index - 1 + killEnemyCount).GetComponent<PlayerPosCol>().driection)
        {
            case Driection.right:
                offect = v3R;
                HeadPos = 2;
                break;
            case Driection.left:
                offect = v3L;
                HeadPos = 1;
                break;
            case Driection.mid:
                offect = v3Z;
                HeadPos = 3;
                break;
            default:
                break;
        }
        nav.SetDestination(PlayerPos.GetChild(gameData.index - 1 + killEnemyCount).position);

        //开始动画
        animator.SetBool("leftFire", false);
        animator.SetBool("rightFire", false);
        animator.SetBool("move", true);
        // Arrival checks begin 0.1 seconds after the new destination is set.
        Invoke("OpenPanDuan", 0.1f);
    }
    /// <summary>
    /// 移动延时开始判定
    /// </summary>
    void OpenPanDuan()
    {
        //开始判定
        isOpenPanDuan = true;
    }
    //玩家死亡
    public void PlayerDie()
    {
        // A hit counts only while shooting, with the umbrella closed and damage enabled; standing
        // or walking takes no damage.
        if (currentState == State.Shoot && !isOpenSan && isOpenShouShang)
        {
            CurrentHp--;
            //血量为0游戏结束
            if (CurrentHp == 0f)
            {
                // HP starts at 3 and drops by 1, so it reaches exactly 0 on the third counted hit;
                // play then stops, firing ends and the die animation plays.
                AudioManager.Instance.PlaySound(12);
                MonoSingleton<PlayingCol>.Instance.isPlaying = false;
                StopCoroutine("PlayerShoot");
                animator.SetTrigger("die");
                currentState = State.die;
                print("玩家死亡");
                //复活界面弹出
                num = UnityEngine.Random.Range(1, 101);
                // Range(1, 101) gives 1 to 100, so 60 outcomes call OpenHongBao with the revive
                // panel and the other 40 show the revive panel directly.
                if (num <= 60)
                {
                    MonoSingleton<WaterShooty_MainPanel>.Instance.OpenHongBao(RedTypes.xyRed, MonoSingleton<WaterShooty_MainPanel>.Instance.revivePanel);
                }
                else {
                    MonoSingleton<WaterShooty_MainPanel>.Instance.revivePanel.SetActive(true);
                }
            }
            else
            {
                // A non-fatal hit turns off damage for 2.5 seconds.
                isOpenShouShang = false;
                Invoke("OpenShouShang", 2.5f);
            }
        }
    }
    /// <summary>
    /// 开启受伤
    /// </summary>
    public void OpenShouShang()
    {
        isOpenShouShang = true;
    }
    //玩家复活
    public void PlayerRevive()
    {
        // Restores play, clears the charge and refills HP; the player's position and the enemies
        // stay as they were.
        MonoSingleton<PlayingCol>.Instance.isPlaying = true;
        XuLiTime = 0f;
        CurrentHp = 3f;
        // Reloading the controller resets the Animator out of the die state, as in InitInfo.
        animator.runtimeAnimatorController = null;
        animator.runtimeAnimatorController = Resources.Load("Animator/PlayerCol") as RuntimeAnimatorController;
        if (isBoss)
        {
            animator.SetBool("isBoss", true);
        }
        else
        {
            animator.SetBool("isBoss", false);
        }
        currentState = State.stand;
    }

    //玩家通关
    public void PlayerPass()
    {
        AudioManager.Instance.PlaySound(11);
        MonoSingleton<PlayingCol>.Instance.isPlaying = false;
        // The next position index is drawn from the current level's config, between 1 and MaxIndex
        // - 2 since Range(int, int) excludes its max; for example, MaxIndex 6 gives 1 to 4.
        // Wrapped levels use the wrapped key.
        if (gameData.currentLv > Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count)
        {
            gameData.index = UnityEngine.Random.Range(1, Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(gameData.currentLv % Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count + 100).MaxIndex - 1);
        }
        else
        {
            gameData.index = UnityEngine.Random.Range(1, Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(gameData.currentLv).MaxIndex - 1);
        }
        // The new index is saved before the dance starts.
        Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
        currentState = State.dance;
        StopCoroutine("PlayerShoot");
        // The clip is named after the saved dance ID; for example, danceID 2 plays dance_2.
        animator.Play("dance_" + gameData.danceID);
    }
    private void OnTriggerEnter(Collider other)
    {
        // Touching an HB object returns it to the pool and opens a red packet panel of type xyRed.
        if (other.tag == "HB")
        {
            hb = other.transform;
            PoolManager.Pools["Pool"].Despawn(hb);
            RedPacketPanelCol.Instance.ActiveRedPanel(RedTypes.xyRed, null);
        }
    }

}
