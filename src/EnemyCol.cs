/*
 * Controls one ordinary enemy that faces the player, shows its hit points on a pooled label and
 * fires repeated bursts once StartUse is called. On death it either ends the level or hands the
 * player on to the next enemy. LoopEmemyShoot starts an EnemyShoot burst every 3.5 s and sets the
 * data manager's shared isEmeyShooting flag; EnemyShoot clears the flag when a burst ends, and
 * Update clears it on death. PlayerBulletCol lowers Hp, and Update checks it each frame.
 */
using PathologicalGames;
using Singleton;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyCol : MonoBehaviour
{
    private GameObject player;
    public Transform meshRenderer;
    public int Hp=20;
    public int indx = 1;
    public bool isStartUse=true;
    public Transform firePos;
    public bool isDie;
    Animator animator;
    WaterShooty_GameData gameData;
    Transform txtHP;
    private void OnEnable()
    {
        isDie = false;
        player = MonoSingleton<PlayingCol>.Instance.player;
        animator = transform.GetChild(0).GetComponent<Animator>();
        gameData = Singleton.Singleton<WaterShooty_DataManager>.Instance.data;
        txtHP = PoolManager.Pools["HpPool"].Spawn("enemyHp");
        txtHP.SetAsFirstSibling();
    }
    public void ChangeColor(int index)
    {
        // Loads a material named Enemy_ plus the index through the resource manager; for example,
        // index 3 loads Enemy_3.
        meshRenderer.GetComponent<SkinnedMeshRenderer>().material = Singleton.Singleton<WaterShooty_ResManager>.Instance.LoadeMaterial("Enemy_" + index);
    }
    private void Update()
    {
        if (!isDie)
        {
            transform.LookAt(player.transform);
            if (Hp<=0)
            {
                PoolManager.Pools["HpPool"].Despawn(txtHP);
                // The kill count lives on the player and is compared below with the level's
                // EnemiesCount.
                player.GetComponent<PlayerCol>().killEnemyCount++;
                StopCoroutine("LoopEmemyShoot");
                // A burst under way ends with the enemy, as a finished burst does.
                StopCoroutine("EnemyShoot");
                Singleton.Singleton<WaterShooty_DataManager>.Instance.isEmeyShooting = false;
                animator.SetTrigger("die");
                // Levels past the end of the config list wrap. With 50 entries, level 53 reads
                // config 103 (53 % 50 + 100) and level 100 reads config 100, while level 50 itself
                // is read directly.
                currentLv = gameData.currentLv;
                if (gameData.currentLv > Singleton.Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count)
                {
                    currentLv = gameData.currentLv % Singleton.Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigList().Count + 100;
                }
                if (player.GetComponent<PlayerCol>().killEnemyCount >= Singleton.Singleton<WaterShooty_BinDataReader>.Instance.GetLevelConfigData(currentLv).EnemiesCount)
                {
                    print("过关");
                    MonoSingleton<WaterShooty_MainPanel>.Instance.PassLv();
                    gameData.currentLv++;
                    Singleton.Singleton<WaterShooty_DataManager>.Instance.SaveByJson();
                    player.GetComponent<PlayerCol>().PlayerPass();
                }
                else
                {
                    // Only the second kill in a level that is not yet over opens the hongbao
                    // panel.
                    if (player.GetComponent<PlayerCol>().killEnemyCount ==2)
                    {
                        MonoSingleton<WaterShooty_MainPanel>.Instance.OpenHongBao(RedTypes.xjRed,null);
                    }
                    player.GetComponent<PlayerCol>().nextEnemy();
                }
                print(this.gameObject.name + " siwang ");
                isDie = true;
                // Detaching the body means the old parent no longer moves or removes it before
                // EnemyDie runs 1.5 s later.
                transform.SetParent(null);
                Invoke("EnemyDie", 1.5f);
                // Returning here skips the label update, because the label went back to the pool
                // above.
                return;
            }
            txtHP.GetChild(0).GetComponent<Text>().text = Hp + "";
            v3WtS = Camera.main.WorldToScreenPoint(transform.position + new Vector3(0, 2f, 0));
            // The label is placed at the world point under the screen position 2 units above the
            // enemy, using the UI camera; if the conversion fails, the label keeps its last
            // position.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(txtHP.GetComponent<RectTransform>(), v3WtS, MonoSingleton<WaterShooty_MainPanel>.Instance.uiCamera, out followPosition))
            {
                txtHP.transform.position = followPosition;
            }
        }
        
    }
    void EnemyDie()
    {
        StopAllCoroutines();
        Destroy(this.gameObject);
    }
    private void OnDestroy()
    {
        StopAllCoroutines();
        // A dead enemy's label went back to the pool at its death and may be another enemy's by now.
        if (txtHP && !isDie && txtHP.gameObject.activeInHierarchy)
            PoolManager.Pools["HpPool"].Despawn(txtHP);
    }
    /// <summary>
    /// 敌人发射
    /// </summary>
    public void StartUse()
    {
        // Firing begins only here, so an enabled enemy shoots nothing until this is called.
        print(" 敌人 发射 子弹");
        StartCoroutine("LoopEmemyShoot");
    }

    /// <summary>
    /// 循环敌人 Shoot
    /// </summary>
    /// <returns></returns>
    IEnumerator LoopEmemyShoot()
    {
        // Level 1 gives the player 2.5 s before the first burst, while other levels wait 3.5 s,
        // the same as the gap between later bursts.
        if (gameData.currentLv==1)
        {
            yield return new WaitForSeconds(2.5f);
        }
        else
        {
            yield return new WaitForSeconds(3.5f);
        }
        Singleton.Singleton<WaterShooty_DataManager>.Instance.isEmeyShooting = true;
        animator.SetBool("fire", true);
        StartCoroutine("EnemyShoot");
        // Bursts start on a fixed 3.5 s clock that does not depend on burst length. A 6-shot burst
        // takes 0.8 s, so bursts do not overlap.
        while (!isDie)
        {
            yield return new WaitForSeconds(3.5f);
            Singleton.Singleton<WaterShooty_DataManager>.Instance.isEmeyShooting = true;
            animator.SetBool("fire", true);
            StartCoroutine("EnemyShoot");
        }
    }
    /// <summary>
    /// 敌人发射子弹
    /// </summary>
    /// <returns></returns>
    IEnumerator EnemyShoot()
    {
        // A burst is 3 to 6 shots, aimed like the boss's with the same head offset and 0.6 spread.
        int count = UnityEngine.Random.Range(3,7);
        yield return new WaitForSeconds(0.2f);
        while (count > 0)
        {
            yield return new WaitForSeconds(0.1f);
            enemyButtle = PoolManager.Pools["Pool"].Spawn("bullet_enemy").gameObject;
            enemyButtle.transform.position = firePos.position;
            v3 = player.transform.position + new Vector3(0, 1.4f, 0);
            switch (player.GetComponent<PlayerCol>().HeadPos)
            {
                case 1: v3 += player.transform.right * -0.4f; break;
                case 2: v3 += player.transform.right * 0.4f; break;
                case 3: break;
            }
            enemyButtle.transform.LookAt(v3+ UnityEngine.Random.insideUnitSphere * 0.6f);
            enemyButtle.GetComponent<Rigidbody>().AddForce(enemyButtle.transform.forward*1000);
            if (--count == 0)
            {
                Singleton.Singleton<WaterShooty_DataManager>.Instance.isEmeyShooting = false;
                animator.SetBool("fire", false);
                StopCoroutine("EnemyShoot");
            }
        }

    }


    Vector3 v3WtS;
    Vector3 followPosition;
    GameObject enemyButtle;
    Vector3 v3;
    int currentLv;
}
