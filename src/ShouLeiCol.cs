/*
 * Pooled grenade. Each time it is spawned, it takes the player's current enemy as its target and
 * moves toward it at 30 units per second. If it hits a Boss trigger, the boss loses 10 HP while
 * play is on, an explosion effect spawns at the hit point, and the grenade returns to the pool. It
 * also returns to the pool 3 seconds after spawning if it hits nothing.
 */
using PathologicalGames;
using UnityEngine;

public class ShouLeiCol : MonoBehaviour
{
    public GameObject enemyPos;
    GameObject Player;
    Rigidbody rigid;
    // Use this for initialization
    void Start()
    {
        rigid = GetComponent<Rigidbody>();
    }
    private void OnEnable()
    {
        Player = MonoSingleton<PlayingCol>.Instance.player;
        enemyPos = Player.GetComponent<PlayerCol>().Enemy.gameObject;
        Invoke("DespawnShouLei", 3f);
    }
    private void FixedUpdate()
    {
        // The target's y is replaced with the grenade's own, so the grenade turns only around the
        // vertical axis and its forward motion keeps its height.
        transform.LookAt(new Vector3(enemyPos.transform.position.x, transform.position.y, enemyPos.transform.position.z));
        rigid.MovePosition(rigid.position + transform.forward * 30f * Time.deltaTime);
    }
    private void Update()
    {

    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Boss")
        {
            // Outside play, a hit still explodes and despawns but deals no damage.
            if (MonoSingleton<PlayingCol>.Instance.isPlaying)
            {
                other.gameObject.GetComponent<BossCol>().Hp -= 10;
            }
            GameObject sw = PoolManager.Pools["Pool"].Spawn("ShouLei_bao").gameObject;
            sw.transform.position = transform.position;
            AudioManager.Instance.PlaySound(14);
            DespawnShouLei();
        }

    }

    /// <summary>
    /// 销毁
    /// </summary>
    void DespawnShouLei()
    {
        // After a hit, the 3 second despawn would otherwise catch this grenade on its next use.
        CancelInvoke();
        rigid.velocity = Vector3.zero;
        rigid.useGravity = false;
        PoolManager.Pools["Pool"].Despawn(transform);
    }
}
