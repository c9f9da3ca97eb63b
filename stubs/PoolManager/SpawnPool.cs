// Stand-in for the PoolManager asset (PathologicalGames): named pools of reusable prefab instances.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        // Every awake SpawnPool, by its poolName.
        public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName;
        public List<Transform> prefabs = new List<Transform>();

        // Instances made so far, by prefab name (active ones are in use, inactive ones are free).
        private readonly Dictionary<string, List<Transform>> instances = new Dictionary<string, List<Transform>>();

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName))
            {
                Debug.Log("SpawnPool on '" + name + "' has no poolName; not registered.");
                return;
            }
            PoolManager.Pools[poolName] = this;
        }

        void OnDestroy()
        {
            SpawnPool registered;
            if (!string.IsNullOrEmpty(poolName) && PoolManager.Pools.TryGetValue(poolName, out registered) && registered == this)
            {
                PoolManager.Pools.Remove(poolName);
            }
        }

        // Reuses a despawned instance of the prefab, else makes one under the pool; activates it (OnEnable runs).
        public Transform Spawn(string prefabName)
        {
            List<Transform> list;
            if (!instances.TryGetValue(prefabName, out list))
            {
                list = new List<Transform>();
                instances[prefabName] = list;
            }
            list.RemoveAll(t => t == null);
            foreach (Transform instance in list)
            {
                if (!instance.gameObject.activeSelf)
                {
                    instance.gameObject.SetActive(true);
                    return instance;
                }
            }

            Transform prefab = null;
            foreach (Transform candidate in prefabs)
            {
                if (candidate != null && candidate.name == prefabName)
                {
                    prefab = candidate;
                    break;
                }
            }
            if (prefab == null)
            {
                throw new ArgumentException("SpawnPool '" + poolName + "' has no prefab named '" + prefabName + "'.");
            }
            GameObject made = (GameObject)Instantiate(prefab.gameObject, transform);
            list.Add(made.transform);
            made.SetActive(true);
            return made.transform;
        }

        // Deactivates the instance; the next Spawn of its prefab reuses it.
        public void Despawn(Transform instance)
        {
            instance.gameObject.SetActive(false);
        }
    }
}
