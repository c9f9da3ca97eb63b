/*
 * A pooled enemy projectile that resets its state when enabled and returns to the pool after 5 s,
 * killing the player only if its first contact is with the player.
 */
using PathologicalGames;
using Singleton;
using UnityEngine;

public class EnemyBulletCol : MonoBehaviour
{
    public bool isUsed;
    Rigidbody rigid;
    private GameObject player;
    void Start()
    {

    }
    private void OnEnable()
    {
        rigid = GetComponent<Rigidbody>();
        isUsed = false;
        player = MonoSingleton<PlayingCol>.Instance.player;
        Invoke("DespawnEnemyBullet", 5f);
    }

    private void Update()
    {

    }
    /// <summary>
    /// Any contact stops the bullet and lets it fall. Because isUsed is set on every hit, a bullet
    /// that strikes something else first can no longer kill.
    /// </summary>
    private void OnCollisionEnter(Collision other)
    {
        rigid.velocity = Vector3.zero;
        rigid.useGravity = true;
        if (other.gameObject.tag == "Player")
        {
            if (!isUsed)
            {
                player.GetComponent<PlayerCol>().PlayerDie();
            }
        }
        isUsed = true;
    }


    public void DespawnEnemyBullet()
    {
        rigid.velocity = Vector3.zero;
        rigid.useGravity = false;
        PathologicalGames.PoolManager.Pools["Pool"].Despawn(this.transform);
    }
}
