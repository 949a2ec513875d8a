/*
 * Loads the named car data from Resources at Regular priority without keeping the loaded object.
 * Request is marked done from the load callback.
 */
using UnityEngine;
using System;
using Base;


class PreloadCarTask : Task
{
    public string CarDataName = string.Empty;

    public PreloadCarTask(string carDataName)
    {
        CarDataName = carDataName;
    }

    /// <summary>
    /// Equality and hash both use CarDataName only, so two preloads of the same name count as one
    /// in hashed collections.
    /// </summary>
    public override bool Equals(object obj)
    {
        PreloadCarTask task = obj as PreloadCarTask;
        return task != null && task.CarDataName == CarDataName;
    }

    public override int GetHashCode()
    {
        return CarDataName.GetHashCode();
    }

    public override void Start()
    {
        base.Start();

        Core.AssetMgr.LoadResourcesAsync(AssetPriorityLevel.Regular, CarDataName, (lor) =>
        {
            PreloadCarTask task = (PreloadCarTask)lor.AsyncState;
            // The cast throws rather than yielding null if the state is some other type, so this
            // check only guards a null state.
            if (task != null)
            {
                task.Request.Progress = 1f;
                task.Request.IsDone = true;
            }
        }, this);

        base.Start();
    }

}
