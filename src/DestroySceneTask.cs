/*
 * Destroys the given scene root object if one was passed, asks Unity to unload assets no longer
 * referenced, and marks Request done within Start.
 */
using UnityEngine;
using System;
using Base;

public class DestroySceneTask : Task
{
    public Action<string, Transform> SceneDestroyedEvent;
    Transform _sceneObj;

    public DestroySceneTask(Transform sceneObj)
    {
        _sceneObj = sceneObj;
    }

    public override void Start()
    {
        base.Start();

        if (_sceneObj != null)
        {
            UnityEngine.Object.Destroy(_sceneObj.gameObject);
        }

        Resources.UnloadUnusedAssets();

        Request.IsDone = true;
    }
}
