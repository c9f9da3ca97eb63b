/*
 * Drives a boss that walks between waypoints, fires a burst at the player at each stop, and ends
 * the level when its hit points run out. OnEnable spawns a pooled hit-point label and sends the
 * nav agent to the first waypoint of the current stage's group under the BossPos object. Update
 * keeps the label over the boss and starts the BossShoot coroutine once the agent arrives. That
 * coroutine picks the next waypoint, and DelatyPanDuan re-arms the arrival check half a second
 * later. PlayerBulletCol lowers Hp and raises SS_Hp.
 */
using Newtonsoft.Json;
using PathologicalGames;
using Singleton;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class BossCol : MonoBehaviour
{
    private GameObject player;
    public int index;
    [HideInInspector]
    public Transform BossPos;
    public bool isStartUse;
    public Transform firePos;
    public bool isDie;
    Animator animator;
    WaterShooty_GameData gameData;
    Transform txtHP;
    NavMeshAgent nav;
    Rigidbody rigid;
    bool isHBEnd;
    public int Hp=20;
    /// <summary>
    /// Arrival gate that is cleared when a burst starts and set again by DelatyPanDuan, so one
    /// arrival fires one burst.
    /// </summary>
    bool isPanduan = true;
    private void OnEnable()
    {
        isDie = false;
        player = MonoSingleton<PlayingCol>.Instance.player;
        animator = transform.GetChild(0).GetComponent<Animator>();
        gameData = Singleton.Singleton<WaterShooty_DataManager>.Instance.data;
        txtHP = PoolManager.Pools["HpPool"].Spawn("enemyHp");
        txtHP.SetAsFirstSibling();
        index = 0;
        rigid = transform.GetComponent<Rigidbody>();
        nav = transform.GetComponent<NavMeshAgent>();
        BossPos = GameObject.Find("BossPos").transform;
        // gameData.index counts from 1 here, so the boss starts at child 0 of the group for that
        // index.
        nav.SetDestination(BossPos.GetChild(gameData.index - 1).GetChild(0).position);
        SS_Hp = 0;
        isHBEnd = false;
    }
    private void Update()
    {
        txtHP.GetChild(0).GetComponent<Text>().text = Hp + "";
        txtHP.position = Camera.main.WorldToScreenPoint(transform.position + new Vector3(0, 2f, 0));
        if (MonoSingleton<PlayingCol>.Instance.isPlaying && !isDie)
        {
            // With the default Hp of 20 this holds on the first playing frame, and isHBEnd is set
            // whether or not the panel opens, so the check runs once per spawn.
            if (Hp<=20 && !isHBEnd)
            {
                if (Singleton.Singleton<WaterShooty_DataManager>.Instance.data.isOpenRedPacket && lygame.LyAds.isAdReady("hongbao_game"))
                {
                    RedPacketPanelCol.Instance.ActiveRedPanel(RedTypes.xyRed, null);
                }
                isHBEnd = true;
            }
            // Death runs once because isDie blocks this branch afterwards; the object is destroyed
            // 1.5 s later so the Die animation can play.
            if (Hp <= 0)
            {
                PoolManager.Pools["HpPool"].Despawn(txtHP);
                StopCoroutine("BossShoot");
                animator.SetTrigger("Die");
                nav.isStopped = true;
                isDie = true;
                Invoke("EnemyDie", 1.5f);
                print("过关");
                MonoSingleton<WaterShooty_MainPanel>.Instance.PassLv();
                gameData.currentLv++;
                Singleton.Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                player.GetComponent<PlayerCol>().PlayerPass();
            }
            else if (nav.remainingDistance<0.05f && isPanduan)
            {
                // The boss faces the player once on arrival and does not turn again while firing.
                transform.LookAt(player.transform.position);
                isPanduan = false;
                print("Boss  开 火");
                StartCoroutine("BossShoot");
            }
        }
        if (!isDie)
        {
            txtHP.GetChild(0).GetComponent<Text>().text = Hp + "";
            v3WtS = Camera.main.WorldToScreenPoint(transform.position + new Vector3(0, 3f, 0));
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(txtHP.GetComponent<RectTransform>(), v3WtS, MonoSingleton<WaterShooty_MainPanel>.Instance.uiCamera, out followPosition))
            {
                txtHP.transform.position = followPosition;
            }
        }
        
    }
    private void OnDestroy()
    {
        // A dead boss's label went back to the pool at its death and may be an enemy's by now.
        if (txtHP && !isDie && txtHP.gameObject.activeInHierarchy)
            PoolManager.Pools["HpPool"].Despawn(txtHP);
    }
    void EnemyDie()
    {
        Destroy(this.gameObject);
    }
    void DelatyPanDuan()
    {
        isPanduan = true;
    }
    /// <summary>
    /// Boss 发射子弹
    /// </summary>
    /// <returns></returns>
    IEnumerator BossShoot()
    {
        animator.SetBool("Walk", false);
        animator.SetBool("Fire", true);
        // Random.Range with ints excludes the upper bound, so a burst is 14 to 17 shots and lasts
        // 1.6 to 1.9 s (0.2 s plus 0.1 s per shot).
        int count = UnityEngine.Random.Range(14,18);
        yield return new WaitForSeconds(0.2f);
        while (count>0)
        {
            yield return new WaitForSeconds(0.1f);
            enemyButtle = PoolManager.Pools["Pool"].Spawn("bullet_boss").gameObject;
            enemyButtle.transform.position = firePos.position;
            v3 = player.transform.position + new Vector3(0, 1.4f, 0);
            // HeadPos shifts the aim 0.4 to the player's left (1) or right (2), while 3 or any
            // other value keeps the centre; the 0.6 sphere then scatters each shot.
            switch (player.GetComponent<PlayerCol>().HeadPos)
            {
                case 1: v3 += player.transform.right * -0.4f; break;
                case 2: v3 += player.transform.right * 0.4f; break;
                case 3: break;
            }
            enemyButtle.transform.LookAt(v3 + UnityEngine.Random.insideUnitSphere * 0.6f);
            enemyButtle.GetComponent<Rigidbody>().AddForce(enemyButtle.transform.forward * 1000);
            if (--count == 0)
            {
                StopCoroutine("BossShoot");
                animator.SetBool("Fire", false);
                // The waypoint index ping-pongs over children 0 to 2. Starting from 0, successive
                // bursts send the boss to 1, 2, 1, 0, 1, 2 and so on.
                if (!isBack)
                {
                    index++;
                    if (index>=3)
                    {
                        index = 1;
                        isBack = true;
                    }
                }
                else
                {
                    index--;
                    if (index<0)
                    {
                        index =1;
                        isBack = false;
                    }
                }
                nav.SetDestination(BossPos.GetChild(gameData.index-1).GetChild(index).position);
                animator.SetBool("Walk", true);
                // The delay lets the agent move off this waypoint before Update tests
                // remainingDistance again.
                Invoke("DelatyPanDuan", 0.5f);
            }
        }
        
    }
    bool isBack;
    Vector3 v3WtS;
    Vector3 followPosition;
    /// <summary>
    /// Hits since the last reset; PlayerBulletCol sets it back to 0 and calls the player's RengLei
    /// each time it reaches 20.
    /// </summary>
    public int SS_Hp;
    GameObject enemyButtle;
    Vector3 v3;
}
