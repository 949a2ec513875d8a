/*
 * Loads an asset by name from Resources through Core.AssetMgr at the given priority. It passes a
 * LoadAudioAssetResult to a callback and then marks Request done; the result carries the loaded
 * object, the caller's root transform, the name and the state.
 */
using UnityEngine;
using System;
using Base;
using IAsyncResult = Base.IAsyncResult;

public class LoadAudioAssetResult : IAsyncResult
{
    #region IAsyncResult

    public int ResponseCode { get; set; }
    public object AsyncState { get; set; }

    #endregion IAsyncResult

    public Transform Root { get; set; }
    public string AssetName { get; set; }
    public UnityEngine.Object Obj { get; set; }
}

public class LoadAudioAssetTask : Task
{
    Action<LoadAudioAssetResult> _callback;
    LoadAudioAssetResult _result = new LoadAudioAssetResult();
    AsyncRequest _loadRequest;
    AssetPriorityLevel _level;

    public LoadAudioAssetTask(AssetPriorityLevel level, Transform root, string assetName, Action<LoadAudioAssetResult> callback, object state)
    {
        _level = level;
        _callback = callback;
        _result.AsyncState = state;
        _result.Root = root;
        _result.AssetName = assetName;
    }

    public override void Start()
    {
        // this is passed as the load state so the completion lambda finds the task via
        // lor.AsyncState. The returned request is kept in _loadRequest.
        _loadRequest = Core.AssetMgr.LoadResourcesAsync(_level, _result.AssetName, (lor) =>
        {
            LoadAudioAssetTask task = lor.AsyncState as LoadAudioAssetTask;

            task.OnLoadAssetAsyncCompleted(lor.Obj);
        }, this);
    }

    public void OnLoadAssetAsyncCompleted(UnityEngine.Object obj)
    {
        _result.Obj = obj;

        if (_callback != null)
        {
            _callback(_result);
        }

        // Set after the callback, so a callback that throws leaves the request unfinished.
        Request.IsDone = true;
    }
}
