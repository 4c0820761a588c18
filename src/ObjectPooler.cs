/*
 * Keeps tagged pools of reusable GameObjects. Start fills each pool with size inactive instances
 * of its prefab. GetPooledObject finds the pool by tag, hands out the first inactive instance
 * after placing and activating it, and adds a new instance when none is free and willGrow is set.
 * DisableParticleSystem deactivates an object after a delay, and a deactivated object counts as
 * free again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
    /// <summary>
    /// Index of the pool found by the last lookup; it is kept as a field between calls.
    /// </summary>
    private int objectNumber;

    public Pool[] pools;
    public bool willGrow = true;

    /// <summary>
    /// Serializable so that pools can be set up in the Inspector; PooledObjects is rebuilt in
    /// Start.
    /// </summary>
    [System.Serializable]
    public class Pool
    {
        public string tag;
        public GameObject prefab;
        public int size;
        public List<GameObject> PooledObjects;
    }

    void Start()
    {
        for (int i = 0; i < pools.Length; i++)
        {
            pools[i].PooledObjects = new List<GameObject>();
            for (int j = 0; j < pools[i].size; j++)
            {
                GameObject obj = Instantiate(pools[i].prefab);
                obj.SetActive(false);
                pools[i].PooledObjects.Add(obj);
            }
        }
    }

    public GameObject GetPooledObject(string tag, Vector3 position, Quaternion rotation)
    {
        // Linear search by tag; if two pools share a tag, the first one wins.
        for (int i = 0; i < pools.Length; i++)
        {
            if (pools[i].tag == tag)
            {
                objectNumber = i;
                break;
            }
        }

        for (int j = 0; j < pools[objectNumber].PooledObjects.Count; j++)
        {
            // An object that is inactive in the hierarchy is treated as free, so the pool has no
            // separate record of which objects are in use.
            if (!pools[objectNumber].PooledObjects[j].activeInHierarchy)
            {
                pools[objectNumber].PooledObjects[j].transform.position = position;
                pools[objectNumber].PooledObjects[j].transform.rotation = rotation;
                pools[objectNumber].PooledObjects[j].SetActive(true);

                IPooledObject pooledObject = pools[objectNumber].PooledObjects[j].GetComponent<IPooledObject>();
                if (pooledObject != null)
                {
                    // Called after the object is positioned and activated, so its spawn logic sees
                    // the new position and rotation.
                    pooledObject.OnObjectSpawn();
                }
                return pools[objectNumber].PooledObjects[j];
            }
        }

        // The new instance is added to the list, so the pool keeps it after this call.
        if (willGrow)
        {
            GameObject obj = Instantiate(pools[objectNumber].prefab);
            pools[objectNumber].PooledObjects.Add(obj);
            obj.transform.position = position;
            obj.transform.rotation = rotation;

            IPooledObject pooledObject = obj.GetComponent<IPooledObject>();
            if (pooledObject != null)
            {
                pooledObject.OnObjectSpawn();
            }

            return obj;
        }
        return null;
    }

    /// <summary>
    /// The coroutine runs on the pooler, not on the particle, so the timer keeps running even
    /// though the particle object will be deactivated.
    /// </summary>
    public void DisableParticleSystem(GameObject particleGB, float duration)
    {
        StartCoroutine(DiableParticles(particleGB, duration));
    }

    IEnumerator DiableParticles(GameObject particleGB, float duration)
    {
        yield return new WaitForSeconds(duration);
        particleGB.SetActive(false);
    }
}
