/*
 * Loads a scene by path through Core.AssetMgr unless an object named after the path's last segment
 * already exists. In either case it then marks Request done and raises SceneCreatedEvent with the
 * full path. Tasks with the same SceneName compare equal, so duplicate requests for one scene can
 * be recognised.
 */
using System;
using Base;
using UnityEngine;

public class CreateSceneTask : Task
{
    public Action<string> SceneCreatedEvent;
    public AsyncRequest _loadAsyncRequest;
    public string SceneName = string.Empty;

    public override bool Equals(object obj)
    {
        CreateSceneTask task = obj as CreateSceneTask;
        return task != null && task.SceneName == SceneName;
    }

    public override int GetHashCode()
    {
        // SceneName defaults to string.Empty, so the hash only fails if null is assigned later.
        return SceneName.GetHashCode();
    }


    public override void Start()
    {
        base.Start();

        // For "Levels/Town" the last '/' is at index 6, so name becomes "Town"; a path with no '/'
        // is used whole.
        var index = SceneName.LastIndexOf('/');
        var name = index != -1 ? SceneName.Substring(index + 1) : SceneName;

        //Scene has been Created;
        if (GameObject.Find(name) != null)
        {
            Request.Progress = 1f;
            Request.IsDone = true;
            SceneCreatedEvent?.Invoke(SceneName);
            return;
        }


        Core.AssetMgr.LoadScene(SceneName, false);
        //Wait Scene Loaded Completely
        Utility.WaitForFrames(1, (ar) =>
        {
            // The task comes back through the state passed as this. A nonzero ResponseCode only
            // logs a warning, and completion is still signalled.
            CreateSceneTask task = (CreateSceneTask)ar.AsyncState;
            if (ar.ResponseCode != 0)
                Debug.LogWarning("Create Scene : " + task.SceneName + "  failed !");

            task.Request.Progress = 1f;
            task.Request.IsDone = true;
            task.SceneCreatedEvent?.Invoke(task.SceneName);
        }, this);

    }

    public override void Update()
    {
        if (!_start) return;

        if (_loadAsyncRequest != null && !Request.IsDone)
        {
            Request.Progress = _loadAsyncRequest.Progress;
        }
    }

}
