/*
 * Pools one prefab's instances on a stack. GetObject reuses an inactive instance or creates a new
 * one tagged with PooledObject. ReturnObject deactivates an instance and parks it under the pool.
 * An object tagged with a different pool, or with none, is destroyed instead.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleObjectPool : MonoBehaviour
{
    public GameObject prefab;
    Stack<GameObject> inactiveInstances = new Stack<GameObject>();

        public int init = 15;

    void Awake()
    {
        // While init is still nonzero, the count check in GetObject forces a new instance on each
        // pass. With init 15, the stack fills with 15 fresh objects.
        for (int i = 0; i < init; i++)
        {
            GameObject temp = GetObject();
            ReturnObject(temp);
        }
        // Zeroing init makes later calls pop any stacked instance before creating new ones.
        init = 0;
    }
    
    public GameObject GetObject(Transform _transform = null)
    {
        GameObject spawnedGameObject;

        if (inactiveInstances.Count > init)
            spawnedGameObject = inactiveInstances.Pop();
        else
        {
            spawnedGameObject = GameObject.Instantiate(prefab);
            PooledObject pooledObject = spawnedGameObject.AddComponent<PooledObject>();
            pooledObject.pool = this;
        }
        
        // A reused object is detached from the pool and placed in the scene root before it is
        // activated.
        spawnedGameObject.transform.SetParent(null);
        spawnedGameObject.SetActive(true);

        if(_transform != null)
            spawnedGameObject.transform.position = _transform.position;

        
        return spawnedGameObject;
    }

    public void ReturnObject(GameObject toReturn)
    {
        PooledObject pooledObject = toReturn.GetComponent<PooledObject>();

        if (pooledObject != null && pooledObject.pool == this)
        {
            toReturn.transform.SetParent(transform);
            toReturn.SetActive(false);

            inactiveInstances.Push(toReturn);
        }
        else
        {
            Debug.Log(toReturn.name + " was returned to a pool it wasn't spawned from! Destroying.");
            Destroy(toReturn);
        }
    }
}

public class PooledObject : MonoBehaviour
{
    public SimpleObjectPool pool;
}
