/*
 * Each time a pooled tip text is enabled, it shows the not-enough-coins message, moves to its
 * local origin, rises 500 units over one second and then despawns itself back to the Tips pool.
 */
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;

public class WaterShooty_UITipCol : MonoBehaviour
{
    private Text txt;

    void OnEnable()
    {
        txt = GetComponent<Text>();

        txt.text = "金币不足";
        // Resetting here matters because pooled instances come back at the height where the last
        // tween ended.
        transform.localPosition = Vector3.zero;
        transform.DOLocalMoveY(transform.localPosition.y + 500, 1f).SetEase(Ease.OutCirc).OnComplete(() =>
        {
            PoolManager.Pools["Tips"].Despawn(transform);
        });

    }

}
