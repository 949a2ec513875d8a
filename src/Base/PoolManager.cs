/*
 * Keeps named pools of inactive clones of a template GameObject, stored as stacks under a parent
 * transform. A pool must be created with CreatePoolFromObj before objects can be taken from it.
 * Taking pops the most recently returned clone and falls back to a fresh clone when the stack is
 * empty. Returning deactivates and re-parents the object before pushing it back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Base
{
    //对象池: 池中对象为未激活的副本, 取出后由使用者激活
    public class PoolManager
    {
        private class Pool
        {
            public GameObject Original;
            public Transform Parent;
            public Stack<GameObject> Objects = new Stack<GameObject>();
        }

        private Dictionary<string, Pool> _pools = new Dictionary<string, Pool>();
        private Transform _defaultParent;

        public PoolManager(Transform defaultParent)
        {
            _defaultParent = defaultParent;
        }

        //parent为null时放在Core的根物体下
        public void CreatePoolFromObj(string poolName, GameObject obj, int count, Transform parent)
        {
            Pool pool;
            if (!_pools.TryGetValue(poolName, out pool))
            {
                pool = new Pool();
                _pools[poolName] = pool;
            }

            // Calling again with an existing name replaces the template and parent but keeps the
            // clones already stacked, then adds count more; count 0 only registers the pool.
            pool.Original = obj;
            pool.Parent = null != parent ? parent : _defaultParent;
            for (int i = 0; i < count; i++)
            {
                GameObject go = CreateObject(pool);
                pool.Objects.Push(go);
            }
        }

        //池空时新建一个副本
        public GameObject GetObjectFromPool(string poolName)
        {
            Pool pool;
            if (!_pools.TryGetValue(poolName, out pool))
            {
                Debug.LogWarning("[PoolManager.GetObjectFromPool] no pool: " + poolName);
                return null;
            }

            // Entries destroyed while pooled compare equal to null under Unity's overloaded
            // equality, so they are dropped here.
            while (pool.Objects.Count > 0)
            {
                GameObject go = pool.Objects.Pop();
                if (null != go)
                {
                    return go;
                }
            }

            return CreateObject(pool);
        }

        public void ReturnObjectToPool(string poolName, GameObject go)
        {
            if (null == go)
            {
                return;
            }

            Pool pool;
            if (!_pools.TryGetValue(poolName, out pool))
            {
                // Objects for an unknown pool are destroyed instead of kept.
                Object.Destroy(go);
                return;
            }

            go.SetActive(false);
            go.transform.SetParent(pool.Parent);
            pool.Objects.Push(go);
        }

        private GameObject CreateObject(Pool pool)
        {
            GameObject go = Object.Instantiate(pool.Original) as GameObject;
            go.SetActive(false);
            go.transform.SetParent(pool.Parent);
            return go;
        }
    }
}
