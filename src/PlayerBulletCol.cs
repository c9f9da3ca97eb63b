/*
 * A homing water shot fired by the player. When enabled, it locks onto the player's current Enemy,
 * and each physics step turns it toward that target on the horizontal plane and moves it 30 units
 * per second. On hitting an Enemy or Boss, it lowers hit points while play is on, spawns a splash
 * effect for the current gun and returns to the pool. Shots that hit nothing go back after 2 s.
 */
using PathologicalGames;
using Singleton;
using UnityEngine;

public class PlayerBulletCol : MonoBehaviour
{
    public GameObject enemyPos;
    private Rigidbody rigid;
    private GameObject Player;
    void Start()
    {
        rigid = GetComponent<Rigidbody>();
    }

    private void OnEnable()
    {
        Player = MonoSingleton<PlayingCol>.Instance.player;
        // The target is fixed when the shot is enabled, so the shot keeps chasing it even if the
        // player's Enemy changes.
        enemyPos = Player.GetComponent<PlayerCol>().Enemy.gameObject;
        Invoke("DespawnBullet", 2f);
    }

    private void Update()
    {

    }
    void FixedUpdate()
    {
        // Because the shot keeps its own height, it neither climbs nor dives toward the target.
        transform.LookAt(new Vector3(enemyPos.transform.position.x,transform.position.y,enemyPos.transform.position.z));
        rigid.MovePosition(rigid.position + transform.forward *30* Time.deltaTime);
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Enemy")
        {
            if (MonoSingleton<PlayingCol>.Instance.isPlaying)
            {
                other.gameObject.GetComponent<EnemyCol>().Hp--;
            }
            GameObject go2 = PoolManager.Pools["Pool"].Spawn("ShuiZi_" + Singleton.Singleton<WaterShooty_DataManager>.Instance.data.gunID).gameObject;
            go2.transform.position = transform.position;
            // The enemy splash is turned toward a point 1.3 above the player, while the boss
            // splash keeps its spawned rotation.
            go2.transform.LookAt(Player.transform.position+new Vector3(0,1.3f,0));
            DespawnBullet();
        }
        else if (other.tag == "Boss")
        {
            if (MonoSingleton<PlayingCol>.Instance.isPlaying)
            {
                other.gameObject.GetComponent<BossCol>().Hp--;
                other.gameObject.GetComponent<BossCol>().SS_Hp++;
                // Every 20th hit on a boss calls the player's RengLei and restarts the count.
                if (other.gameObject.GetComponent<BossCol>().SS_Hp>=20)
                {
                    other.gameObject.GetComponent<BossCol>().SS_Hp = 0;
                    Player.GetComponent<PlayerCol>().RengLei();
                }
            }
            GameObject go2 = PoolManager.Pools["Pool"].Spawn("ShuiZi_" + Singleton.Singleton<WaterShooty_DataManager>.Instance.data.gunID).gameObject;
            go2.transform.position = transform.position;
            DespawnBullet();
        }
    }
    private void DespawnBullet()
    {
        // After a hit, the 2 second despawn would otherwise catch this bullet on its next use.
        CancelInvoke();
        rigid.velocity = Vector3.zero;
        rigid.useGravity = false;
        PathologicalGames.PoolManager.Pools["Pool"].Despawn(this.transform);
    }
}
