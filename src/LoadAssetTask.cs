/*
 * Loads one asset by name from either asset bundles or Resources through Core.AssetMgr. It then
 * hands a LoadAssetResult to a callback before marking Request done; the result holds the loaded
 * object, the name, the caller's state and an optional id.
 */
using UnityEngine;
using System;
using Base;
using IAsyncResult = Base.IAsyncResult;

public class LoadAssetResult : IAsyncResult
{
    #region IAsyncResult

    public int ResponseCode { get; set; }
    public object AsyncState { get; set; }

    #endregion IAsyncResult

    public string AssetName { get; set; }
    public UnityEngine.Object Obj { get; set; }
    public string Id { get; set; }
}

public class LoadAssetTask : Task
{
    Action<LoadAssetResult> _callback;
    /// <summary>
    /// One result object is filled in the constructor, so the callback receives the caller's state
    /// rather than the task.
    /// </summary>
    LoadAssetResult _result = new LoadAssetResult();
    AsyncRequest _loadRequest;
    AssetType _type;
    AssetPriorityLevel _level;

    public LoadAssetTask(string assetName, AssetPriorityLevel level, AssetType type, Action<LoadAssetResult> callback, object state, string id = "")
    {
        _level = level;
        _type = type;
        _callback = callback;
        _result.AsyncState = state;
        _result.AssetName = assetName;
        _result.Id = id;
    }

    public override void Start()
    {
        switch (_type)
        {
            case AssetType.AssetBundle:
                // The task itself is passed as state, so the lambda reaches it through
                // lor.AsyncState instead of capturing it.
                _loadRequest = Core.AssetMgr.LoadBundleAsync(_level, _result.AssetName, (lor) =>
                {
                    LoadAssetTask task = lor.AsyncState as LoadAssetTask;
                    task.OnLoadAssetAsyncCompleted(lor.Obj);
                }, this);
                break;

            case AssetType.Resources:
                _loadRequest = Core.AssetMgr.LoadResourcesAsync(_level, _result.AssetName, (lor) =>
                {
                    LoadAssetTask task = lor.AsyncState as LoadAssetTask;
                    task.OnLoadAssetAsyncCompleted(lor.Obj);
                }, this);
                break;

            // Any other AssetType starts no load, so OnLoadAssetAsyncCompleted is never called and
            // Request stays unfinished.
            default:
                break;
        }
    }

    public void OnLoadAssetAsyncCompleted(UnityEngine.Object obj)
    {
        _result.Obj = obj;
        if (_callback != null)
        {
            _callback(_result);
        }

        // IsDone is set only after the callback returns, so the callback runs while the request
        // still reads as unfinished.
        Request.IsDone = true;
    }
}
