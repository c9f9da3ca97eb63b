using PathologicalGames;
using UnityEngine;

/// <summary>
/// Pooled effect that returns itself to the pool 1 s after each spawn.
/// </summary>
public class ShuiZiCol : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }
    private void OnEnable()
    {
        Invoke("DespawnObj", 1f);
    }
    // Update is called once per frame
    void Update()
    {

    }


    void DespawnObj()
    {
        PoolManager.Pools["Pool"].Despawn(transform);
    }
}
