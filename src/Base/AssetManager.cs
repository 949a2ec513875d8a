/*
 * Queues asset load requests and completes all of them in the next AssetManager.Update, which
 * Core.Update calls each frame. Each request returns an AsyncRequest handle at once. On Update the
 * queue is swapped out, ordered stably by AssetPriorityLevel, and each item is loaded
 * synchronously with Resources.Load, marked done and handed to its callback. LoadBundleAsync takes
 * the same Resources path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Base
{
    //加载优先级, 同一帧内靠前的先完成
    public enum AssetPriorityLevel
    {
        /// <summary>
        /// Update walks Enum.GetValues, which is ordered by underlying value, here the declaration
        /// order, so TOP items finish first and Regular last.
        /// </summary>
        TOP,
        Hight,
        Default,
        Normal,
        Regular
    }

    public enum AssetType
    {
        Resources,
        AssetBundle
    }

    public class LoadObjectResult : IAsyncResult
    {
        public int ResponseCode { get; set; }
        public object AsyncState { get; set; }

        public UnityEngine.Object Obj { get; set; }
    }

    //资源加载: 请求在下一次Core.Update时完成
    public class AssetManager
    {
        private class LoadItem
        {
            public AssetPriorityLevel Level;
            public string AssetName;
            public Action<LoadObjectResult> Callback;
            public LoadObjectResult Result;
            public AsyncRequest Request;
        }

        private List<LoadItem> _loads = new List<LoadItem>();

        public AsyncRequest LoadResourcesAsync(AssetPriorityLevel level, string assetName, Action<LoadObjectResult> callback, object state)
        {
            LoadItem item = new LoadItem();
            item.Level = level;
            item.AssetName = assetName;
            item.Callback = callback;
            item.Result = new LoadObjectResult();
            item.Result.AsyncState = state;
            item.Request = new AsyncRequest();

            _loads.Add(item);
            return item.Request;
        }

        //没有打包AssetBundle, 包内资源从Resources加载
        public AsyncRequest LoadBundleAsync(AssetPriorityLevel level, string assetName, Action<LoadObjectResult> callback, object state)
        {
            return LoadResourcesAsync(level, assetName, callback, state);
        }

        public void LoadScene(string sceneName, bool additive)
        {
            SceneManager.LoadScene(sceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        }

        public void Update()
        {
            if (_loads.Count == 0)
            {
                return;
            }

            //回调中发起的加载下一帧完成
            List<LoadItem> loads = _loads;
            // Swapping in a fresh list means loads queued from inside a callback go into the new
            // list and wait for the next Update, instead of growing the batch being walked.
            _loads = new List<LoadItem>();

            //按优先级的稳定排序
            List<LoadItem> sorted = new List<LoadItem>(loads.Count);
            foreach (AssetPriorityLevel level in Enum.GetValues(typeof(AssetPriorityLevel)))
            {
                // FindAll keeps the original order, so equal priorities complete first-come
                // first-served; e.g. queued Normal A, TOP B, Normal C complete as B, A, C.
                sorted.AddRange(loads.FindAll(l => l.Level == level));
            }

            for (int i = 0; i < sorted.Count; i++)
            {
                LoadItem item = sorted[i];
                item.Result.Obj = Resources.Load(item.AssetName);
                // 0 means loaded and 1 means Resources.Load returned null; the callback runs in
                // both cases, with Obj null on failure.
                item.Result.ResponseCode = item.Result.Obj != null ? 0 : 1;
                if (item.Result.ResponseCode != 0)
                {
                    Debug.LogError("[AssetManager] asset not found: " + item.AssetName);
                }

                // Progress jumps straight from 0 to 1, with no value in between.
                item.Request.Progress = 1f;
                item.Request.IsDone = true;

                // A throwing callback is logged and the loop goes on, so the rest of the batch
                // still completes.
                try
                {
                    if (null != item.Callback)
                    {
                        item.Callback(item.Result);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
