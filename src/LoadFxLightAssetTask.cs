/*
 * Loads an asset from Resources through Core.AssetMgr, always at AssetPriorityLevel.Hight. It
 * hands a LoadFxLightAssetResult to a callback and then marks Request done; the result carries the
 * object, the root name, the asset name and the caller's state.
 */
using UnityEngine;
using System;
using Base;
using IAsyncResult = Base.IAsyncResult;

public class LoadFxLightAssetResult : IAsyncResult
{
    #region IAsyncResult

    public int ResponseCode { get; set; }
    public object AsyncState { get; set; }

    #endregion IAsyncResult

    /// <summary>
    /// RootName is only carried through to the callback; nothing here resolves it.
    /// </summary>
    public string RootName { get; set; }
    public string AssetName { get; set; }
    public UnityEngine.Object Obj { get; set; }
}

public class LoadFxLightAssetTask : Task
{
    Action<LoadFxLightAssetResult> _callback;
    LoadFxLightAssetResult _result = new LoadFxLightAssetResult();
    AsyncRequest _loadRequest;

    public LoadFxLightAssetTask(string rootName, string assetName, Action<LoadFxLightAssetResult> callback, object state)
    {
        _callback = callback;
        _result.AsyncState = state;
        _result.RootName = rootName;
        _result.AssetName = assetName;
    }

    public override void Start()
    {
        _loadRequest = Core.AssetMgr.LoadResourcesAsync(AssetPriorityLevel.Hight, _result.AssetName, (lor) =>
        {
            LoadFxLightAssetTask task = lor.AsyncState as LoadFxLightAssetTask;

            // lor.AsyncState is the task itself, since this was passed as the load state.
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

        // Set after the callback, so the callback sees the request as still unfinished.
        Request.IsDone = true;
    }
}
